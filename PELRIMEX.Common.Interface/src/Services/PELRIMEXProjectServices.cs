using PELRIMEX.Common.Interface.Models;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The projects behind favorites: a project favorite names a user typical by number.
    /// </summary>
    public static class PELRIMEXProjectServices
    {
        /// <summary>
        /// The typical's project, or null when the user no longer has the typical.
        /// </summary>
        public static PELRIMEXProject GetProject(PELRIMEXProjectFavorite objFavorite)
        {
            return ServiceTypical.GetProject(ServiceTypical.GetLocalTypical(objFavorite.ObjectNumber));
        }
    }
}
