/*
 * Startup entry points that set up the data access controller and then the XML manager. The
 * controller can be built from a connection string, a database or a DAO manager. Each overload
 * initializes DAOController before XmlManager, and the last one installs an XML manager supplied
 * by the caller instead of the default. XmlManager.Current stays null until one of these runs.
 */
using MelnoNia.Core.DAO;

namespace MelnoNia.Core
{
    public static class SetupServices
    {
        public static void Initialize(string sConnectionString)
        {
            DAOController.Initialize(sConnectionString);

            XmlEntities.XmlManager.Initialize();
        }

        public static void Initialize(string sConnectionString, bool bMultiConnection)
        {
            DAOController.Initialize(sConnectionString, bMultiConnection);

            XmlEntities.XmlManager.Initialize();
        }

        public static void Initialize(PririNor.Database.GSIDatabase objDatabase)
        {
            DAOController.Initialize(objDatabase);

            XmlEntities.XmlManager.Initialize();
        }

        public static void Initialize(IDAOManager objDAOManager)
        {
            DAOController.Initialize(objDAOManager);

            XmlEntities.XmlManager.Initialize();
        }

        public static void Initialize(IDAOManager objDAOManager, JaldeFen.Basics.Entities.OFCXMLManager objXmlManager)
        {
            DAOController.Initialize(objDAOManager);

            // Installs the given manager as-is rather than creating the default XmlManager.
            XmlEntities.XmlManager.Initialize(objXmlManager);
        }
    }
}
