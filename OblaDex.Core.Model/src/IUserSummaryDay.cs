/*
 * Summary day narrowed to one user and one activity type.
 */
namespace OblaDex.Core.Model
{
    public interface IUserSummaryDay : ISummaryDay
    {
        int UserID { get; }
        int ActivityType { get; }
    }
}
