/*
 * An Activity subtype that adds no fields of its own.
 */
namespace OblaDex.Core.Model
{
    public class AutoCADActivity : Activity
    {
        #region Constructors

        public AutoCADActivity()
        { }

        #endregion
    }
}
