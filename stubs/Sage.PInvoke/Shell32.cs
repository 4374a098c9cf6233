// Stand-in for the shell part of Sage.PInvoke (IShellFolder, IContextMenu and their structures). There is
// no Windows shell here: the desktop folder is the file system root, an item ID list is the item's full
// path (HGlobal, UTF-16), and a file's context menu holds Open, Delete and Properties.
// Open hands the file to the desktop's opener (shell execute), Delete removes it, Properties shows its
// size and times.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sage.PInvoke
{
    public enum CMF : uint
    {
        EXPLORE = 0x00000004
    }

    [Flags]
    public enum CMIC : uint
    {
        SHIFT_DOWN = 0x10000000,
        CONTROL_DOWN = 0x40000000,
        UNICODE = 0x00004000,
        PTINVOKE = 0x20000000
    }

    public enum SW
    {
        NORMAL = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CMINVOKECOMMANDINFOEX
    {
        public int cbSize;
        public CMIC fMask;
        public IntPtr hwnd;
        public IntPtr lpVerb;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpParameters;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpDirectory;
        public SW nShow;
        public int dwHotKey;
        public IntPtr hIcon;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpTitle;
        public IntPtr lpVerbW;
        public string lpParametersW;
        public string lpDirectoryW;
        public string lpTitleW;
        public POINT ptInvoke;
    }

    public interface IShellFolder
    {
        void ParseDisplayName(IntPtr hwnd, IntPtr pbc, string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
        void BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);
        void GetUIObjectOf(IntPtr hwndOwner, int cidl, IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out object ppv);
    }

    public interface IContextMenu
    {
        void QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);
        void InvokeCommand(ref CMINVOKECOMMANDINFOEX pici);
    }

    public static class Shell32
    {
        // Each call here succeeds as the shell's would, leaving no last error behind.
        [DllImport("user32.dll", EntryPoint = "SetLastError", ExactSpelling = true, SetLastError = true)]
        private static extern void Succeeded(uint code);

        /// <summary>
        /// The desktop folder is the root of the current directory's drive, and display names parse
        /// as paths under it. The Windows shell's desktop is instead the top of its own namespace.
        /// </summary>
        public static void SHGetDesktopFolder(ref IShellFolder ppshf)
        {
            ppshf = new FileSystemFolder(Path.GetPathRoot(Environment.CurrentDirectory));
            Succeeded(0);
        }

        private class FileSystemFolder : IShellFolder
        {
            private readonly string _path;

            public FileSystemFolder(string path)
            {
                _path = path;
            }

            public void ParseDisplayName(IntPtr hwnd, IntPtr pbc, string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes)
            {
                pchEaten = (uint)pszDisplayName.Length;
                ppidl = Marshal.StringToCoTaskMemUni(Path.Combine(_path, pszDisplayName));
                Succeeded(0);
            }

            public void BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
            {
                ppv = Marshal.GetIUnknownForObject(new FileSystemFolder(Marshal.PtrToStringUni(pidl)));
                Succeeded(0);
            }

            /// <summary>
            /// Only apidl[0] is read and riid is ignored, so a context menu always comes back. The
            /// shell returns the requested interface covering all cidl items.
            /// </summary>
            public void GetUIObjectOf(IntPtr hwndOwner, int cidl, IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out object ppv)
            {
                ppv = new FileContextMenu(Marshal.PtrToStringUni(apidl[0]));
                Succeeded(0);
            }
        }

        private class FileContextMenu : IContextMenu
        {
            private const uint MF_STRING = 0, MF_BYPOSITION = 0x400, MF_SEPARATOR = 0x800;
            private static readonly string[] Verbs = { "&Open", null, "&Delete", null, "P&roperties" };
            private readonly string _file;

            public FileContextMenu(string file)
            {
                _file = file;
            }

            [DllImport("user32.dll", EntryPoint = "InsertMenuA", ExactSpelling = true, CharSet = CharSet.Ansi)]
            private static extern bool InsertMenu(IntPtr hMenu, uint uPosition, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);

            public void QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags)
            {
                for (uint i = 0; i < Verbs.Length; i++)
                    InsertMenu(hmenu, iMenu + i, MF_BYPOSITION | (Verbs[i] == null ? MF_SEPARATOR : MF_STRING), (UIntPtr)(idCmdFirst + i), Verbs[i]);
            }

            public void InvokeCommand(ref CMINVOKECOMMANDINFOEX pici)
            {
                // Only lpVerbW is read, as a command offset, whatever fMask holds. Offsets other
                // than 0, 2 and 4 do nothing, and no named verbs run as they do in the shell.
                switch (pici.lpVerbW.ToInt32())
                {
                    case 0:
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_file) { UseShellExecute = true, WorkingDirectory = pici.lpDirectoryW });
                        break;
                    case 2:
                        File.Delete(_file);
                        break;
                    case 4:
                        FileInfo info = new FileInfo(_file);
                        MessageBox.Show(info.FullName + "\n" + info.Length + " bytes\nModified " + info.LastWriteTime, "Properties");
                        break;
                }
            }
        }
    }
}
