/*
 * Keeps a user's favorite groups in one XML file through a SingleDepthXmlDB keyed by group number,
 * and watches that file for writes made elsewhere. LoadGroups rebuilds groups and their favorites
 * from the group nodes. SaveGroup replaces a group's node with one built from its current
 * favorites, and RemoveGroup drops it; both commit at once. _dtKnownWriteTime is shared by these
 * calls and the timer callback: each load or commit stamps it, so the timer reacts only to write
 * times it did not cause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// The user's favorites in &lt;folder&gt;\favorites.xml:
    /// &lt;favorites&gt;&lt;group nb nm locked&gt;&lt;fav nb nm obj type/&gt;&lt;/group&gt;&lt;/favorites&gt;. Every check period the file's
    /// write time is compared with the one of the last read or write made here; a change made by
    /// another process raises OnSourceChangedOutsideSystem.
    /// </summary>
    public class XmlDAOFavorites : IFavoriteDAO
    {
        /// <summary>
        /// The number attribute is also given to SingleDepthXmlDB as the identifier that groups are
        /// found, replaced and removed by.
        /// </summary>
        const string CONST_S_GROUP_TAG = "group";
        const string CONST_S_FAVORITE_TAG = "fav";
        const string CONST_S_ATT_NUMBER = "nb";
        const string CONST_S_ATT_NAME = "nm";

        string _sFilePath;
        SingleDepthXmlDB _objDB;
        DateTime _dtKnownWriteTime;
        /// <summary>
        /// Runs CheckSource on a thread-pool thread and is held in a field so it stays referenced.
        /// </summary>
        Timer _objSyncer;

        public event EventHandler OnSourceChangedOutsideSystem;

        /// <summary>
        /// iCheckPeriod is in milliseconds and is both the first delay and the interval. The write
        /// time is stamped before the timer starts, so the first tick compares against the file as
        /// it is found here.
        /// </summary>
        public XmlDAOFavorites(string sFolder, int iCheckPeriod)
        {
            _sFilePath = Path.Combine(sFolder, "favorites.xml");
            _objDB = new SingleDepthXmlDB(_sFilePath, "favorites", CONST_S_GROUP_TAG, CONST_S_ATT_NUMBER);
            _dtKnownWriteTime = File.GetLastWriteTimeUtc(_sFilePath);
            _objSyncer = new Timer(CheckSource, null, iCheckPeriod, iCheckPeriod);
        }

        /// <summary>
        /// Stamps the new time before anything else, so one outside change raises the event once.
        /// It then clears the AXmlDB cache for the file, so a later cached read picks up the new
        /// content.
        /// </summary>
        void CheckSource(object objState)
        {
            DateTime dtWriteTime = File.GetLastWriteTimeUtc(_sFilePath);
            if (dtWriteTime != _dtKnownWriteTime)
            {
                _dtKnownWriteTime = dtWriteTime;
                AXmlDB.ClearCache(_sFilePath);
                if (OnSourceChangedOutsideSystem != null)
                    OnSourceChangedOutsideSystem(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The stamp must follow the commit; taken before it, the next tick would see this
        /// process's own write as an outside change.
        /// </summary>
        void Commit()
        {
            _objDB.Commit();
            _dtKnownWriteTime = File.GetLastWriteTimeUtc(_sFilePath);
        }

        /// <summary>
        /// Stamping first marks the outside changes seen so far as loaded. Only fav children become
        /// favorites; a missing locked attribute reads false and a missing type reads null. Groups
        /// are appended to lstGroups without clearing it.
        /// </summary>
        public void LoadGroups(IList<PELRIMEXFavoriteGroup> lstGroups, bool bUseCache)
        {
            _dtKnownWriteTime = File.GetLastWriteTimeUtc(_sFilePath);
            foreach (XmlNode objNode in _objDB.GetAllNodes(bUseCache))
            {
                PELRIMEXFavoriteGroup objGroup = new PELRIMEXFavoriteGroup(AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_NUMBER),
                    AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_NAME), AXmlDB.GetOptionalBooleanAttribute(objNode, "locked", false));
                foreach (XmlNode objFavoriteNode in objNode.ChildNodes)
                {
                    if (objFavoriteNode.Name == CONST_S_FAVORITE_TAG)
                    {
                        objGroup.Favorites.Add(new XmlFavorite(objGroup, AXmlDB.GetStringAttribute(objFavoriteNode, CONST_S_ATT_NUMBER), AXmlDB.GetStringAttribute(objFavoriteNode, CONST_S_ATT_NAME),
                            AXmlDB.GetStringAttribute(objFavoriteNode, "obj"), AXmlDB.GetOptionalStringAttribute(objFavoriteNode, "type", null)));
                    }
                }
                lstGroups.Add(objGroup);
            }
        }

        /// <summary>
        /// Writes the group with the favorites it holds now.
        /// </summary>
        public void SaveGroup(PELRIMEXFavoriteGroup objGroup)
        {
            XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_GROUP_TAG);
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NUMBER, objGroup.Number);
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NAME, objGroup.Name);
            AXmlDB.SetBooleanAttribute(objNode, "locked", objGroup.Locked);
            foreach (IIDSFavorite objFavorite in objGroup.Favorites)
            {
                XmlNode objFavoriteNode = AXmlDB.CreateNewEmptyElement(CONST_S_FAVORITE_TAG, objNode);
                AXmlDB.SetStringAttribute(objFavoriteNode, CONST_S_ATT_NUMBER, objFavorite.Number);
                AXmlDB.SetStringAttribute(objFavoriteNode, CONST_S_ATT_NAME, objFavorite.Name);
                AXmlDB.SetStringAttribute(objFavoriteNode, "obj", objFavorite.ObjectNumber);
                // A read-back favorite keeps the type string it was loaded with, so saving it
                // again does not turn its type into XmlFavorite.
                AXmlDB.SetStringAttribute(objFavoriteNode, "type", objFavorite is XmlFavorite ? ((XmlFavorite)objFavorite).Type : objFavorite.GetType().Name);
            }
            _objDB.SaveNode(objNode);
            Commit();
        }

        public void RemoveGroup(PELRIMEXFavoriteGroup objGroup)
        {
            _objDB.RemoveNode(objGroup.Number);
            Commit();
        }

        /// <summary>
        /// A favorite as read back; Type keeps the kind of favorite it was saved from.
        /// </summary>
        class XmlFavorite : IIDSFavorite
        {
            public XmlFavorite(PELRIMEXFavoriteGroup objGroup, string sNumber, string sName, string sObjectNumber, string sType)
            {
                Group = objGroup;
                Number = sNumber;
                Name = sName;
                ObjectNumber = sObjectNumber;
                Type = sType;
            }

            public PELRIMEXFavoriteGroup Group { get; }
            public string Name { get; }
            public string Number { get; }
            public string ObjectNumber { get; }
            public string Type { get; }

            /// <summary>
            /// Keeps every value, Type included, and changes only the group, so a copy saved in
            /// another group keeps its original type.
            /// </summary>
            public IIDSFavorite Copy(PELRIMEXFavoriteGroup objNewGroup)
            {
                return new XmlFavorite(objNewGroup, Number, Name, ObjectNumber, Type);
            }
        }
    }
}
