/*
 * Binds the shared web service client to its own save-client endpoint for the inherited
 * SendClient; every other call comes unchanged from AWebServiceController.
 */
namespace OblaDex.Core.Controller
{ 
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    #endregion

    #region CLASSES
    internal class AutoCADWebServiceController : AWebServiceController
    {
        private const string CONST_S_AUTOCAD_SAVE_CLIENT_METHOD = "OblaDexService.svc/SaveAutoCADClient.json";

        protected override string SendClientMethod { get { return CONST_S_AUTOCAD_SAVE_CLIENT_METHOD; } }
    }
    #endregion
}
