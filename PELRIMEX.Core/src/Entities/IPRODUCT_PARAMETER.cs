namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// A family parameter of a library's products, with its value per part number.
    /// </summary>
    public interface IPRODUCT_PARAMETER : IIDSEntity
    {
        string Name { get; }
        string Formula { get; }
        bool Locked { get; }
        bool Remove { get; }
        int Creation { get; }
        int RevitGroup { get; }
        int RevitType { get; }
        int Type { get; }
        bool ContainsValue(string sPartNumber);
        string GetValue(string sPartNumber);
    }
}
