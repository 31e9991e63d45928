namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// What a location lets this machine do: read its content only, or also write it.
    /// </summary>
    public enum LocationAccess
    {
        Read,
        ReadWrite
    }
}
