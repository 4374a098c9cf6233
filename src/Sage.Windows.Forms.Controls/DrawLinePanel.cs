/*
 * Paints itself double-buffered and repaints on resize, and can draw a line under a child control
 * during a paint in progress.
 */
namespace Sage.Windows.Forms.Controls 
{
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// Panel that can draw lines under its child controls.
	/// </summary>
	public class DrawLinePanel: Panel 
	{
		// Private Attributes
			private Color penColor = SystemColors.Desktop;

		#region Properties
			public Color PenColor 
			{
				get { return this.penColor; }
				set { this.penColor = value; }
			}   
		#endregion

		public DrawLinePanel() : base() 
		{
			this.SetStyle(ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);
		}

		#region Public Functions
			public void DrawLineUnderControl(Control c, int width, PaintEventArgs e) 
			{
				using (Pen p = new Pen(this.penColor))
				{
					p.Width = width;

					// The line sits width pixels below the control's bottom edge: a control ending
					// at y 50 with width 2 gets a 2 pixel line at y 52, running from its left edge
					// to its right edge.
					Point start = new Point(c.Left, (int)(c.Bottom +  width));
					Point end = new Point(c.Right, (int)(c.Bottom +  width));
					e.Graphics.DrawLine(p, start, end);
				}
			}
		#endregion
	}
}
