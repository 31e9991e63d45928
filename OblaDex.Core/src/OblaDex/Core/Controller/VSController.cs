/*
 * Adapts the shared controller base to one host application. Initialize installs a JSON file DAO
 * for the source path and the matching web service controller before running the base setup.
 * SoftwareOpened creates the client that Client returns, and recorded sessions go to that client.
 * Only VSActivityParameter instances are accepted, and file names pass through unchanged, so a
 * null or empty name gets no placeholder here.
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
    public class VSController : AGlobalController
    {
        /// <summary>
        /// Null until SoftwareOpened runs; Client returns it as is.
        /// </summary>
        private VSClient _objClientInfo;

        public override void Initialize(string sSourcePath, string sServiceKey, IWin32Window iMainWindowHandle)
        {
            this._objFileDAO = new JsonDAOVSClient(sSourcePath);

            this._objWebServiceController = new VSWebServiceController();

            base.Initialize(sSourcePath, sServiceKey, iMainWindowHandle);
        }

        public override void SoftwareOpened(string sClientName)
        {
            this._objClientInfo = new VSClient(sClientName);
        }

        protected override void CheckActivityParameter(IActivityParameter objActivityParameter)
        {
            if (objActivityParameter == null || !(objActivityParameter is VSActivityParameter))
            {
                throw new InvalidVSActivityParameter();
            }
        }

        protected override void AddNewActivitySession(String sFileName, IActivityParameter objActivityParameter)
        {
            VSActivityParameter objVSParam = objActivityParameter as VSActivityParameter;

            VSActivitySession objVsActivitySession = new VSActivitySession(sFileName, objVSParam);
            Client.AddNewActivityPeriod(sFileName, objVsActivitySession);
        }

        protected override String CheckFileName(String sFileName, IActivityParameter objActivityParameter)
        {
            return sFileName;
        }

        public override ISoftware Client { get { return this._objClientInfo; } }
    }
    #endregion
}
