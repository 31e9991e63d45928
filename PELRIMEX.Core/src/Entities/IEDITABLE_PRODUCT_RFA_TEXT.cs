/*
 * The editable kind of IPRODUCT_RFA_TEXT; it adds no member.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IEDITABLE_PRODUCT_RFA_TEXT : IPRODUCT_RFA_TEXT
    {
    }
}
