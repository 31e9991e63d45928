namespace JaldeFen.Windows.Proxy
{
    partial class ConnectionTypeStepControl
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
            this.rdoProxyConnection = new System.Windows.Forms.RadioButton();
            this.rdoDirectConnection = new System.Windows.Forms.RadioButton();
            this.lblIntroduction = new System.Windows.Forms.Label();
            this.lblFolderDispositionQuestion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rdoProxyConnection
            // 
            this.rdoProxyConnection.AutoSize = true;
            this.rdoProxyConnection.Location = new System.Drawing.Point(19, 113);
            this.rdoProxyConnection.Name = "rdoProxyConnection";
            this.rdoProxyConnection.Size = new System.Drawing.Size(93, 17);
            this.rdoProxyConnection.TabIndex = 7;
            this.rdoProxyConnection.TabStop = true;
            this.rdoProxyConnection.Text = "Through proxy";
            this.rdoProxyConnection.UseVisualStyleBackColor = true;
            this.rdoProxyConnection.CheckedChanged += new System.EventHandler(this.rdoOption_CheckedChanged);
            // 
            // rdoDirectConnection
            // 
            this.rdoDirectConnection.AutoSize = true;
            this.rdoDirectConnection.Location = new System.Drawing.Point(19, 90);
            this.rdoDirectConnection.Name = "rdoDirectConnection";
            this.rdoDirectConnection.Size = new System.Drawing.Size(53, 17);
            this.rdoDirectConnection.TabIndex = 6;
            this.rdoDirectConnection.TabStop = true;
            this.rdoDirectConnection.Text = "Direct";
            this.rdoDirectConnection.UseVisualStyleBackColor = true;
            this.rdoDirectConnection.CheckedChanged += new System.EventHandler(this.rdoOption_CheckedChanged);
            // 
            // lblIntroduction
            // 
            this.lblIntroduction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIntroduction.Location = new System.Drawing.Point(3, 9);
            this.lblIntroduction.Name = "lblIntroduction";
            this.lblIntroduction.Size = new System.Drawing.Size(291, 55);
            this.lblIntroduction.TabIndex = 4;
            this.lblIntroduction.Text = "Welcome to the internet connection setup wizard.\r\nWe just need a few steps to be setup your internet connection settings.";
            // 
            // lblFolderDispositionQuestion
            // 
            this.lblFolderDispositionQuestion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFolderDispositionQuestion.Location = new System.Drawing.Point(3, 64);
            this.lblFolderDispositionQuestion.Name = "lblFolderDispositionQuestion";
            this.lblFolderDispositionQuestion.Size = new System.Drawing.Size(291, 13);
            this.lblFolderDispositionQuestion.TabIndex = 5;
            this.lblFolderDispositionQuestion.Text = "Please select one of the following options.\r\n";
            // 
            // ConnectionTypeStepControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rdoProxyConnection);
            this.Controls.Add(this.rdoDirectConnection);
            this.Controls.Add(this.lblIntroduction);
            this.Controls.Add(this.lblFolderDispositionQuestion);
            this.Name = "ConnectionTypeStepControl";
            this.Size = new System.Drawing.Size(297, 150);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton rdoProxyConnection;
        private System.Windows.Forms.RadioButton rdoDirectConnection;
        private System.Windows.Forms.Label lblIntroduction;
        private System.Windows.Forms.Label lblFolderDispositionQuestion;
    }
}
