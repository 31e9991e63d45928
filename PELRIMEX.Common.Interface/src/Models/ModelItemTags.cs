namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A tag shown for a catalogue item.
    /// </summary>
    public interface IModelItemTag
    {
        string Name { get; }
    }

    /// <summary>
    /// A tag the library gives the product (read-only).
    /// </summary>
    public class ModelProductTag : IModelItemTag
    {
        public ModelProductTag(string sName) { Name = sName; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// A tag the user gave the product (removable).
    /// </summary>
    public class ModelUserTag : IModelItemTag
    {
        public ModelUserTag(string sName) { Name = sName; }
        public string Name { get; private set; }
    }
}
