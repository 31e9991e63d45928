using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// First step: the product, its serial number and request code. Next asks for the serial
    /// number when there is none, otherwise it activates.
    /// </summary>
    public class StepOneControl : StepMainControl
    {
        private Label lblStatus;
        private Label lblInfo;

        internal StepOneControl(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo, IDCIActivationParent objOwner)
            : base(sWebServiceKey, objActivationInfo, objOwner)
        {
            lblStatus = new Label { Name = "lblStatus", Location = new Point(12, 12), Size = new Size(440, 20), Font = new Font(Font, FontStyle.Bold), Text = "Activate " + objActivationInfo.ProductVersion };
            lblInfo = new Label { Name = "lblInfo", Location = new Point(12, 44), Size = new Size(440, 200) };
            // An empty serial number is shown as "(none)".
            lblInfo.Text = String.Format("{0} is not activated.\r\n\r\nSerial number: {1}\r\nRequest code: {2}\r\n\r\nClick Next to activate it.",
                objActivationInfo.ProductVersionFormatted, objActivationInfo.SerialNumber.Length > 0 ? objActivationInfo.SerialNumber : "(none)", objActivationInfo.GeneratedRequestCode);
            Controls.Add(lblStatus);
            Controls.Add(lblInfo);
            BackColor = SystemColors.Window;

            // The first step has no way back and nothing to finish, so only Next and Cancel are
            // enabled.
            SetButtonEnable(false, ButtonType.FinishButton);
            SetButtonEnable(true, ButtonType.CancelButton);
            SetButtonEnable(true, ButtonType.NextButton);
            SetButtonEnable(false, ButtonType.PreviousButton);
        }

        internal override StepMainControl GetNextStepControl()
        {
            // A blank serial number, or one equal to PELRIMEXUpdateManager.CONST_S_EMPTY_SERIAL,
            // counts as missing and leads to the step that asks for it. Otherwise Next goes
            // straight to activation.
            if (ActivationInfo.SerialNumber.Trim().Length == 0 || ActivationInfo.SerialNumber == PELRIMEXUpdateManager.CONST_S_EMPTY_SERIAL)
            {
                return new StepMissingSerialNumber(WebServiceKey, ActivationInfo, ParentWizard);
            }
            return new StepTwoActivateControl(WebServiceKey, ActivationInfo, ParentWizard, true);
        }
    }
}
