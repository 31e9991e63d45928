namespace OblaDex.Core.Model
{
    /// <summary>
    /// Chart value for one user within one group; RGBA is settable while the PelriMex are read-only.
    /// </summary>
    public interface IUserGroupChartValue : IChartValue, IBaseChartValue, IWorkedValue
    {
        int UserID { get; }
        int GroupID { get; }
        string RGBA { get; set; }
    }
}
