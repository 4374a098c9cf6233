/*
 * Shows a Yes/No dialog with an icon, a message and an optional check box, sized to its text each
 * time it is shown. DisplayDialog fills the controls, shrinks each text panel to the measured
 * height of its text, adds the panel heights to the frame height and shows the form modally; the
 * caller then reads OptionChecked. Yes is the accept button and No the cancel button, so Enter
 * returns Yes and Escape returns No.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
	/// <summary>
	/// Yes/No message dialog with an optional check box.
	/// </summary>
	public class MessageWithCheckBoxOption : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Panel pnlCommandButtons;
		private System.Windows.Forms.Panel pnlImage;
		private System.Windows.Forms.Panel pnlWarningMessage;
		private System.Windows.Forms.Panel pnlCheckOption;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.CheckBox chkOption;
		private System.Windows.Forms.PictureBox pctImage;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.Panel pnlTopBuffer;
		private System.Windows.Forms.Panel pnlMidBuffer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MessageWithCheckBoxOption()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public bool OptionChecked
		{
			get
			{
				return chkOption.Checked;
			}
		}

		public int DialogWidth
		{
			get
			{
				return this.Width;
			}
			set
			{
				this.Width = value;
			}
		}


		/// <summary>
		/// Fills necessary data into the add-in (with check box option) MessageBox control and Displays the MessageBox Dialog.
		/// </summary>
		/// <param name="owner">Owner IWin32Window</param>
		/// <param name="bAllowCheckoption">Boolean value which indicates if to display the check box option control</param>
		/// <param name="sWarning">Text of the warning message</param>
		/// <param name="sCheckOption">Text of the option to check</param>
		/// <param name="icon">Icon to show before warning message</param>
		/// <param name="sTitle">Title of the Message Box dialog.</param>
		public DialogResult DisplayDialog(IWin32Window owner, bool bAllowCheckoption, string sWarning, string sCheckOption, System.Drawing.Icon icon, string sTitle)
		{
			if (icon == null)
			{
				throw new System.ArgumentNullException("icon");
			}

			// A client height of 0 makes Height equal to just the title bar and borders, the base
			// that the panel heights are added to.
			ClientSize = new System.Drawing.Size(this.ClientSize.Width, 0);
			int height = this.Height;

			//Set the reusable stuff in the dialog box
			this.Text = sTitle;
			System.Drawing.Image oldImage = pctImage.Image;
			pctImage.Image = icon.ToBitmap();
			if (oldImage != null) oldImage.Dispose();

			//Set up the state of the option control, determining if to display it
			pnlCheckOption.Visible = bAllowCheckoption;
			lblWarning.Text = sWarning;

			// Must run before the sum below, which reads pnlWarningMessage.Height after AdjustSize
			// has set it to the measured text height.
			AdjustSize(lblWarning);

			if (bAllowCheckoption)
			{
				chkOption.Text = sCheckOption;
				AdjustSize(chkOption);
				// The option panel counts only when shown; for example, a 30 pixel frame, 10 pixel
				// top buffer, 48 pixel message, 5 pixel middle buffer, 40 pixel buttons and 20
				// pixel option give 153.
				height += pnlCheckOption.Height;
			}

			height += (pnlTopBuffer.Height + pnlWarningMessage.Height + pnlMidBuffer.Height + pnlCommandButtons.Height);
			this.Height = height;

			return ShowDialog(owner);
		}

		#region Private Methods

		private static void AdjustSize(System.Windows.Forms.Control ctrl)
		{
			//Sets the panels (that contains the control) height to the control height
			if (ctrl.Text.Length > 0)
			{
				// The parent panel takes the measured height, so an empty text collapses its panel
				// to 0 and drops it from the layout height.
				ctrl.Parent.Height = CalculateHeight(ctrl);
			}
			else
			{
				ctrl.Parent.Height = 0;
			}
		}
		
		private static int CalculateHeight(System.Windows.Forms.Control ctrl)
		{
			int nHeight = 0;

			using (Graphics grfx = ctrl.CreateGraphics()) 
			{
				SizeF sizefObj = grfx.MeasureString(ctrl.Text, ctrl.Font, ctrl.Width);
				nHeight = Convert.ToInt32(Math.Ceiling(sizefObj.Height));
			}
			return nHeight;
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (pctImage.Image != null) pctImage.Image.Dispose();
				pctImage.Dispose();

				if(components != null) components.Dispose();
					
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageWithCheckBoxOption));
			this.pnlImage = new System.Windows.Forms.Panel();
			this.pctImage = new System.Windows.Forms.PictureBox();
			this.pnlWarningMessage = new System.Windows.Forms.Panel();
			this.lblWarning = new System.Windows.Forms.Label();
			this.pnlCommandButtons = new System.Windows.Forms.Panel();
			this.btnNo = new System.Windows.Forms.Button();
			this.btnYes = new System.Windows.Forms.Button();
			this.pnlCheckOption = new System.Windows.Forms.Panel();
			this.chkOption = new System.Windows.Forms.CheckBox();
			this.pnlTopBuffer = new System.Windows.Forms.Panel();
			this.pnlMidBuffer = new System.Windows.Forms.Panel();
			this.pnlImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pctImage)).BeginInit();
			this.pnlWarningMessage.SuspendLayout();
			this.pnlCommandButtons.SuspendLayout();
			this.pnlCheckOption.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlImage
			// 
			this.pnlImage.Controls.Add(this.pctImage);
			resources.ApplyResources(this.pnlImage, "pnlImage");
			this.pnlImage.Name = "pnlImage";
			// 
			// pctImage
			// 
			resources.ApplyResources(this.pctImage, "pctImage");
			this.pctImage.Name = "pctImage";
			this.pctImage.TabStop = false;
			// 
			// pnlWarningMessage
			// 
			this.pnlWarningMessage.Controls.Add(this.lblWarning);
			resources.ApplyResources(this.pnlWarningMessage, "pnlWarningMessage");
			this.pnlWarningMessage.Name = "pnlWarningMessage";
			// 
			// lblWarning
			// 
			resources.ApplyResources(this.lblWarning, "lblWarning");
			this.lblWarning.Name = "lblWarning";
			// 
			// pnlCommandButtons
			// 
			this.pnlCommandButtons.Controls.Add(this.btnNo);
			this.pnlCommandButtons.Controls.Add(this.btnYes);
			resources.ApplyResources(this.pnlCommandButtons, "pnlCommandButtons");
			this.pnlCommandButtons.Name = "pnlCommandButtons";
			// 
			// btnNo
			// 
			resources.ApplyResources(this.btnNo, "btnNo");
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Name = "btnNo";
			// 
			// btnYes
			// 
			resources.ApplyResources(this.btnYes, "btnYes");
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Name = "btnYes";
			// 
			// pnlCheckOption
			// 
			this.pnlCheckOption.Controls.Add(this.chkOption);
			resources.ApplyResources(this.pnlCheckOption, "pnlCheckOption");
			this.pnlCheckOption.Name = "pnlCheckOption";
			// 
			// chkOption
			// 
			resources.ApplyResources(this.chkOption, "chkOption");
			this.chkOption.Name = "chkOption";
			// 
			// pnlTopBuffer
			// 
			resources.ApplyResources(this.pnlTopBuffer, "pnlTopBuffer");
			this.pnlTopBuffer.Name = "pnlTopBuffer";
			// 
			// pnlMidBuffer
			// 
			resources.ApplyResources(this.pnlMidBuffer, "pnlMidBuffer");
			this.pnlMidBuffer.Name = "pnlMidBuffer";
			// 
			// MessageWithCheckBoxOption
			// 
			this.AcceptButton = this.btnYes;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnNo;
			this.Controls.Add(this.pnlCommandButtons);
			this.Controls.Add(this.pnlCheckOption);
			this.Controls.Add(this.pnlMidBuffer);
			this.Controls.Add(this.pnlWarningMessage);
			this.Controls.Add(this.pnlTopBuffer);
			this.Controls.Add(this.pnlImage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageWithCheckBoxOption";
			this.pnlImage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pctImage)).EndInit();
			this.pnlWarningMessage.ResumeLayout(false);
			this.pnlCommandButtons.ResumeLayout(false);
			this.pnlCheckOption.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
