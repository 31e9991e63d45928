/*
 * Every check runs in a fixed order and stops at the first failure, so each listener hears exactly
 * one outcome for each add, name change or path change. Add listeners and change listeners are
 * kept in separate lists. After a name change, a path change, an access change or a removal, the
 * location's manager is forgotten in ServiceManager, so services built for the old settings aren't
 * reused. ChangeAccess and ChangeActive tell no listener, and ChangeActive does not forget the
 * manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Adds, changes and removes the locations (folders holding libraries); the outcome of a
    /// change is told to the listeners.
    /// </summary>
    public class LocationServices
    {
        /// <summary>
        /// All reading and storing of locations goes through this DAO.
        /// </summary>
        private ILocationDAO _objLocationDAO;
        private List<IAddNewLocationListener> _lstAddListeners = new List<IAddNewLocationListener>();
        private List<IChangeLocationListener> _lstChangeListeners = new List<IChangeLocationListener>();

        internal LocationServices(ILocationDAO objLocationDAO)
        {
            _objLocationDAO = objLocationDAO;
        }

        /// <summary>
        /// A listener that is already present isn't added again, so it hears each outcome only
        /// once.
        /// </summary>
        public void AddListener(IAddNewLocationListener objListener) { if (!_lstAddListeners.Contains(objListener)) _lstAddListeners.Add(objListener); }
        public void AddListener(IChangeLocationListener objListener) { if (!_lstChangeListeners.Contains(objListener)) _lstChangeListeners.Add(objListener); }
        /// <summary>
        /// Removing a listener that isn't present does nothing.
        /// </summary>
        public void RemoveListener(IAddNewLocationListener objListener) { _lstAddListeners.Remove(objListener); }
        public void RemoveListener(IChangeLocationListener objListener) { _lstChangeListeners.Remove(objListener); }

        public void LoadLocations(ICollection<ILOCATION> lstLocations)
        {
            _objLocationDAO.LoadLocations(lstLocations);
        }

        public ILOCATION GetMainLocation()
        {
            return _objLocationDAO.GetMainLocation();
        }

        public ILOCATION GetLocation(string sNumber)
        {
            return _objLocationDAO.GetLocationByNumber(sNumber);
        }

        public void SaveNewLocation(string sName, string sPath, LocationAccess objAccess)
        {
            // The cheap lookups come before any disk access. Example: if the name is already taken
            // and the path is also missing, listeners hear only NameAlreadyExists. Writing to the
            // disk is tested only when ReadWrite access is asked for.
            if (_objLocationDAO.GetLocationByName(sName) != null)
                _lstAddListeners.ForEach(objListener => objListener.NameAlreadyExists());
            else if (_objLocationDAO.GetLocationByPath(sPath) != null)
                _lstAddListeners.ForEach(objListener => objListener.PathAlreadyExists());
            else if (!Directory.Exists(sPath))
                _lstAddListeners.ForEach(objListener => objListener.PathNotFound());
            else if (!CanRead(sPath))
                _lstAddListeners.ForEach(objListener => objListener.PathInnaccessibleToRead());
            else if (objAccess == LocationAccess.ReadWrite && !CanWrite(sPath))
                _lstAddListeners.ForEach(objListener => objListener.PathInnaccessibleToWrite());
            else
            {
                // The number is a new GUID string, and the final true saves the location as
                // active.
                ILOCATION objLocation = _objLocationDAO.SaveLocation(Guid.NewGuid().ToString(), sName, sPath, objAccess, true);
                // Listeners get the location the DAO returns, not one built here.
                _lstAddListeners.ForEach(objListener => objListener.LocationSaved(objLocation));
            }
        }

        public void ChangeName(string sNumber, string sName)
        {
            // Both lookups run before the checks. A missing location is reported before any clash
            // of names.
            ILOCATION objLocation = _objLocationDAO.GetLocationByNumber(sNumber);
            ILOCATION objNamed = _objLocationDAO.GetLocationByName(sName);
            // A name held by this same location counts as free, so renaming to the current name
            // succeeds and still calls LocationChanged.
            if (objLocation == null)
                _lstChangeListeners.ForEach(objListener => objListener.LocationDoesntExists());
            else if (objNamed != null && objNamed.Number != sNumber)
                _lstChangeListeners.ForEach(objListener => objListener.NameAlreadyExists());
            else
                Changed(_objLocationDAO.SaveLocation(sNumber, sName, objLocation.Path, objLocation.Access, objLocation.IsActive));
        }

        /// <summary>
        /// Follows the same order as SaveNewLocation, after checking that the location exists. A
        /// path held by this same location counts as free.
        /// </summary>
        public void ChangePath(string sNumber, string sPath)
        {
            ILOCATION objLocation = _objLocationDAO.GetLocationByNumber(sNumber);
            ILOCATION objAtPath = _objLocationDAO.GetLocationByPath(sPath);
            // Writing is tested only when the existing location has ReadWrite access.
            if (objLocation == null)
                _lstChangeListeners.ForEach(objListener => objListener.LocationDoesntExists());
            else if (objAtPath != null && objAtPath.Number != sNumber)
                _lstChangeListeners.ForEach(objListener => objListener.PathAlreadyExists());
            else if (!Directory.Exists(sPath))
                _lstChangeListeners.ForEach(objListener => objListener.PathNotFound());
            else if (!CanRead(sPath))
                _lstChangeListeners.ForEach(objListener => objListener.PathInnaccessibleToRead());
            else if (objLocation.Access == LocationAccess.ReadWrite && !CanWrite(sPath))
                _lstChangeListeners.ForEach(objListener => objListener.PathInnaccessibleToWrite());
            else
                Changed(_objLocationDAO.SaveLocation(sNumber, objLocation.Name, sPath, objLocation.Access, objLocation.IsActive));
        }

        /// <summary>
        /// Write access is only granted where this machine can write; returns false otherwise. The
        /// read-write location is the main one, so the one that was main becomes read-only.
        /// </summary>
        public bool ChangeAccess(string sNumber, LocationAccess objAccess)
        {
            ILOCATION objLocation = _objLocationDAO.GetLocationByNumber(sNumber);
            // Returns false before anything is saved when the number is unknown, or when ReadWrite
            // is asked for a path this machine can't write to.
            if (objLocation == null || (objAccess == LocationAccess.ReadWrite && !CanWrite(objLocation.Path)))
                return false;
            // For Read access the list stays empty, so no other location is demoted.
            List<ILOCATION> lstLocations = new List<ILOCATION>();
            if (objAccess == LocationAccess.ReadWrite)
                _objLocationDAO.LoadLocations(lstLocations);
            // Example: A is ReadWrite and B is asked to become ReadWrite. A is saved as Read and
            // its manager is forgotten, and then B is saved as ReadWrite. B itself is skipped by
            // its number, so asking ReadWrite again for the location that already has it changes
            // no other location.
            foreach (ILOCATION objOther in lstLocations.FindAll(objItem => objItem.Access == LocationAccess.ReadWrite && objItem.Number != objLocation.Number))
            {
                _objLocationDAO.SaveLocation(objOther.Number, objOther.Name, objOther.Path, LocationAccess.Read, objOther.IsActive);
                ServiceManager.Current.ForgetManager(objOther.Number);
            }
            // Only the access changes; the name, path and active state are saved as they were.
            _objLocationDAO.SaveLocation(sNumber, objLocation.Name, objLocation.Path, objAccess, objLocation.IsActive);
            // A location's services were made for its old access.
            ServiceManager.Current.ForgetManager(sNumber);
            return true;
        }

        /// <summary>
        /// Saves from the fields of the object passed in, without looking the location up again by
        /// its number.
        /// </summary>
        public void ChangeActive(ILOCATION objLocation, bool bIsActive)
        {
            _objLocationDAO.SaveLocation(objLocation.Number, objLocation.Name, objLocation.Path, objLocation.Access, bIsActive);
        }

        public void RemoveLocation(string sNumber)
        {
            // The manager is forgotten after the removal, so no services stay cached under a
            // number that no longer exists.
            _objLocationDAO.RemoveLocation(sNumber);
            ServiceManager.Current.ForgetManager(sNumber);
        }

        private void Changed(ILOCATION objLocation)
        {
            // The manager is forgotten before any listener runs, so listeners work after the old
            // services have been dropped.
            ServiceManager.Current.ForgetManager(objLocation.Number);
            _lstChangeListeners.ForEach(objListener => objListener.LocationChanged(objLocation));
        }

        private static bool CanRead(string sPath)
        {
            // Listing the entries is the test for reading; any exception, such as a denied access,
            // counts as not readable.
            try { Directory.GetFileSystemEntries(sPath); return true; }
            catch (Exception) { return false; }
        }

        private static bool CanWrite(string sPath)
        {
            // The probe has a GUID name ending in .lck, so it can't clash with a file that already
            // exists.
            string sProbe = Path.Combine(sPath, Guid.NewGuid().ToString() + ".lck");
            // The probe is written empty and then deleted; an exception from either step returns
            // false.
            try { File.WriteAllText(sProbe, ""); File.Delete(sProbe); return true; }
            catch (Exception) { return false; }
        }
    }
}
