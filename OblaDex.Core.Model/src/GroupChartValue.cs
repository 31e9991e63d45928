/*
 * A chart point for a group and an activity type; MainID returns ActivityTypeID, not GroupID.
 */
namespace OblaDex.Core.Model
{
    public class GroupChartValue : AChartValue, IGroupChartValue
    {
        // Members
        public int GroupID { get; set; }

        public int ActivityTypeID { get; set; }

        public override int MainID
        {
            get { return ActivityTypeID; }
        }
    }
}
