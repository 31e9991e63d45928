namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_PARAMETER : IIDSEntity
    {
        string Name { get; }
        bool ContainsValue(string sPartNumber);
        string GetValue(string sPartNumber);
    }
}
