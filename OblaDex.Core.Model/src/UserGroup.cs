/*
 * A user paired with that user's invitation status in a group.
 */
namespace OblaDex.Core.Model
{
    public class UserGroup : IUserGroup
    {
        public IUser User { get; set; }
        public UserStatusInGroup StatusInvitation { get; set; }
    }
}
