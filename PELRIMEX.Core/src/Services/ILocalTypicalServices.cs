/*
 * Lists are filled into lists the caller gives rather than returned. HasTypicalGroup and
 * HasTypical check by name, and GetTypical finds a typical by its number. CreateTypical places the
 * new typical in a group, and ChangeGroupFromTypical moves a typical to another group. Observers
 * are attached and detached here.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Observers;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// The user's own typicals and their groups; observers hear of each change and refusal.
    /// </summary>
    public interface ILocalTypicalServices
    {
        void AttachObserver(ILocalTypicalManagerObserver objObserver);
        void DetachObserver(ILocalTypicalManagerObserver objObserver);
        ALocalTypicalGroup CreateTypicalGroup(string sName);
        bool HasTypicalGroup(string sName);
        void LoadTypicalGroups(IList<ALocalTypicalGroup> lstGroups);
        void RemoveLocalGroup(ALocalTypicalGroup objGroup);
        ALocalTypical CreateTypical(ALocalTypicalGroup objGroup, string sName, string sDescription, IProject objProject, IThumbnail objThumbnail);
        ALocalTypical GetTypical(string sNumber);
        bool HasTypical(string sName);
        void RemoveLocalTypical(ALocalTypical objTypical);
        void ChangeGroupFromTypical(ALocalTypical objLocalTypical, ALocalTypicalGroup objNewGroup);
        void SendToContentControllerInbox(IList<ALocalTypical> lstTypicals);
        /// <summary>
        /// Both searches fill an ITypical list, the same list type that ILibraryTypicalServices
        /// uses.
        /// </summary>
        void SearchTypicalsByMainProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
        void SearchTypicalsByProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
    }
}
