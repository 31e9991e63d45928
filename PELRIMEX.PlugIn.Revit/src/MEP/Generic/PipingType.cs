/*
 * Classifies piping items in two numeric bands: undefined at 0, end-point fixtures such as sinks,
 * showers and tanks from 1 to 22, then fittings, valves and boxes from 100 to 119.
 */
namespace PELRIMEX.PlugIn.Revit.MEP.Generic
{
    /// <summary>
    /// This enum can be extended in future.
    /// </summary>
    public enum PipingType
    {
        /*Undefined type of piping*/
        kMEPPipingUndefined,
        /*Piping final type*/
        kMEPPipingWatershedTankFlush,
        kMEPPipingWatershedValve,
        kMEPPipingBathTube,
        kMEPPipingFountain,
        kMEPPipingBidet,
        kMEPPipingHomeShower,
        kMEPPipingGenericShower,
        kMEPPipingHomeSink,
        kMEPPipingGenericSink,
        kMEPPipingUrinalValve,
        kMEPPipingUrinalTankFlush,
        kMEPPipingUrinalAutoFlush,
        kMEPPipingHomeKitchenSink,
        kMEPPipingIndustrialSink,
        kMEPPipingIndustrialPotSink,
        kMEPPipingLaundryTank,
        kMEPPipingDishWasher,
        kMEPPipingLaundryMachine,
        kMEPPipingGardenTap,
        kMEPPipingShowerdrain,
        kMEPPipingWaterTank,
        /// <summary>
        /// Last member of the first band, with value 22; a new end-point type appended here takes
        /// 23 and stays below the jump to 100.
        /// </summary>
        kMEPPipingUrinalChute,
        /*Element with type*/
        kMEPPipingElbow90 = 100,
        kMEPPipingElbow45,
        kMEPPipingBend90,
        kMEPPipingBend45,
        kMEPPipingTee,
        kMEPPipingCrossing,
        kMEPPipingBranch,
        kMEPPipingCap,
        kMEPPipingSleeve,
        kMEPPipingUnion,
        kMEPPipingBrass,
        kMEPPipingBallValve,
        kMEPPipingCheckValve,
        kMEPPipingAngleValve,
        kMEPPipingUShapedBox,
        kMEPPipingPressValve,
        kMEPPipingPlug,
        kMEPPipingBend,
        kMEPPipingReduction,
        kMEPPipingSewagebox
    }
}
