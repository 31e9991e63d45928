/*
 * Rainwater surface kinds: one roof, three pavings and two lawn soils, implicitly numbered 0 to 5
 * in declaration order. Labels come from Resources keys. Because no values are explicit, inserting
 * an entry shifts every later number.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    public enum BRAVAFENSurfaceType
    {
		[LocalizableDescription("txtRWRoof", typeof(Resources))]
        ROOF,
		[LocalizableDescription("txtRWAsphaltPaving", typeof(Resources))]
        ASPHALT_PAVING,
		[LocalizableDescription("txtRWParallelepipedPaving", typeof(Resources))]
        PARALLELEPIPED_PAVING,
		[LocalizableDescription("txtRWConcretePaving", typeof(Resources))]
        CONCRETE_PAVING,
		[LocalizableDescription("txtRWSandySoilsLawn", typeof(Resources))]
        SANDY_SOILS_LAWN,
		[LocalizableDescription("txtRWClaySoilsLawn", typeof(Resources))]
        CLAY_SOILS_LAWN
    }
}
