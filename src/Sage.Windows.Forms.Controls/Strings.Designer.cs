namespace Sage.Windows.Forms.Controls {
    // Strongly typed access to Strings.resx (texts of the controls and dialogs).
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Sage.Windows.Forms.Controls.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        private static string Get(string name) {
            return ResourceManager.GetString(name, Culture);
        }
        
        /// <summary>A map of dialog results to button captions is required.</summary>
        internal static string NeedButtonMap { get { return Get("NeedButtonMap"); } }
        /// <summary>Default caption of the Abort button.</summary>
        internal static string Abort { get { return Get("Abort"); } }
        /// <summary>Default caption of the Cancel button.</summary>
        internal static string Cancel { get { return Get("Cancel"); } }
        /// <summary>Default caption of the Ignore button.</summary>
        internal static string Ignore { get { return Get("Ignore"); } }
        /// <summary>Default caption of the No button.</summary>
        internal static string No { get { return Get("No"); } }
        /// <summary>Default caption of the Retry button.</summary>
        internal static string Retry { get { return Get("Retry"); } }
        /// <summary>Default caption of the OK button.</summary>
        internal static string OK { get { return Get("OK"); } }
        /// <summary>Default caption of the Yes button.</summary>
        internal static string Yes { get { return Get("Yes"); } }
        /// <summary>Caption of the Print context-menu item.</summary>
        internal static string Print { get { return Get("Print"); } }
        /// <summary>Designer category of the printing properties.</summary>
        internal static string PrintingOptions { get { return Get("PrintingOptions"); } }
        /// <summary>Head of the details page: {0} = script, {1} = style.</summary>
        internal static string BrowserControlHtml_Head { get { return Get("BrowserControlHtml_Head"); } }
        /// <summary>Script that expands and collapses the tree items.</summary>
        internal static string BrowserControlHtml_TreeControlScript { get { return Get("BrowserControlHtml_TreeControlScript"); } }
        /// <summary>Style of the tree items, with the MINUS_GIF_REPLACE, PLUS_GIF_REPLACE and BULLET_GIF_REPLACE image paths.</summary>
        internal static string BrowserControlHtml_TreeControlStyle { get { return Get("BrowserControlHtml_TreeControlStyle"); } }
        /// <summary>Start of the page body: {0} = background colour as 0x00RRGGBB.</summary>
        internal static string BrowserControlHtml_BodyBegin { get { return Get("BrowserControlHtml_BodyBegin"); } }
        /// <summary>End of the page body.</summary>
        internal static string BrowserControlHTML_BodyEnd { get { return Get("BrowserControlHTML_BodyEnd"); } }
    }
}
