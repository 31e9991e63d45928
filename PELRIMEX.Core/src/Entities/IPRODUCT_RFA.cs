/*
 * A product graphic with its family type, mirroring, and text and CSV info.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_RFA : IPRODUCT_GRAPHIC
    {
        string FamilyType { get; }
        bool IsMirrored { get; }
        IPRODUCT_RFA_TEXT TextInfo { get; }
        IPRODUCT_RFA_CSV CSVInfo { get; }
    }
}
