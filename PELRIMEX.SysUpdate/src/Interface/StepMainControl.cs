using System;
using System.Windows.Forms;

namespace PELRIMEX.SysUpdate.Interface
{
    /// <summary>
    /// Base of the activation wizard steps: the data being activated, the service key, the wizard
    /// and the buttons it shows. Next raises OnNextClicked and then asks IsNextEventAllowed.
    /// </summary>
    public class StepMainControl : UserControl
    {
        private string _sWebServiceKey;
        private PELRIMEXActivationDataVO _objActivationInfo;
        private IDCIActivationParent _objParentWizard;

        protected event EventHandler OnNextClicked;

        internal StepMainControl(string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo, IDCIActivationParent objOwner)
        {
            _sWebServiceKey = sWebServiceKey;
            _objActivationInfo = objActivationInfo;
            _objParentWizard = objOwner;
        }

        internal StepMainControl()
        {
        }

        public PELRIMEXActivationDataVO ActivationInfo
        {
            get { return _objActivationInfo; }
        }

        public string WebServiceKey
        {
            get { return _sWebServiceKey; }
        }

        public IDCIActivationParent ParentWizard
        {
            get { return _objParentWizard; }
        }

        protected void SetButtonEnable(bool bEnable, ButtonType enumButton)
        {
            if (_objParentWizard != null)
            {
                _objParentWizard.SetButtonEnable(bEnable, enumButton);
            }
        }

        /// <summary>
        /// Called by the wizard on Next; true when the wizard may move to the next step.
        /// </summary>
        internal bool NextClicked()
        {
            if (OnNextClicked != null)
            {
                OnNextClicked(this, EventArgs.Empty);
            }
            return IsNextEventAllowed();
        }

        internal virtual StepMainControl GetNextStepControl()
        {
            return null;
        }

        internal virtual StepMainControl GetPreviousStepControl()
        {
            return null;
        }

        protected virtual bool IsNextEventAllowed()
        {
            return true;
        }

        /// <summary>
        /// Runs once the step is shown in the wizard.
        /// </summary>
        public virtual void StartupInterface()
        {
        }

        /// <summary>
        /// True lets the wizard close on Cancel.
        /// </summary>
        internal virtual bool CancelControlHandler()
        {
            return true;
        }
    }
}
