/*
 * Last step of the proxy path. It shows a confirmation text and turns the Finish button into Save,
 * so that Finish writes the shared settings and closes the wizard. It has no Next step, and
 * Previous returns the step that was passed to its constructor, or null when the parameterless
 * constructor was used.
 */
using System.Windows.Forms;

namespace JaldeFen.Windows.Proxy
{
    public partial class ProxyConnectionConfirmationStepControl : ConnectionWizardStepControl
    {
        private ConnectionWizardStepControl _objPreviousStep;

        public ProxyConnectionConfirmationStepControl()
        {
            InitializeComponent();
        }

        public ProxyConnectionConfirmationStepControl(ConnectionWizardStepControl objPreviousStep)
        {
            InitializeComponent();
            _objPreviousStep = objPreviousStep;
        }

        /// <summary>
        /// Repeats the base button setup, but switches Finish to the save strategy instead of
        /// Cancel.
        /// </summary>
        internal override void StartUI()
        {
            ((ConnectionWizardScreen)(ParentForm)).PreviousButtonEnabled = true;
            ((ConnectionWizardScreen)(ParentForm)).PreviousButtonVisible = true;
            ((ConnectionWizardScreen)(ParentForm)).NextButtonEnabled = false;
            ((ConnectionWizardScreen)(ParentForm)).FinishButtonEnabled = true;
            ((ConnectionWizardScreen)(ParentForm)).ChangeFinishToSave();
        }

        internal override void FillCurrentValues(BRAVAFENInternetConnectionSettings objCurrentSettings)
        {

        }

        internal override ConnectionWizardStepControl Previous
        {
            get { return _objPreviousStep; }
        }
    }
}
