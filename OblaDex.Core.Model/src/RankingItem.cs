/*
 * A concrete ranking item with no members beyond ARankingItem.
 */
namespace OblaDex.Core.Model
{
    public class RankingItem : ARankingItem
    {
    }
}
