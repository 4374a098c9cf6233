/*
 * Declares tagMSG, a sequential managed layout of the Win32 message structure holding the window
 * handle, message, parameters, time and cursor point; it is marked not CLS-compliant because of
 * its unsigned fields.
 */
namespace Sage.Windows.Forms.Controls
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.ComponentModel.Design;
    using mshtml;
    [CLSCompliant(false)]
    public struct tagMSG
    {
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.U4)]
        public uint message;
        [MarshalAs(UnmanagedType.U4)]
        public uint wParam;
        [MarshalAs(UnmanagedType.I4)]
        public int lParam;
        [MarshalAs(UnmanagedType.U4)]
        public uint time;
        public tagPOINT pt;
    }
}
