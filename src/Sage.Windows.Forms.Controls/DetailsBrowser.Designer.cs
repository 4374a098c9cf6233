namespace Sage.Windows.Forms.Controls
{
    partial class DetailsBrowser
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.browserControl = new Sage.Windows.Forms.Controls.CustomNavigationBrowserControl();
            this.SuspendLayout();
            // 
            // browserControl
            // 
            this.browserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browserControl.Html = "";
            this.browserControl.Location = new System.Drawing.Point(0, 0);
            this.browserControl.Name = "browserControl";
            this.browserControl.Size = new System.Drawing.Size(150, 150);
            this.browserControl.TabIndex = 0;
            // 
            // DetailsBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.browserControl);
            this.Name = "DetailsBrowser";
            this.ResumeLayout(false);

        }

        #endregion

        private CustomNavigationBrowserControl browserControl;
    }
}
