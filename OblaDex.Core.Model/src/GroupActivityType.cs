/*
 * An activity type for a group, with nothing beyond AGeneralActivityType.
 */
namespace OblaDex.Core.Model
{
    public class GroupActivityType : AGeneralActivityType, IGroupActivityType
    {
        // Constructors
        public GroupActivityType()
        {
        }
    }
}
