/*
 * User control that paints a horizontal etched line across its vertical middle: a dark one-pixel
 * line with a light line directly below it.
 */
#region Using directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Sage.Windows.Forms.Controls
{
	public class SeparatorLine : UserControl
	{
        private System.ComponentModel.Container components;

        #region Constructors

        public SeparatorLine() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Custom double-buffered painting with ResizeRedraw, so the line is redrawn centered
			// whenever the control is resized.
			SetStyle(ControlStyles.UserPaint | 
                     ControlStyles.ResizeRedraw |
                     ControlStyles.StandardClick |
                     ControlStyles.UserMouse |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.StandardDoubleClick |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);

            // Replaces the 150 by 39 size set in InitializeComponent; TabStop false keeps keyboard
            // navigation from stopping here.
            this.Size = new Size(20, 20);
            this.TabStop = false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SeparatorLine
            // 
            this.Name = "SeparatorLine";
            this.Size = new System.Drawing.Size(150, 39);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// This method draws the control
        /// </summary>        
        #region "event handlers"

        private void OnPaint(object sender, PaintEventArgs e)
        {

            Rectangle r = this.ClientRectangle;
            r.Height = 1;
            // Middle row of the client area: for a height of 39, the dark line is at y 19 and the
            // light one at y 20.
            r.Y = this.ClientRectangle.Height / 2;

            // Both lines span the full client width.
            e.Graphics.DrawLine(SystemPens.ControlDark, new Point(this.ClientRectangle.X, r.Y), new Point(this.ClientRectangle.X + this.ClientRectangle.Width, r.Y));
            e.Graphics.DrawLine(SystemPens.ControlLightLight, new Point(this.ClientRectangle.X, r.Y + 1), new Point(this.ClientRectangle.X + this.ClientRectangle.Width, r.Y + 1));
            
        }
        #endregion
	}
}
