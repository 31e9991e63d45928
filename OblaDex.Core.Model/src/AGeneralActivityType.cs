/*
 * Holds the name, activity type and colour shared by activity types, and can serialize them to
 * JSON through AJson.
 */
namespace OblaDex.Core.Model
{
    public abstract class AGeneralActivityType : AJson, IUserActivityType
    {
        // Properties
        public string Name { get; set; }
        public ActivityType Type { get; set; }
        public string RGBA { get; set; }
    }
}
