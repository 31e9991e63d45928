/*
 * One user's ranking entry, with current, weekly maximum and total tick counts.
 */
namespace OblaDex.Core.Model
{
    public interface IRankingItem
    {
        // Properties
        int RankingID { get; }
        IUser User { get; }
        int CurrentTicks { get; }
        int MaxWeekTicks { get; }
        int TotalTicks { get; }
    }
}
