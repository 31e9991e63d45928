/*
 * Keeps location records as attributes on the "location" elements under a "locations" root in an
 * XML source, and exposes them through ILocationDAO. Nodes are read through the SingleDepthXmlDB
 * wrapper and turned into LocationXmlItem objects by DoLoadLocation. Writes go through
 * DoSaveLocation or RemoveLocation, and each of these commits straight away. Every lookup scans
 * all nodes again, so no state is held besides the wrapper.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	public class XmlDAOLocation : ILocationDAO
	{
		#region Constants
		
		private const string CONST_S_ROOT_LOCATION_TAG = "locations";
		private const string CONST_S_ITEM_LOCATION_TAG = "location";
		
		/// <summary>
		/// The number attribute is the key that the wrapper receives in the constructor, and
		/// GetNode and RemoveNode look nodes up by it.
		/// </summary>
		private const string CONST_S_ATT_LOCATION_NUMBER = "number";
		private const string CONST_S_ATT_LOCATION_NAME = "name";
		private const string CONST_S_ATT_LOCATION_PATH = "path";
		private const string CONST_S_ATT_LOCATION_ACCESS = "access";
		private const string CONST_S_ATT_LOCATION_ACTIVE = "active";

		/// <summary>
		/// Access is stored in lowercase short form, and reading lowercases the stored value first,
		/// so "R" or "RW" also match.
		/// </summary>
		private const string CONST_S_LOCATION_ACCCESS_READ_VALUE = "r";
		private const string CONST_S_LOCATION_ACCCESS_READWRITE_VALUE = "rw";
		
		#endregion
		#region Member Variables
		
		private SingleDepthXmlDB _objDB;

		#endregion
		#region Constructors

		public XmlDAOLocation(string sSourcePath)
		{
			_objDB = new SingleDepthXmlDB(sSourcePath, CONST_S_ROOT_LOCATION_TAG, CONST_S_ITEM_LOCATION_TAG, CONST_S_ATT_LOCATION_NUMBER);
		}
		#endregion
		#region Methods

		#region Private

		/// <summary>
		/// Fills an existing item in place rather than returning one, so each caller creates a
		/// fresh LocationXmlItem for every node.
		/// </summary>
		private void DoLoadLocation(XmlNode objSourceNode, LocationXmlItem objLocation)
		{
			objLocation.Number = AXmlDB.GetStringAttribute(objSourceNode, CONST_S_ATT_LOCATION_NUMBER);
			objLocation.Name = AXmlDB.GetStringAttribute(objSourceNode, CONST_S_ATT_LOCATION_NAME);
			objLocation.Path = AXmlDB.GetStringAttribute(objSourceNode, CONST_S_ATT_LOCATION_PATH);

			string sAccessTemp = AXmlDB.GetStringAttribute(objSourceNode, CONST_S_ATT_LOCATION_ACCESS).ToLower();

			// An access value other than "r" or "rw" matches neither branch, and Access keeps
			// whatever value the item already held.
			if (sAccessTemp.Equals(CONST_S_LOCATION_ACCCESS_READ_VALUE))
				objLocation.Access = LocationAccess.Read;
			
			else if (sAccessTemp.Equals(CONST_S_LOCATION_ACCCESS_READWRITE_VALUE))
				objLocation.Access = LocationAccess.ReadWrite;

			// True is passed as the fallback for the active attribute.
			objLocation.IsActive = AXmlDB.GetOptionalBooleanAttribute(objSourceNode, CONST_S_ATT_LOCATION_ACTIVE, true);
		}

		/// <summary>
		/// Updates the node whose number matches, or builds a new one, then commits and returns an
		/// item built from the arguments rather than from the saved XML.
		/// </summary>
		private ILOCATION DoSaveLocation(string sNumber, string sName, string sPath, LocationAccess objAccess, bool bIsActive)
		{
			XmlNode objLocationNode = _objDB.GetNode(sNumber);

			if (objLocationNode == null)
			{
				// The number attribute is only written when the node is created, so an existing
				// record's number is never rewritten.
				objLocationNode = AXmlDB.CreateNewEmptyElement(CONST_S_ITEM_LOCATION_TAG);
				AXmlDB.AppendStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_NUMBER, sNumber);
			}

			AXmlDB.SetStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_NAME, sName);
			AXmlDB.SetStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_PATH, sPath);

			// An access value other than Read or ReadWrite leaves any stored access attribute as
			// it was.
			if (objAccess == LocationAccess.Read)
				AXmlDB.SetStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_ACCESS, CONST_S_LOCATION_ACCCESS_READ_VALUE);

			else if (objAccess == LocationAccess.ReadWrite)
				AXmlDB.SetStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_ACCESS, CONST_S_LOCATION_ACCCESS_READWRITE_VALUE);

		    // bool.ToString writes "True" or "False".
		    AXmlDB.SetStringAttribute(objLocationNode, CONST_S_ATT_LOCATION_ACTIVE, bIsActive.ToString());

			// SaveNode stages the node, and Commit persists it, so the record survives only if
			// both calls run in this order.
			_objDB.SaveNode(objLocationNode);
			_objDB.Commit();

			LocationXmlItem objNewLocation = new LocationXmlItem();
			objNewLocation.Number = sNumber;
			objNewLocation.Name = sName;
			objNewLocation.Path = sPath;
			objNewLocation.Access = objAccess;
			objNewLocation.IsActive = bIsActive;

			return objNewLocation;
		}
		#endregion

		#region ILocationRepostory Members

		public void LoadLocations(ICollection<ILOCATION> lstLocations)
		{
			List<XmlNode> objTempList = _objDB.GetAllNodes();
			
			LocationXmlItem objNewLocation;;
			
			foreach (XmlNode objNode in objTempList)
			{
				objNewLocation = new LocationXmlItem();
				DoLoadLocation(objNode, objNewLocation);

				lstLocations.Add(objNewLocation);
			}
		}

		/// <summary>
		/// Returns the first read-write location in document order, or null if there is none. Every
		/// earlier node is fully loaded only to test its access.
		/// </summary>
		public ILOCATION GetMainLocation()
		{
			List<XmlNode> objTempList = _objDB.GetAllNodes();

			LocationXmlItem objNewLocation;

			foreach (XmlNode objNode in objTempList)
			{
				objNewLocation = new LocationXmlItem();
				DoLoadLocation(objNode, objNewLocation);

				// For example, with nodes whose access is "r", then "rw", then "rw", the second
				// node is returned.
				if (objNewLocation.Access == LocationAccess.ReadWrite)
					return objNewLocation;
			}
			return null;
		}

		public ILOCATION SaveLocation(string sNumber, string sName, string sPath, LocationAccess objAccess, bool bIsActive)
		{
			return DoSaveLocation(sNumber, sName, sPath, objAccess, bIsActive);
		}

		/// <summary>
		/// Scans the nodes and compares numbers with invariant-culture, case-insensitive matching,
		/// so "a1" finds "A1". The first match wins, and null means no match.
		/// </summary>
		public ILOCATION GetLocationByNumber(string sNumber)
		{
			List<XmlNode> lstLocations = _objDB.GetAllNodes();
			
			LocationXmlItem objNewLocation;

			foreach (XmlNode objNode in lstLocations)
			{
				if (AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_LOCATION_NUMBER).Equals(sNumber, StringComparison.InvariantCultureIgnoreCase))
				{
					objNewLocation = new LocationXmlItem();
					DoLoadLocation(objNode, objNewLocation);
					return objNewLocation;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same scan and comparison as GetLocationByNumber, applied to the name attribute.
		/// </summary>
		public ILOCATION GetLocationByName(string sName)
		{
			List<XmlNode> lstLocations = _objDB.GetAllNodes();
			
			LocationXmlItem objNewLocation;

			foreach (XmlNode objNode in lstLocations)
			{
				if (AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_LOCATION_NAME).Equals(sName, StringComparison.InvariantCultureIgnoreCase))
				{
					objNewLocation = new LocationXmlItem();
					DoLoadLocation(objNode, objNewLocation);
					return objNewLocation;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Uses the same scan and comparison as GetLocationByNumber, applied to the path attribute.
		/// </summary>
		public ILOCATION GetLocationByPath(string sPath)
		{
			List<XmlNode> lstLocations = _objDB.GetAllNodes();

			LocationXmlItem objNewLocation;
			
			foreach (XmlNode objNode in lstLocations)
			{
				if (AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_LOCATION_PATH).Equals(sPath, StringComparison.InvariantCultureIgnoreCase))
				{
					objNewLocation = new LocationXmlItem();
					DoLoadLocation(objNode, objNewLocation);

					return objNewLocation;
				}
			}

			return null;
		}

		/// <summary>
		/// Removal is committed at once, like a save.
		/// </summary>
		public void RemoveLocation(string sNumber)
		{
			_objDB.RemoveNode(sNumber);
			_objDB.Commit();
		}

		/// <summary>
		/// No cache is kept here, so both caching switches have nothing to change, and each lookup
		/// goes back to _objDB.
		/// </summary>
		public void DisableCaching()
		{

		}

		public void EnableCaching()
		{

		}

		#endregion

		#endregion

		#region Classe LocationXmlItem

		/// <summary>
		/// A plain holder filled by DoLoadLocation or DoSaveLocation. It has no link back to its
		/// XML node, so changing its properties does not update the file.
		/// </summary>
		private class LocationXmlItem : ILOCATION
		{
		    #region Construcotrs
			public LocationXmlItem()
			{
			}
            #endregion
            #region Member Variables
            private string _sNumber;
            private string _sName;
            private string _sPath;
		    private bool _bIsActive;
			private LocationAccess _objAccess;
	        #endregion
            #region ILocationItem Members

		    public string Number
		    {
		        get
		        {
		            return (_sNumber);
		        }
		        set
		        {
		            _sNumber = value;
		        }
		    }

		    public string Name
		    {
		        get
		        {
		            return (_sName);
		        }
		        set
		        {
		            _sName = value;
		        }
		    }

		    public string Path
		    {
		        get
		        {
		            return (_sPath);
		        }
		        set
		        {
		            _sPath = value;
		        }
		    }

		    public LocationAccess Access
		    {
		        get
		        {
		            return (_objAccess);
		        }
		        set
		        {
		            _objAccess = value;
		        }
		    }

		    /// <summary>
		    /// Always true, whatever the path or the active flag.
		    /// </summary>
		    public bool IsAvailable
		    {
		        get
		        {
		            return true;
		        }
		    }

		    public bool IsActive
		    {
		        get
		        {
		            return (_bIsActive);
		        }
		        set
		        {
		            _bIsActive = value;
		        }
		    }

		    #endregion
        }

		#endregion
	}
}
