using System.Linq;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.Entities
{
    /// <summary>
    /// Generic basic class derived from BRAVAFENBasicEntity class
    /// </summary>
    /// <remarks>
    /// * Created:			2008/02/18
    /// * Last Modified:	2008/02/18
    /// </remarks>
    public abstract class OFCNETBasicEntity : BRAVAFENBasicEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OFCNETBasicEntity"/> class.
        /// </summary>
        public OFCNETBasicEntity()
			: base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OFCNETBasicEntity"/> class.
        /// </summary>
        /// <param name="iID">Unique identifier</param>
        public OFCNETBasicEntity(int iID)
            : base(iID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OFCNETBasicEntity"/> class.
        /// </summary>
        /// <param name="iID">The unique identifier</param>
        /// <param name="objKey">A session key</param>
        public OFCNETBasicEntity(int iID, BRAVAFENSessionKey objKey)
            : base(iID, objKey)
        {
        }

        /// <summary>
        /// Returns the BRAVAFEN Database
        /// </summary>
        /// <returns>Return the database</returns>
        protected override PririNor.Database.GSIDatabase GetDatabase()
        {
			// This class keeps no database of its own, so every concrete entity uses whatever
			// DAOController.DefaultManager exposes when this is called, and subclasses need no
			// database setup.
			return MelnoNia.Core.DAO.DAOController.DefaultManager.Database;
        }

		/// <summary>
		/// Returns the OFCXMLManager class
		/// </summary>
		/// <returns>Returns the OFCXMLManager</returns>
		protected override OFCXMLManager GetXMLManager()
		{
			// All records share the single handler exposed as XmlManager.Current, which this class
			// reads on each call rather than storing.
			return MelnoNia.Core.XmlEntities.XmlManager.Current;
		}
    }
}
