/*
 * Group invitation states; Pending equals zero, making it the default.
 */
namespace OblaDex.Core.Model
{
    public enum UserStatusInGroup
    {
        Accepted = 1,
        Pending = 0,
        Rejected = -1
    }
}
