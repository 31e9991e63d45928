// System Import(s)

// Service Import(s)
using PririNor.Database;
using PririNor.Utilities;
using MelnoNia.Core.XmlEntities;
using MelnoNia.Core.Entities;

namespace MelnoNia.Core.DAO
{
    /// <summary>
    /// Responsible by keeping the implementation of methods that
    /// are specific for the LogDAO.
    /// </summary>
    internal class BRAVAFENNetLogDAOImpl : OFCINetLogDAO
    {
        #region Attribute(s)
        
        /// <summary>
        /// Stored procedure names and their parameter names; both lookups use the user ID
        /// parameter, and only the second also uses the event code parameter.
        /// </summary>
        private const string CONST_S_COMMAND_LAST_EVENT_BY_USER =
            "OFCSP_EVENT_LOG_BY_USER";
        private const string CONST_S_COMMAND_LAST_EVENT_BY_USER_AND_NUMBER =
            "OFCSP_EVENT_LOG_BY_USER_AND_CODE";
        private const string CONST_S_PARAM_USER_ID =
            "iID_USER";
        private const string CONST_S_PARAM_EVENT_NUMBER =
            "sCD_EVENT";
    
        /// <summary>
        /// Attribute that keeps the database able to execute sql commands.
        /// </summary>
        protected GSIDatabase _objDatabase;

        #endregion Attribute(s)

        #region Constructor

        /// <summary>
        /// Keeps the database that the manager passes in; every command this DAO builds is taken
        /// from it.
        /// </summary>
        internal BRAVAFENNetLogDAOImpl(GSIDatabase objDatabase)
        {
            _objDatabase = objDatabase; 
        }

        #endregion Constructor

        #region Method(s)

        /// <summary>
        /// Method responsible by loading the last log event of a user.
        /// </summary>
        /// <param name="iUserID">User ID.</param>
        public BRAVAFEN_EVENT_LOG GetLastEvent(int iUserID)
        {
            // Setting command
            GSIDatabaseCommand objCommand = _objDatabase.GetCommand();
            objCommand.StartCommand(
                CONST_S_COMMAND_LAST_EVENT_BY_USER);
            objCommand.AddParameter(
                CONST_S_PARAM_USER_ID, iUserID);

            // Both overloads only build the command; running it and mapping the result onto an
            // entity happen in GetEventLoaded.
            return GetEventLoaded(objCommand);
        }

        /// <summary>
        /// Works like the single-argument overload but also passes sEventNumber as the event code
        /// parameter, which narrows the lookup to events with that code.
        /// </summary>
        public BRAVAFEN_EVENT_LOG GetLastEvent(int iUserID, string sEventNumber)
        {
            // Setting command
            GSIDatabaseCommand objCommand = _objDatabase.GetCommand();
            objCommand.StartCommand(
                CONST_S_COMMAND_LAST_EVENT_BY_USER_AND_NUMBER);
            objCommand.AddParameter(
                CONST_S_PARAM_USER_ID, iUserID);
            objCommand.AddParameter(
                CONST_S_PARAM_EVENT_NUMBER, sEventNumber);

            return GetEventLoaded(objCommand);
        }

        /// <summary>
        /// Fills a new event entity from the prepared command's result, mapping through the
        /// namespace from XmlManager.Current and the entity's own assembly.
        /// </summary>
        private BRAVAFEN_EVENT_LOG GetEventLoaded(GSIDatabaseCommand objCommand)
        {
            // Getting event loaded
            try
            {
                BRAVAFEN_EVENT_LOG objEventLoaded = new BRAVAFEN_EVENT_LOG();
                GSDatabaseManager.Load(objEventLoaded,
                    objCommand, XmlManager.Current.GetXMLNamespace(),
                    objEventLoaded.GetType().Assembly);

                return objEventLoaded;
            }
            catch (BRAVAFENEntityNotFoundInDatabaseException objException)
            {
                // When no row is found, callers get ItemDoesNotExists instead of the database
                // layer's not-found exception; any other exception passes through unchanged.
                throw new JaldeFen.Exception.BRAVAFENItemDoesNotExistsException();
            }
        }

        #endregion Method(s)
    }
}
