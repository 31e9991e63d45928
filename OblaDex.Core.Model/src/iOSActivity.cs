/*
 * An Activity with a free-text annotation added.
 */
namespace OblaDex.Core.Model
{
    public class iOSActivity : Activity
    {
        // Properties
        public string Annotation { get; set; }

        // Constructors
        public iOSActivity()
        { }
    }
}
