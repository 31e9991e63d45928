/*
 * A product graphic with its layer and its 3D and mirrored flags.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_SKP : IPRODUCT_GRAPHIC
    {
        string Layer { get; }
        bool Is3D { get; }
        bool IsMirrored { get; }
    }
}
