namespace Sage.Windows.Forms.Controls
{
   
    partial class CollapsableContainerControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapsableContainerControl));
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlShowHideButton = new System.Windows.Forms.Panel();
            this.btnExpandCollapse = new System.Windows.Forms.Button();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.pnlHdrBottomBuffer = new System.Windows.Forms.Panel();
            this.pnlHdrTopBuffer = new System.Windows.Forms.Panel();
            this.pnlHdrRightBuffer = new System.Windows.Forms.Panel();
            this.pnlHdrLeftBuffer = new System.Windows.Forms.Panel();
            this.pnlLeftBorder = new System.Windows.Forms.Panel();
            this.pnlRightBorder = new System.Windows.Forms.Panel();
            this.pnlTopBorder = new System.Windows.Forms.Panel();
            this.pnlBottomBorder = new System.Windows.Forms.Panel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.pnlHeader.SuspendLayout();
            this.pnlShowHideButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(111)))), ((int)(((byte)(141)))), ((int)(((byte)(185)))));
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Controls.Add(this.pnlShowHideButton);
            this.pnlHeader.Controls.Add(this.pnlHdrBottomBuffer);
            this.pnlHeader.Controls.Add(this.pnlHdrTopBuffer);
            this.pnlHeader.Controls.Add(this.pnlHdrRightBuffer);
            this.pnlHeader.Controls.Add(this.pnlHdrLeftBuffer);
            resources.ApplyResources(this.pnlHeader, "pnlHeader");
            this.pnlHeader.Name = "pnlHeader";
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Name = "lblTitle";
            // 
            // pnlShowHideButton
            // 
            this.pnlShowHideButton.Controls.Add(this.btnExpandCollapse);
            resources.ApplyResources(this.pnlShowHideButton, "pnlShowHideButton");
            this.pnlShowHideButton.Name = "pnlShowHideButton";
            // 
            // btnExpandCollapse
            // 
            this.btnExpandCollapse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(219)))), ((int)(((byte)(217)))));
            resources.ApplyResources(this.btnExpandCollapse, "btnExpandCollapse");
            this.btnExpandCollapse.ImageList = this.imgList;
            this.btnExpandCollapse.Name = "btnExpandCollapse";
            this.btnExpandCollapse.UseVisualStyleBackColor = false;
            this.btnExpandCollapse.Click += new System.EventHandler(this.OnClick_btnExpandCollapse);
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "");
            this.imgList.Images.SetKeyName(1, "");
            // 
            // pnlHdrBottomBuffer
            // 
            this.pnlHdrBottomBuffer.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pnlHdrBottomBuffer, "pnlHdrBottomBuffer");
            this.pnlHdrBottomBuffer.Name = "pnlHdrBottomBuffer";
            // 
            // pnlHdrTopBuffer
            // 
            this.pnlHdrTopBuffer.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pnlHdrTopBuffer, "pnlHdrTopBuffer");
            this.pnlHdrTopBuffer.Name = "pnlHdrTopBuffer";
            // 
            // pnlHdrRightBuffer
            // 
            resources.ApplyResources(this.pnlHdrRightBuffer, "pnlHdrRightBuffer");
            this.pnlHdrRightBuffer.Name = "pnlHdrRightBuffer";
            // 
            // pnlHdrLeftBuffer
            // 
            resources.ApplyResources(this.pnlHdrLeftBuffer, "pnlHdrLeftBuffer");
            this.pnlHdrLeftBuffer.Name = "pnlHdrLeftBuffer";
            // 
            // pnlLeftBorder
            // 
            this.pnlLeftBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(148)))), ((int)(((byte)(141)))));
            resources.ApplyResources(this.pnlLeftBorder, "pnlLeftBorder");
            this.pnlLeftBorder.Name = "pnlLeftBorder";
            // 
            // pnlRightBorder
            // 
            this.pnlRightBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(148)))), ((int)(((byte)(141)))));
            resources.ApplyResources(this.pnlRightBorder, "pnlRightBorder");
            this.pnlRightBorder.Name = "pnlRightBorder";
            // 
            // pnlTopBorder
            // 
            this.pnlTopBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(148)))), ((int)(((byte)(141)))));
            resources.ApplyResources(this.pnlTopBorder, "pnlTopBorder");
            this.pnlTopBorder.Name = "pnlTopBorder";
            // 
            // pnlBottomBorder
            // 
            this.pnlBottomBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(148)))), ((int)(((byte)(141)))));
            resources.ApplyResources(this.pnlBottomBorder, "pnlBottomBorder");
            this.pnlBottomBorder.Name = "pnlBottomBorder";
            // 
            // pnlBody
            // 
            this.pnlBody.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(219)))), ((int)(((byte)(217)))));
            resources.ApplyResources(this.pnlBody, "pnlBody");
            this.pnlBody.Name = "pnlBody";
            // 
            // CollapsableContainerControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(219)))), ((int)(((byte)(217)))));
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.pnlBottomBorder);
            this.Controls.Add(this.pnlTopBorder);
            this.Controls.Add(this.pnlRightBorder);
            this.Controls.Add(this.pnlLeftBorder);
            resources.ApplyResources(this, "$this");
            this.Name = "CollapsableContainerControl";
            this.pnlHeader.ResumeLayout(false);
            this.pnlShowHideButton.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Button btnExpandCollapse;
        private System.Windows.Forms.Panel pnlHdrTopBuffer;
        private System.Windows.Forms.Panel pnlHdrBottomBuffer;
        private System.Windows.Forms.Panel pnlHdrLeftBuffer;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlShowHideButton;
        private System.Windows.Forms.Panel pnlHdrRightBuffer;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.Panel pnlLeftBorder;
        private System.Windows.Forms.Panel pnlBottomBorder;
        private System.Windows.Forms.Panel pnlRightBorder;
        private System.Windows.Forms.Panel pnlTopBorder;



    }
}
