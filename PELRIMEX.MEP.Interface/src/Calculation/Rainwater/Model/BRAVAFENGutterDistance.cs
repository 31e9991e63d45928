/*
 * Three gutter distance bands, implicitly numbered 0 to 2 and ordered from under 2 m to over 4 m,
 * with localized labels.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    public enum BRAVAFENGutterDistance
    {
		[LocalizableDescription("txtRWLessThan2M", typeof(Resources))]
        LESS_THAN_2M,
		[LocalizableDescription("txtRWBetween2And4M", typeof(Resources))]
        BETWEEN_2_AND_4M,
		[LocalizableDescription("txtRWMoreThan4M", typeof(Resources))]
        MORE_THAN_4M
    }
}
