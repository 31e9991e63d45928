/*
 * An activity combined with worked-time values and a total-time text.
 */
namespace OblaDex.Core.Model
{
    public interface IActivityReport : IActivity, IWorkedValue
    {
        // Properties
        string TotalTimeText { get; set; }
    }
}
