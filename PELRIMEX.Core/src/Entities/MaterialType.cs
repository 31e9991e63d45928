namespace PELRIMEX.Core.Entities
{
    // No value of it is named in the code; texture files carry it by name.
    public enum MaterialType
    {
    }
}
