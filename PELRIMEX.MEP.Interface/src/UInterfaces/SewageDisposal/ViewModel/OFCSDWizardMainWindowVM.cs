/*
 * Backs the sewage disposal wizard over one SewageDisposalCalc, which it shares with the
 * complementary treatment page's view model created in the constructor. Finish and Cancel both
 * raise RequestClose. The hosting window learns the outcome by reading SewageDisposalCalc
 * afterwards.
 */
using System;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal.ViewModel
{
    /// <summary>
    /// Sewage disposal wizard: the pages edit SewageDisposalCalc in place; Finish closes keeping
    /// it, Cancel closes with no result (SewageDisposalCalc null).
    /// </summary>
    public class OFCSDWizardMainWindowVM
    {
        private SewageDisposalCalc _objCalc;
        private readonly SewageDisposalComplementaryTreatmentVM _objComplementaryTreatment;
        private ICommand _cmdFinish;
        private ICommand _cmdCancel;

        public OFCSDWizardMainWindowVM(SewageDisposalCalc objCalc)
        {
            _objCalc = objCalc;
            // Both view models hold the same calculation object, so the treatment page's edits
            // show up here.
            _objComplementaryTreatment = new SewageDisposalComplementaryTreatmentVM(objCalc);
        }

        public event EventHandler RequestClose;

        public SewageDisposalCalc SewageDisposalCalc
        {
            get { return _objCalc; }
        }

        public SewageDisposalComplementaryTreatmentVM ComplementaryTreatment
        {
            get { return _objComplementaryTreatment; }
        }

        public ICommand Finish
        {
            // Finish is enabled only while the complementary treatment view model's CheckMessage
            // returns true.
            get { return _cmdFinish ?? (_cmdFinish = new RelayCommand(() => OnRequestClose(), () => _objComplementaryTreatment.CheckMessage())); }
        }

        public ICommand Cancel
        {
            // Only this view model's reference is cleared. The treatment view model keeps its own
            // reference, and edits already made to the object remain.
            get { return _cmdCancel ?? (_cmdCancel = new RelayCommand(() => { _objCalc = null; OnRequestClose(); })); }
        }

        private void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
