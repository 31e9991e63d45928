/*
 * Pipe material kinds for the hydraulic pump model, explicitly numbered 0 to 8 and grouped by base
 * material: three welded steel entries, one concrete, four cast iron conditions and plastic. Each
 * value's display label is tied through LocalizableDescription to a string key in the project
 * Resources class, so renaming a key there breaks that label.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model
{
    public enum BRAVAFENMaterialType
    {
		[LocalizableDescription("txtHPWeldedSteelNew", typeof(Resources))]
        WELDED_STEEL_NEW = 0,
		[LocalizableDescription("txtHPWeldedSteelInUse", typeof(Resources))]
        WELDED_STEEL_IN_USE = 1,
		[LocalizableDescription("txtHPWeldedSteelWithSpecialCoating", typeof(Resources))]
        WELDED_STEEL_WITH_SPECIAL_COATING = 2,
		[LocalizableDescription("txtHPConcreteWithCommonFinishing", typeof(Resources))]
        CONCRETE_WITH_COMMON_FINISHING = 3,
		[LocalizableDescription("txtHPCastIronNew", typeof(Resources))]
        CAST_IRON_NEW = 4,
		[LocalizableDescription("txtHPCastIron15_20YearsUsed", typeof(Resources))]
        CAST_IRON_15_20_YEARS_USED = 5,
		[LocalizableDescription("txtHPCastIronUsed", typeof(Resources))]	
        CAST_IRON_USED = 6,
		[LocalizableDescription("txtHPCastIronCoatedWithCement", typeof(Resources))]
        CAST_IRON_COATED_WITH_CEMENT = 7,
		[LocalizableDescription("txtHPPlastic", typeof(Resources))]
        PLASTIC = 8
    }
}
