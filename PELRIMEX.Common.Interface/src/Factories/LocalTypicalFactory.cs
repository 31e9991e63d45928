/*
 * Supplies the model classes for typical groups, typicals and inbox packages, each built directly
 * from the given values.
 */
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Factories;

namespace PELRIMEX.Common.Interface.Factories
{
    public class LocalTypicalFactory : ILocalTypicalFactory
    {
        public ALocalTypicalGroup CreateGroupInstance(string sNumber, string sName)
        {
            return new ModelLocalTypicalGroup(sNumber, sName);
        }

        public ALocalTypical CreateTypicalInstance(ALocalTypicalGroup objGroup, string sNumber, string sName, string sDescription, IProject objProject, IThumbnail objThumbnail)
        {
            // The model constructor takes the thumbnail before the project, the reverse of this
            // method's parameter order.
            return new ModelLocalTypical(objGroup, sNumber, sName, sDescription, objThumbnail, objProject);
        }

        public ATypicalInboxPackage CreateInboxPackage(string sNumber, string sPath, string sComputer, string sAuthor)
        {
            return new ModelTypicalInboxPackage(sNumber, sPath, sComputer, sAuthor);
        }
    }
}
