/*
 * Vertical conductor edge models, implicitly FUNNEL as 0 and ALIVE as 1, with labels taken from
 * Resources keys.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    public enum BRAVAFENConductorVerticalEdgeModel
    {
		[LocalizableDescription("txtRWFunnelOutput", typeof(Resources))]
        FUNNEL,
		[LocalizableDescription("txtRWAliveEdge", typeof(Resources))]
        ALIVE
    }
}
