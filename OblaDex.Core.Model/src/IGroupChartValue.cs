/*
 * A chart value keyed by group and activity type.
 */
namespace OblaDex.Core.Model
{
    public interface IGroupChartValue : IChartValue
    {
        int GroupID { get; }
        int ActivityTypeID { get; }
    }
}
