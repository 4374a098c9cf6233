/*
 * Passes the Uri of the page being navigated to, read-only after construction, to navigation event
 * handlers.
 */
using System;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// This class defines the arguments passed with 
    /// certain browser navigation events that can be 
    /// subscribed to.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
        private System.Uri _url;

        /// <summary>
        /// This constructor creates a new instance of
        /// the NavigationEventArgs class.
        /// </summary>
        /// <param name="url">URL</param>
        public NavigationEventArgs(System.Uri url) : base()
        {
            // Stored as given without checks, so Url returns exactly what the raiser passed,
            // including null.
            _url = url;
        }

        /// <summary>
        /// This property represents the URL of the web
        /// page that is subject to the navigation.
        /// </summary>
        public System.Uri Url
        {
            get
            {
                return _url;
            }
        }
    }
}
