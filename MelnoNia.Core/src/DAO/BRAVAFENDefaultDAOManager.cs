// Service Import(s)
using PririNor.Database;
using JaldeFen.Fields.API;

namespace MelnoNia.Core.DAO
{
    /// <summary>
    /// Represents the default manager of DAO objects.
    /// This object is responsible by giving the DAO objects that are accessing
    /// a database connection.
    /// </summary>
    internal class BRAVAFENDefaultDAOManager : IDAOManager
    {
        #region Attribute(s)

        /// <summary>
        /// Attribute that keeps the default database connection for this manager.
        /// </summary>
        private GSIDatabase _objDatabase;

        /// <summary>
        /// One DAO of each kind is created per manager, and all three share the manager's database
        /// connection.
        /// </summary>
        private BRAVAFENNetBasicDAOImpl _objBasicDAO;
        private BRAVAFENNetUserDAOImpl _objUserDAO;
        private BRAVAFENNetLogDAOImpl _objLogDAO;

        #endregion Attribute(s)

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="sConnectionString">Database connection string.</param>
        internal BRAVAFENDefaultDAOManager(string sConnectionString)
        {
            // Always asks the factory for a SQL Server database, without passing a
            // multi-connection flag.
            Initialize(GSDatabaseFactory.GetInstance( GSDatabaseType.SQLServerDatabase, sConnectionString));
        }

        /// <summary>
        /// Same as the single-argument constructor, but forwards the multi-connection flag to the
        /// factory.
        /// </summary>
        internal BRAVAFENDefaultDAOManager(string sConnectionString, bool bMultiConnection)
        {
            Initialize(GSDatabaseFactory.GetInstance(GSDatabaseType.SQLServerDatabase,
                sConnectionString, bMultiConnection));
        }

        /// <summary>
        /// Method responsible by initializing the DAOController 
        /// with a default SQL Server Database implemented.
        /// </summary>
        /// <param name="objSQLServerDatabase">SQL Server Database implementation.</param>
        internal BRAVAFENDefaultDAOManager(GSIDatabase objSQLServerDatabase)
        {
            // The given database is used as it is; nothing here checks that it is SQL Server.
            Initialize(objSQLServerDatabase);
        }

        /// <summary>
        /// The database is stored before the DAOs and the field database are set up, because the
        /// field initialization reads _objDatabase. All three DAOs receive the same instance.
        /// </summary>
        private void Initialize(GSIDatabase objSQLServerDatabase)
        {
            // Setting Database
            _objDatabase = objSQLServerDatabase;

            // Initializing DAO(s) with default implementaion.
            _objBasicDAO = new BRAVAFENNetBasicDAOImpl(objSQLServerDatabase);
            _objUserDAO = new BRAVAFENNetUserDAOImpl(objSQLServerDatabase);
            _objLogDAO = new BRAVAFENNetLogDAOImpl(objSQLServerDatabase);

            // Initializing Field(s) Database
            BRAVAFENFieldDefaultDatabaseManager.InitializeDatabase( _objDatabase, new JaldeFenUserFieldsConfig());
        }

        #endregion Constructor

        #region Property(ies)

        /// <summary>
        /// Responsible by returning the BasicDAO instance.
        /// </summary>
        public OFCINetBasicDAO BasicDAO
        { get { return _objBasicDAO; } }

        /// <summary>
        /// Responsible by returning the UserDAO instance.
        /// </summary>
        public OFCINetUserDAO UserDAO
        { get { return _objUserDAO; } }

        /// <summary>
        /// Responsible by returning the EventLogDAO instance.
        /// </summary>
        public OFCINetLogDAO LogDAO
        { get { return _objLogDAO; } }

        /// <summary>
        /// Responsible by returning the database connection.
        /// </summary>
        public GSIDatabase Database
        { get { return _objDatabase; } }

        #endregion Property(ies)
    }
}
