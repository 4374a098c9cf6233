/*
 * Hosts a WebBrowser and intercepts navigation to registered URL schemes, calling a handler
 * instead of letting the browser follow the link. HTML assigned before the Load event is buffered
 * in _html and pushed into the browser when Load runs. After that, reads and writes of Html go to
 * the browser directly. Handlers live in a dictionary keyed by scheme: AddCustomNavigationEvent
 * fills it, and webBrowser_Navigating looks schemes up in it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Sage.Diagnostics;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Control that wraps a <see cref="WebBrowser"/> control with some additional capabilities
    /// such as custom protocol handling.
    /// </summary>
    public partial class CustomNavigationBrowserControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Keys use an ordinal case-insensitive comparer, so a lookup matches a scheme regardless
        /// of the letter case it was registered with.
        /// </summary>
        private Dictionary<string, NavigationEventHandler> _customNavigationEvents = new Dictionary<string, NavigationEventHandler>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set to true only by the Load handler; it decides whether Html talks to the browser or to
        /// the _html buffer.
        /// </summary>
        private bool _controlLoaded = false;       
        private string _html = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public CustomNavigationBrowserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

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
            ArgumentValidator.ValidateNonEmptyString(urlScheme, "urlScheme", this.GetType().ToString());
            ArgumentValidator.ValidateNonNullReference(handler, "handler", this.GetType().ToString());

            // Dictionary.Add throws ArgumentException for a scheme that is already registered, so
            // each scheme has exactly one handler.
            _customNavigationEvents.Add(urlScheme, handler);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the html to display in the browser control.
        /// </summary>
        [Browsable(false)]
        public string Html
        {
            get 
            {
                // Once loaded, the getter reads the browser's live document text instead of the
                // buffer.
                if (_controlLoaded)
                {
                    return webBrowser.DocumentText;
                }
                else
                {
                    return _html;
                }
            }

            set
            {
                // Null is rejected, but an empty string is accepted and clears the display.
                ArgumentValidator.ValidateNonNullReference(value, "value", this.GetType().ToString());

                if (_controlLoaded)
                {
                    // With one or more registered schemes, the HTML goes in through DocumentText
                    // with navigation allowed. With none, the current document is reopened
                    // and rewritten in place. For example, registering one scheme switches
                    // every later assignment to the DocumentText path.
                    if (_customNavigationEvents.Count > 0)
                    {
                        // Under IE7, IE must be allowed to navigate in order for the custom navigation events to
                        // get handled. However, this will prevent the Document property from recognizing the variables
                        // in the code that gets wriiten to it--not an issue--and custom navigation events couldn't be 
                        // registered if AllowNavigation were false.  Neither of these issues are a concern for any uses
                        // in any existing products.
                        webBrowser.AllowNavigation = true;
                        webBrowser.DocumentText = value;

                        // We need to do an application doEvents before the document is
                        // opened in order for the fisrt navigation inside the control to be set
                        Application.DoEvents();
                    }
                    else if (webBrowser.Document != null)
                    {
                        // OpenNew(true) starts a new document that replaces the current one in
                        // history, and Write fills it. Nothing is written when the browser has no
                        // document yet.
                        webBrowser.Document.OpenNew(true);
                        webBrowser.Document.Write(value);
                    }
                    if (String.IsNullOrEmpty(value))
                    {
                        // Repaints this control, which is the browser's parent, so that an empty
                        // assignment visibly clears the old content.
                        webBrowser.Parent.Refresh();
                    }
                }
                else
                {
                    // Kept until the Load handler copies it into the browser.
                    _html = value;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for the Load event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> associated with the event.</param>
        private void CustomNavigationBrowserControl_Load(object sender, EventArgs e)
        {
            // All HTML assigned before the control loaded is applied here in one step.
            webBrowser.DocumentText = _html;
            _controlLoaded = true;
        }

        /// <summary>
        /// Handles the web browser's Navigating event and handles our custom navigation events based
        /// on the URL scheme.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WebBrowserNavigatingEventArgs"/> associated with the event.</param>
        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // This is called when the user clicks an anchor tag.
            // Look to see if this is one of our custom navigation events.
            string urlScheme = e.Url.Scheme;
            if (!string.IsNullOrEmpty(urlScheme) && _customNavigationEvents.ContainsKey(urlScheme))
            {
                NavigationEventHandler handler = _customNavigationEvents[urlScheme];
                // The handler receives the WebBrowser as sender, not this control.
                handler(sender, new NavigationEventArgs(e.Url));
                e.Cancel = true;
            }
        }

        #endregion
    }
}
