namespace Sage.Windows.Forms.Controls.Properties {
    // Strongly typed access to Properties/Resources.resx (the tree images of the details browser).
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Sage.Windows.Forms.Controls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static global::System.Drawing.Bitmap minus {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("minus", Culture); }
        }
        
        internal static global::System.Drawing.Bitmap plus {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("plus", Culture); }
        }
        
        internal static global::System.Drawing.Bitmap bullet {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("bullet", Culture); }
        }
    }
}
