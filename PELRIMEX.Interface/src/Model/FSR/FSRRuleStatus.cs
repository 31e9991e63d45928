/*
 * Holds a rule check's outcome, with NONE as the zero default.
 */
namespace PELRIMEX.Interface.Model.FSR
{
    public enum FSRRuleStatus
    {
        NONE,
        ATTENDED,
        NOT_ATTENDED
    }
}
