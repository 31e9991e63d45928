namespace JaldeFen.Windows.Proxy
{
    partial class ProxyConnectionConfirmationStepControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblIntroduction = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblIntroduction
            // 
            this.lblIntroduction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIntroduction.Location = new System.Drawing.Point(3, 9);
            this.lblIntroduction.Name = "lblIntroduction";
            this.lblIntroduction.Size = new System.Drawing.Size(291, 132);
            this.lblIntroduction.TabIndex = 4;
            this.lblIntroduction.Text = "You selected Proxy Connection option.\r\n\r\nClick Finish to apply these connection settings to all jaldefen applications.";
            // 
            // ProxyConnectionConfirmationStepControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblIntroduction);
            this.Name = "ProxyConnectionConfirmationStepControl";
            this.Size = new System.Drawing.Size(297, 150);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblIntroduction;
    }
}
