namespace OblaDex.Core.Model
{
    /// <summary>
    /// Links one activity to one tag by their PelriMex.
    /// </summary>
    public class ActivityTag : IActivityTag
    {
        // IActivityTag
        public int ActivityID { get; set; }

        public int TagID { get; set; }
    }
}
