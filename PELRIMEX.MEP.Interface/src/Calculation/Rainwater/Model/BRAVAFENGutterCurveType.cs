/*
 * Gutter corner shapes, ANGLED_CORNER as 0 and ROUNDED_CORNER as 1, each labelled through a
 * localized Resources key.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    public enum BRAVAFENGutterCurveType
    {
		[LocalizableDescription("txtRWAngledCorner", typeof(Resources))]
        ANGLED_CORNER,
		[LocalizableDescription("txtRWRoundedCorner", typeof(Resources))]
        ROUNDED_CORNER
    }
}
