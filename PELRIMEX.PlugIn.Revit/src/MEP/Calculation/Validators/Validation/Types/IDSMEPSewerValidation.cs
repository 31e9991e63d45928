/*
 * Groups the sewer checks: its constructor registers the UHC validation in the inherited validator
 * list, the only check it adds.
 */
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;


namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types
{
    class IDSMEPSewerValidation : IDSMEPValidator
    {
        // Constructor
        public IDSMEPSewerValidation()
        {
            // Add all validation in this list.
            _lstValidationResult.Add(new IDSMEPSewerUHCValidation());
        }
    }
}
