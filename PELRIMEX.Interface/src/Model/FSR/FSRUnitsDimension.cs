/*
 * Limits unit choice to the seven length units. Each member copies its FSRUnits number, so
 * (FSRUnits)FSRUnitsDimension.METER gives FSRUnits.METER.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;
namespace PELRIMEX.Interface.Model.FSR
{
    /// <summary>
    /// The enum has no zero member. Its default value is therefore not a named unit, and casting an
    /// FSRUnits area unit to it gives an unnamed value.
    /// </summary>
    public enum FSRUnitsDimension
    {
        [LocalizableDescription("uniMilimeter", typeof(Resources))]
        MILIMETER = FSRUnits.MILIMETER,

        [LocalizableDescription("uniCentimeter", typeof(Resources))]
        CENTIMETER = FSRUnits.CENTIMETER,

        [LocalizableDescription("uniMeter", typeof(Resources))]
        METER = FSRUnits.METER,

        [LocalizableDescription("uniKilometer", typeof(Resources))]
        KILOMETER = FSRUnits.KILOMETER,

        [LocalizableDescription("uniInch", typeof(Resources))]
        INCH = FSRUnits.INCH,

        [LocalizableDescription("uniFoot", typeof(Resources))]
        FOOT = FSRUnits.FOOT,

        [LocalizableDescription("uniMile", typeof(Resources))]
        MILE = FSRUnits.MILE
    }
}
