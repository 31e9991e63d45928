namespace OblaDex.Core.Model
{
    /// <summary>
    /// Host data that goes with an activity session (Revit view, VS solution). Each controller checks its own kind.
    /// </summary>
    public interface IActivityParameter
    {
    }
}
