// System Import(s)
using System;

namespace MelnoNia.Core.DAO
{
    /// <summary>
    /// Responsible by controlling the DAO behavior in the system
    /// This class is useful to create a simpler or a bigger mechanism of strategy
    /// implemented by the DAOs.
    /// </summary>
    internal static class DAOController
    {
        #region Attribute(s)

        /// <summary>
        /// Attribute that keeps the manager of DAO objects.
        /// </summary>
        private static IDAOManager _objManagerInstance;

        #endregion Attribute(s)

        #region Method(s)

        /// <summary>
        /// Method responsible by initializing the DAOController.
        /// </summary>
        /// <param name="sConnectionString">System connection string settings.</param>
        public static void Initialize(string sConnectionString)
        {
            // Each Initialize overload replaces the current manager, so the last call wins.
            // DefaultManager is null until one of them runs, and reading DefaultManager.BasicDAO
            // before then throws NullReferenceException.
            _objManagerInstance = new BRAVAFENDefaultDAOManager(sConnectionString);
        }

        public static void Initialize(string sConnectionString, bool bMultiConnection)
        {
            // Forwards the multi-connection flag; the database is still SQL Server.
            _objManagerInstance = new BRAVAFENDefaultDAOManager(sConnectionString, bMultiConnection);
        }

        /// <summary>
        /// Method responsible by initializing the DAOController 
        /// with a default SQL Server Database implemented.
        /// </summary>
        /// <param name="objDatabase">Generic Database Interface implementation.</param>
        public static void Initialize(PririNor.Database.GSIDatabase objDatabase)
        {
            // The database is taken as given. The manager's constructor also initializes the field
            // database against it.
            _objManagerInstance = new BRAVAFENDefaultDAOManager(objDatabase);
        }

        /// <summary>
        /// Method responsible by initializing the JaldeFenDAOController
        /// using this method you can create a custom DAO for personalized Database.
        /// </summary>
        /// <param name="objDAOManager">DAOManager created</param>
        public static void Initialize(IDAOManager objDAOManager)
        {
            // The custom manager is stored without a null check. Passing null returns the
            // controller to its uninitialized state.
            _objManagerInstance = objDAOManager;
        }

        #endregion Method(s)

        #region Property(ies)

        /// <summary>
        /// Property responsible by giving the default instance of the DAO objects.
        /// </summary>
        internal static IDAOManager DefaultManager
        { get { return _objManagerInstance; } }

        #endregion Property(ies)
    }
}
