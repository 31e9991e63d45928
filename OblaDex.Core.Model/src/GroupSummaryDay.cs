/*
 * A summary day tied to a group and an activity type; the activity type here is a plain int, not
 * the ActivityType enum.
 */
namespace OblaDex.Core.Model
{
    public class GroupSummaryDay : ASummaryDay, IGroupSummaryDay
    {
        // Constructors
        public GroupSummaryDay()
        {
        }

        public GroupSummaryDay(IEditableSummaryDay objSummaryDay) : base(objSummaryDay)
        {
            
        }

        // Properties
        public int GroupID { get; set; }

        public int ActivityType { get; set; }
    }
}
