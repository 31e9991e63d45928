namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Whether a family parameter holds one value per type or per placed instance (IPRODUCT_PARAMETER.Type).
    /// </summary>
    public enum ParameterType
    {
        Type,
        Instance
    }
}
