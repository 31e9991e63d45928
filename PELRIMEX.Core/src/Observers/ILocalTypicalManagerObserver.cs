/*
 * The list-changed calls pass no new list, so an observer has to reload what it shows;
 * TypicalListChanged names only the group whose typicals changed.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Observers
{
    /// <summary>
    /// Told of changes to the lists of local typicals and groups, and of requests refused.
    /// </summary>
    public interface ILocalTypicalManagerObserver
    {
        void GroupListChanged();
        void TypicalListChanged(ALocalTypicalGroup objGroup);
        /// <summary>
        /// Receives the typicals that were sent.
        /// </summary>
        void TypicalSentToInbox(IList<ALocalTypical> lstTypicals);
        /// <summary>
        /// The ErrorInvalidNew calls concern values given for something being created, so they get
        /// only that value.
        /// </summary>
        void ErrorInvalidNewGroupName(string sName);
        void ErrorGroupNameAlreadyExists(string sName);
        void ErrorGroupNotEmpty(ALocalTypicalGroup objGroup);
        /// <summary>
        /// These calls concern an existing group or typical, so they get it together with the
        /// refused value.
        /// </summary>
        void ErrorInvalidGroupName(ALocalTypicalGroup objGroup, string sName);
        void ErrorInvalidNewTypicalName(string sName);
        void ErrorInvalidNewTypicalThumbnail(IThumbnail objThumbnail);
        void ErrorInvalidNewTypicalDesc(string sDescription);
        void ErrorTypicalNameAlreadyExists(string sName);
        void ErrorInvalidTypicalName(ALocalTypical objTypical, string sName);
        void ErrorInvalidTypicalDescription(ALocalTypical objTypical, string sDescription);
        void ErrorInvalidTypicalThumbnail(ALocalTypical objTypical, IThumbnail objThumbnail);
        void ErrorInvalidTypicalProject(ALocalTypical objTypical, IProject objProject);
    }
}
