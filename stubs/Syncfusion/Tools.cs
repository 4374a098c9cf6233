// Stand-in for the Syncfusion.Windows.Forms and .Tools pop-up types the parts use: the drop-down
// container of a combo (shown below it, CloseUp when it closes) and the close-on-click arguments.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum PopupCloseType { Done, Canceled, Deactivated }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(PopupCloseType type) { PopupCloseType = type; }

        public PopupCloseType PopupCloseType { get; private set; }
    }

    public delegate void PopupClosedEventHandler(object sender, PopupClosedEventArgs e);
}

namespace Syncfusion.Windows.Forms.Tools
{
    using Syncfusion.Windows.Forms;

    /// <summary>Shows a pop-up control below its owner and tells when it closes.</summary>
    public class PopupControlContainer
    {
        Control _popup;

        public event PopupClosedEventHandler CloseUp;

        public bool IsShowing() { return _popup != null && _popup.Visible; }

        public void ShowPopup(Control popup, Control owner)
        {
            _popup = popup;
            Form form = owner.FindForm();
            popup.Parent = form;
            popup.Location = form.PointToClient(owner.Parent.PointToScreen(new Point(owner.Left, owner.Bottom)));
            popup.Visible = true;
            popup.BringToFront();
        }

        public void HidePopup(PopupCloseType type)
        {
            if (!IsShowing())
                return;
            _popup.Visible = false;
            if (CloseUp != null)
                CloseUp(this, new PopupClosedEventArgs(type));
        }
    }

    public class MouseClickCancelEventArgs : EventArgs
    {
        public MouseClickCancelEventArgs(Point screenPoint) { MouseClickPoint = screenPoint; }

        public Point MouseClickPoint { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void MouseClickCancelEventHandler(object sender, MouseClickCancelEventArgs e);

    public class ComboDropDown : Control { }
}
