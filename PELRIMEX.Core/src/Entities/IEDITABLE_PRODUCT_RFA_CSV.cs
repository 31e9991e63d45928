/*
 * The editable kind of IPRODUCT_RFA_CSV; it adds no member.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IEDITABLE_PRODUCT_RFA_CSV : IPRODUCT_RFA_CSV
    {
    }
}
