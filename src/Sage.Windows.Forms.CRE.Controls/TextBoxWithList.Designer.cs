using System.Windows.Forms;

namespace Sage.Windows.Forms.CRE.Controls {

	partial class TextBoxWithList {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		// Don't do non-designer related code in here, use the constructor.
		private void InitializeComponent() {

			this.btnList = new System.Windows.Forms.Button();
			this.txtBox = new System.Windows.Forms.TextBox();

			this.SuspendLayout();

			// btnList
			this.btnList.Anchor = ( ( AnchorStyles )( AnchorStyles.Top | AnchorStyles.Right ) );
			this.btnList.Location = new System.Drawing.Point( 92, -1 );
			this.btnList.Name = "btnList";
			this.btnList.Size = new System.Drawing.Size( 24, 19 );
			this.btnList.TabIndex = 5;
			this.btnList.TabStop = false;
			this.btnList.Text = "...";
			this.btnList.UseVisualStyleBackColor = true;
			this.btnList.Click += new System.EventHandler( this.btnList_Click );
			// 
			// txtBox
			// 
			this.txtBox.Anchor = ( ( AnchorStyles )( AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom ) );
			this.txtBox.BorderStyle = BorderStyle.None;
			this.txtBox.Location = new System.Drawing.Point( 2, 2 );
			this.txtBox.Name = "txtBox";
			this.txtBox.Size = new System.Drawing.Size( 86, 13 );
			this.txtBox.TabIndex = 4;
			this.txtBox.TextChanged += new System.EventHandler( this.txtBox_TextChanged );
			// 
			// TextBoxWithList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.btnList );
			this.Controls.Add( this.txtBox );
			this.Name = "TextBoxWithList";
			this.Padding = new System.Windows.Forms.Padding( 0, 0, 2, 2 );
			this.Size = new System.Drawing.Size( 121, 21 );

			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private Button btnList;
		private TextBox txtBox;

		protected override void Dispose(bool disposing) {

			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}

			base.Dispose( disposing );
		}
	}
}
