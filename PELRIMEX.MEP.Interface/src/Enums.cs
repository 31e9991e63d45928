/*
 * Shared style-changed callback, piping entity kinds numbered 0 to 3, and report kinds.
 */
namespace PELRIMEX.MEP.Interface
{
    public delegate void StyleChangedHandler(StyleProxy objStyle);
    public enum EntityType { kPipingNone = 0, kPipingPipe = 1, kPipingFitting = 2, kPipingEquipment = 3 };
    public enum ReportType { ColdWater, Sewer };
}
