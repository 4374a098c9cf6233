/*
 * Customizes an AxWebBrowser ActiveX control through IDocHostUIHandler, letting the host hide the
 * 3D border and the scroll bars. ShowBorder and ShowScrollBars toggle bits in _uiFlags, which the
 * browser reads through GetHostInfo. After each DocumentComplete the handler is attached to the
 * loaded document. Once the first load completes, each flag change refreshes the browser so the
 * bits take effect. The remaining interface members do nothing or return values that leave the
 * browser's default behaviour in place.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Used hooking behavior of the WebBrowser control.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Target="Sage.Windows.Forms.Controls.BrowserHostUIHandler")]
    [CLSCompliant(false)]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "_browser", Justification = "We don't own the browser - wouldn't be proper to dispose it")]
    public class BrowserHostUIHandler : IDocHostUIHandler
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        /// <summary>
        /// Starts with no flags set, so the border and scroll bars show until a property turns them
        /// off.
        /// </summary>
        private DOCHOSTUIFLAG _uiFlags;
        private AxSHDocVw.AxWebBrowser _browser;
        private bool _bInitialized;

        public BrowserHostUIHandler(AxSHDocVw.AxWebBrowser browser)
        {
            if (browser == null) throw new ArgumentNullException("browser");
            _browser = browser;
            // The subscription is never removed, so the browser's event keeps this handler
            // reachable for as long as the browser exists.
            browser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(Browser_DocumentComplete);
        }

        public bool ShowBorder
        {
            get
            {
                return !IsFlagSet(DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER);
            }
            set
            {
                if (value)
                {
                    ClearFlag(DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER);
                }
                else
                {
                    SetFlag(DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER);
                }
                RefreshBrowser();
            }
        }

        public bool ShowScrollBars
        {
            get
            {
                return !IsFlagSet(DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO);
            }
            set
            {
                if (value)
                {
                    ClearFlag(DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO);
                }
                else
                {
                    SetFlag(DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO);
                }
                RefreshBrowser();
            }
        }

        private bool IsFlagSet(DOCHOSTUIFLAG flag)
        {
            // True when any bit of flag is set; each caller passes a single flag.
            return ((_uiFlags & flag) != 0);
        }

        private void SetFlag(DOCHOSTUIFLAG flag)
        {
            _uiFlags |= flag;
        }

        private void ClearFlag(DOCHOSTUIFLAG flag)
        {
            _uiFlags &= ~flag;
        }

        private void RefreshBrowser()
        {
            // Before the first document has loaded, flag changes are only stored.
            // Browser_DocumentComplete performs the first refresh so that they still apply.
            if (_bInitialized)
            {
                object temp = 1;
                _browser.Refresh2(ref temp);
            }
        }

        #region IDocHostUIHandler Members

        uint IDocHostUIHandler.ShowContextMenu(uint dwID, ref mshtml.tagPOINT ppt, object pcmdtReserved, object pdispReserved)
        {
            throw new COMException(string.Empty, S_FALSE); // have IE handle it
        }

        void IDocHostUIHandler.GetHostInfo(ref DOCHOSTUIINFO pInfo)
        {
            // Reports the current flags, replacing whatever dwFlags value the browser passed in.
            pInfo.dwFlags = (uint)_uiFlags;
        }

        void IDocHostUIHandler.ShowUI(uint dwID, ref object pActiveObject, ref object pCommandTarget, ref object pFrame, ref object pDoc)
        {
        }

        void IDocHostUIHandler.HideUI()
        {
        }

        void IDocHostUIHandler.UpdateUI()
        {
        }

        void IDocHostUIHandler.EnableModeless(int fEnable)
        {
        }

        void IDocHostUIHandler.OnDocWindowActivate(int fActivate)
        {
        }

        void IDocHostUIHandler.OnFrameWindowActivate(int fActivate)
        {
        }

        void IDocHostUIHandler.ResizeBorder(ref mshtml.tagRECT prcBorder, int pUIWindow, int fRameWindow)
        {
        }

        uint IDocHostUIHandler.TranslateAccelerator(ref tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // have IE handle it
            throw new COMException(string.Empty, S_FALSE);
        }

        void IDocHostUIHandler.GetOptionKeyPath(ref string pchKey, uint dw)
        {
        }

        object IDocHostUIHandler.GetDropTarget(ref object pDropTarget)
        {
            return null;
        }

        int IDocHostUIHandler.GetExternal(out object ppDispatch)
        {
            // No object is exposed to page script as window.external.
            ppDispatch = null;
            return S_OK;
        }

        uint IDocHostUIHandler.TranslateUrl(uint dwTranslate, string pchURLIn, ref string ppchURLOut)
        {
            // Returning S_FALSE with the URL unchanged tells the browser that no translation was
            // made.
            ppchURLOut = pchURLIn;
            return S_FALSE; 
        }

        IDataObject IDocHostUIHandler.FilterDataObject(IDataObject pDO)
        {
            return null;
        }

        #endregion

        private void Browser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            // Set the UI handler. This has to be done after the ActiveX control
            // has been instantiated, which is why we do it here rather than
            // prior to the Navigate call.
            mshtml.IHTMLDocument2 document = (mshtml.IHTMLDocument2)_browser.Document;
            // DocumentComplete fires for every load, so each new document gets this handler; a
            // null Document is skipped.
            if(document != null)
            {
                ((ICustomDoc)document).SetUIHandler(this);
            }
            // Only the first completed load triggers a refresh here, which makes the browser pick
            // up flags set before it was ready. Later changes refresh through the property
            // setters.
            if (!_bInitialized)
            {
                _bInitialized = true;
                RefreshBrowser();
            }
        }
    }
}
