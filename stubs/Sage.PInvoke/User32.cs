// Stand-in for Sage.PInvoke.User32 (the outside library's user32 declarations): the menu calls,
// constants and interface IDs the parts use. The functions come from user32, which Mono maps to the
// C stand-in in stubs/native (Enterprise.dll.config).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Sage.PInvoke
{
    [Flags]
    public enum TrackPopupMenuFlags : uint
    {
        RIGHTBUTTON = 0x0002,
        RETURNCMD = 0x0100
    }

    public static class User32
    {
        public const uint MF_BYPOSITION = 0x0400;
        public const uint MF_SEPARATOR = 0x0800;

        public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");
        public static Guid IID_IContextMenu = new Guid("000214e4-0000-0000-c000-000000000046");

        public static int cbInvokeCommandSize = Marshal.SizeOf(typeof(CMINVOKECOMMANDINFOEX));

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern uint TrackPopupMenuEx(IntPtr hmenu, TrackPopupMenuFlags flags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern int GetMenuItemCount(IntPtr hMenu);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern uint GetMenuState(IntPtr hMenu, uint uId, uint uFlags);

        [DllImport("user32.dll", EntryPoint = "GetMenuStringA", ExactSpelling = true, CharSet = CharSet.Ansi)]
        public static extern int GetMenuString(IntPtr hMenu, uint uIDItem, StringBuilder lpString, int nMaxCount, uint uFlag);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);
    }
}
