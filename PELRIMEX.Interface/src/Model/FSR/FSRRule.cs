/*
 * Defines the comparison rules that a condition can apply to a value. Each member carries a
 * resource key and resource type through LocalizableDescription. NONE comes first and so takes the
 * value 0, which is the enum's default. The other members follow in declaration order.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;

namespace PELRIMEX.Interface.Model.FSR
{
    public enum FSRRule
    {
        [LocalizableDescription("rulNone", typeof(PELRIMEX.Interface.Properties.Resources))]
        NONE,
        [LocalizableDescription("rulEqual", typeof(PELRIMEX.Interface.Properties.Resources))]
        EQUAL,
        [LocalizableDescription("rulMajor", typeof(PELRIMEX.Interface.Properties.Resources))]
        MAJOR,
        [LocalizableDescription("rulMajorOrEqual", typeof(PELRIMEX.Interface.Properties.Resources))]
        MAJOR_OR_EQUAL,
        [LocalizableDescription("rulMinor", typeof(PELRIMEX.Interface.Properties.Resources))]
        MINOR,
        [LocalizableDescription("rulMinorOrEqual", typeof(PELRIMEX.Interface.Properties.Resources))]
        MINOR_OR_EQUAL,
    }
}
