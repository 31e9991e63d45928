/*
 * A chart value keyed by user and activity type.
 */
namespace OblaDex.Core.Model
{
    public interface IUserChartValue : IChartValue
    {
        // Properties
        int UserID { get; }
        int ActivityTypeID { get; }
    }
}
