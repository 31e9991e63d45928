using System;
using PririNor.Database;
using PririNor.Utilities;
using MelnoNia.Core.Entities;
using MelnoNia.Core.XmlEntities;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.DAO
{
    /// <summary>
    /// Responsible by keeping the implementation of methods that
    /// are specific for the BasicDAO.
    /// </summary>
    internal class BRAVAFENNetBasicDAOImpl : OFCINetBasicDAO
    {
        #region Attribute(s)

        /// <summary>
        /// Attribute that keeps the database able to execute sql commands.
        /// </summary>
        protected GSIDatabase _objDatabase;

        #endregion Attribute(s)

        #region Constructor

        /// <summary>
        /// The database is stored as given, and every Load and Save runs against it.
        /// </summary>
        internal BRAVAFENNetBasicDAOImpl(GSIDatabase objDatabase)
        {
            _objDatabase = objDatabase;
        }

        #endregion Constructor

        #region Method(s)

        #region Load

        /// <summary>
        /// Load a single <see cref="MelnoNia.Core.Entities.OFCNETBasicEntity">BRAVAFEN Entity</see>
        /// filling the properties with the database values.
        /// </summary>
        /// <param name="objItem">Entity Item that should be loaded from database.</param>
        /// <param name="iID">Item ID.</param>
        public void Load(OFCNETBasicEntity objItem, int iID)
        {
            // The ID is written onto the item before loading, so the item handed to
            // GSDatabaseManager.Load already carries the key to look up. Any previous ID is
            // overwritten.
            objItem.ID = iID;
            // The assembly comes from the item's runtime type, so a subclass declared in another
            // assembly is mapped with that assembly.
            GSDatabaseManager.Load(objItem,
              _objDatabase, XmlManager.Current.GetXMLNamespace(),
              objItem.GetType().Assembly);
        }

        #endregion Load

        #region Save

        /// <summary>
        /// Responsible by saving on the database a Basic Entity.
        /// </summary>
        /// <param name="objItem">Basic Entity item.</param>
        public void Save(OFCNETBasicEntity objItem)
        {
            // Uses the same namespace and assembly as Load, so an item saved here is mapped the
            // same way when it is loaded back.
            GSDatabaseManager.Save(objItem, _objDatabase,
                    XmlManager.Current.GetXMLNamespace(),
                    objItem.GetType().Assembly);
        }

        #endregion Save

        #endregion Method(s)
    }
}
