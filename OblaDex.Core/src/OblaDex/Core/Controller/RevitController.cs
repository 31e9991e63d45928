/*
 * Adapts the shared controller base to one host application. Initialize installs a JSON file DAO
 * for the source path and the matching web service controller, then runs the base setup, and
 * SoftwareOpened creates the client that Client returns. Activity parameters must be
 * RevitActivityParameter instances. File names arrive with the view name appended, so
 * CheckFileName strips it before sessions are recorded under that name.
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
    public class RevitController : AGlobalController
    {
        private RevitClient _objClientInfo;

        public override void Initialize(string sSourcePath, string sServiceKey, IWin32Window iMainWindowHandle)
        {
            _objFileDAO = new JsonDAORevitClient(sSourcePath);

            _objWebServiceController = new RevitWebServiceController();

            base.Initialize(sSourcePath, sServiceKey, iMainWindowHandle);
        }

        public override void SoftwareOpened(string sClientName)
        {
            _objClientInfo = new RevitClient(sClientName);
        }

        protected override void CheckActivityParameter(IActivityParameter objActivityParameter)
        {
            if (objActivityParameter == null || !(objActivityParameter is RevitActivityParameter))
            {
                throw new InvalidRevitActivityParameter();
            }            
        }

        protected override void AddNewActivitySession(String sFileName, IActivityParameter objActivityParameter)
        {
            RevitActivityParameter objRevitParam = objActivityParameter as RevitActivityParameter;

            RevitActivitySession objrevitActivitySession = new RevitActivitySession(sFileName, objRevitParam);
            Client.AddNewActivityPeriod(sFileName, objrevitActivitySession);
        }

        protected override String CheckFileName(String sFileName, IActivityParameter objActivityParameter)
        {
            // Removes the last ViewName.Length + 1 characters, one separator plus the view name,
            // so "House Level 1" with view "Level 1" gives "House". A name shorter than that makes
            // Remove throw, and a null parameter throws before it.
            RevitActivityParameter objRevitParam = objActivityParameter as RevitActivityParameter;

            //Why? Revit now (2014) returns the view name appended to the file name. We have to check this behavior
            //specially as new files need the view name for our documentation change watcher...
            String sResultName = sFileName.Remove(sFileName.Length - (1 + objRevitParam.ViewName.Length), objRevitParam.ViewName.Length + 1);
            // A name made of only the separator and the view name leaves nothing, so the new-file
            // placeholder is returned with the view name appended.
            if (string.IsNullOrEmpty(sResultName))
            {
                return string.Format("{0} {1}", CONST_S_NEWFILENAME, objRevitParam.ViewName);
            }

            return sResultName;
        }

        public override ISoftware Client { get { return _objClientInfo; } }
    }
    #endregion
}
