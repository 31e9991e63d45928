/*
 * A dated chart point for activities, with no fields beyond its base.
 */
namespace OblaDex.Core.Model
{
    public class ActivityChartValue : ABaseChartValue, IActivityChartValue
    {
        
    }
}
