/*
 * Adapts the shared controller base to one host application. Initialize plugs in a JSON file DAO
 * for the source path and the matching web service controller before the base setup runs.
 * SoftwareOpened creates the client object that Client exposes, and each recorded session is added
 * to that client under its file name. Unlike the other controllers shown, it accepts any activity
 * parameter and only replaces an empty file name.
 */
using System;
using System.Windows.Forms;
using OblaDex.Core.Model;
using OblaDex.Core.XmlDAO;

namespace OblaDex.Core.Controller
{
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    #endregion

    #region CLASSES
    public class AutoCADController : AGlobalController
    {
        private AutoCADClient _objClientInfo;

        public override void Initialize(string sSourcePath, string sServiceKey, IWin32Window iMainWindowHandle)
        {
            _objFileDAO = new JsonDAOAutoCADClient(sSourcePath);

            _objWebServiceController = new AutoCADWebServiceController();

            base.Initialize(sSourcePath, sServiceKey, iMainWindowHandle);
        }

        public override void SoftwareOpened(string sClientName)
        {
            _objClientInfo = new AutoCADClient(sClientName);
        }

        protected override void CheckActivityParameter(IActivityParameter objActivityParameter)
        {
            //--Nothing to do
        }

        protected override void AddNewActivitySession(String sFileName, IActivityParameter objActivityParameter)
        {
            AutoCADActivityParameter objAutoCADParam = objActivityParameter as AutoCADActivityParameter;

            AutoCADActivitySession objAutoCADActivitySession = new AutoCADActivitySession(sFileName, objAutoCADParam);
            Client.AddNewActivityPeriod(sFileName, objAutoCADActivitySession);
        }

        /// <summary>
        /// Null or empty names map to CONST_S_NEWFILENAME, so a session is always recorded under a
        /// non-empty name.
        /// </summary>
        protected override string CheckFileName(String sFileName, IActivityParameter objActivityParameter)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                return CONST_S_NEWFILENAME;
            }

            return sFileName;
        }

        /// <summary>
        /// Null until SoftwareOpened has run.
        /// </summary>
        public override ISoftware Client { get { return _objClientInfo; } }
    }
    #endregion
}
