namespace PELRIMEX.Core.Entities
{
    // Only handed on with the global settings; no member is read in the code.
    public interface IProxySetting
    {
    }
}
