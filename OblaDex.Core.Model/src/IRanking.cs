/*
 * A list of ranking items plus the owner's own item.
 */
namespace OblaDex.Core.Model
{
    public interface IRanking
    {
        // Properties
        IRankingItem[] Items { get; }

        IRankingItem OwnerItem { get; }
    }
}
