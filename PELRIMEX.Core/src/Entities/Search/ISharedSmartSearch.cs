/*
 * A smart search shared through a location; it adds no members.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ISharedSmartSearch : ISmartSearch
    {
    }
}
