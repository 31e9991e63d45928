/*
 * Manages local typicals and their groups, stored through a local typical DAO, and reports
 * outcomes to attached manager observers. Create and remove methods validate input, persist
 * through the DAO and then notify every manager observer; failures are reported through the
 * observers' error callbacks and the create methods return null instead of throwing. The service
 * registers itself as observer on each group and typical it creates or loads, and as each group's
 * children loader, so renames and edits made on those entities come back here to be checked
 * against existing names and saved. New groups and typicals get numbers built from a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils.IOLongPaths;
using PELRIMEX.Core.Observers;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Services
{
    internal class LocalTypicalServices : ILocalTypicalServices, ITypicalGroupChildrenLoader, ILocalTypicalGroupObserver, ILocalTypicalObserver,
        R0002, R0027, R0004, R0001, R0005, R0006, R0010
    {
        #region fields

        /// <summary>
        /// Sole storage access; every lookup, save, removal and export goes through it.
        /// </summary>
        ILocalTypicalDAO _objTypicalDAO;
        /// <summary>
        /// Manager observers in attach order; each notification loop calls them in that order, and
        /// with none attached, errors are not reported anywhere.
        /// </summary>
        List<ILocalTypicalManagerObserver> _lstObservers = new List<ILocalTypicalManagerObserver>();

        #endregion

        public LocalTypicalServices( ILocalTypicalDAO objTypicalDAO )
        { 
            _objTypicalDAO = objTypicalDAO;
        }

        #region private methods

        /// <summary>
        /// Generates a random number string.
        /// </summary>
        /// <returns></returns>
        string GenerateRandomNumber()
        {
            // Uses the Guid's default text form, 32 hex digits with four hyphens, so the result is
            // 36 characters long.
            return Guid.NewGuid().ToString();
        }

        #endregion private methods

        #region public methods

        /// <summary>
        /// Attach an ILocalTypicalManagerObserver entity, to be notified of events.
        /// </summary>
        /// <param name="objObserver">ILocalTypicalManagerObserver entity to be attached.</param>
        public void AttachObserver( ILocalTypicalManagerObserver objObserver )
        {
            // The Contains check keeps each observer in the list once, so it is not notified twice
            // for one event.
            if (!_lstObservers.Contains(objObserver))
                _lstObservers.Add(objObserver);
        }
        /// <summary>
        /// Dettatch an ILocalTypicalManagerObserver entity.
        /// </summary>
        /// <param name="objObserver">ILocalTypicalManagerObserver entity to be dettatched.</param>
        public void DetachObserver( ILocalTypicalManagerObserver objObserver )
        {
            // Detaching an observer that was never attached does nothing.
            if (_lstObservers.Contains(objObserver))
                _lstObservers.Remove(objObserver);
        }

        #endregion

        #region TypicalGroup

        /// <summary>
        /// Creates a new empty LocalTypicalGroup.
        /// </summary>
        /// <param name="sName">The name of the group.</param>
        /// <returns>The created ALocalTypicalGroup entity.</returns>
        public ALocalTypicalGroup CreateTypicalGroup( string sName )
        {
            // The existing-name check runs before validation, so a name that both exists and is
            // invalid reports only ErrorGroupNameAlreadyExists.
            if (!HasTypicalGroup(sName))
            {
                if (ALocalTypicalGroup.IsValidName(sName))
                { 
                    string sGroupNumber = GenerateRandomNumber();
                    
                    ALocalTypicalGroup objNewLocalTypicalGroup = ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateGroupInstance( sGroupNumber, sName );
                    // Lets the group load its typicals through this service's
                    // ITypicalGroupChildrenLoader members, which also attach this service to each
                    // loaded typical.
                    objNewLocalTypicalGroup.SetTypicalChildrenLoader(this);

                    _objTypicalDAO.SaveGroup( objNewLocalTypicalGroup );                    
                    // From here on the group asks CanChangeName before a rename and calls
                    // NameChanged after it, which saves the group.
                    objNewLocalTypicalGroup.AttachObserver(this);
                    //Notify List Changed
                    foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                        objManagerObserver.GroupListChanged();                    
                    return objNewLocalTypicalGroup;
                }
                else
                    foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                        objManagerObserver.ErrorInvalidNewGroupName( sName );
            }
            else            
                foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                    objManagerObserver.ErrorGroupNameAlreadyExists(sName);
            
            // Reached on either error path; callers must check for null.
            return null;
        }
        /// <summary>
        /// Verifies if a given LocalTypicalGroup Exists
        /// </summary>
        /// <param name="sName">Name of the Typical Group.</param>
        /// <returns></returns>
        public bool HasTypicalGroup( string sName )
        {
            return _objTypicalDAO.HasTypicalGroup( sName );
        }
        /// <summary>
        /// Loads a collection of Local Typical Groups stored in the current location.
        /// </summary>
        /// <param name="lstGroups">As Parameter out will be a list of Entities ALocalTypicalGroup.</param>
        public void LoadTypicalGroups( IList<ALocalTypicalGroup> lstGroups )
        {
            // The DAO fills the list, then every group in it is wired the same way
            // CreateTypicalGroup wires a new group.
            _objTypicalDAO.LoadTypicalGroups( lstGroups );
            foreach (ALocalTypicalGroup objGroup in lstGroups)
            {
                objGroup.SetTypicalChildrenLoader(this);
                objGroup.AttachObserver(this);
            }
        }
        /// <summary>
        /// Removes a local group that has no children. To remove the group with children, remove the children first.
        /// Requirement: R0027 a
        /// Requirement: R0002 a
        /// </summary>        
        /// <param name="objGroup">The local typical group to be removed.</param>
        public void RemoveLocalGroup( ALocalTypicalGroup objGroup )
        {
            // Only a group with no typicals is removed; otherwise observers get ErrorGroupNotEmpty
            // and nothing is deleted.
            if (objGroup.HasTypicals() == false)
            {
                // Detached before removal so the deleted group no longer calls back into this
                // service.
                objGroup.DetachObserver(this);
                _objTypicalDAO.RemoveGroup( objGroup );
                foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                    objManagerObserver.GroupListChanged();
            }
            else
                foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                    objManagerObserver.ErrorGroupNotEmpty( objGroup );
        }
        #endregion

        #region Typical

        /// <summary>
        /// Creates a new empty LocalTypical.
        /// </summary>
        /// <param name="objGroup">The the LocalTypicalGroup.</param>
        /// <param name="sName">The name of the Typical.</param>
        /// <param name="sDescription">The description of the Typical.</param>
        /// <param name="objProject">The object that represents the project.</param>
        /// <param name="objThumbnail">The object that represents the thumbnail.</param>
        /// <returns></returns>
        public ALocalTypical CreateTypical( ALocalTypicalGroup objGroup, string sName, string sDescription, IProject objProject, IThumbnail objThumbnail )
        {
            // HasTypical takes only the name, so uniqueness is checked through the DAO regardless
            // of the target group.
            if (!HasTypical(sName))
            {
                // All four checks run up front so that the error branch below can pick which one
                // to report.
                bool isValidName = ALocalTypical.IsValidName(sName);
                bool isValidThumbnail = ALocalTypical.IsValidThumbnail(objThumbnail);
                bool isValidDescription = ALocalTypical.IsValidDescription(sDescription);
                bool isValidProject = ALocalTypical.IsValidProject(objProject);

                if (isValidName)
                {
                    if (isValidThumbnail)
                    {
                        if (isValidDescription)
                        {
                            if (isValidProject)
                            {
                                string sTypicalNumber = GenerateRandomNumber();

                                ALocalTypical objTypical = ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateTypicalInstance(objGroup, sTypicalNumber, sName, sDescription, objProject, objThumbnail);

                                // The typical is saved first, then added to the group and the
                                // group saved, so the stored group refers to a typical that
                                // already exists in storage.
                                _objTypicalDAO.SaveTypical(objTypical);
                                // Attaching makes later name, thumbnail, description and project
                                // changes on the typical save through the ILocalTypicalObserver
                                // members below.
                                objTypical.AttachObserver(this);
                                objGroup.AddTypical(objTypical);
                                
                                _objTypicalDAO.SaveGroup(objGroup);                                
                                //Notify List Changed
                                foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                                    objManagerObserver.TypicalListChanged(objGroup);

                                return objTypical;
                            }
                        }
                    }
                }
                
                // Errors are reported in priority order name, thumbnail, description; for example,
                // an invalid name together with an invalid thumbnail reports only
                // ErrorInvalidNewTypicalName.
                if (!isValidName)
                    foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                        objManagerObserver.ErrorInvalidNewTypicalName(sName);
                else if (!isValidThumbnail)
                    foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                        objManagerObserver.ErrorInvalidNewTypicalThumbnail(objThumbnail);
                else if (!isValidDescription)
                    foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                        objManagerObserver.ErrorInvalidNewTypicalDesc(sDescription);
            }
            else
                foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                    objManagerObserver.ErrorTypicalNameAlreadyExists(sName);

            // Returned on every path that did not create the typical.
            return null;
        }
        /// <summary>
        /// Obtains a ALocalTypical object from it's number.
        /// </summary>
        /// <param name="sNumber"></param>
        /// <returns></returns>
        public ALocalTypical GetTypical( string sNumber )
        {
            return _objTypicalDAO.GetTypical( sNumber );
        }
        /// <summary>
        /// Verifies if a given LocalTypical Exists.
        /// </summary>
        /// <param name="sName"> Name of the Typical.</param>
        /// <returns>true if LocalTypical Exists.</returns>
        public bool HasTypical(string sName)
        {
            // Name lookup through the DAO; CreateTypical and the typical rename check both depend
            // on it.
            return _objTypicalDAO.HasTypical(sName);
        }
        /// <summary>
        /// Remove a Local Typical.
        /// </summary>
        /// <param name="objTypical">An ALocalTypical object that represents the typical to be removed.</param>
        public void RemoveLocalTypical( ALocalTypical objTypical )
        {
            // The group is read before removal so it can be reloaded and passed to observers
            // afterwards.
            objTypical.DetachObserver(this);
            ALocalTypicalGroup objGroup = objTypical.Group;
            _objTypicalDAO.RemoveTypical(objTypical);
            // The group refreshes its children from storage, so the removed typical drops out of
            // its list.
            objGroup.ReloadTypicals();

            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.TypicalListChanged(objGroup);
        }
        /// <summary>
        /// Changes the group of a local Typical.
        /// </summary>
        /// <param name="objLocalTypical">The local typical that will change it's group.</param>
        /// <param name="objNewGroup">Object that represents the new group.</param>
        public void ChangeGroupFromTypical( ALocalTypical objLocalTypical, ALocalTypicalGroup objNewGroup )
        {
            // Moves the typical by removing it from its current group and saving that group, then
            // setting its Group and adding it to the new group and saving that; the typical itself
            // is not saved here and no manager observer is notified.
            ALocalTypicalGroup objCurrentGroup = objLocalTypical.Group;
            objCurrentGroup.RemoveTypical(objLocalTypical);
            _objTypicalDAO.SaveGroup(objCurrentGroup);
            objLocalTypical.Group = objNewGroup;
            objNewGroup.AddTypical(objLocalTypical);
            _objTypicalDAO.SaveGroup(objNewGroup);
        }
        /// <summary>
        /// Exports a collection of local typicals to the inbox of the main location.
        /// </summary>
        /// <param name="lstTypicals"> A collection of Entities ALocalTypical.</param>
        public void SendToContentControllerInbox( IList<ALocalTypical> lstTypicals )
        {
            // A new Guid serves as both the package number and the folder name under the main
            // location's inbox typicals path.
            string sNumber = Guid.NewGuid().ToString();
            string sPath = ZlpPathHelper.Combine(ServiceManager.Current.GetMainLocationInboxTypicalsPath(), sNumber);
            // The user is recorded as domain and user name joined by a backslash.
            string sUser = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
            string sMachine = Environment.MachineName;

            ATypicalInboxPackage objPackage = ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateInboxPackage(sNumber, sPath, sMachine, sUser);
            // Observers are told only after ExportTypical returns; if it throws, no
            // TypicalSentToInbox is sent.
            _objTypicalDAO.ExportTypical(lstTypicals, objPackage);

            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.TypicalSentToInbox(lstTypicals);
        }

        /// <summary>
        /// Local search goes straight to the local DAO, with no walk over authors and libraries.
        /// </summary>
        public void SearchTypicalsByMainProduct( IList<ITypical> lstTypicals, IPRODUCT objProduct )
        {
            _objTypicalDAO.LoadTypicalsByMainProduct( lstTypicals, objProduct );
        }
        public void SearchTypicalsByProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct)
        {
            _objTypicalDAO.LoadTypicalsByProduct(lstTypicals, objProduct);
        }

        #endregion

        #region ITypicalGroupChildrenLoader Members

        /// <summary>
        /// Called by a group when it loads its children: the DAO fills the list, then this service
        /// observes each typical so later edits are saved.
        /// </summary>
        void ITypicalGroupChildrenLoader.LoadLocalTypicals( ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals )
        {                  
            _objTypicalDAO.LoadTypicals( objGroup, lstTypicals );
            foreach (ALocalTypical objTypical in lstTypicals)
            {
                objTypical.AttachObserver(this);
            }
        } 
        /// <summary>
        /// Same as the overload above, passing the cache flag through to the DAO.
        /// </summary>
        void ITypicalGroupChildrenLoader.LoadLocalTypicals( ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, bool bUseCache )
        { 
            _objTypicalDAO.LoadTypicals( objGroup, lstTypicals , bUseCache );
            foreach (ALocalTypical objTypical in lstTypicals)
            {
                objTypical.AttachObserver(this);
            }
        }

        #endregion

        #region ILocalTypicalGroupObserver Members

        bool ILocalTypicalGroupObserver.CanChangeName( ALocalTypicalGroup objGroup, string sNewName )
        {
            // A rename is allowed only when the DAO reports no group with the new name.
            return !_objTypicalDAO.HasTypicalGroup(sNewName);
        }
        void ILocalTypicalGroupObserver.NameChanged( ALocalTypicalGroup objGroup, string sOldName )
        {
            // Saves the whole group after a rename; the old name is not used.
            _objTypicalDAO.SaveGroup( objGroup );
        }
        /// <summary>
        /// Forwards to manager observers with the name only, dropping the group.
        /// </summary>
        void ILocalTypicalGroupObserver.ErrorGroupNameAlreadyExists( ALocalTypicalGroup objGroup, string sName )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorGroupNameAlreadyExists(sName);
        }
        /// <summary>
        /// Forwards with both the group and the rejected name.
        /// </summary>
        void ILocalTypicalGroupObserver.ErrorInvalidGroupNewName( ALocalTypicalGroup objGroup,string sName )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorInvalidGroupName(objGroup, sName);
        }
        #endregion

        #region ILocalTypicalObserver Members

        bool ILocalTypicalObserver.CanChangeName( ALocalTypical objTypical, string sNewName )
        {
            // Same rule as the group rename check, applied to typical names.
            return !_objTypicalDAO.HasTypical(sNewName);
        }
        void ILocalTypicalObserver.NameChanged( ALocalTypical objTypical, string sOldName )
        {
            // Every property change on a typical saves the whole typical, as do the three handlers
            // below.
            _objTypicalDAO.SaveTypical(objTypical);
        }
        void ILocalTypicalObserver.ThumbnailChanged( ALocalTypical objTypical, IThumbnail objOldThumbnail )
        {
            _objTypicalDAO.SaveTypical(objTypical);
        }
        void ILocalTypicalObserver.DescriptionChanged( ALocalTypical objTypical, string sOldDescription )
        {
            _objTypicalDAO.SaveTypical(objTypical);
        }
        void ILocalTypicalObserver.ProjectChanged( ALocalTypical objTypical, IProject objOldProject )
        {
            _objTypicalDAO.SaveTypical(objTypical);
        }
        /// <summary>
        /// Relays a rejected rename to manager observers with the name only.
        /// </summary>
        void ILocalTypicalObserver.ErrorTypicalNameAlreadyExists( ALocalTypical objTypical, string sName )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorTypicalNameAlreadyExists(sName);
        }
        /// <summary>
        /// Each error handler from here on relays the typical and the rejected value to the
        /// matching manager observer callback.
        /// </summary>
        void ILocalTypicalObserver.ErrorInvalidTypicalNewName( ALocalTypical objTypical, string sName )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorInvalidTypicalName(objTypical, sName);
        }
        void ILocalTypicalObserver.ErrorInvalidTypicalNewDescription( ALocalTypical objTypical, string sDescription )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorInvalidTypicalDescription(objTypical, sDescription);
        }
        void ILocalTypicalObserver.ErrorInvalidTypicalNewThumbnail( ALocalTypical objTypical, IThumbnail objThumbnail )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorInvalidTypicalThumbnail(objTypical, objThumbnail);
        }
        void ILocalTypicalObserver.ErrorInvalidTypicalNewProject( ALocalTypical objTypical, IProject objProject )
        {
            foreach (ILocalTypicalManagerObserver objManagerObserver in _lstObservers)
                objManagerObserver.ErrorInvalidTypicalProject(objTypical, objProject);
        }

        #endregion

    }
}
