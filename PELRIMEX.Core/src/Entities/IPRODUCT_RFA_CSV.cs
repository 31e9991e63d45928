/*
 * Entity with no members, reached through IPRODUCT_RFA.CSVInfo.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_RFA_CSV : IIDSEntity
    {
    }
}
