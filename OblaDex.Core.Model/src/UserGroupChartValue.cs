/*
 * A chart point for a user within a group; here MainID returns UserID.
 */
namespace OblaDex.Core.Model
{
    public class UserGroupChartValue : AChartValue, IUserGroupChartValue
    {
        public int UserID { get; set; }
        public int GroupID { get; set; }

        public override int MainID
        {
            get { return UserID; }
        }
    }
}
