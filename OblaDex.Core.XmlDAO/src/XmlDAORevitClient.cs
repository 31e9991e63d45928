/*
 * Declares an empty abstract base and an empty concrete subclass of it, both with parameterless
 * constructors.
 */
namespace OblaDex.Core.XmlDAO
{
    public abstract class AXmlDAOClient
    {
        #region Constructor

        protected AXmlDAOClient()
        {
        }

        #endregion
    }

    public class XmlDAORevitClient : AXmlDAOClient
    {
        #region Constructor

        public XmlDAORevitClient()
        {
        }

        #endregion
    }
}
