/*
 * The MSHTML host UI handler interface that BrowserHostUIHandler implements and ICustomDoc takes, in
 * vtable order, over this part's own DOCHOSTUIINFO and tagMSG shapes.
 */
namespace Sage.Windows.Forms.Controls
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Declared InterfaceIsIUnknown, so members map to vtable slots right after IUnknown's three;
    /// reordering or removing one shifts every later slot.
    /// </summary>
    [ComImport, Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDocHostUIHandler
    {
        /// <summary>
        /// PreserveSig members return the raw HRESULT as a value, so the implementation signals
        /// handled or not handled by its return instead of by an exception.
        /// </summary>
        [PreserveSig] uint ShowContextMenu(uint dwID, ref mshtml.tagPOINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
        /// <summary>
        /// Members without PreserveSig have their HRESULT turned into an exception by the runtime,
        /// and a thrown exception becomes the HRESULT returned to MSHTML.
        /// </summary>
        void GetHostInfo(ref DOCHOSTUIINFO pInfo);
        void ShowUI(uint dwID, ref object pActiveObject, ref object pCommandTarget, ref object pFrame, ref object pDoc);
        void HideUI();
        void UpdateUI();
        void EnableModeless(int fEnable);
        void OnDocWindowActivate(int fActivate);
        void OnFrameWindowActivate(int fActivate);
        void ResizeBorder(ref mshtml.tagRECT prcBorder, int pUIWindow, int fRameWindow);
        [PreserveSig] uint TranslateAccelerator(ref tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID);
        void GetOptionKeyPath([MarshalAs(UnmanagedType.BStr)] ref string pchKey, uint dw);
        object GetDropTarget(ref object pDropTarget);
        [PreserveSig] int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);
        [PreserveSig] uint TranslateUrl(uint dwTranslate, [MarshalAs(UnmanagedType.BStr)] string pchURLIn, [MarshalAs(UnmanagedType.BStr)] ref string ppchURLOut);
        System.Windows.Forms.IDataObject FilterDataObject(System.Windows.Forms.IDataObject pDO);
    }
}
