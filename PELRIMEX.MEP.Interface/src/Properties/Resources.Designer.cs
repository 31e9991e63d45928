namespace PELRIMEX.MEP.Interface.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx (pt-BR texts in Resources.pt-BR.resx); lookups use
    /// Culture, which OFCMEPCultureOverride sets.
    /// </summary>
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("PELRIMEX.MEP.Interface.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string txtHPGradualExpansion { get { return ResourceManager.GetString("txtHPGradualExpansion", resourceCulture); } }
        public static string txtHPHoldsOpened { get { return ResourceManager.GetString("txtHPHoldsOpened", resourceCulture); } }
        public static string txtHPFlowController { get { return ResourceManager.GetString("txtHPFlowController", resourceCulture); } }
        public static string txtHPElbow45 { get { return ResourceManager.GetString("txtHPElbow45", resourceCulture); } }
        public static string txtHPElbow90 { get { return ResourceManager.GetString("txtHPElbow90", resourceCulture); } }
        public static string txtHPSieve { get { return ResourceManager.GetString("txtHPSieve", resourceCulture); } }
        public static string txtHPBend22 { get { return ResourceManager.GetString("txtHPBend22", resourceCulture); } }
        public static string txtHPBend45 { get { return ResourceManager.GetString("txtHPBend45", resourceCulture); } }
        public static string txtHPBend90 { get { return ResourceManager.GetString("txtHPBend90", resourceCulture); } }
        public static string txtHPInputEdge { get { return ResourceManager.GetString("txtHPInputEdge", resourceCulture); } }
        public static string txtHPInputEdgeNormal { get { return ResourceManager.GetString("txtHPInputEdgeNormal", resourceCulture); } }
        public static string txtHPBranch { get { return ResourceManager.GetString("txtHPBranch", resourceCulture); } }
        public static string txtHPPressureGauge { get { return ResourceManager.GetString("txtHPPressureGauge", resourceCulture); } }
        public static string txtHPSmallDerivation { get { return ResourceManager.GetString("txtHPSmallDerivation", resourceCulture); } }
        public static string txtHPGradualReduction { get { return ResourceManager.GetString("txtHPGradualReduction", resourceCulture); } }
        public static string txtHPOutputCanalization { get { return ResourceManager.GetString("txtHPOutputCanalization", resourceCulture); } }
        public static string txtHPTeeThru { get { return ResourceManager.GetString("txtHPTeeThru", resourceCulture); } }
        public static string txtHPTeeBilateral { get { return ResourceManager.GetString("txtHPTeeBilateral", resourceCulture); } }
        public static string txtHPSide { get { return ResourceManager.GetString("txtHPSide", resourceCulture); } }
        public static string txtHPButterflyValveOpen { get { return ResourceManager.GetString("txtHPButterflyValveOpen", resourceCulture); } }
        public static string txtHPAngularValveOpen { get { return ResourceManager.GetString("txtHPAngularValveOpen", resourceCulture); } }
        public static string txtHPGateValve { get { return ResourceManager.GetString("txtHPGateValve", resourceCulture); } }
        public static string txtHPFootValve { get { return ResourceManager.GetString("txtHPFootValve", resourceCulture); } }
        public static string txtHPCheckValve { get { return ResourceManager.GetString("txtHPCheckValve", resourceCulture); } }
        public static string txtHPGlobeValve { get { return ResourceManager.GetString("txtHPGlobeValve", resourceCulture); } }
        public static string txtHPWeldedSteelNew { get { return ResourceManager.GetString("txtHPWeldedSteelNew", resourceCulture); } }
        public static string txtHPWeldedSteelInUse { get { return ResourceManager.GetString("txtHPWeldedSteelInUse", resourceCulture); } }
        public static string txtHPWeldedSteelWithSpecialCoating { get { return ResourceManager.GetString("txtHPWeldedSteelWithSpecialCoating", resourceCulture); } }
        public static string txtHPConcreteWithCommonFinishing { get { return ResourceManager.GetString("txtHPConcreteWithCommonFinishing", resourceCulture); } }
        public static string txtHPCastIronNew { get { return ResourceManager.GetString("txtHPCastIronNew", resourceCulture); } }
        public static string txtHPCastIron15_20YearsUsed { get { return ResourceManager.GetString("txtHPCastIron15_20YearsUsed", resourceCulture); } }
        public static string txtHPCastIronUsed { get { return ResourceManager.GetString("txtHPCastIronUsed", resourceCulture); } }
        public static string txtHPCastIronCoatedWithCement { get { return ResourceManager.GetString("txtHPCastIronCoatedWithCement", resourceCulture); } }
        public static string txtHPPlastic { get { return ResourceManager.GetString("txtHPPlastic", resourceCulture); } }
        public static string txtRWFunnelOutput { get { return ResourceManager.GetString("txtRWFunnelOutput", resourceCulture); } }
        public static string txtRWAliveEdge { get { return ResourceManager.GetString("txtRWAliveEdge", resourceCulture); } }
        public static string txtRWAngledCorner { get { return ResourceManager.GetString("txtRWAngledCorner", resourceCulture); } }
        public static string txtRWRoundedCorner { get { return ResourceManager.GetString("txtRWRoundedCorner", resourceCulture); } }
        public static string txtRWLessThan2M { get { return ResourceManager.GetString("txtRWLessThan2M", resourceCulture); } }
        public static string txtRWBetween2And4M { get { return ResourceManager.GetString("txtRWBetween2And4M", resourceCulture); } }
        public static string txtRWMoreThan4M { get { return ResourceManager.GetString("txtRWMoreThan4M", resourceCulture); } }
        public static string txtRWRectangular { get { return ResourceManager.GetString("txtRWRectangular", resourceCulture); } }
        public static string txtRWSemicircular { get { return ResourceManager.GetString("txtRWSemicircular", resourceCulture); } }
        public static string txtRWRoof { get { return ResourceManager.GetString("txtRWRoof", resourceCulture); } }
        public static string txtRWAsphaltPaving { get { return ResourceManager.GetString("txtRWAsphaltPaving", resourceCulture); } }
        public static string txtRWParallelepipedPaving { get { return ResourceManager.GetString("txtRWParallelepipedPaving", resourceCulture); } }
        public static string txtRWConcretePaving { get { return ResourceManager.GetString("txtRWConcretePaving", resourceCulture); } }
        public static string txtRWSandySoilsLawn { get { return ResourceManager.GetString("txtRWSandySoilsLawn", resourceCulture); } }
        public static string txtRWClaySoilsLawn { get { return ResourceManager.GetString("txtRWClaySoilsLawn", resourceCulture); } }
        public static string txtColdHotWaterTooltip { get { return ResourceManager.GetString("txtColdHotWaterTooltip", resourceCulture); } }
        public static string txtSewerTooltip { get { return ResourceManager.GetString("txtSewerTooltip", resourceCulture); } }
        public static string txtColdWaterTankTooltip { get { return ResourceManager.GetString("txtColdWaterTankTooltip", resourceCulture); } }
        public static string txtRainWaterTooltip { get { return ResourceManager.GetString("txtRainWaterTooltip", resourceCulture); } }
        public static string txtHydraulicCalculationTooltip { get { return ResourceManager.GetString("txtHydraulicCalculationTooltip", resourceCulture); } }
        public static string txtSewageDisposalTooltip { get { return ResourceManager.GetString("txtSewageDisposalTooltip", resourceCulture); } }
    }
}
