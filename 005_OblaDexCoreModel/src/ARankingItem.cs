namespace OblaDex.Core.Model
{
    /// <summary>
    /// One user's row in a ranking, holding current, best-week and total tick counts.
    /// </summary>
    public abstract class ARankingItem : IRankingItem
    {
        // Properties
        public int RankingID { get; set; }
        public IUser User { get; set; }
        public int CurrentTicks { get; set; }
        public int MaxWeekTicks { get; set; }
        public int TotalTicks { get; set; }
    }
}
