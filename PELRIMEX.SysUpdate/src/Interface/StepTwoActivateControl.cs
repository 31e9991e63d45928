using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// Sends the serial number and request code to the activation service (at once, or on Next
    /// when coming back from an error) and shows its answer in StepErrorControl. When the
    /// internet cannot be reached the connection wizard is offered first.
    /// </summary>
    public class StepTwoActivateControl : StepMainControl
    {
        private bool _bActivateNow;
        private string _sConnectionMessage;

        internal StepTwoActivateControl(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo, IDCIActivationParent objOwner, bool bActivateNow)
            : base(sWebServiceKey, objActivationInfo, objOwner)
        {
            _bActivateNow = bActivateNow;
            Controls.Add(new Label { Name = "lblInfo", Location = new Point(12, 12), Size = new Size(440, 200), Text = String.Format("Serial number: {0}\r\nRequest code: {1}\r\n\r\nClick Next to send the activation request.", objActivationInfo.SerialNumber, objActivationInfo.GeneratedRequestCode) });
            BackColor = SystemColors.Window;

            SetButtonEnable(false, ButtonType.FinishButton);
            SetButtonEnable(true, ButtonType.CancelButton);
            SetButtonEnable(true, ButtonType.NextButton);
            SetButtonEnable(true, ButtonType.PreviousButton);
            OnNextClicked += new EventHandler(StepTwoActivateControl_OnNextClicked);
        }

        private void StepTwoActivateControl_OnNextClicked(object sender, EventArgs e)
        {
            _sConnectionMessage = String.Empty;
            if (!PELRIMEXActivatorConnectionManagement.IsConnectionOnline() && PELRIMEXActivatorConnectionManagement.TryCheckConnection(this) != DialogResult.OK)
            {
                _sConnectionMessage = "-1";
                return;
            }
            ActivationInfo.Result.ActivateStatus = (PELRIMEXActivateStatus)ActivationServer.ActivationService.Activate(
                WebServiceKey, ActivationInfo.ProductSeed, ActivationInfo.SerialNumber, ActivationInfo.GeneratedRequestCode);
        }

        public override void StartupInterface()
        {
            if (_bActivateNow && NextClicked())
            {
                ParentWizard.MoveToStep(GetNextStepControl());
            }
        }

        /// <summary>
        /// Every answer of the service is a refusal, shown with its code.
        /// </summary>
        internal override StepMainControl GetNextStepControl()
        {
            return new StepErrorControl(WebServiceKey, ActivationInfo, ParentWizard, _sConnectionMessage);
        }

        internal override StepMainControl GetPreviousStepControl()
        {
            return new StepMissingSerialNumber(WebServiceKey, ActivationInfo, ParentWizard);
        }
    }
}
