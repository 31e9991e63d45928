/*
 * Base class for wizard steps. Its defaults name no neighbouring steps, do no checking and neither
 * read nor write the shared settings; only StartUI does work, setting up the wizard's buttons.
 */
using System.Windows.Forms;

namespace JaldeFen.Windows.Proxy
{
    public class ConnectionWizardStepControl : UserControl
    {
        internal virtual ConnectionWizardStepControl Previous
        {
            get { return null; }
        }
        internal virtual ConnectionWizardStepControl Next
        {
            get { return null; }
        }
        /// <summary>
        /// Default button state for a step: Previous shown and enabled, Next disabled, Finish
        /// enabled and acting as Cancel. The control must already be inside a
        /// ConnectionWizardScreen.
        /// </summary>
        internal virtual void StartUI()
        {
            ((ConnectionWizardScreen)(ParentForm)).PreviousButtonEnabled = true;
            ((ConnectionWizardScreen)(ParentForm)).PreviousButtonVisible = true;
            ((ConnectionWizardScreen)(ParentForm)).NextButtonEnabled = false;
            ((ConnectionWizardScreen)(ParentForm)).FinishButtonEnabled = true;
            ((ConnectionWizardScreen)(ParentForm)).ChangeFinishToCancel();
        }

        internal virtual void CheckBeforeMovingToNext() { }

        internal virtual void FillCurrentValues(BRAVAFENInternetConnectionSettings objCurrentSettings) { }

        internal virtual void LoadNewValues(BRAVAFENInternetConnectionSettings objCurrentSettings) { }
    }
}
