/*
 * Gives panels a MaxWidth property in the designer and keeps each such panel as wide as its parent
 * but no wider than the limit. Setting a positive limit hooks the parent's SizeChanged and Layout
 * events, waiting for ParentChanged if the panel has no parent yet. Each event then resizes every
 * registered panel whose parent is the sender.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
	/// <summary>
	/// Extender that limits the width of panels to a maximum value.
	/// </summary>
	[ProvideProperty("MaxWidth", typeof(Panel))]
	public class PanelExtender : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider
	{
		#region Private Variables
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Hashtable _panelMaxWidths = new Hashtable();
		#endregion 

		#region Constructor

		public PanelExtender(System.ComponentModel.IContainer container)
		{
			if(null == container)
				throw new System.ArgumentNullException("container");
			// Adding itself lets the container dispose the extender along with the form's other
			// components.
			container.Add(this);
			InitializeComponent();
		}
		
		public PanelExtender()
		{
			InitializeComponent();
		}

		#endregion

		#region Dispose

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#endregion 
		#region InitializeComponent

		private void InitializeComponent()
		{
			// 
			// PanelExtender
			// 
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region IExtenderProvider interface

		/// <summary>
		/// Required by the IExtenderProvider interface.
		/// </summary>
		/// <param name="extendee">The extendee.</param>
		/// <returns><B>True</B> if the extendee is a panel.</returns>
		public bool CanExtend(object extendee) 
		{
			if (extendee is System.Windows.Forms.Panel) 
				return true;
			else
				return false;
		}
		#endregion

		#region Extended Properties

		public int GetMaxWidth(object extendee)
		{
			// Panels with no limit report -1.
			int iMaxWidth = -1;

			if (_panelMaxWidths.Contains(extendee))
				iMaxWidth = (int)_panelMaxWidths[extendee];

			return iMaxWidth;
		}

		public void SetMaxWidth(object extendee, int width)
		{
			// A zero or negative width removes the limit; parent handlers stay attached, but later
			// resizes skip the panel because it is no longer in the table.
			if (width <= 0)
			{
				if (_panelMaxWidths.Contains(extendee))
					_panelMaxWidths.Remove(extendee);

				return;
			}

			Panel pnl = (Panel)extendee;
			if (pnl.Parent == null)
				pnl.ParentChanged += new System.EventHandler(this.Panel_ParentChanged);
			else
				ConnectToParentSizingEvents(pnl);

			_panelMaxWidths[extendee] = width;
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Sets the panel width.
		/// </summary>
		/// <param name="p">Panel</param>
		private void SetPanelWidth(Panel p)
		{
			if (_panelMaxWidths.Contains(p)) 
			{
				// The old width is kept so the parent is repainted only on a real change. With a
				// limit of 600, a parent 800 wide gives 600 and one 400 wide gives 400.
				int iwidth=p.Width;

				//set to full parent width initally
				if (p.Parent != null)
				{
					if (p.Parent is System.Windows.Forms.ScrollableControl)
					{
						// A scrollable parent can have a larger virtual width, so the larger of
						// its width and its AutoScrollMinSize width is used: 500 and 900 give 900
						// before the cap.
						p.Width = Math.Max(p.Parent.Width, ((ScrollableControl)p.Parent).AutoScrollMinSize.Width);
					}
					else
						p.Width = p.Parent.Width;
				}

				//respect panel max width
				if (p.Width > (int)_panelMaxWidths[p])
					p.Width = (int)_panelMaxWidths[p];

				//refresh if needed
				if (p.Width != iwidth && p.Parent != null)
					p.Parent.Invalidate();
			}
		}

		/// <summary>
		/// Connects to parent configuration events.
		/// </summary>
		/// <param name="p">Panel.</param>
		private void ConnectToParentSizingEvents(Panel p)
		{
			if (null != p && p.Parent != null)
			{
				p.Parent.SizeChanged +=new System.EventHandler(this.PanelParent_SizeChanged);
				p.Parent.Layout +=new LayoutEventHandler(this.PanelParent_Layout);
			}
		}

		/// <summary>
		/// Called when parent configurations change.
		/// </summary>
		private void Panel_ParentChanged(object sender, System.EventArgs e)
		{
			// Fires when the panel is placed in a parent, so a limit set before that still gets
			// its parent events hooked.
			ConnectToParentSizingEvents(sender as Panel);
		}

		/// <summary>
		/// Called when parent size changes.
		/// </summary>
		private void PanelParent_SizeChanged(object sender, System.EventArgs e)
		{
			SizePanels(sender as Control);
		}

		/// <summary>
		/// Called when client layout changes.
		/// </summary>
		private void PanelParent_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			SizePanels(sender as Control);
		}

		/// <summary>
		/// Sizes internal panels.
		/// </summary>
		/// <param name="parentControl">Parent.</param>
		private void SizePanels(Control parentControl)
		{
			// One parent event resizes every limited panel that shares that parent.
			foreach (Panel item in _panelMaxWidths.Keys)
			{
				if (item.Parent == parentControl)
				{
					SetPanelWidth(item);
				}
			}
		}

		#endregion

	}
}
