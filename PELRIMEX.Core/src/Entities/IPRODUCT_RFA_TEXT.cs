/*
 * Entity with no members, reached through IPRODUCT_RFA.TextInfo.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_RFA_TEXT : IIDSEntity
    {
    }
}
