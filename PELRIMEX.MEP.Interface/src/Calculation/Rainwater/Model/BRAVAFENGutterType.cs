/*
 * Gutter shapes, RECTANGULAR as 0 and SEMICIRCULAR as 1, each labelled through a localized
 * Resources key.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    public enum BRAVAFENGutterType
    {
		[LocalizableDescription("txtRWRectangular", typeof(Resources))]
        RECTANGULAR,
		[LocalizableDescription("txtRWSemicircular", typeof(Resources))]
        SEMICIRCULAR
    }
}
