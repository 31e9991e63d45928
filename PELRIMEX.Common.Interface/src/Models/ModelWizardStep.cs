/*
 * Models one wizard page: its name, selection and last-step flags, a link back to its manager, and
 * the page control, which is an empty UserControl until replaced. Selecting a step hands the
 * choice to the manager, which clears every other step. MgdWizardParent must be set first, which
 * the manager's constructor does.
 */
using System.Windows.Controls;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelWizardStep : NotifyPropertyChangedBase
    {
        #region private attributes

        private string _sName;
        private bool   _bIsSelected;
        private bool   _bIsLastStep;
        private ModelWizardManager _mgdWizardParent;
        private UserControl _userCPage;

        #endregion
        public ModelWizardStep(string sName)
        {
            _sName = sName;
            _bIsSelected = false;
            _bIsLastStep = false;
            _userCPage = new UserControl();
        }


        #region getters and setters

        public string Name
        {
            get { return _sName; }
            set
            {
                _sName = value;
                FirePropertyChanged("Name");
            }
        }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            // The early return on an unchanged value is what ends the mutual calls with the
            // manager. Setting false only clears this flag and leaves the manager's index as it
            // was.
            set
            {
                if (_bIsSelected == value)
                {
                    return;
                }

                _bIsSelected = value;
                FirePropertyChanged("IsSelected");

                if(value)
                {
                    _mgdWizardParent.SelectedStep = this;               
                }
            }
        }

        public bool IsLastStep
        {
            get { return _bIsLastStep; }
            // The manager sets this only on the last step, at construction, and no notification is
            // raised.
            set { _bIsLastStep = value; }
        }

        public ModelWizardManager MgdWizardParent
        {
            get { return _mgdWizardParent; }
            set { _mgdWizardParent = value; }
        }

        public UserControl UserCPage
        {
            get { return _userCPage; }
            set { _userCPage = value; }
        }
        #endregion

    }
}
