/*
 * Classifies a validation outcome as null, success, error or warning, with the implicit values 0
 * through 3 in declaration order.
 */
namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation
{
    /// <summary>
    /// Possible Validation Results Types.
    /// </summary>
    public enum ResultType
    {
        kMEPValidationResultNull,
        kMEPValidationResultSuccess,
        kMEPValidationResultError,
        kMEPValidationResultWarning
    };
}
