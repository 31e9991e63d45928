/*
 * A final wizard step for a working direct connection: when shown, it turns the wizard's Finish
 * button into a save button, and Back returns to the step that created it.
 */
using System.Windows.Forms;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// Last step of a direct connection: the test already passed, Finish saves the settings.
    /// </summary>
    public class DirectConnectionConfirmationStepControl : ConnectionWizardStepControl
    {
        /// <summary>
        /// Given by the creating step and returned unchanged as Previous.
        /// </summary>
        private ConnectionWizardStepControl _objPreviousStep;
        private Label lblIntroduction;

        public DirectConnectionConfirmationStepControl(ConnectionWizardStepControl objPreviousStep)
        {
            InitializeComponent();
            _objPreviousStep = objPreviousStep;
        }

        internal override void StartUI()
        {
            base.StartUI();
            ((ConnectionWizardScreen)(ParentForm)).ChangeFinishToSave();
        }

        internal override ConnectionWizardStepControl Previous
        {
            get { return _objPreviousStep; }
        }

        private void InitializeComponent()
        {
            this.lblIntroduction = new Label();
            this.SuspendLayout();
            this.lblIntroduction.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblIntroduction.Location = new System.Drawing.Point(3, 9);
            this.lblIntroduction.Name = "lblIntroduction";
            this.lblIntroduction.Size = new System.Drawing.Size(291, 132);
            this.lblIntroduction.TabIndex = 4;
            this.lblIntroduction.Text = "You selected Direct Connection option and the connection works.\r\n\r\nClick Finish to apply these connection settings to all jaldefen applications.";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lblIntroduction);
            this.Name = "DirectConnectionConfirmationStepControl";
            this.Size = new System.Drawing.Size(297, 150);
            this.ResumeLayout(false);
        }
    }
}
