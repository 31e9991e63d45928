/*
 * First wizard step. It lets the user pick a direct or a proxy connection, seeds that choice from
 * the UseProxy flag of the current settings, writes it back on Next and decides which step
 * follows. The hosting ConnectionWizardScreen calls StartUI, then FillCurrentValues, and on Next
 * calls CheckBeforeMovingToNext, then LoadNewValues, then reads Next. The Next button is enabled
 * only while one radio button is checked.
 */
using System;
using System.Windows.Forms;

namespace JaldeFen.Windows.Proxy
{
    public partial class ConnectionTypeStepControl : ConnectionWizardStepControl
    {
        /// <summary>
        /// Next creates the follow-up steps on first use and then reuses them, so going back and
        /// forward again shows the same instance.
        /// </summary>
        private ConnectionWizardStepControl _objFinalStep;
        private ConnectionWizardStepControl _objProxySetupStep;

        public ConnectionTypeStepControl()
        {
            InitializeComponent();
        }

        private void UpdateButtons()
        {
            ((ConnectionWizardScreen)(ParentForm)).NextButtonEnabled = rdoDirectConnection.Checked || rdoProxyConnection.Checked;
        }

        /// <summary>
        /// Runs the base button setup, then hides Previous because nothing comes before this step.
        /// Next stays disabled until FillCurrentValues checks a choice.
        /// </summary>
        internal override void StartUI()
        {
            base.StartUI();
            ((ConnectionWizardScreen)(ParentForm)).PreviousButtonVisible = false;
            ((ConnectionWizardScreen)(ParentForm)).NextButtonEnabled = false;
        }

        internal override void FillCurrentValues(BRAVAFENInternetConnectionSettings objCurrentSettings)
        {
            // Exactly one radio button ends up checked, so UpdateButtons below turns Next back on
            // after StartUI disabled it.
            rdoDirectConnection.Checked = !objCurrentSettings.UseProxy;
            rdoProxyConnection.Checked = objCurrentSettings.UseProxy;

            UpdateButtons();
        }

        internal override void CheckBeforeMovingToNext()
        {
            // Only the direct choice is tested here. An exception from the test reaches
            // btnNext_Click, which then skips LoadNewValues and stays on this step.
            if (rdoDirectConnection.Checked)
            {
                BRAVAFENInternetConnectionManager.TestDirectConnection(((ConnectionWizardScreen)(ParentForm)).Logger);
            }
        }

        internal override void LoadNewValues(BRAVAFENInternetConnectionSettings objCurrentSettings)
        {
            objCurrentSettings.UseProxy = rdoProxyConnection.Checked;
            // For a direct connection the server value is cleared, so the earlier value is not
            // kept in the settings.
            if (objCurrentSettings.UseProxy == false)
            {
                objCurrentSettings.Server = String.Empty;
            }
        }

        internal override ConnectionWizardStepControl Previous
        {
            get { return null; }
        }

        internal override ConnectionWizardStepControl Next
        {
            get
            {
                // Example: if UseProxy was true at fill time, rdoProxyConnection is checked and
                // this returns the proxy settings step. If neither button is checked, it returns
                // null.
                if (rdoDirectConnection.Checked)
                {
                    if (_objFinalStep == null)
                    {
                        _objFinalStep = new DirectConnectionConfirmationStepControl(this);
                    }
                    return _objFinalStep;
                }
                else if (rdoProxyConnection.Checked)
                {
                    if (_objProxySetupStep == null)
                    {
                        _objProxySetupStep = new ProxyConnectionSettingsStepControl(this);
                    }

                    return _objProxySetupStep;
                }
                else
                {
                    return null;
                }
            }
        }

        private void rdoOption_CheckedChanged(object sender, EventArgs e)
        {

            UpdateButtons();
        }
    }
}
