/*
 * Binds the shared web service client to its own save-client endpoint, used only by the inherited
 * SendClient; every other call is unchanged.
 */
namespace OblaDex.Core.Controller
{ 
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    #endregion

    #region CLASSES
    internal class RevitWebServiceController : AWebServiceController
    {
        private const string CONST_S_REVIT_SAVE_CLIENT_METHOD = "OblaDexService.svc/SaveRevitClient.json";

        protected override string SendClientMethod { get { return CONST_S_REVIT_SAVE_CLIENT_METHOD; } }
    }
    #endregion
}
