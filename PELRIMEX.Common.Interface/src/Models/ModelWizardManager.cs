/*
 * Drives a wizard made of ordered steps, a selected index and a Grid that shows the page of the
 * selected step. The constructor links each step back to the manager and flags the last one, so
 * the step list must not be empty, since Last() throws on an empty sequence. Selecting a step by
 * index or by step updates every step's IsSelected flag, swaps the page in the Grid and raises
 * notifications. ModelWizardStep.IsSelected calls back into SelectedStep. This mutual calling ends
 * because that setter returns when the value is unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelWizardManager : NotifyPropertyChangedBase
    {
        #region private attributes

        private ObservableCollection<ModelWizardStep> _lstSteps;
        private string _sTitle;
        private string _sDescription;
        private bool   _bSelectStepOnlyByButtons;
        /// <summary>
        /// Starts at 0, so SelectedStep is the first step from the start. No IsSelected flag or
        /// page is set, though, until SelectedStepIndex is first assigned.
        /// </summary>
        private int    _iSelectedStepIndex;
        private Grid   _gridPage;
        private string _sLastStepBottomName;

        #endregion
        public ModelWizardManager(string sTitle, string sDescription, ObservableCollection<ModelWizardStep> lstSteps)
        {
            _sTitle      = sTitle;
            _sDescription = sDescription;
            _lstSteps     = lstSteps;

            foreach (ModelWizardStep step in _lstSteps)
            {
                step.MgdWizardParent = this;
            }

            _lstSteps.Last().IsLastStep = true;

            _bSelectStepOnlyByButtons = false;

            _gridPage = new Grid();

            _sLastStepBottomName = "Finish";
        }

        #region properties

        public string Title
        {
            get { return _sTitle; }
            set
            {
                _sTitle = value;
                FirePropertyChanged("Title");
            }
        }

        public string Description
        {
            get
            {
                return _sDescription;
            }
            set
            {
                _sDescription = value;
                FirePropertyChanged("Description");
            }
        }

        public ObservableCollection<ModelWizardStep> Steps
        {
            get { return _lstSteps; }
            // Assigning a new list does not link its steps to this manager, does not flag its last
            // step and raises no notification.
            set { _lstSteps = value; }
        }

        public bool SelectStepOnlyByButtons
        {
            get { return _bSelectStepOnlyByButtons; }
            set
            {
                _bSelectStepOnlyByButtons = value;
                FirePropertyChanged("SelectStepOnlyByButtons");
            }
        }

        public int SelectedStepIndex
        {
            get { return _iSelectedStepIndex; }
            // There is no range check; an index outside the list makes the SelectedStep getter
            // throw ArgumentOutOfRangeException.
            set
            {
                _iSelectedStepIndex = value;
                // select only the current step
                foreach (ModelWizardStep step in _lstSteps)
                {
                    // Setting a step's IsSelected to true re-enters SelectedStep and this setter
                    // with the same index. The nested pass finds that step already selected and
                    // stops there, so when a step is newly selected, the page swap and the
                    // notifications run twice.
                    if (SelectedStep == step)
                    {
                        step.IsSelected = true;
                    }
                    else
                    {
                        step.IsSelected = false;
                    }
                }

                // actualize the page of the manager
                GridPage.Children.Clear();
                // The Grid is cleared first, because a WPF element can belong to only one parent
                // panel at a time.
                GridPage.Children.Add(SelectedStep.UserCPage);

                FirePropertyChanged("SelectedStepIndex");
                FirePropertyChanged("SelectedStep");
                FirePropertyChanged("LastStepIsSelected");
            }
        }
        public ModelWizardStep SelectedStep
        {
            get { return _lstSteps[_iSelectedStepIndex]; }
            set
            {
                // A step that is not in the list is ignored, and the selection stays as it was.
                if (_lstSteps.Contains(value))
                {
                    SelectedStepIndex = _lstSteps.IndexOf(value);
                }
            }
        }

        public bool LastStepIsSelected
        {
            // For example, with 4 steps, index 3 gives true.
            get {return _iSelectedStepIndex == _lstSteps.Count-1; }
        }

        /// <summary>
        /// Replacing the Grid raises no notification, so bindings to the old Grid are not
        /// refreshed.
        /// </summary>
        public Grid GridPage
        {
            get { return _gridPage; }
            set { _gridPage = value; }
        }

        public string LastStepBottomName
        {
            get { return _sLastStepBottomName; }
            set 
            {
                _sLastStepBottomName = value;
                FirePropertyChanged("LastStepBottomName");
            }
        }
        #endregion

    }
}
