/*
 * Wizard window that displays a ModelWizardManager and moves between its steps. Assigning
 * MgsWizard, which both constructors do, binds the main grid to the manager, hands it the grid
 * that hosts the pages and selects the first step. Back and Next change the manager's
 * SelectedStepIndex by one, and Next stops at the last step. The buttons and progress bar are
 * exposed so outside code can drive them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Dialogs
{
    /// <summary>
    /// Interaction logic for WindowWizard.xaml
    /// </summary>
    public partial class WindowWizard : Window
    {
        private PELRIMEX.Common.Interface.Models.ModelWizardManager _mgsWizard;
        private WzdStatus _enStatus;

        /// <summary>
        /// Uses a manager built elsewhere.
        /// </summary>
        public WindowWizard(ModelWizardManager mgsWizard)
        {
            InitializeComponent();

            MgsWizard = mgsWizard;
        }

        /// <summary>
        /// Builds a new manager from a title, description and steps.
        /// </summary>
        public WindowWizard(String sTitle, String sDescription, ObservableCollection<ModelWizardStep> lstSteps)
        {
            InitializeComponent();

            MgsWizard = new ModelWizardManager(sTitle, sDescription, lstSteps);
        }

        #region Events

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            MgsWizard.SelectedStepIndex = MgsWizard.SelectedStepIndex - 1;
        }

        public void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // On the last step Next does nothing, so the index never goes past the final step.
            if (!_mgsWizard.LastStepIsSelected)
            {
                MgsWizard.SelectedStepIndex = MgsWizard.SelectedStepIndex + 1;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Properties

        public ModelWizardManager MgsWizard
        {
            get
            {
                return _mgsWizard;
            }
            // Order matters: the grid is bound and GridPage handed over before the first step is
            // selected. With no steps, nothing is selected.
            set
            {
                _mgsWizard = value;

                //Fire this to notify the view, at the switch of the model, that main grid assignments have changed
                GridMain.DataContext = _mgsWizard;

                //Set the default grid for the pages
                _mgsWizard.GridPage = GridPage;

                //Set the first step as selected on the wizard
                if (_mgsWizard.Steps.Count > 0)
                {
                    _mgsWizard.Steps[0].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Passed straight to the manager, so it can only be used once MgsWizard is set.
        /// </summary>
        public bool SelectStepOnlyByButtons
        {
            get
            {
                return _mgsWizard.SelectStepOnlyByButtons;
            }
            set
            {
                _mgsWizard.SelectStepOnlyByButtons = value;
            }
        }

        /// <summary>
        /// Stored only; nothing in this window reads it.
        /// </summary>
        internal WzdStatus Status
        {
            get
            {
                return _enStatus;
            }
            set
            {
                _enStatus = value;
            }
        }

        /// <summary>
        /// These properties expose controls named in the XAML.
        /// </summary>
        public Button btBack
        {
            get
            {
                return this.btnBack;
            }
        }

        public Button btNext
        {
            get
            {
                return this.btnNext;
            }
        }

        public Button btClose
        {
            get
            {
                return this.btnClose;
            }
        }

        public ProgressBar pbMain
        {
            get
            {
                return this.progBarMain;
            }
        }

        #endregion
    }
}
