/*
 * One row of a ranking, with its identifier, user and tick counts.
 */
namespace OblaDex.Core.Model
{
    public abstract class ARankingItem : IRankingItem
    {
        // Properties
        public int RankingID { get; set; }
        public User User { get; set; }
        /// <summary>
        /// The explicit implementation lets the class expose the concrete User while IRankingItem
        /// sees it as IUser.
        /// </summary>
        IUser IRankingItem.User { get { return User; } }
        public int CurrentTicks { get; set; }
        public int MaxWeekTicks { get; set; }
        public int TotalTicks { get; set; }
    }
}
