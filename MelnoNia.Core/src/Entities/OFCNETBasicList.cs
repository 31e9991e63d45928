/*
 * Base for these lists that ties their database to the DAO controller's default manager and their
 * XML manager to XmlManager.Current, so subclasses supply only a command and an element type. The
 * owner constructor passes the owning entity on to the base list.
 */
using JaldeFen.Basics.Entities;
using PririNor.Database;
using MelnoNia.Core.DAO;
using XmlEntities = MelnoNia.Core.XmlEntities;

namespace MelnoNia.Core.Entities
{
    public abstract class OFCNETBasicList : BRAVAFENBasicList
    {
        public OFCNETBasicList()
        { }

        public OFCNETBasicList(OFCNETBasicEntity objOwner) : base(objOwner)
        { }

        protected override GSIDatabase GetDatabase()
        {
            return DAOController.DefaultManager.Database;
        }

        protected override OFCXMLManager GetXMLManager()
        {
            return XmlEntities.XmlManager.Current;
        }
    }
}
