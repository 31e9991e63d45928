/*
 * The price IPricingDAO.GetProductPrice returns for one product in one zone.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_PRICE : IIDSEntity
    {
        double Price { get; }
    }
}
