/*
 * Panel that moves keyboard focus to its focusable child with the lowest TabIndex, or to itself
 * when no child can take focus.
 */
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    public class PanelStackPanel : Panel
	{
        public void FocusFirstTabIndex()
        {
            Control child = null;
            foreach (Control c in Controls)
            {
                // Only direct children are scanned; on equal TabIndex the first one in Controls
                // order is kept.
                if (c.CanFocus)
                {
                    if (child == null)
                    {
                        child = c;
                    }
                    else if (c.TabIndex < child.TabIndex)
                    {
                        child = c;
                    }
                }
            }

            if (child != null)
            {
                child.Focus();
            }
            else
            {
                this.Focus();
            }
        }
	}	
}
