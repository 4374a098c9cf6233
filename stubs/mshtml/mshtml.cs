// Stand-in for the mshtml COM interop assembly (the HTML engine's type library): the two structures and
// the document interface the parts name. There is no HTML engine here.
using System.Runtime.InteropServices;

namespace mshtml
{
    [StructLayout(LayoutKind.Sequential)]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [ComImport, Guid("332c4425-26cb-11d0-b483-00c04fd90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
    }
}
