using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    /// <summary>
    /// Each word type is a distinct bit, so several types can be combined into one mask of expected
    /// next words. Adding a type needs the next free bit, 0x4000.
    /// </summary>
    public enum FunctionWordType
    {
        [LocalizableDescription("eFunctionWordTypeNone", typeof(Resources))]
        NONE                    = 0,

        /// <summary>
        /// '+' (low priority operation)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeOperatorSum", typeof(Resources))]
        OPERATOR_SUM            = 0x00000001,

        /// <summary>
        /// '-' (low priority operation)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeOperatorSubtraction", typeof(Resources))]
        OPERATOR_SUBTRACTION    = 0x00000002,

        /// <summary>
        /// '*' (high priority operation)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeOperatorMultiplication", typeof(Resources))]
        OPERATOR_MULTIPLICATION = 0x00000004,

        /// <summary>
        /// '/' (high priority operation)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeOperatorDivision", typeof(Resources))]
        OPERATOR_DIVISION       = 0x00000008,

        /// <summary>
        /// "(" open priority parenthesis
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeOpenParenthesis", typeof(Resources))]
        OPEN_PARENTHESIS        = 0x00000010,

        /// <summary>
        /// ")" close priority parenthesis
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeCloseParenthesis", typeof(Resources))]
        CLOSE_PARENTHESIS       = 0x00000020,

        /// <summary>
        /// Example: 11010. It stands for the value of the option 11010 for the current project;
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeProjectValue", typeof(Resources))]
        PROJECT_VALUE           = 0x00000040,

        /// <summary>
        /// Example: @1022. It's the value of the option 1022 for the current product package;
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeValue", typeof(Resources))]
        VALUE                   = 0x00000080,

        /// <summary>
        /// [project_value.option_select.index.order.group.gui.{8}]
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeGUIDProjectValue", typeof(Resources))]
        GUID_PROJECT_VALUE      = 0x00000100,

        /// <summary>
        /// [value.option_select.index.order.group.gui.{8}]
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeGUIDValue", typeof(Resources))]
        GUID_VALUE              = 0x00000200,

        /// <summary>
        /// A number. Example: "33.33":
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeDouble", typeof(Resources))]
        DOUBLE                  = 0x00000400,

        /// <summary>
        /// [{..}] - StackReference
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeStackReference", typeof(Resources))]
        STACK_REFERENCE         = 0x00000800,

        /// <summary>
        /// V1 or PV1 as the user types it (CompilerContextManager.TranslateToContext)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeParameterModel", typeof(Resources))]
        PARAMETER_MODEL         = 0x00001000,

        /// <summary>
        /// V{guid} or PV{guid} as it is stored (CompilerContextManager.TranslateFromContext)
        /// </summary>
        [LocalizableDescription("eFunctionWordTypeParameterModelRef", typeof(Resources))]
        PARAMETER_MODEL_REF     = 0x00002000,
    }
}
