/*
 * Declares COM interop shapes for customizing an embedded MSHTML document: the host information
 * structure a UI handler fills, the document interface used to attach such a handler, and the flag
 * bits that go into that structure's dwFlags. No behavior lives here. The layouts and GUID must
 * match what MSHTML expects, so field order and marshaling attributes must not change.
 */
namespace Sage.Windows.Forms.Controls
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.ComponentModel.Design;
    using mshtml;
    using System.Security.Permissions;
    using Microsoft.Win32;

    /// <summary>
    /// Sequential layout with fixed-width unsigned fields and BSTR strings mirrors the native
    /// structure field by field; cbSize is expected to hold the structure's size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DOCHOSTUIINFO
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint cbSize;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwFlags;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwDoubleClick;
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostCss; // CSS to be applied on the document
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostNS; // the namespace which the behavior will be applied to
    }
    [ComImport(), Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICustomDoc
    {
        /// <summary>
        /// PreserveSig stops a failing HRESULT from being raised as an exception; with a void
        /// return, the result is simply dropped.
        /// </summary>
        [PreserveSig()]
        void SetUIHandler(IDocHostUIHandler pUIHandler);
    }

    /// <summary>
    /// Options available to the IDochostUIHandler.GetHostInfo()
    /// </summary>
    [Flags]
    internal enum DOCHOSTUIFLAG : int
    {
        /// <summary>
        /// Bit values are combined with OR into DOCHOSTUIINFO.dwFlags; for example, DIALOG |
        /// NO3DBORDER gives 0x5.
        /// </summary>
        DOCHOSTUIFLAG_DIALOG = 0x1,
        DOCHOSTUIFLAG_DISABLE_HELP_MENU = 0x2,
        DOCHOSTUIFLAG_NO3DBORDER = 0x4,
        DOCHOSTUIFLAG_SCROLL_NO = 0x8,
        DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE = 0x10,
        DOCHOSTUIFLAG_OPENNEWWIN = 0x20,
        DOCHOSTUIFLAG_DISABLE_OFFSCREEN = 0x40,
        DOCHOSTUIFLAG_FLAT_SCROLLBAR = 0x80,
        DOCHOSTUIFLAG_DIV_BLOCKDEFAULT = 0x100,
        DOCHOSTUIFLAG_ACTIVATE_CLIENTHIT_ONLY = 0x200,
        DOCHOSTUIFLAG_OVERRIDEBEHAVIORFACTORY = 0x400,
        DOCHOSTUIFLAG_CODEPAGELINKEDFONTS = 0x800,
        DOCHOSTUIFLAG_URL_ENCODING_DISABLE_UTF8 = 0x1000,
        DOCHOSTUIFLAG_URL_ENCODING_ENABLE_UTF8 = 0x2000,
        DOCHOSTUIFLAG_ENABLE_FORMS_AUTOCOMPLETE = 0x4000,
        DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION = 0x10000,
        DOCHOSTUIFLAG_IME_ENABLE_RECONVERSION = 0x20000,
        DOCHOSTUIFLAG_THEME = 0x40000,
        DOCHOSTUIFLAG_NOTHEME = 0x80000,
        DOCHOSTUIFLAG_NOPICS = 0x100000,
        DOCHOSTUIFLAG_NO3DOUTERBORDER = 0x200000,
        DOCHOSTUIFLAG_DELEGATESIDOFDISPATCH = 0x400000,
    }
}
