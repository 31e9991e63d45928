/*
 * Runs the sewage-disposal wizard as a WPF window. The constructor wraps the given calculation in
 * a wizard view model, makes it the binding source and listens for its close request. Callers read
 * the finished calculation through Result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal
{
    /// <summary>
    /// 化粪池向导 Interaction logic for OFCSDWizardMainWindow.xaml
    /// </summary>
    public partial class OFCDOSWizardMainWindow : Window
    {
        private readonly ViewModel.OFCSDWizardMainWindowVM _objOFCDOSWizardMainWindowVM;

        public OFCDOSWizardMainWindow(Calculation.SewageDisposal.Model.SewageDisposalCalc objCalc)
        {
            InitializeComponent();

            _objOFCDOSWizardMainWindowVM = new ViewModel.OFCSDWizardMainWindowVM(objCalc);
            this.DataContext = _objOFCDOSWizardMainWindowVM;
            _objOFCDOSWizardMainWindowVM.RequestClose += this.OnViewModelRequestClose;
        }

        ~OFCDOSWizardMainWindow()
        {
            _objOFCDOSWizardMainWindowVM.RequestClose -= this.OnViewModelRequestClose;
        }

        public Calculation.SewageDisposal.Model.SewageDisposalCalc Result
        {
            get { return _objOFCDOSWizardMainWindowVM.SewageDisposalCalc; }
        }

        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            // Setting DialogResult ends a ShowDialog call; it is true only when the view model
            // still holds a calculation.
            this.DialogResult = Result != null;
        }
    }
}
