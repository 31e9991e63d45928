/*
 * Cold-water validator whose composite Validate runs just one child, a pressure validation, added
 * in the constructor.
 */
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types
{
    public class IDSMEPColdWaterValidation : IDSMEPValidator
    {
        #region Constructors

        public IDSMEPColdWaterValidation()
        {
            _lstValidationResult.Add(new IDSMEPPressureValidation());
        }
        #endregion
    }
}
