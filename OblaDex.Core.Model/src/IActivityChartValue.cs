namespace OblaDex.Core.Model
{
    /// <summary>
    /// A date-only chart point.
    /// </summary>
    public interface IActivityChartValue : IBaseChartValue
    {
    }
}
