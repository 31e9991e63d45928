using System.Drawing;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// The activation wizard: one step at a time above Previous, Next, Finish and Cancel.
    /// </summary>
    internal class ActivationWizardForm : Form, IDCIActivationParent
    {
        private StepMainControl _objCurrentStep;
        private Panel pnlStep;
        private Button btnPrevious, btnNext, btnFinish, btnCancel;

        public ActivationWizardForm(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo)
        {
            Text = objActivationInfo.ProductVersion;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(470, 320);

            // The step panel takes the top 280 of the 320 pixels, and the buttons sit in the row
            // below at 288.
            pnlStep = new Panel { Name = "pnlStep", Location = new Point(0, 0), Size = new Size(470, 280) };
            Controls.Add(pnlStep);
            // A step with no previous one gives null, and MoveToStep then keeps the current step.
            btnPrevious = AddButton("btnPrevious", "< Previous", 106, delegate { MoveToStep(_objCurrentStep.GetPreviousStepControl()); });
            // The step's NextClicked decides whether leaving it is allowed.
            btnNext = AddButton("btnNext", "Next >", 197, delegate { if (_objCurrentStep.NextClicked()) MoveToStep(_objCurrentStep.GetNextStepControl()); });
            btnFinish = AddButton("btnFinish", "Finish", 288, delegate { DialogResult = DialogResult.OK; });
            // Cancel closes only when the step's CancelControlHandler allows it. Setting
            // DialogResult closes the modal dialog.
            btnCancel = AddButton("btnCancel", "Cancel", 379, delegate { if (_objCurrentStep.CancelControlHandler()) DialogResult = DialogResult.Cancel; });

            // The buttons exist before the first step is built, because that step's constructor
            // already calls SetButtonEnable.
            MoveToStep(new StepOneControl(sWebServiceKey, objActivationInfo, this));
        }

        private Button AddButton(string sName, string sText, int iLeft, System.EventHandler evClick)
        {
            Button btnNew = new Button { Name = sName, Text = sText, Location = new Point(iLeft, 288), Size = new Size(85, 23) };
            btnNew.Click += evClick;
            Controls.Add(btnNew);
            return btnNew;
        }

        public void SetButtonEnable(bool bEnable, ButtonType enumButton)
        {
            switch (enumButton)
            {
                case ButtonType.FinishButton: btnFinish.Enabled = bEnable; break;
                case ButtonType.CancelButton: btnCancel.Enabled = bEnable; break;
                case ButtonType.NextButton: btnNext.Enabled = bEnable; break;
                case ButtonType.PreviousButton: btnPrevious.Enabled = bEnable; break;
            }
        }

        /// <summary>
        /// A null step (no step that way) leaves the current one.
        /// </summary>
        public void MoveToStep(StepMainControl objStep)
        {
            if (objStep == null) return;

            // The step is made current before StartupInterface runs, so the button handlers
            // already act on it.
            _objCurrentStep = objStep;
            objStep.Dock = DockStyle.Fill;
            pnlStep.Controls.Clear();
            pnlStep.Controls.Add(objStep);
            objStep.StartupInterface();
        }
    }
}
