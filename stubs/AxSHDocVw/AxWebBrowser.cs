// Stand-in for AxSHDocVw (the ActiveX wrapper of the Windows web browser control): the members the parts
// call. There is no ActiveX host or browser engine here: the control holds no document, so no document
// ever completes loading and a refresh has nothing to reload.
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
        public object pDisp;
        public object uRL;

        public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
        {
            this.pDisp = pDisp;
            this.uRL = uRL;
        }
    }

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    public class AxWebBrowser : Control
    {
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        public object Document
        {
            get { return null; }
        }

        public void Refresh2(ref object level)
        {
        }
    }
}
