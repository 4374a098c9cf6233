/*
 * Shows the Windows shell's own right-click menu for a single file and runs whichever command the
 * user picks. DisplayExplorerContextMenu turns the parent directory into an item ID list relative
 * to the desktop folder and binds it to an IShellFolder. It then turns the file name into an ID
 * relative to that folder, gets the folder's IContextMenu and fills a Win32 popup menu with it. It
 * can strip items from that menu, shows it at a point given relative to the control, and passes
 * the chosen command to InvokeCommand. The other public methods are the single steps of this path
 * and can be called on their own.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Sage.PInvoke;
using System.Runtime.InteropServices;


namespace Sage.Windows.Forms.Controls
{
    // MS.Windows.com article on Enhancing folder browsing with shell context menus
    // http://windowsteamblog.com/blogs/developers/archive/2009/09/30/enhancing-folder-browsing-with-shell-context-menus.aspx
    public static class ContextMenuHelper
    {
        public static void DisplayExplorerContextMenu(string fullFilePath, bool hideDangerousItems, Control parentCtrl, int xPos, int yPos)
        {
            string parentPath = System.IO.Path.GetDirectoryName(fullFilePath);
            string fileName = System.IO.Path.GetFileName(fullFilePath);

            IShellFolder desktop = null;

            Shell32.SHGetDesktopFolder(ref desktop);
            Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());

            // The directory is parsed against the desktop so that an absolute path resolves; the
            // file name is then parsed against the parent folder, because GetUIObjectOf needs IDs
            // relative to the folder it is called on.
            IntPtr parent = GetPidl(desktop, parentPath);

            IShellFolder parentFolder = BindToDesktop(desktop, parent);
            Marshal.FreeCoTaskMem(parent);

            IntPtr pidl = GetPidl(parentFolder, fileName);
            IntPtr[] pidlArray = new IntPtr[] { pidl };

            IContextMenu iContextMenu = GetIContextMenu(parentFolder, pidlArray);
            Marshal.FreeCoTaskMem(pidl);
            IntPtr popupMenu = User32.CreatePopupMenu();

            // Command ids are assigned from 1 up to 0x7FFF, inserted at menu position 0, and
            // CMF.EXPLORE asks for the Explorer form of the menu. Starting at 1 leaves 0 free to
            // mean that nothing was chosen.
            iContextMenu.QueryContextMenu(popupMenu, 0, 1, 0x7FFF, CMF.EXPLORE);

            if (hideDangerousItems)
            {
                RemoveDangerousCommands(popupMenu);
            }

            System.Drawing.Point screenPt = parentCtrl.PointToScreen(new System.Drawing.Point(xPos, yPos));
            
            // RETURNCMD makes the call return the chosen id instead of posting a command message
            // to parentCtrl, and RIGHTBUTTON lets the right mouse button select items.
            uint nCmd = User32.TrackPopupMenuEx(popupMenu,
                                TrackPopupMenuFlags.RETURNCMD | TrackPopupMenuFlags.RIGHTBUTTON,
                                screenPt.X,
                                screenPt.Y,
                                parentCtrl.Handle, IntPtr.Zero);
            DestroyMenu(popupMenu);

            // The first id of 1 is subtracted to get the offset the context menu expects. For
            // example, a chosen id of 5 is invoked as offset 4.
            if (nCmd >= 1)
            {
                InvokeCommand(iContextMenu, nCmd - 1, parentPath, screenPt);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyMenu(IntPtr hMenu);

        /// <summary>
        /// Binds a child item ID list to its IShellFolder. It works for any folder passed in, not
        /// only the desktop.
        /// </summary>
        public static IShellFolder BindToDesktop(IShellFolder parentFolder, IntPtr ppidlParent)
        {
            IntPtr ppv = IntPtr.Zero;
            
            // BROWSEOBJECT
            parentFolder.BindToObject(ppidlParent, IntPtr.Zero, ref User32.IID_IShellFolder, out ppv);
            Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());

            IShellFolder folder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(ppv, typeof(IShellFolder));
            Marshal.Release(ppv);
            return folder;
        }

        /// <summary>
        /// Parses a display name relative to the given folder into an item ID list.
        /// </summary>
        public static IntPtr GetPidl(IShellFolder desktop, string filePath)
        {
            IntPtr pidl = IntPtr.Zero;
            uint pchEaten;
            uint pdwAttributes = 0;

            desktop.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, filePath, out pchEaten, out pidl, ref pdwAttributes);
            Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());

            return pidl;
        }


        /// <summary>
        /// Walks the menu by position. Items before the first separator are kept. From that
        /// separator on, items are deleted in place, so the index stays put while later items shift
        /// down, until the next-to-last item is a separator followed by Properties. Trace for
        /// [Open, Edit, sep, Cut, Copy, sep, Properties]: the walk passes Open and Edit, then
        /// deletes sep, Cut and Copy at index 2. With 4 items left, 2+2 equals the count, so the
        /// walk stops and leaves [Open, Edit, sep, Properties]. If the menu has no separator,
        /// nothing is removed.
        /// </summary>
        public static void RemoveDangerousCommands(IntPtr menu)
        {
            uint curFileState = 0;
            uint menuItemCount = 0;

            bool bFound = false;

            while (menuItemCount < User32.GetMenuItemCount(menu))
            {
                if (bFound == false)
                {
                    // The state is read only until the first separator is found. After that,
                    // curFileState keeps the separator's bits, which the Properties check below
                    // relies on.
                    curFileState = User32.GetMenuState(menu, menuItemCount, User32.MF_BYPOSITION);
                    if (curFileState != uint.MaxValue)
                    {
                        if ((curFileState & User32.MF_SEPARATOR) != 0)
                        {
                            bFound = true;
                        }
                    }
                }
                // Remove Properties menu
                if ((menuItemCount + 2) == User32.GetMenuItemCount(menu) && (curFileState & User32.MF_SEPARATOR) != 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // Reads at most 15 characters and strips the & accelerator markers before
                    // comparing, ignoring case, with the text Properties.
                    User32.GetMenuString(menu, menuItemCount + 1, sb, 15, User32.MF_BYPOSITION);
                    string strPr = sb.ToString().Replace("&", "");
                    if (string.Compare("Properties", strPr, true) == 0)
                    {
                        break;
                    }
                }

                if (bFound)
                {
                    User32.DeleteMenu(menu, menuItemCount, User32.MF_BYPOSITION);
                }
                else
                {
                    menuItemCount++;
                }
            }
        }

        /// <summary>
        /// The command is passed as an integer offset in both the ANSI and the Unicode verb fields,
        /// rather than as a verb string. The current Ctrl and Shift state is forwarded so that the
        /// command behaves as it would with those keys held down.
        /// </summary>
        public static void InvokeCommand(IContextMenu contextMenu, uint cmd, string parentDir, Point ptInvoke)
        {
            CMINVOKECOMMANDINFOEX invoke = new CMINVOKECOMMANDINFOEX();

            invoke.cbSize = User32.cbInvokeCommandSize;
            invoke.lpVerb = (IntPtr)cmd;
            invoke.lpDirectory = parentDir;
            invoke.lpVerbW = (IntPtr)cmd;
            invoke.lpDirectoryW = parentDir;

            invoke.fMask = CMIC.UNICODE
                | CMIC.PTINVOKE
                | ((Control.ModifierKeys & Keys.Control) != 0 ? CMIC.CONTROL_DOWN : 0)
                | ((Control.ModifierKeys & Keys.Shift) != 0 ? CMIC.SHIFT_DOWN : 0);

            invoke.ptInvoke = new POINT(ptInvoke.X, ptInvoke.Y);
            invoke.nShow = SW.NORMAL;

            contextMenu.InvokeCommand(ref invoke);
        }

        /// <summary>
        /// Asks the folder for one IContextMenu that covers every item in pidls, so all of them
        /// must be children of that folder.
        /// </summary>
        public static IContextMenu GetIContextMenu(IShellFolder parent, IntPtr[] pidls)
        {
            object objContextMenu;

            parent.GetUIObjectOf(IntPtr.Zero, pidls.Length,
                pidls, ref User32.IID_IContextMenu, IntPtr.Zero, out objContextMenu);

            Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());

            return (IContextMenu)objContextMenu;
        }
    }
}
