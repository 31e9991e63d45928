/*
 * Hot-water validator whose composite Validate runs just one child, a pressure validation, added
 * in the constructor.
 */
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types
{
    public class IDSMEPHotWaterValidation : IDSMEPValidator
    {
        #region Constructors

        public IDSMEPHotWaterValidation()
        {
            _lstValidationResult.Add(new IDSMEPPressureValidation());
        }

        #endregion
    }
}
