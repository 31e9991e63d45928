/*
 * Lists the document's rainwater outputs, loaded from BRAVAFENRainwaterService when constructed,
 * and offers commands to add, edit, remove and close. Add and Edit both go through RunWizard,
 * which shows the wizard modally, saves the whole list on confirmation and then swaps in a fresh
 * collection read from the service. Remove saves at once. Close only raises RequestClose for the
 * hosting window. Edit and Remove are enabled only while an output is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.MEP.Interface.Calculation.Rainwater;
using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel
{
    /// <summary>
    /// The document's rainwater outputs: Add and Edit open the wizard, and what it confirms is
    /// saved; the list is read again after each wizard, so a cancelled edit leaves nothing behind.
    /// </summary>
    public class RainwaterMainWindowVM : INotifyPropertyChanged
    {
        private ObservableCollection<BRAVAFENRainwaterOutput> _lstOutputs;
        private BRAVAFENRainwaterOutput _oOutputSelected;
        private ICommand _cmdAdd;
        private ICommand _cmdEdit;
        private ICommand _cmdRemove;
        private ICommand _cmdClose;

        public RainwaterMainWindowVM()
        {
            _lstOutputs = new ObservableCollection<BRAVAFENRainwaterOutput>(BRAVAFENRainwaterService.GetOutputs());
        }

        public event EventHandler RequestClose;
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<BRAVAFENRainwaterOutput> Outputs
        {
            get { return _lstOutputs; }
        }

        public BRAVAFENRainwaterOutput OutputSelected
        {
            get { return _oOutputSelected; }
            // No change notification is raised. The selection flows from the view into this
            // property, and the commands read it when they run.
            set { _oOutputSelected = value; }
        }

        public ICommand Add
        {
            // The command is created on first read and reused afterwards. Add hands the wizard a
            // new calculation and passes true, so a confirmed result is appended.
            get { return _cmdAdd ?? (_cmdAdd = new RelayCommand(() => RunWizard(new RainwaterWizardMainWindow(new BRAVAFENRainwaterCalc()), true))); }
        }

        public ICommand Edit
        {
            // Edit hands the wizard the selected object itself, so its changes land directly in
            // that list item, and passing false means nothing is appended.
            get { return _cmdEdit ?? (_cmdEdit = new RelayCommand(() => RunWizard(new RainwaterWizardMainWindow(OutputSelected), false), () => OutputSelected != null)); }
        }

        public ICommand Remove
        {
            get
            {
                return _cmdRemove ?? (_cmdRemove = new RelayCommand(() =>
                {
                    // Removes the selected item by reference, then saves a copy of the remaining
                    // list.
                    _lstOutputs.Remove(OutputSelected);
                    BRAVAFENRainwaterService.SaveOutputs(new List<BRAVAFENRainwaterOutput>(_lstOutputs));
                }, () => OutputSelected != null));
            }
        }

        public ICommand Close
        {
            get
            {
                return _cmdClose ?? (_cmdClose = new RelayCommand(() =>
                {
                    // Copying the handler to a local first means the null check and the call see
                    // the same delegate.
                    EventHandler handler = RequestClose;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }));
            }
        }

        private void RunWizard(RainwaterWizardMainWindow wnd, bool bAdd)
        {
            // ShowDialog returns a nullable bool. Only true counts as confirmation; false or null
            // skips the save.
            if (wnd.ShowDialog() == true)
            {
                if (bAdd)
                    _lstOutputs.Add(wnd.Result);
                BRAVAFENRainwaterService.SaveOutputs(new List<BRAVAFENRainwaterOutput>(_lstOutputs));
            }
            // A new collection object replaces the old one on every run, whether confirmed or not.
            // The notification below is therefore needed for the bindings to re-read Outputs.
            // OutputSelected is not reset here.
            _lstOutputs = new ObservableCollection<BRAVAFENRainwaterOutput>(BRAVAFENRainwaterService.GetOutputs());
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Outputs"));
        }
    }
}
