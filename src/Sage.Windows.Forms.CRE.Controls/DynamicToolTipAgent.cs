/*
 * Extender that gives each TextBox or ComboBoxExt1 an EnableDynamicTooltip flag. Once activated,
 * it shows a control's full text as a tooltip only while that text is wider than the control's
 * edit area. OnActivate requires ToolTipControl and ParentControl to be set. It then measures each
 * control whose stored flag is true and subscribes to its TextChanged, so every later text change
 * measures again. The flag table treats unknown controls as enabled and is filled by the designer
 * through GetEnableDynamicTooltip and SetEnableDynamicTooltip.
 */
using System.Windows.Forms;
using System.Collections;
using Sage.AOF;
using System.ComponentModel;
using System;
using System.Drawing;
using Sage.Diagnostics;
using Sage.Windows.Forms.SyncfusionExtensions;

namespace Sage.Windows.Forms.CRE.Controls {
	/// <summary>
	/// This class provides a mechanism to add ToolTip support that is only displayed when the control
	/// that is referred to has its text running off the visible edge of the control.
	/// </summary>
	/// <remarks>
	/// Because the utility dynamically decides whether to display that tooltip or not, it could be the case
	/// that you do not want such a tooltip displayed (e.g. if a field contains only 20 chars, and you can see
	/// the whole thing).  This case is handled by disabling the feature on a control by control basis.
	/// <br></br>
	/// To enable dynamic tooltip for a control:
	/// 1) drag this component into the form that will use it.
	/// 2) set the ParentControl property of this class to the form itself
	///		* It is possible to display the dynamic ToolTip object on a control
	///		  other than the form.  But, this is best illustrated using a control
	///		  that is a parent to all of the others dynamictip enabled controls
	///		  ( e.g. a panel ).
	/// <br/>
	/// To disable dynamic tooltip for certain control, simply set the EnableDynamicTooltip property to false
	/// in the designer.
	/// </remarks>
	[ProvideProperty("EnableDynamicTooltip", typeof(Control))]
	public class DynamicToolTipAgent : Agent, IExtenderProvider {

		private Control _graphicsProvider; // points to the control that the ToolTip object is dynamically drawn onto
		private ToolTip _toolTip = new ToolTip();					// the thing that will be provided in the GUI
		/// <summary>
		/// Keys are controls and values are boxed bools; only controls present here when OnActivate
		/// runs get tooltips.
		/// </summary>
		private Hashtable _enableDisableSettings = new Hashtable(); // setting per control for enable/disable control

		public DynamicToolTipAgent() {

		}

		protected override void OnActivate() {
			ArgumentValidator.ValidateNonNullReference(_toolTip, "ToolTipControl", this.GetType().Name);
			ArgumentValidator.ValidateNonNullReference(this.ParentControl, "ParentControl", this.GetType().Name);

			// Only setup the enabled ones initially
			foreach (Object o in this._enableDisableSettings.Keys)
			{
				Control c = (Control)o;
				// Every key is already in the table, so this call only reads and does not change
				// the table while it is being enumerated.
				if (this.GetEnableDynamicTooltip(c))
				{
					this.SetupToolTip(c);
				}
			}   
		}

		/// <summary>
		/// The tool tip control that displays the dynamic tips.
		/// </summary>
		[Description( "Set the tool tip control for this agent" )]
		public ToolTip ToolTipControl {
			
			get {
				return this._toolTip;
			}
			
			set {
				this._toolTip = value;
			}
		}

		/// <summary>
		/// The graphics provider that this object will need in order to dynamically size
		/// the tool tip.
		/// </summary>
		/// <remarks>
		/// The graphics provider should probably be the one that contains
		/// this control and all the others, probably the form.
		/// </remarks>
		[Description( "Set this to the the parent form or control of this dynamic tool tip.  Do not set it to one of the sibling controls on this form." )]
		public Control ParentControl {
			
			get {
				return _graphicsProvider;
			}
			
			set {
				_graphicsProvider = value;
			}
		}

		#region Private Methods....

		private void SetupToolTip(Control control) {

			SetControlTip(control);
			// After the first measurement, each text change measures again, so the tip appears or
			// disappears as the text grows or shrinks.
			control.TextChanged += new EventHandler( control_TextChanged );
		}

		private void control_TextChanged(object sender, EventArgs e) {

			SetControlTip( ( Control )sender );
		}


		private void SetControlTip(Control control) {

			// Measuring uses a Graphics from ParentControl together with the measured control's
			// own font, so ParentControl must have a handle available when this runs.
			Graphics g = this.ParentControl.CreateGraphics();

			string controlText = GetControlText(control);

			// if the size of the control text is wider than the control itself
			if (Math.Round(g.MeasureString(controlText, control.Font).Width, 0) > GetControlEditWidth(control))
			{
				// The measured width is rounded to whole pixels before it is compared. For
				// example, text measuring 120.4 pixels rounds to 120, which gets a tip in a
				// 100-pixel box but not in a 120-pixel one.
				SetTipText(control, controlText);
			}
			else
			{
				// An empty tip text stops the tooltip from showing for this control.
				SetTipText(control, String.Empty);
			}

			g.Dispose();
		}

		private static string GetControlText(Control control)
		{
			return control.Text;
		}

		private static int GetControlEditWidth(Control control) {

			// For a plain TextBox the whole control width counts as edit width.
			int controlEditWidth = control.Width;

			// if a combobox (and not just a textbox), then the pick list arrow button is displayed
			// immediately to the right of the edit field in the control, and for the size calculation
			// will need to be subtracted from the control width to get the actual edit field width.
			if (control is ComboBoxExt1) {

				// Subtracts the thumb width minus twice the 3D border width. For example, a thumb
				// of 17 and a border of 2 take 13 pixels off, so a 150-pixel combo box is measured
				// as 137.
				controlEditWidth -= SystemInformation.HorizontalScrollBarThumbWidth - SystemInformation.Border3DSize.Width * 2;
			}

			return controlEditWidth;
		}

		private void SetTipText(Control control, string text) {

			_toolTip.SetToolTip( control, text );

			// the Syncfusion combobox consists of several parts, so the tip is also applied
			// to its edit control
			ComboBoxExt1 cb = control as ComboBoxExt1;
			if ( cb != null )
			{
				// The combo box's inner text box gets the same tip, so hovering over its edit part
				// also shows it.
				_toolTip.SetToolTip( cb.TextBox, text );
			}

		}
		#endregion Private Methods....

		#region IExtenderProvider...

		/// <summary>
		/// Determines whether the object specified by the extendee parameter can extend the current extender provider.
		/// </summary>
		/// <param name="extendee">The <see cref="T:System.Object"/> to check if the provider can extend.</param>
		/// <returns>
		/// true if the component can extend the current object; otherwise, false.
		/// </returns>
		public bool CanExtend(Object extendee) {

			// Only these two types get the EnableDynamicTooltip property in the designer.
			if ( extendee is ComboBoxExt1 || extendee is TextBox )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns a value indicating whether the specified control is set to be enabled for dynamic tooltip.
		/// </summary>
		/// <param name="extendee"></param>
		[Description( "Enable/Disable the dynamic tool tip" )]
		public bool GetEnableDynamicTooltip(Control extendee) {

			if ( !this._enableDisableSettings.Contains(extendee) ) {
				
				// Reading an unknown control records it as enabled. A designer read therefore adds
				// the control to the table, and that entry is how OnActivate later finds it.
				this._enableDisableSettings[extendee] = true;
			}

			return (bool)this._enableDisableSettings[extendee];
		}

		/// <summary>
		/// Sets a value indicating whether the specified control is set to be enabled for dynamic tooltip.
		/// </summary>
		/// <remarks>
		/// If the value passed in is null, the setting is removed
		/// from the hashtable, allowing it to fall back on the value
		/// used for controls not appearing in the hashtable ( in this
		/// case, true ).
		/// </remarks>
		[Description( "Enable/Disable the dynamic tool tip" )]
		public void SetEnableDynamicTooltip(Control extendee, object value) {

			if (value == null)
			{
				// The entry is removed, so the control is skipped at activation unless something
				// reads its flag again, which re-adds it as true.
				this._enableDisableSettings.Remove(extendee);
            }
			else
			{
				// A value that is not a bool throws InvalidCastException on unboxing.
				this._enableDisableSettings[extendee] = (bool)value;
			}
		}

		#endregion IExtenderProvider...
	}
}
