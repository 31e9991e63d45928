/*
 * Defines one shared numbering for every measurement unit. Each unit has an explicit int value
 * from 0x0000 to 0x000F and a resource key read through LocalizableDescription. FSRUnitsArea and
 * FSRUnitsDimension assign their members from these values, so a cast between those enums and
 * FSRUnits keeps the same unit. Changing a number here changes the subset enums too, and any
 * stored values would then map to a different unit.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model.FSR
{
    /// <summary>
    /// NONE is 0, so a default or uninitialised FSRUnits reads as no unit. The explicit numbers
    /// keep each value fixed even if members are reordered.
    /// </summary>
    public enum FSRUnits : int
    {
        [LocalizableDescription("uniNone",              typeof(Resources))]
        NONE            = 0x0000,

        [LocalizableDescription("uniMilimeter",         typeof(Resources))]
        MILIMETER       = 0x0001,

        [LocalizableDescription("uniCentimeter",        typeof(Resources))]
        CENTIMETER      = 0x0002,

        [LocalizableDescription("uniMeter",             typeof(Resources))]
        METER           = 0x0003,

        [LocalizableDescription("uniSquareMeter",       typeof(Resources))]
        SQUARE_METER    = 0x0004,

        [LocalizableDescription("uniCubicMeter",        typeof(Resources))]
        CUBIC_METER     = 0x0005,

        [LocalizableDescription("uniKilometer",         typeof(Resources))]
        KILOMETER       = 0x0006,

        [LocalizableDescription("uniInch",              typeof(Resources))]
        INCH            = 0x0007,

        [LocalizableDescription("uniSquareInch",        typeof(Resources))]
        SQUARE_INCH     = 0x0008,

        [LocalizableDescription("uniCubicInch",         typeof(Resources))]
        CUBIC_INCH      = 0x0009,

        [LocalizableDescription("uniFoot",              typeof(Resources))]
        FOOT            = 0x000A,

        [LocalizableDescription("uniSquareFoot",        typeof(Resources))]
        SQUARE_FOOT     = 0x000B,

        [LocalizableDescription("uniCubicFoot",         typeof(Resources))]
        CUBIC_FOOT      = 0x000C,

        [LocalizableDescription("uniMile",              typeof(Resources))]
        MILE            = 0x000D,

        [LocalizableDescription("uniDegre",             typeof(Resources))]
        DEGREE          = 0x000E,

        [LocalizableDescription("uniPercent",           typeof(Resources))]
        PERCENT         = 0x000F,

    };
}
