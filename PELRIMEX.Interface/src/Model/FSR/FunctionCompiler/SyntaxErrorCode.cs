/*
 * Enumerates the syntax errors a function expression check can report. Each error carries a
 * resource key and resource type for its text. NULL is the zero default and stands for the absence
 * of an error code.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    public enum SyntaxErrorCode
    {
        /// <summary>
        /// NULL is pinned to 0. The members after it take implicit values 1, 2, 3 in declaration
        /// order. Inserting or reordering a member therefore renumbers every member that follows
        /// it.
        /// </summary>
        [LocalizableDescription("", typeof(Resources))]
        NULL = 0,

        [LocalizableDescription("eSECErrorStartupExpected", typeof(Resources))]
        ERROR_STARTUP_EXPECTED,

        [LocalizableDescription("eSECInvalidParenthesisClosing", typeof(Resources))]
        INVALID_PARENTHESIS_CLOSING,

        [LocalizableDescription("eSECInvalidAfterNumberValue", typeof(Resources))]
        INVALID_AFTER_NUMBER_VALUE,

        [LocalizableDescription("eSECAfterLowPriorityOperationError", typeof(Resources))]
        AFTER_LOW_PRIORITY_OPERATION_ERROR,

        [LocalizableDescription("eSECAfterHighPriorityOperationError", typeof(Resources))]
        AFTER_HIGH_PRIORITY_OPERATION_ERROR,

        [LocalizableDescription("eSECErrorAfterParenthesisOpening", typeof(Resources))]
        ERROR_AFTER_PARENTHESIS_OPENING,

        [LocalizableDescription("eSECErrorAfterParenthesisClosing", typeof(Resources))]
        ERROR_AFTER_PARENTHESIS_CLOSING,

        [LocalizableDescription("eSECParenthesisClosginMissing", typeof(Resources))]
        PARENTHESIS_CLOSING_MISSING,

        [LocalizableDescription("eSECErrorFlaggingNumber", typeof(Resources))]
        ERROR_FLAGGING_NUMBER,

        [LocalizableDescription("eSECGeneralStatusError", typeof(Resources))]
        GENERAL_STATUS_ERROR,

        [LocalizableDescription("eSECUnexpectedTermination", typeof(Resources))]
        UNEXPECTED_TERMINATION
    }
}
