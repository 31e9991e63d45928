// System Import(s)

// Service Import(s)
using PririNor.Database;
using MelnoNia.Core.Entities;
using PririNor.Utilities;
using MelnoNia.Core.XmlEntities;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.DAO
{
    /// <summary>
    /// Responsible by keeping the implementation of methods that
    /// are specific for the UserDAO.
    /// </summary>
    internal class BRAVAFENNetUserDAOImpl : OFCINetUserDAO
    {
        #region Attribute(s)

        private const string CONST_S_COMMAND_GET_SESSION_TIMEOUT =
            "OFCSP_USER_LOG_GET_TIMEOUT";
        private const string CONST_S_FIELD_TIMOUT_VALUE =
            "NB_SESSION_TIMEOUT";

        /// <summary>
        /// Attribute that keeps the database able to execute sql commands.
        /// </summary>
        protected GSIDatabase _objDatabase;

        #endregion Attribute(s)

        #region Constructor

        internal BRAVAFENNetUserDAOImpl(GSIDatabase objDatabase)
        {
            _objDatabase = objDatabase;
        }

        #endregion Constructor

        #region Method(s)

        /// <summary>
        /// Method responsible by returning the session timeout.
        /// This information is retrieved from the database.
        /// </summary>
        public int GetSessionTimeout()
        {
            // Reads one row and returns its timeout column as an integer.
            GSIDatabaseCommand objCommand = _objDatabase.GetCommand();
            objCommand.StartCommand(CONST_S_COMMAND_GET_SESSION_TIMEOUT);

            try
            {
                objCommand.Open();
                objCommand.Read();
                // Only the row reached by the single Read is used. The field name must match the
                // column that the command returns.
                return objCommand.FieldByName(CONST_S_FIELD_TIMOUT_VALUE).AsInteger;
            }
            finally
            {
                // Closing in finally releases the command even when Open, Read or the field lookup
                // throws.
                objCommand.Close();
            }
        }

        #endregion Method(s)
    }
}
