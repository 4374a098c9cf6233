namespace Sage.Business.Reporting {
    // Strongly typed access to Strings.resx (messages logged while reading designs and synchronizing security).
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Sage.Business.Reporting.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        private static string Get(string name) {
            return ResourceManager.GetString(name, Culture);
        }
        
        /// <summary>An inquiry file could not be opened: {0} = the error message.</summary>
        internal static string UnableToOpenInquiryFileError { get { return Get("UnableToOpenInquiryFileError"); } }
        /// <summary>Two report designs of one application have one title: {0} = the title.</summary>
        internal static string DuplicateReportActivityError { get { return Get("DuplicateReportActivityError"); } }
        /// <summary>Two inquiry designs of one application have one title: {0} = the title.</summary>
        internal static string DuplicateInquiryActivityError { get { return Get("DuplicateInquiryActivityError"); } }
        /// <summary>Two designs of one application have one title: {0} = the title.</summary>
        internal static string DuplicateActivityError { get { return Get("DuplicateActivityError"); } }
    }
}
