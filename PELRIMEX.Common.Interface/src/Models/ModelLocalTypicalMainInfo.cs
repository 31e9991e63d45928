namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A local typical chosen for a product: only its project, as local typicals have no library.
    /// </summary>
    public class LocalTypicalMainInfo : ATypicalMainInfo
    {
    }
}
