// using-statements that ambiguously refer to StringCollection must come before all other using-statements except for
// using-statements that explicitly qualify StringCollection
using StringCollection = System.Collections.Specialized.StringCollection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Sage.Diagnostics;
using Sage.Windows.Forms.Controls.Properties;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Control used to display HTML detail data on WinForms.
    /// </summary>
    /// <remarks>
    /// Because we use GDI+ controls in the header of CSM per stated clients requirement, which doesn't
    /// allow the Header data to be controlled by the background.  Therefore, the header of the CSM was never
    /// designed to use a browser control.  If you are wanting that functionality then use the <c>HtmlBrowserControl</c>.
    /// </remarks>
    public partial class DetailsBrowser : UserControl
    {
        #region Nested Types

        /// <summary>
        /// Matches AppendHtmlInBody so that a call from another thread can be passed to Invoke and
        /// run on the UI thread.
        /// </summary>
        private delegate void SafeAppendHtmlInBody(string html);

        #endregion

        #region Enum

        /// <summary>
        /// Specifies the background color for the web page.
        /// </summary>
        public enum WebPageBackgroundColor
        {
            /// <summary>
            /// Use the parent's background color
            /// </summary>
            UseParent,
            /// <summary>
            /// Use the window background color
            /// </summary>
            Window
        };

        #endregion

        #region Fields

        /// <summary>
        /// Set only by EnableTreeFunctionality and never cleared; GetBrowserHtml uses it to choose
        /// the head that includes the script and style.
        /// </summary>
        private bool _treeFunctionalityEnabled;
        /// <summary>
        /// Temporary files holding the tree images. Their paths are written into the style sheet,
        /// and the files are deleted in Dispose.
        /// </summary>
        private string _minusPath;
        private string _plusPath;
        private string _bulletPath;

        /// <summary>
        /// All body HTML appended since the last clear; the whole page is rebuilt from it on every
        /// append.
        /// </summary>
        private StringBuilder _body = new StringBuilder();
        /// <summary>
        /// Defaults to UseParent, the first enum member.
        /// </summary>
        private WebPageBackgroundColor _backgroundColor;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public DetailsBrowser()
        {
            InitializeComponent();
        }

        #endregion

        #region IDsiposable Pattern imp

        /// <summary>
        /// Disposes of the objects managed by instances of this class.
        /// </summary>
        /// <param name="disposing">False/True = Release only unmanaged objects/Release managed and unmanaged objects.</param>
        protected override void Dispose(bool disposing)
        {
            // The components field is declared in the designer part, while Dispose is defined
            // here.
            if (disposing && (components != null))
                components.Dispose();

            // The files are deleted whether disposing is true or false. Any failure while deleting
            // is swallowed so that base.Dispose still runs.
            try
            {
                if ((_minusPath != null) && File.Exists(_minusPath))
                {
                    File.Delete(_minusPath);
                    _minusPath = null;
                }

                if ((_plusPath != null) && File.Exists(_plusPath))
                {
                    File.Delete(_plusPath);
                    _plusPath = null;
                }
                if ((_bulletPath != null) && File.Exists(_bulletPath))
                {
                    File.Delete(_bulletPath);
                    _bulletPath = null;
                }
            }
            catch (Exception)
            {
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Enable the details browser to display a tree style format in the control.
        /// </summary>
        public void EnableTreeFunctionality()
        {
            _treeFunctionalityEnabled = true;

            // GetTempFileName creates an empty file, and the Save calls below then overwrite it
            // with the image.
            _minusPath = Path.GetTempFileName();
            _plusPath = Path.GetTempFileName();
            _bulletPath = Path.GetTempFileName();

            Resources.minus.Save(_minusPath);
            Resources.plus.Save(_plusPath);
            Resources.bullet.Save(_bulletPath);
        }

        /// <summary>
        /// This method is being used to add/customized Navigation Event based on the urlScheme
        /// </summary>
        /// <remarks>
        /// Note that addition of multiple urlScheme handling for Internet Explorer/WebBrowser control requires
        /// the name of the protocol (e.g. "bring-to-front") between the two slashes (e.g. "bring-to-front://thevalue"
        /// specifies the urlScheme).
        /// </remarks>
        /// <example>
        /// // the NavigationEventHandler exists in this namespace
        /// control.AddCustomNavigationEvent("bring-to-front", BringParentToFrontHandler);
        /// void BringParentToFrontHandler(object sender, NavigationEventArgs e)
        /// {
        ///    //added custom URL Scheme e.g BTF:ParentForm 
        ///    if (e.Url.IndexOf("BTF:ParentForm") > -1)
        ///    {
        ///        this.BringToFront();
        ///        if (this.ParentForm != null)
        ///        {
        ///            this.ParentForm.BringToFront();
        ///        }
        ///    }
        /// }
        /// </example>
        /// <param name="urlScheme"></param>
        /// <param name="handler"></param>
        public void AddCustomNavigationEvent(string urlScheme, NavigationEventHandler handler)
        {
            // Validates here as well, so an error names this control's type before the call is
            // forwarded to the inner browser.
            ArgumentValidator.ValidateNonEmptyString(urlScheme, "urlScheme", this.GetType().ToString());
            ArgumentValidator.ValidateNonNullReference(handler, "handler", this.GetType().ToString());

            browserControl.AddCustomNavigationEvent(urlScheme, handler);
        }

        /// <summary>
        /// Clears the entire HTML content.
        /// </summary>
        public void ClearBodyHtml()
        {
            // Calls from other threads are sent synchronously to the UI thread, and the method
            // returns there.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    (MethodInvoker) (ClearBodyHtml));
                return;
            }

            // Clearing an already empty buffer does nothing. Otherwise the empty Html assignment
            // takes the inner control's empty-string path, which repaints it.
            if (_body.Length > 0)
            {
                _body.Remove(0, _body.Length);
                browserControl.Html = "";
            }
        }

        /// <summary>
        /// Appends HTML to the end of the existing HTML document held by the control.
        /// </summary>
        /// <remarks>
        /// This method will append HTML code encoded in ANSI format. When loading Unicode data using this method
        /// (such as Japanese characters), the data must be encoded manually as a UTF-8 HTML string prior to
        /// appending it.
        /// </remarks>
        /// <param name="html">An HTML string encoded either using the default ANSI string format or using
        /// escaped UTF-8 format.</param>
        public void AppendHtmlInBody(string html)
        {
            // Invoke blocks until the UI thread has run the call, so a validation exception
            // reaches the caller.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    new SafeAppendHtmlInBody(AppendHtmlInBody),
                    new object[] {html});
                return;
            }

            // Validation runs after the marshaling, so it always runs on the UI thread.
            ArgumentValidator.ValidateNonNullReference(html, "html", this.GetType().ToString());

            // Add the HTML to the output. 
            _body.Append(html);

            // Display the output in the browser.
            string entireHTML = GetBrowserHtml(_body.ToString());

            // The whole page is reassigned on every append, so the work grows with total size. For
            // example, ten appends of 1 KB each write 1+2+...+10 = 55 KB in all.
            browserControl.Html = entireHTML;
        }

        /// <summary>
        /// Gets or sets the background color of the web browser.
        /// </summary>
        public WebPageBackgroundColor BackgroundColor
        {
            // A change shows only on the next AppendHtmlInBody, because the page colour is read
            // when the page is built.
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        #endregion
       
        #region Private helper methods
        /// <summary>
        /// This method returns the body HTML with the head string and full HTML structure
        /// It also parses the script and style tags to replace the transparent background color with
        /// the background color of the control to fix the MSHTML default behavior.
        /// </summary>
        /// <param name="bodyHtml"></param>
        /// <returns></returns>
        private string GetBrowserHtml(string bodyHtml)
        {
            // The page is built as the head template, then the body-begin template with the
            // background colour, then the body as given, then the body-end template.
            StringBuilder sbHTML = new StringBuilder();

            if (!_treeFunctionalityEnabled)
            {
                // Without tree mode, both the script and the style slots of the head template are
                // filled with empty strings.
                sbHTML.Append(string.Format(CultureInfo.CurrentCulture,
                                            Strings.BrowserControlHtml_Head, string.Empty, string.Empty));
            }
            else
            {
                // read through the format and look for any <script> < /script> tags or
                // <style /> tags and replace the colors accordingly
                string formattedHTML = Strings.BrowserControlHtml_TreeControlScript;
                string styleText = Strings.BrowserControlHtml_TreeControlStyle;
                // Placeholders in the style text are replaced with the local paths of the
                // temporary image files.
                styleText = styleText.Replace("MINUS_GIF_REPLACE", _minusPath);
                styleText = styleText.Replace("PLUS_GIF_REPLACE", _plusPath);
                styleText = styleText.Replace("BULLET_GIF_REPLACE", _bulletPath);
                sbHTML.Append(string.Format(CultureInfo.CurrentCulture, Strings.BrowserControlHtml_Head,
                                            formattedHTML, styleText));
            }

            // Window is the starting value, which also covers UseParent when the control has no
            // parent.
            Color controlBackgroundColor = SystemColors.Window;

            switch (_backgroundColor)
            {
                case WebPageBackgroundColor.UseParent:
                    if (Parent != null)
                    {
                        controlBackgroundColor = Parent.BackColor;
                    }
                    break;
                case WebPageBackgroundColor.Window:
                    controlBackgroundColor = SystemColors.Window;
                    break;
            }

            // ToArgb returns alpha in the top byte, and the mask removes it, leaving only RGB.
            // Opaque white, 0xFFFFFFFF, becomes 0x00FFFFFF, which is 16777215 as the int passed to
            // the template.
            int colorInt = controlBackgroundColor.ToArgb();
            int outColorInt = colorInt & 0x00ffffff;

            // the body will contain only HTML
            sbHTML.Append(string.Format(CultureInfo.CurrentCulture,
                Strings.BrowserControlHtml_BodyBegin, outColorInt));

            // The body is inserted verbatim, with no encoding.
            sbHTML.Append(bodyHtml);
            sbHTML.Append(Strings.BrowserControlHTML_BodyEnd);

            return sbHTML.ToString();
        }

        #endregion
    }
}
