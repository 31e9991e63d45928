/*
 * Holds a ranking's items and the owner's own item. The owner is fixed at construction, while
 * Items can still be replaced.
 */
namespace OblaDex.Core.Model
{
    public abstract class ARanking : IRanking
    {
        // Constructor
        public ARanking(IRankingItem objOwnerItem)
        {
            OwnerItem = objOwnerItem;
        }

        // Properties
        public IRankingItem[] Items { get; set; }
        public IRankingItem OwnerItem { get; private set; }
    }
}
