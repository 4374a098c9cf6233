/*
 * Wraps a raw window handle as an IWin32Window so it can be passed as a dialog owner; the handle
 * is stored as given, unchecked and never released.
 */
using System;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Simple wrapper IWin32Window implmentation
    /// </summary>
    public class HWnd : System.Windows.Forms.IWin32Window
    {
        public HWnd(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }

        #endregion

        private IntPtr _hwnd;
    }
}
