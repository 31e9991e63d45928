/*
 * Backs the rainwater wizard over one BRAVAFENRainwaterOutput. The ADD constructor wraps the given
 * calculation in a new output, and the EDIT constructor uses the given output itself. The pages
 * bind to RainwaterCalc and Name, which read and write that output directly. OK and Cancel set
 * RainwaterOutput and raise RequestClose for the window.
 */
using System;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel
{
    /// <summary>
    /// Rainwater wizard over a new calculation (ADD) or an existing output (EDIT), edited in
    /// place. OK, once the output has a name, sets RainwaterOutput and closes; Cancel closes with
    /// none.
    /// </summary>
    public class RainwaterWizardMainWindowVM
    {
        private readonly BRAVAFENRainwaterOutput _oEdited;
        private ICommand _cmdOK;
        private ICommand _cmdCancel;

        public RainwaterWizardMainWindowVM(BRAVAFENRainwaterCalc oRainwaterCalc)
        {
            RunMode = RainwaterRunMode.ADD;
            // Only Calc is set on the new output. Name keeps its default until the user fills it
            // in, and OK requires it.
            _oEdited = new BRAVAFENRainwaterOutput { Calc = oRainwaterCalc };
        }

        public RainwaterWizardMainWindowVM(BRAVAFENRainwaterOutput oRainwaterOutput)
        {
            RunMode = RainwaterRunMode.EDIT;
            // No copy is made, so edits go straight into the caller's object even if the wizard is
            // later cancelled.
            _oEdited = oRainwaterOutput;
        }

        public event EventHandler RequestClose;

        public RainwaterRunMode RunMode { get; private set; }

        public BRAVAFENRainwaterCalc RainwaterCalc
        {
            get { return _oEdited.Calc; }
        }

        public string Name
        {
            get { return _oEdited.Name; }
            set { _oEdited.Name = value; }
        }

        public BRAVAFENRainwaterOutput RainwaterOutput { get; private set; }

        public ICommand OK
        {
            // OK is enabled only while Name has a non-whitespace character. RainwaterOutput is set
            // before the close request so that the window can read it as it closes.
            get { return _cmdOK ?? (_cmdOK = new RelayCommand(() => { RainwaterOutput = _oEdited; OnRequestClose(); }, () => !string.IsNullOrWhiteSpace(Name))); }
        }

        public ICommand Cancel
        {
            // Clearing RainwaterOutput leaves the caller no result, but any edits already made to
            // the edited output stay in it.
            get { return _cmdCancel ?? (_cmdCancel = new RelayCommand(() => { RainwaterOutput = null; OnRequestClose(); })); }
        }

        private void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
