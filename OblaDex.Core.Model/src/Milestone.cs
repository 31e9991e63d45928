/*
 * An achievement kind with no extra data; the constructor forwards every argument to AAchievement.
 */
namespace OblaDex.Core.Model
{
    public class Milestone : AAchievement
    {
        public Milestone(int iID, string sName, string sDescription, int iValue, bool bUserHasBadge)
            : base(iID, sName, sDescription, iValue, bUserHasBadge)
        {
            
        }
    }
}
