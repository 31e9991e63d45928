/*
 * A product graphic that adds only a string identifier.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_RVT : IPRODUCT_GRAPHIC
    {
        string Identifier { get; }
    }
}
