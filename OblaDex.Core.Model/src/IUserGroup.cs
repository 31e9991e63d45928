/*
 * Pairs a user with their invitation status within a group.
 */
namespace OblaDex.Core.Model
{
    public interface IUserGroup
    {
        IUser User { get; }
        UserStatusInGroup StatusInvitation { get; }
    }
}
