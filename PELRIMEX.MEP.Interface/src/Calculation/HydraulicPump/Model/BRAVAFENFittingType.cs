/*
 * Pipe fitting kinds for the hydraulic pump calculation, each numbered explicitly from 0 to 24, so
 * a stored value keeps its meaning whatever the declaration order. Every entry carries a
 * LocalizableDescription that pairs a string key with the project Resources class for its display
 * label, so the label text lives in resources and not in this enum.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.MEP.Interface.Properties;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model
{
    public enum BRAVAFENFittingType
    {
		[LocalizableDescription("txtHPGradualExpansion", typeof(Resources))]
        GRADUAL_EXPANSION = 0,
		[LocalizableDescription("txtHPHoldsOpened", typeof(Resources))]	 
        HOLDS_OPENED = 1,
		[LocalizableDescription("txtHPFlowController", typeof(Resources))]
        FLOW_CONTROLLER = 2,
		[LocalizableDescription("txtHPElbow45", typeof(Resources))]
        ELBOW_45 = 3,
		[LocalizableDescription("txtHPElbow90", typeof(Resources))]
        ELBOW_90 = 4,
		[LocalizableDescription("txtHPSieve", typeof(Resources))]
        SIEVE = 5,
		[LocalizableDescription("txtHPBend22", typeof(Resources))]
        BEND_22 = 6,
		[LocalizableDescription("txtHPBend45", typeof(Resources))]
        BEND_45 = 7,
		[LocalizableDescription("txtHPBend90", typeof(Resources))]
        BEND_90 = 8,
		[LocalizableDescription("txtHPInputEdge", typeof(Resources))]
        INPUT_EDGE = 9,
		[LocalizableDescription("txtHPInputEdgeNormal", typeof(Resources))]
        INPUT_EDGE_NORMAL = 10,
		[LocalizableDescription("txtHPBranch", typeof(Resources))]
        BRANCH = 11,
		[LocalizableDescription("txtHPPressureGauge", typeof(Resources))]
        PRESSURE_GAUGE = 12,
		[LocalizableDescription("txtHPSmallDerivation", typeof(Resources))]
        SMALL_DERIVATION = 13,
		[LocalizableDescription("txtHPGradualReduction", typeof(Resources))]
        GRADUAL_REDUCTION = 14,
		[LocalizableDescription("txtHPOutputCanalization", typeof(Resources))]
        OUTPUT_CANALIZATION = 15,
		[LocalizableDescription("txtHPTeeThru", typeof(Resources))]
        TEE_THRU = 16,
		[LocalizableDescription("txtHPTeeBilateral", typeof(Resources))]
        TEE_BILATERAL = 17,
		/// <summary>
		/// Unlike the other tee entries, this one uses the resource key txtHPSide, not a txtHPTee
		/// name, so look under that key when editing its label.
		/// </summary>
		[LocalizableDescription("txtHPSide", typeof(Resources))]
        TEE_SIDE = 18,
		[LocalizableDescription("txtHPButterflyValveOpen", typeof(Resources))]
        BUTTERFLY_VALVE_OPEN = 19,
		[LocalizableDescription("txtHPAngularValveOpen", typeof(Resources))]
        ANGULAR_VALVE_OPEN = 20,
		[LocalizableDescription("txtHPGateValve", typeof(Resources))]
        GATE_VALVE = 21,
		[LocalizableDescription("txtHPFootValve", typeof(Resources))]
        FOOT_VALVE = 22,
		[LocalizableDescription("txtHPCheckValve", typeof(Resources))]
        CHECK_VALVE = 23,
		/// <summary>
		/// GLOBE_VALVE has the highest value, 24; appending new fittings after it leaves every
		/// existing number unchanged.
		/// </summary>
		[LocalizableDescription("txtHPGlobeValve", typeof(Resources))]
        GLOBE_VALVE = 24
    }
}
