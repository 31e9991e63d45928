namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// A search saved under a name in a location.
    /// </summary>
    public interface ISmartSearch
    {
        string Number { get; }
        string Name { get; set; }
        ISearch Search { get; }
        ILOCATION Location { get; }
    }
}
