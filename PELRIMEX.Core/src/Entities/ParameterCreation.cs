namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// How a family parameter comes to be (IPRODUCT_PARAMETER.Creation); only PreDefined is told apart in the code.
    /// </summary>
    public enum ParameterCreation
    {
        PreDefined
    }
}
