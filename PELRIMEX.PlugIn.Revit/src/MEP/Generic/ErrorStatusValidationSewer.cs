/*
 * Bit flags for sewer validation errors: kNoError is 0, and the others are distinct bits that can
 * be combined with bitwise OR.
 */
namespace PELRIMEX.PlugIn.Revit.MEP.Generic
{
    public enum ErrorStatusValidationSewer
    {
        kNoError,
        kBranchError = 0x01,
        kFallError = 0x02,
        kCollectorError = 0x04
    }
}
