/*
 * A small control showing a marquee progress bar under a centered label, shown while data is
 * fetched; its text can be swapped through ProgressBarText.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JaldeFen.NET.Client.Interface {
    internal class WaitScreen : UserControl {
        private System.ComponentModel.IContainer components;
        private ProgressBar pbRetriving;
        private Label label1;

        public WaitScreen() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.pbRetriving = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbRetriving
            // 
            this.pbRetriving.Location = new System.Drawing.Point(3, 26);
            this.pbRetriving.Name = "pbRetriving";
            this.pbRetriving.Size = new System.Drawing.Size(264, 23);
            this.pbRetriving.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbRetriving.TabIndex = 1;
            this.pbRetriving.Value = 50;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(264, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Retrieving data from the Internet...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pbRetriving);
            this.Name = "WaitScreen";
            this.Size = new System.Drawing.Size(270, 61);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Reads and writes the label above the bar directly, replacing the default retrieval
        /// message.
        /// </summary>
        public string ProgressBarText {
            set {
                this.label1.Text = value;
            }
            get {
                return this.label1.Text;
            }
        }


    }
}
