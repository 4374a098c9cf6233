/*
 * Shows standard Windows Forms message boxes that follow the owner control's right-to-left
 * setting. Every overload funnels into the five-argument Show. That overload resolves the
 * effective RightToLeft value, turns it into right-align and RTL reading options, and passes the
 * control as the owner with the first button as the default. Overloads without a control pass
 * null, which gives left-to-right layout; the shorter overloads fill in OK and no icon.
 */
namespace Sage.Windows.Forms.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Defines a <see cref="System.Windows.Forms.MessageBox"/> extended helper methods.
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="thisControl">Owner object control that provides right to left alignment for the messagebox (through it's RightToRight property).</param>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="msgButtons">One of the <see cref="MessageBoxButtons" /> values that specifies which buttons to display in the message box.</param>
        /// <param name="msgIcon">One of the <see cref="MessageBoxIcon" /> values that specifies which icon to display in the message box.</param>
        /// <returns>One of the <see cref="DialogResult" /> values.</returns>
        /// <remarks>Same as calling Show(thisControl, msgText, title, msgButtons, msgIcon) </remarks>
        public static DialogResult Show(Control thisControl, string msgText, string title, MessageBoxButtons msgButtons, MessageBoxIcon msgIcon)
        {
            // No options by default, which gives a normal left-to-right message box.
            MessageBoxOptions options = (MessageBoxOptions)0;
            RightToLeft rtol;

            if (null == thisControl)
            {
                // Without a control there is nothing to inherit from, so left-to-right is assumed.
                rtol = RightToLeft.No;
            }
            else
            {
                rtol = thisControl.RightToLeft;

                // Walks up the parent chain while the value is Inherit and stops at the first
                // control set to Yes or No. For a text box set to Inherit inside a form set to
                // Yes, rtol ends as Yes.
                for (Control currControl = thisControl; rtol == RightToLeft.Inherit && currControl != null; currControl = currControl.Parent, rtol = currControl.RightToLeft)
                {
                }
            }

            if (rtol == RightToLeft.Yes)
            {
                // Both flags are used: RightAlign moves the text to the right and RtlReading
                // reverses the reading order, matching a right-to-left owner.
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            // The control also serves as the owner window, so the box is modal to it; Button1 is
            // always the default button.
            return MessageBox.Show(thisControl, msgText, title, msgButtons, msgIcon, MessageBoxDefaultButton.Button1, options);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="msgButtons">One of the <see cref="MessageBoxButtons" /> values that specifies which buttons to display in the message box.</param>
        public static DialogResult Show(Control thisControl, string msgText, string title, MessageBoxButtons msgButtons)
        {
            // Shows the given buttons with no icon, through the same right-to-left resolution.
            return Show(thisControl, msgText, title, msgButtons, MessageBoxIcon.None);
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="msgButtons">One of the <see cref="MessageBoxButtons" /> values that specifies which buttons to display in the message box.</param>
        /// <param name="msgIcon">One of the <see cref="MessageBoxIcon" /> values that specifies which icon to display in the message box.</param>
        /// <returns>One of the <see cref="DialogResult" /> values.</returns>
        /// <remarks>Same as calling Show(null, msgText, title, msgButtons, msgIcon)</remarks>
        public static DialogResult Show(string msgText, string title, MessageBoxButtons msgButtons, MessageBoxIcon msgIcon)
        {
            // No owner control, so no right-to-left handling; the text is always laid out left to
            // right.
            return Show(null, msgText, title, msgButtons, msgIcon);
        }

        /// <summary>
        /// Displays a message box with specified text and caption.
        /// </summary>
        /// <param name="thisControl">Owner object control that provides right to left alignment for the messagebox (through it's RightToRight property).</param>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <returns>One of the <see cref="DialogResult" /> values.</returns>
        /// <remarks>Same as calling Show(thisControl, msgText, title, MessageBoxButtons.OK, MessageBoxIcon.None)</remarks>
        public static DialogResult Show(Control thisControl, string msgText, string title)
        {
            // A plain OK box that still follows the control's right-to-left setting.
            return Show(thisControl, msgText, title, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <returns>One of the <see cref="DialogResult" /> values.</returns>
        /// <remarks>Same as calling Show(null, msgText, title, MessageBoxButtons.OK, MessageBoxIcon.None)</remarks>
        public static DialogResult Show(string msgText, string title)
        {
            return Show(null, msgText, title, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Displays a message box with specified text and default caption and button (OK button).
        /// </summary>
        /// <param name="msgText">The text to display in the message box.</param>
        /// <returns>One of the <see cref="DialogResult" /> values.</returns>
        /// <remarks>Same as calling Show(msgText, string.Empty)</remarks>
        public static DialogResult Show(string msgText)
        {
            // Only the text is given, so the box has an empty caption, an OK button and no icon,
            // laid out left to right.
            return Show(null, msgText, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }
}
