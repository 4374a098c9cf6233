/*
 * Shows a fixed-size OK/Cancel dialog whose check box lets the user suppress it on later calls.
 * The constructor reads the stored flag for the given property name and presets the check box. The
 * static ShowDialog then skips display when the flag says not to show, and closing the dialog
 * writes the flag back. The flag is stored under the form's Name and instance ID through the base
 * class, and the form's height is recomputed to fit the message each time MessageText is set.
 */
namespace Sage.Windows.Forms.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Message box with an option to not show the message again.
	/// </summary>
	public class DoNotShowAgainMessageBox : WindowStatePersistForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckBox chkShowMessage;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Panel pnlOK;
		private System.Windows.Forms.Panel pnlCancel;
		private System.Windows.Forms.Panel pnlImage;
		private System.Windows.Forms.PictureBox pctImage;
		private System.Windows.Forms.Label lblMessageText;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel pnlTopBuffer;
		private System.Windows.Forms.Panel pnlBottomBuffer;

		/// <summary>
		/// Key under which the show/hide flag is read in the constructor and written in OnClosing.
		/// </summary>
		private string _propertyNamePersistance; //Holds a property/section to use for serialization

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="instanceId">The instance id (of the form) to restore the persistent state for.</param>
		/// <param name="propName">The property name to serialize to the persistent storage.</param>
		public DoNotShowAgainMessageBox(string instanceId, string propName) : base(instanceId)
		{
			// Set before the handle exists, so the base class restores only the location.
			StoreSize = false; //The form size is fixed.  No point saving it.

			PropertyNamePersistance = propName;
			// Must run before the read below: it creates the check box that ShouldShowMessage
			// writes to, and it sets Name, which is part of the storage key.
			InitializeComponent();

			string val = GetPersistentProperty(propName);

			// An empty stored value leaves the check box at its designer default; otherwise the
			// text written by OnClosing, such as True, is parsed back.
			if (val.Length > 0)
				ShouldShowMessage = Convert.ToBoolean(val,System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Static method used to display this messagebox.
		/// </summary>
		/// <param name="owner">An IWin32Window that is the first parent of the owner control.</param>
		/// <param name="instanceId">The instance id (of the form) to restore the persistent state for.</param>
		/// <param name="msg">The message to display.</param>
		/// <param name="caption">The message box caption.</param>
		/// <param name="propertyName">The property name to serialize to the persistent storage.</param>
		/// <returns>DialogResult</returns>
		public static DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string instanceId, string msg, string caption, string propertyName)
		{
            // Returned unchanged when the message is suppressed, so callers see OK as if the user
            // had clicked it.
            DialogResult result = DialogResult.OK;
			DoNotShowAgainMessageBox MessageBox = new DoNotShowAgainMessageBox(instanceId, propertyName);
			if (MessageBox.ShouldShowMessage)
			{
				MessageBox.DialogTitle = caption;
				MessageBox.MessageText = msg;
				result = MessageBox.ShowDialog(owner);
			}
			MessageBox.Dispose();
			return result;
		}

		/// <summary>
		/// Static method used to display this messagebox.
		/// </summary>
		/// <param name="owner">An IWin32Window that is the first parent of the owner control.</param>
		/// <param name="instanceId">The instance id (of the form) to restore the persistent state for.</param>
		/// <param name="msg">The message to display.</param>
		/// <param name="caption">The message box caption.</param>
		/// <param name="propertyName">The property name to serialize to the persistent storage.</param>
		public static void ForceShowDialog(System.Windows.Forms.IWin32Window owner, string instanceId, string msg, string caption, string propertyName)
		{
			// Shows the dialog even when the stored flag says not to, while still loading the flag
			// and saving it again on close.
			DoNotShowAgainMessageBox MessageBox = new DoNotShowAgainMessageBox(instanceId, propertyName);
			MessageBox.DialogTitle = caption;
			MessageBox.MessageText = msg;
			MessageBox.ShowDialog(owner);
			MessageBox.Dispose();
		}

		/// <summary>
		/// Gets or sets whether the messagebox should be displayed.
		/// </summary>
		public bool ShouldShowMessage
		{
			// The check box means do not show again, so its state is the inverse of this property.
			get { return !chkShowMessage.Checked; }
			set { chkShowMessage.Checked = !value; }
		}

		/// <summary>
		/// Sets the message text.
		/// </summary>
		public string MessageText
		{
			get { return lblMessageText.Text; }
			set 
			{
				lblMessageText.Text = value;
				// Each set recomputes the whole form height from the new text.
				AdjustSize(lblMessageText);
			}
		}

		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		public string DialogTitle
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		/// <summary>
		/// Sets the persistent property name reserved for this messagebox.
		/// </summary>
		public string PropertyNamePersistance
		{
			get { return _propertyNamePersistance; }
			set { _propertyNamePersistance = value; }
		}

		/// <summary>
		/// Determines if the cancel control (panel) should be visible.
		/// </summary>
		public bool ShowCancel
		{
			get { return pnlCancel.Visible; }
			set { pnlCancel.Visible = value; }
		}

		/// <summary>
		/// Adjusts the dialog size based on the size of the specified label control.
		/// </summary>
		/// <param name="ctrl">The control control to calculate its height.</param>
		private void AdjustSize(System.Windows.Forms.Control ctrl)
		{
			// A client height of 0 leaves Height equal to the title bar and border thickness, the
			// base that the fixed parts are added to.
			ClientSize = new System.Drawing.Size(this.ClientSize.Width, 0);
			int height = this.Height;

			if (ctrl.Text.Length > 0)
			{
				height += CalculateHeight(ctrl);
			}

			// For example, a 30 pixel frame, 45 pixels of text, a 40 pixel button panel, 10 pixel
			// top and bottom buffers and a 20 pixel check box give a height of 155.
			height += pnlButtons.Height + pnlTopBuffer.Height + pnlBottomBuffer.Height + chkShowMessage.Height;
			this.Height = height;
		}

		/// <summary>
		/// Calculates the height of the specified control.
		/// </summary>
		/// <param name="ctrl">The control to calculate its height.</param>
		/// <returns>The height in pixels.</returns>
		private static int CalculateHeight(System.Windows.Forms.Control ctrl)
		{
			int nHeight = 0;

			using (Graphics grfx = ctrl.CreateGraphics()) 
			{
				// Wraps the text at the control's current width; the ceiling turns a fractional
				// height such as 37.2 into 38 so the last line is not clipped.
				SizeF sizefObj = grfx.MeasureString(ctrl.Text, ctrl.Font, ctrl.Width);
				nHeight = Convert.ToInt32(Math.Ceiling(sizefObj.Height));
			}
			return nHeight;
		}

        #region Base Method Overrides
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();
					
			base.Dispose(disposing);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Writes the flag on every close, whichever button was pressed, so the check box state
			// at close always replaces the stored value.
			SetPersistentProperty(_propertyNamePersistance, Convert.ToString(ShouldShowMessage,System.Globalization.CultureInfo.CurrentCulture));
			base.OnClosing(e);
		}
		#endregion

		#region Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoNotShowAgainMessageBox));
			this.lblMessageText = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.chkShowMessage = new System.Windows.Forms.CheckBox();
			this.pctImage = new System.Windows.Forms.PictureBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.pnlOK = new System.Windows.Forms.Panel();
			this.pnlCancel = new System.Windows.Forms.Panel();
			this.pnlImage = new System.Windows.Forms.Panel();
			this.pnlBottomBuffer = new System.Windows.Forms.Panel();
			this.pnlTopBuffer = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.pctImage)).BeginInit();
			this.pnlButtons.SuspendLayout();
			this.pnlOK.SuspendLayout();
			this.pnlCancel.SuspendLayout();
			this.pnlImage.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMessageText
			// 
			resources.ApplyResources(this.lblMessageText, "lblMessageText");
			this.lblMessageText.Name = "lblMessageText";
			this.lblMessageText.UseMnemonic = false;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			// 
			// chkShowMessage
			// 
			resources.ApplyResources(this.chkShowMessage, "chkShowMessage");
			this.chkShowMessage.Name = "chkShowMessage";
			// 
			// pctImage
			// 
			this.pctImage.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pctImage, "pctImage");
			this.pctImage.Name = "pctImage";
			this.pctImage.TabStop = false;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.pnlOK);
			this.pnlButtons.Controls.Add(this.pnlCancel);
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			this.pnlButtons.Name = "pnlButtons";
			// 
			// pnlOK
			// 
			this.pnlOK.Controls.Add(this.btnOK);
			resources.ApplyResources(this.pnlOK, "pnlOK");
			this.pnlOK.Name = "pnlOK";
			// 
			// pnlCancel
			// 
			this.pnlCancel.Controls.Add(this.btnCancel);
			resources.ApplyResources(this.pnlCancel, "pnlCancel");
			this.pnlCancel.Name = "pnlCancel";
			// 
			// pnlImage
			// 
			this.pnlImage.Controls.Add(this.pctImage);
			resources.ApplyResources(this.pnlImage, "pnlImage");
			this.pnlImage.Name = "pnlImage";
			// 
			// pnlBottomBuffer
			// 
			resources.ApplyResources(this.pnlBottomBuffer, "pnlBottomBuffer");
			this.pnlBottomBuffer.Name = "pnlBottomBuffer";
			// 
			// pnlTopBuffer
			// 
			resources.ApplyResources(this.pnlTopBuffer, "pnlTopBuffer");
			this.pnlTopBuffer.Name = "pnlTopBuffer";
			// 
			// DoNotShowAgainMessageBox
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblMessageText);
			this.Controls.Add(this.pnlTopBuffer);
			this.Controls.Add(this.pnlBottomBuffer);
			this.Controls.Add(this.chkShowMessage);
			this.Controls.Add(this.pnlImage);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DoNotShowAgainMessageBox";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pctImage)).EndInit();
			this.pnlButtons.ResumeLayout(false);
			this.pnlOK.ResumeLayout(false);
			this.pnlCancel.ResumeLayout(false);
			this.pnlImage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
