/*
 * Builds a ranking from a ready array of items and the owner's item.
 */
namespace OblaDex.Core.Model
{
    public class Ranking : ARanking
    {
        // Constructor
        public Ranking(IRankingItem[] arrItems, IRankingItem objOwnerItem) : base(objOwnerItem)
        {
            Items = arrItems;
        }
    }
}
