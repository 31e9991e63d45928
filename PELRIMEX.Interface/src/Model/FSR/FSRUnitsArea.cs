/*
 * Limits unit choice to the three area units. Each value equals its FSRUnits counterpart, so
 * casting to FSRUnits and back keeps the unit.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model.FSR
{
    public enum FSRUnitsArea
    {
        [LocalizableDescription("uniSquareMeter", typeof(Resources))]
        SQUARE_METER = FSRUnits.SQUARE_METER,

        [LocalizableDescription("uniSquareInch", typeof(Resources))]
        SQUARE_INCH = FSRUnits.SQUARE_INCH,

        [LocalizableDescription("uniSquareFoot", typeof(Resources))]
        SQUARE_FOOT = FSRUnits.SQUARE_FOOT
    }
}
