/*
 * Creates the user's local typical groups and typicals from numbers the caller has already chosen,
 * and inbox packages that record a path, a computer and an author.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Factories
{
    public interface ILocalTypicalFactory
    {
        ALocalTypicalGroup CreateGroupInstance(string sNumber, string sName);
        ALocalTypical CreateTypicalInstance(ALocalTypicalGroup objGroup, string sNumber, string sName, string sDescription, IProject objProject, IThumbnail objThumbnail);
        ATypicalInboxPackage CreateInboxPackage(string sNumber, string sPath, string sComputer, string sAuthor);
    }
}
