/*
 * Stores options, option groups, option rules and option limitations as XML, with four split XML
 * databases for each author and library pair. GetManager creates each set of databases the first
 * time it is asked for and keeps it in a dictionary. Reads and writes go through a swappable
 * strategy object: NoCacheStrategy reads nodes and builds entities on every call, and
 * CachedDataStrategy, the default, also keeps options and groups in memory. Writes only change a
 * database and mark it pending; DoCommit or DoAbort then finish or discard every pending database.
 * Linked groups, options and textures are often loaded as hollow objects that carry a lookup
 * delegate back into this DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRIMEX.Core.Entities;
using System.Xml;
using PELRIMEX.Core.Services;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// The IOptionDAO reads are implemented explicitly and forwarded to the strategy or the
    /// managers. Posting, deleting, committing, resetting and aborting are protected, so callers
    /// reach them through the base type or through derived classes.
    /// </summary>
    public class XmlDAOOption : AXMLLocationAwareDAO, IOptionDAO, IIDSLocationAwareDAO
    {
        #region Inner Classes
        /// <summary>
        /// Holds every read, post and delete that can be cached or left uncached. Replacing
        /// _objDataStrategy switches caching on or off without changing the DAO's public methods.
        /// </summary>
        private interface IDataHandleStrategy
        {
            IEDITABLE_OPTION GetOption(ILIBRARY objLibrary, string sOptionNumber);
            IList<IEDITABLE_OPTION> GetAllOptions(ILIBRARY objLibrary);
            IEDITABLE_OPTION_RULE GetOptionRule(ILIBRARY objLibrary, string sNumber);
            IEDITABLE_OPTION_GROUP GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber);
            IList<IEDITABLE_OPTION_GROUP> GetAllOptionGroups(ILIBRARY objLibrary);
            void PostOption(IEDITABLE_OPTION objOption);
            void PostOptionRule(IEDITABLE_OPTION_RULE objRule);
            void PostOptionGroup(IEDITABLE_OPTION_GROUP objOptionGroup);
            void PostOptionLimitation(IOPTION_LIMITATION objOptionLimitation);
            void DeleteOption(ILIBRARY objLibrary, string sOptionNumber);
            void DeleteOptionRule(ILIBRARY objLibrary, string sRuleNumber);
            void DeleteOptionGroup(ILIBRARY objLibrary, string sGroupNumber);
            /// <summary>
            /// Takes the whole limitation rather than a number because a limitation is identified
            /// by five attribute values, not by a single number.
            /// </summary>
            void DeleteOptionLimitation(ILIBRARY objLibrary, IOPTION_LIMITATION objLimitation);
        }
        /// <summary>
        /// Reads straight from the XML databases on every call and builds new entity objects each
        /// time. Every method is virtual so that CachedDataStrategy can wrap it with cache lookups
        /// and still call the base version for the actual XML work.
        /// </summary>
        private class NoCacheStrategy : IDataHandleStrategy
        {
            /// <summary>
            /// The outer DAO that owns this strategy. It supplies GetManager and the private Do*
            /// serialization helpers, which a nested class may call.
            /// </summary>
            protected XmlDAOOption _objOwnerDAO;
            /// <summary>
            /// CachedDataStrategy reads this value to size its caches. It stays at 500 unless the
            /// two-argument constructor sets it.
            /// </summary>
            protected int _iCacheSize = 500;

            /// <summary>
            /// Serializes GetOptionRule. The lock is held while the rule's attributes and group
            /// links are loaded, not just during the node lookup.
            /// </summary>
            private readonly object _objRuleLocker = new object();
            private readonly object _objGroupLocker = new object();
            private readonly object _objOptionLocker = new object();

            public NoCacheStrategy(XmlDAOOption objOwnerDAO)
            {
                _objOwnerDAO = objOwnerDAO;
            }

            public NoCacheStrategy(XmlDAOOption objOwnerDAO, int iCacheSize) 
            {
                _objOwnerDAO = objOwnerDAO;
                _iCacheSize = iCacheSize;
            }

            #region IDataHandleStrategy Members

            /// <summary>
            /// Returns null when OptionsDB has no node for the number. Otherwise it builds an
            /// XmlOption and fills it with DoLoadOption: attributes, texture layers and hollow main
            /// texture and sub-group references.
            /// </summary>
            public virtual IEDITABLE_OPTION GetOption(ILIBRARY objLibrary, string sOptionNumber)
            {
                XmlNode objNode = _objOwnerDAO.GetManager(objLibrary).OptionsDB.GetNode(sOptionNumber);
                if (objNode == null) return null;

                XmlOption objOption = new XmlOption(objLibrary, sOptionNumber);
                _objOwnerDAO.DoLoadOption(objOption, objNode);

                return objOption;
            }

            /// <summary>
            /// Builds a fresh object for every option node. Two calls therefore return different
            /// instances for the same option, unlike the cached override.
            /// </summary>
            public virtual IList<IEDITABLE_OPTION> GetAllOptions(ILIBRARY objLibrary)
            {
                List<XmlNode> lstNodes = _objOwnerDAO.GetManager(objLibrary).OptionsDB.GetAllNodes();
                IList<IEDITABLE_OPTION> lstOptions = new List<IEDITABLE_OPTION>();
                foreach (XmlNode objNode in lstNodes)
                {
                    lstOptions.Add(_objOwnerDAO.DoGetOption(objNode, objLibrary));
                }
                return lstOptions;
            }

            /// <summary>
            /// A missing rule number returns null. A found rule comes back with its linked groups
            /// as hollow groups that resolve through IOptionDAO.GetOptionGroup.
            /// </summary>
            public virtual IEDITABLE_OPTION_RULE GetOptionRule(ILIBRARY objLibrary, string sNumber)
            {
                lock (_objRuleLocker)
                {
                    XmlNode objNode = _objOwnerDAO.GetManager(objLibrary).RulesDB.GetNode(sNumber);

                    if (objNode == null)
                    {
                        return null;
                    }
                    else
                    {
                        XmlOptionRule objRule = new XmlOptionRule(objLibrary, sNumber);
                        _objOwnerDAO.DoLoadOptionRule(objRule, objNode);
                        return objRule;
                    }
                }
            }

            /// <summary>
            /// DoGetOptionGroup loads the group's linked options through
            /// _objDataStrategy.GetOption. Loading one group can therefore read, and with caching
            /// also store, several options.
            /// </summary>
            public virtual IEDITABLE_OPTION_GROUP GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
            {
                XmlNode objNode = _objOwnerDAO.GetManager(objLibrary).GroupsDB.GetNode(sGroupNumber);

                if (objNode == null)
                {
                    return null;
                }
                else
                {
                    return _objOwnerDAO.DoGetOptionGroup(objNode, objLibrary);
                }
            }
            /// <summary>
            /// Every group node is fully loaded, including each linked option, so the cost grows
            /// with the total number of option links.
            /// </summary>
            public virtual IList<IEDITABLE_OPTION_GROUP> GetAllOptionGroups(ILIBRARY objLibrary)
            {
                List<XmlNode> lstNodes = _objOwnerDAO.GetManager(objLibrary).GroupsDB.GetAllNodes();
                IList<IEDITABLE_OPTION_GROUP> lstGroups = new List<IEDITABLE_OPTION_GROUP>();
                foreach (XmlNode objNode in lstNodes)
                {
                    lstGroups.Add(_objOwnerDAO.DoGetOptionGroup(objNode, objLibrary));
                }
                return lstGroups;
            }


            /// <summary>
            /// Builds a detached "opt" element, fills its attributes and texture-layer children,
            /// and hands it to SaveNode. SaveNode stores it in the option's own library database
            /// and marks that database pending. Nothing reaches the files until DoCommit.
            /// </summary>
            public virtual void PostOption(IEDITABLE_OPTION objOption)
            {
                XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_OPTIONS_ITEM_TAG);
                _objOwnerDAO.DoSetOptionAttributes(objNode, objOption);
                _objOwnerDAO.SaveNode(_objOwnerDAO.GetManager(objOption.Library).OptionsDB, objNode);
            }

            /// <summary>
            /// Stores the rule's number, description and one linked-group child per group in
            /// RulesDB of the rule's library.
            /// </summary>
            public virtual void PostOptionRule(IEDITABLE_OPTION_RULE objRule)
            {
                XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_RULES_ITEM_TAG);
                _objOwnerDAO.DoSetOptionRuleAttributes(objNode, objRule);
                _objOwnerDAO.SaveNode(_objOwnerDAO.GetManager(objRule.Library).RulesDB, objNode);
            }

            /// <summary>
            /// The group's option links are written as numbers only, so the linked options must be
            /// posted separately for them to resolve on load.
            /// </summary>
            public virtual void PostOptionGroup(IEDITABLE_OPTION_GROUP objGroup)
            {
                XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_GROUPS_ITEM_TAG);
                _objOwnerDAO.DoSetOptionGroupAttributes(objNode, objGroup);
                _objOwnerDAO.SaveNode(_objOwnerDAO.GetManager(objGroup.Library).GroupsDB, objNode);
            }

            /// <summary>
            /// DoSetOptionLimitationAttributes reads OptionLimiterRule, OptionLimiter and
            /// AllowedOption, so all three must be set before posting.
            /// </summary>
            public virtual void PostOptionLimitation(IOPTION_LIMITATION objLimitation)
            {
                XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_LIMITATIONS_ITEM_TAG);
                _objOwnerDAO.DoSetOptionLimitationAttributes(objNode, objLimitation);
                _objOwnerDAO.SaveNode(_objOwnerDAO.GetManager(objLimitation.Library).OptionLimitationsDB, objNode);
            }

            /// <summary>
            /// Removes by the nb identifier and marks OptionsDB pending. Any group that still lists
            /// this number drops the option on its next full load, because
            /// DoLoadOptionGroupChildren skips links whose option is not found.
            /// </summary>
            public virtual void DeleteOption(ILIBRARY objLibrary, string sOptionNumber)
            {
                _objOwnerDAO.RemoveNode(_objOwnerDAO.GetManager(objLibrary).OptionsDB, sOptionNumber);
            }

            public virtual void DeleteOptionRule(ILIBRARY objLibrary, string sRuleNumber)
            {
                _objOwnerDAO.RemoveNode(_objOwnerDAO.GetManager(objLibrary).RulesDB, sRuleNumber);
            }

            public virtual void DeleteOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
            {
                _objOwnerDAO.RemoveNode(_objOwnerDAO.GetManager(objLibrary).GroupsDB, sGroupNumber);
            }

            /// <summary>
            /// Rebuilds the limitation's element so that GetIdentifier can take its five
            /// identifying values in the same order given to the limitations database, then removes
            /// by that array. The database is chosen from objLibrary, not from
            /// objLimitation.Library.
            /// </summary>
            public virtual void DeleteOptionLimitation(ILIBRARY objLibrary, IOPTION_LIMITATION objLimitation)
            {
                XmlNode objNode = AXmlDB.CreateNewEmptyElement(CONST_S_LIMITATIONS_ITEM_TAG);
                _objOwnerDAO.DoSetOptionLimitationAttributes(objNode, objLimitation);
                _objOwnerDAO.RemoveNode(_objOwnerDAO.GetManager(objLibrary).OptionLimitationsDB, AXmlDB.GetIdentifier(objNode, CONST_S_LIMITATIONS_IDENTIFIER_ATTRIBUTES));
            }

            #endregion
        }
        /// <summary>
        /// Caches only options and groups. Rules and limitations are not overridden, so they always
        /// go through the uncached base methods. Each cache entry is keyed by author, library and
        /// number, so one strategy can serve many libraries.
        /// </summary>
        private class CachedDataStrategy : NoCacheStrategy
        {
            /// <summary>
            /// Option cache capacity is 500 with the one-argument constructor. The sized
            /// constructor replaces both caches after the field initializers have run.
            /// </summary>
            private CacheManager<string, IEDITABLE_OPTION> _objOptionCacheManager = new CacheManager<string, IEDITABLE_OPTION>(500);
            private CacheManager<string, IEDITABLE_OPTION_GROUP> _objGroupCacheManager = new CacheManager<string, IEDITABLE_OPTION_GROUP>(100);
            /// <summary>
            /// Kept separately so that ClearCaches rebuilds the group cache at its own capacity,
            /// 100 by default, instead of at the option size.
            /// </summary>
            private int _iGroupCacheSize = 100;
            
            public CachedDataStrategy(XmlDAOOption objOwnerDAO) : base(objOwnerDAO) { }
                        
            /// <summary>
            /// The single size applies to both caches. For example, a size of 50 gives an option
            /// cache and a group cache of 50 each, and ClearCaches later keeps 50 for both.
            /// </summary>
            public CachedDataStrategy(XmlDAOOption objOwnerDAO, int iCacheSize) 
					: base(objOwnerDAO, iCacheSize)
            {
                _objOptionCacheManager = new CacheManager<string,IEDITABLE_OPTION>(_iCacheSize);
                _objGroupCacheManager = new CacheManager<string,IEDITABLE_OPTION_GROUP>(_iCacheSize);
                _iGroupCacheSize = _iCacheSize;
            }

            /// <summary>
            /// Swaps in new empty managers instead of emptying the old ones. Every cached option
            /// and group of every library is dropped, not just those of one library.
            /// </summary>
            public void ClearCaches()
            {
                _objOptionCacheManager = new CacheManager<string, IEDITABLE_OPTION>(_iCacheSize);
                _objGroupCacheManager = new CacheManager<string, IEDITABLE_OPTION_GROUP>(_iGroupCacheSize);
            }

            #region IDataHandleStrategy Members

            /// <summary>
            /// A hit returns the cached instance, so repeated reads of one option share an object.
            /// On a miss the base read runs and its result goes to Update. That result is null for
            /// a missing number, and the next GetItem sees null again and rereads.
            /// </summary>
            public override IEDITABLE_OPTION GetOption(ILIBRARY objLibrary, string sOptionNumber)
            {
                string sCacheIdentifier = GetCacheIdentifier(objLibrary, sOptionNumber);
                IEDITABLE_OPTION objOption = _objOptionCacheManager.GetItem(sCacheIdentifier);
                if (objOption == null)
                {
                    objOption = base.GetOption(objLibrary, sOptionNumber);
                    _objOptionCacheManager.Update(sCacheIdentifier, objOption);
                }
                return objOption;
            }

            /// <summary>
            /// The option database is still scanned on every call so that new nodes are listed.
            /// Only the per-node object building is skipped for numbers already cached. The cache
            /// key is taken from each node's nb attribute.
            /// </summary>
            public override IList<IEDITABLE_OPTION> GetAllOptions(ILIBRARY objLibrary)
            {
                List<XmlNode> lstNodes = _objOwnerDAO.GetManager(objLibrary).OptionsDB.GetAllNodes();
                IList<IEDITABLE_OPTION> lstOptions = new List<IEDITABLE_OPTION>();
                foreach (XmlNode objNode in lstNodes)
                {
                    string sCacheIdentifier = GetCacheIdentifier(objLibrary, objNode.Attributes.GetNamedItem(CONST_S_NUMBER_COLUMN).Value);
                    IEDITABLE_OPTION objOption = _objOptionCacheManager.GetItem(sCacheIdentifier);
                    if (objOption == null)
                    {
                        objOption = _objOwnerDAO.DoGetOption(objNode, objLibrary);
                        _objOptionCacheManager.Update(sCacheIdentifier, objOption);
                    }
                    lstOptions.Add(objOption);
                }
                return lstOptions;
            }

            /// <summary>
            /// Same hit and miss pattern as GetOption. A cached group keeps the option list it had
            /// when it was first loaded until the group is posted again, deleted or the caches are
            /// cleared.
            /// </summary>
            public override IEDITABLE_OPTION_GROUP GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
            {
                string sCacheIdentifier = GetCacheIdentifier(objLibrary, sGroupNumber);
                IEDITABLE_OPTION_GROUP objGroup = _objGroupCacheManager.GetItem(sCacheIdentifier);
                if (objGroup == null)
                {
                    objGroup = base.GetOptionGroup(objLibrary, sGroupNumber);
                    _objGroupCacheManager.Update(sCacheIdentifier, objGroup);
                }
                return objGroup;
            }
            /// <summary>
            /// Cached groups are reused and uncached ones are built from their nodes and added. The
            /// result keeps the node order of GroupsDB.
            /// </summary>
            public override IList<IEDITABLE_OPTION_GROUP> GetAllOptionGroups(ILIBRARY objLibrary)
            {
                List<XmlNode> lstNodes = _objOwnerDAO.GetManager(objLibrary).GroupsDB.GetAllNodes();
                IList<IEDITABLE_OPTION_GROUP> lstGroups = new List<IEDITABLE_OPTION_GROUP>();
                foreach (XmlNode objNode in lstNodes)
                {
                    string sCacheIdentifier = GetCacheIdentifier(objLibrary, objNode.Attributes.GetNamedItem(CONST_S_NUMBER_COLUMN).Value);
                    IEDITABLE_OPTION_GROUP objGroup = _objGroupCacheManager.GetItem(sCacheIdentifier);
                    if (objGroup == null)
                    {
                        objGroup = _objOwnerDAO.DoGetOptionGroup(objNode, objLibrary);
                        _objGroupCacheManager.Update(sCacheIdentifier, objGroup);
                    }
                    lstGroups.Add(objGroup);
                }
                return lstGroups;
            }


            /// <summary>
            /// The posted object itself becomes the cached entry. Later GetOption calls return the
            /// caller's instance rather than one reloaded from XML.
            /// </summary>
            public override void PostOption(IEDITABLE_OPTION objOption)
            {
                base.PostOption(objOption);
                _objOptionCacheManager.Update(GetCacheIdentifier(objOption.Library, objOption.Number), objOption);
            }

            /// <summary>
            /// The cache is updated only after the write to GroupsDB returns, so a failed save
            /// leaves the old cached group in place.
            /// </summary>
            public override void PostOptionGroup(IEDITABLE_OPTION_GROUP objGroup)
            {
                base.PostOptionGroup(objGroup);
                _objGroupCacheManager.Update(GetCacheIdentifier(objGroup.Library, objGroup.Number), objGroup);
            }

            /// <summary>
            /// The cache entry is evicted after removal so that a later GetOption reads the
            /// database again and finds no node.
            /// </summary>
            public override void DeleteOption(ILIBRARY objLibrary, string sOptionNumber)
            {
                base.DeleteOption(objLibrary, sOptionNumber);
                _objOptionCacheManager.Remove(GetCacheIdentifier(objLibrary, sOptionNumber));
            }

            /// <summary>
            /// Option lists of other cached groups are not touched, so a cached group can still
            /// hold an option taken from this group.
            /// </summary>
            public override void DeleteOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
            {
                base.DeleteOptionGroup(objLibrary, sGroupNumber);
                _objGroupCacheManager.Remove(GetCacheIdentifier(objLibrary, sGroupNumber));
            }

            /// <summary>
            /// Cache key is author number, '|', library number, '|' and item number, so author "A",
            /// library "L1" and option "42" give "A|L1|42". Two authors with the same library
            /// number keep separate cache entries.
            /// </summary>
            private static string GetCacheIdentifier(ILIBRARY objLibrary, string sNumber) { return objLibrary.Author.Number + '|' + objLibrary.Number + '|' + sNumber; }
            #endregion

            /// <summary>
            /// Forwards to both CacheManager instances. The outer DisableCaching also swaps this
            /// strategy out right after calling it.
            /// </summary>
            public void DisableCaching()
            {
                _objOptionCacheManager.DisableCaching();
                _objGroupCacheManager.DisableCaching();
            }

            public void EnableCaching()
            {
                _objOptionCacheManager.EnableCaching();
                _objGroupCacheManager.EnableCaching();
            }

        }

        /// <summary>
        /// Groups the four split databases of one author and library, each in its own subfolder of
        /// the library's common path. The folder is named after the database's root tag, so options
        /// live under "options", groups under "groups", and so on.
        /// </summary>
        protected class RALMETECOptionXmlDBManager
        {
            #region Constants
            /// <summary>
            /// "{0}" in each format is filled in by SplittedSingleDepthXmlDB when it names the
            /// split files.
            /// </summary>
            private const string CONST_S_OPTIONS_FILENAME_FORMAT = "OPT_{0}.xml";
            private const string CONST_S_GROUPS_FILENAME_FORMAT = "OPTG_{0}.xml";
            private const string CONST_S_RULES_FILENAME_FORMAT = "OPTR_{0}.xml";
            private const string CONST_S_LIMITATIONS_FILENAME_FORMAT = "OPTL_{0}.xml";

            /// <summary>
            /// Passed unchanged to all four databases as their prefix length.
            /// </summary>
            private const int CONST_I_DEFAULT_PREFIX_LENGTH = 2;

            private const string CONST_S_OPTIONS_FOLDER = CONST_S_OPTIONS_ROOT_TAG;
            private const string CONST_S_GROUPS_FOLDER = CONST_S_GROUPS_ROOT_TAG;
            private const string CONST_S_RULES_FOLDER = CONST_S_RULES_ROOT_TAG;
            private const string CONST_S_LIMITATIONS_FOLDER = CONST_S_LIMITATIONS_ROOT_TAG;

            /// <summary>
            /// Options, groups and rules are each identified by their nb attribute alone.
            /// Limitations use the five-attribute array below, and DeleteOptionLimitation depends
            /// on that order.
            /// </summary>
            private const string CONST_S_OPTIONS_IDENTIFIER_ATTRIBUTE = CONST_S_NUMBER_COLUMN;
            private const string CONST_S_GROUPS_IDENTIFIER_ATTRIBUTE = CONST_S_NUMBER_COLUMN;
            private const string CONST_S_RULES_IDENTIFIER_ATTRIBUTE = CONST_S_NUMBER_COLUMN;
            private static string[] CONST_S_LIMITATIONS_IDENTIFIER_ATTRIBUTES = Core.DAO.XmlDAO.XmlDAOOption.CONST_S_LIMITATIONS_IDENTIFIER_ATTRIBUTES;
            #endregion

            private SplittedSingleDepthXmlDB _objOptionsDB;
            private SplittedSingleDepthXmlDB _objGroupsDB;
            private SplittedSingleDepthXmlDB _objRulesDB;
            private SplittedSingleDepthXmlDB _objOptionLimitationsDB;

            /// <summary>
            /// Only builds the database objects with their folders, formats, tags and identifiers.
            /// Whether anything exists on disk is checked separately through IsDatabaseCreated.
            /// </summary>
            internal RALMETECOptionXmlDBManager(string sRootLineFolder)
            {
                _objOptionsDB = new SplittedSingleDepthXmlDB(Path.Combine(sRootLineFolder, CONST_S_OPTIONS_FOLDER), CONST_S_OPTIONS_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH,  CONST_S_OPTIONS_ROOT_TAG, CONST_S_OPTIONS_ITEM_TAG, CONST_S_OPTIONS_IDENTIFIER_ATTRIBUTE);
                _objGroupsDB = new SplittedSingleDepthXmlDB(Path.Combine(sRootLineFolder, CONST_S_GROUPS_FOLDER), CONST_S_GROUPS_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_GROUPS_ROOT_TAG, CONST_S_GROUPS_ITEM_TAG, CONST_S_GROUPS_IDENTIFIER_ATTRIBUTE);
                _objRulesDB = new SplittedSingleDepthXmlDB(Path.Combine(sRootLineFolder, CONST_S_RULES_FOLDER), CONST_S_RULES_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_RULES_ROOT_TAG, CONST_S_RULES_ITEM_TAG, CONST_S_RULES_IDENTIFIER_ATTRIBUTE);
                _objOptionLimitationsDB = new SplittedSingleDepthXmlDB(Path.Combine(sRootLineFolder, CONST_S_LIMITATIONS_FOLDER), CONST_S_LIMITATIONS_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_LIMITATIONS_ROOT_TAG, CONST_S_LIMITATIONS_ITEM_TAG, CONST_S_LIMITATIONS_IDENTIFIER_ATTRIBUTES);
            }

            /// <summary>
            /// Returns the latest of the four database dates. For example, if options were last
            /// changed at 10:00, groups at 12:00, rules at 11:00 and limitations at 09:00, the
            /// result is 12:00.
            /// </summary>
            public DateTime GetOptionsLastModificationDate()
            {
                DateTime objLastModificationDate = OptionsDB.GetDatabaseLastModificationDate();
                DateTime objGroupLastModificationDate = GroupsDB.GetDatabaseLastModificationDate();
                DateTime objRuleLastModificationDate = RulesDB.GetDatabaseLastModificationDate();
                DateTime objLimitationLastModificationDate = OptionLimitationsDB.GetDatabaseLastModificationDate();

                DateTime objFinalValue = objLastModificationDate;
                if (objGroupLastModificationDate > objFinalValue) objFinalValue = objGroupLastModificationDate;
                if (objRuleLastModificationDate > objFinalValue) objFinalValue = objRuleLastModificationDate;
                if (objLimitationLastModificationDate > objFinalValue) objFinalValue = objLimitationLastModificationDate;

                return objFinalValue;
            }
            public SplittedSingleDepthXmlDB OptionsDB { get { return _objOptionsDB; } }
            public SplittedSingleDepthXmlDB GroupsDB { get { return _objGroupsDB; } }
            public SplittedSingleDepthXmlDB OptionLimitationsDB { get { return _objOptionLimitationsDB; } }
            public SplittedSingleDepthXmlDB RulesDB { get { return _objRulesDB; } }
        }
        #endregion

        #region Constants
        protected const string CONST_S_OPTIONS_ROOT_TAG = "options";
        protected const string CONST_S_GROUPS_ROOT_TAG = "groups";
        protected const string CONST_S_RULES_ROOT_TAG = "rules";
        protected const string CONST_S_LIMITATIONS_ROOT_TAG = "limitations";
        protected const string CONST_S_LIMITATIONS_ITEM_TAG = "lim";
        protected const string CONST_S_RULES_ITEM_TAG = "rule";
        protected const string CONST_S_GROUPS_ITEM_TAG = "grp";
        protected const string CONST_S_OPTIONS_ITEM_TAG = "opt";
        protected const string CONST_S_GROUP_LINKED_OPTION_TAG = "lnko";
        protected const string CONST_S_RULE_LINKED_GROUP_TAG = "lnkg";
        protected const string CONST_S_LIMITATIONS_LINKED_GROUP_TAG = "lnkg";
        protected const string CONST_S_TEXTURE_LAYER_LINKED_TAG = "tlay";

        protected const string CONST_S_NUMBER_COLUMN = "nb";
        protected const string CONST_S_ROTATION_COLUMN = "rotation";
        protected const string CONST_S_DISPLAY_NUMBER_COLUMN = "dsp";
        protected const string CONST_S_DESCRIPTION_COLUMN = "desc";
        protected const string CONST_S_NAME_COLUMN = "nm";        
        protected const string CONST_S_TEXTURE_MAP_COLUMN = "map";
        protected const string CONST_S_TEXTURE_NUMBER_COLUMN = "texture";
        
        protected const string CONST_S_OPTION_LIMITER_RULE_NUMBER_COLUMN = "rule";
        protected const string CONST_S_OPTION_LIMITER_RULE_POSITION_ORDER_COLUMN = "limiterOrder";
        protected const string CONST_S_OPTION_LIMITER_NUMBER_COLUMN = "limiterNumber";
        protected const string CONST_S_ALLOWED_OPTION_RULE_POSITION_ORDER_COLUMN = "allowedOrder";
        protected const string CONST_S_ALLOWED_OPTION_NUMBER_COLUMN = "allowedNumber";
        protected const string CONST_S_OPTION_MAIN_TEXTURE_COLUMN = "maintex";
        protected const string CONST_S_OPTION_COLOR_COLUMN =    "clr";
        protected const string CONST_S_OPTION_COLOR_R_COLUMN = "clrR";
        protected const string CONST_S_OPTION_COLOR_G_COLUMN = "clrG";
        protected const string CONST_S_OPTION_COLOR_B_COLUMN = "clrB";
        protected const string CONST_S_OPTION_SUB_GROUP_COLUMN = "sg";
        
        protected const string CONST_S_GROUP_OPTION_NUMBER_COLUMN = "onb";

        protected const string CONST_S_RULE_GROUP_NUMBER_COLUMN = "gnb";

        protected const string CONST_S_LIMITATIONS_GROUP_NUMBER_COLUMN = "gnb";

        private static string[] CONST_S_LIMITATIONS_IDENTIFIER_ATTRIBUTES = new string[] { CONST_S_OPTION_LIMITER_RULE_NUMBER_COLUMN, CONST_S_OPTION_LIMITER_RULE_POSITION_ORDER_COLUMN, CONST_S_OPTION_LIMITER_NUMBER_COLUMN, CONST_S_ALLOWED_OPTION_RULE_POSITION_ORDER_COLUMN, CONST_S_ALLOWED_OPTION_NUMBER_COLUMN };
        #endregion

        private string _sRootPath;

        private readonly object _objManagerLocker = new object();
        /// <summary>
        /// The key comparison ignores case, so "A_L1" and "a_l1" share one manager and one set of
        /// database objects.
        /// </summary>
        private Dictionary<string, RALMETECOptionXmlDBManager> _mapManagerByLine = new Dictionary<string, RALMETECOptionXmlDBManager>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Starts as CachedDataStrategy in the constructor. DisableCaching, EnableCaching and
        /// EnableCachingWithSize replace it.
        /// </summary>
        private IDataHandleStrategy _objDataStrategy;
        /// <summary>
        /// Every database changed since the last DoCommit or DoAbort, each listed once. It can span
        /// several libraries because the managers of all libraries share it.
        /// </summary>
        private List<IXmlDB> _lstPendingFlushDBs = new List<IXmlDB>();
        /// <summary>
        /// Given to every hollow texture so that the texture can be fetched from outside this DAO
        /// by its number.
        /// </summary>
        private GetTextureHandler _evGetTexture;

        /// <summary>
        /// The location path is stored here, but managers find their folders through ServiceManager
        /// using _objLocation.
        /// </summary>
        public XmlDAOOption(ILOCATION objLocation, GetTextureHandler evGetTexture) : base(objLocation)
        {
            _sRootPath = objLocation.Path;
            _evGetTexture = evGetTexture;
            _objDataStrategy = new CachedDataStrategy(this);
        }

        protected RALMETECOptionXmlDBManager GetManager(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary.Author.Number, objLibrary.Number);
        }
        /// <summary>
        /// The lock covers both the lookup and the creation, so two threads asking for the same
        /// author and library get one manager. Author "A" and library "L1" give key "A_L1".
        /// </summary>
        protected RALMETECOptionXmlDBManager GetManager(string sAuthorNumber, string sLibraryNumber)
        {
            lock (_objManagerLocker)
            {
                string sKey = sAuthorNumber + '_' +  sLibraryNumber;
                if (_mapManagerByLine.ContainsKey(sKey)) return _mapManagerByLine[sKey];

                RALMETECOptionXmlDBManager objManager = new RALMETECOptionXmlDBManager(ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, sAuthorNumber, sLibraryNumber));

                _mapManagerByLine[sKey] = objManager;

                return objManager;
            }
        }
        
        /// <summary>
        /// The Contains check keeps each database in the list once, however many nodes are saved or
        /// removed, so DoCommit commits it once.
        /// </summary>
        private void AddToPending(IXmlDB objPendingFlushDB)
		{
			if (!_lstPendingFlushDBs.Contains(objPendingFlushDB))
			{
				_lstPendingFlushDBs.Add(objPendingFlushDB);

			}
		}

		/// <summary>
		/// Every write goes through here or RemoveNode so that the changed database is always
		/// registered for commit or abort.
		/// </summary>
		private void SaveNode(IXmlDB objDB, XmlNode objNode)
		{
			objDB.SaveNode(objNode);
			AddToPending(objDB);
		}
		private void RemoveNode(IXmlDB objDB, string[] arrIdentifiers)
		{
			objDB.RemoveNode(arrIdentifiers);
			AddToPending(objDB);
		}
		private void RemoveNode(IXmlDB objDB, string sIdentifier)
		{
			objDB.RemoveNode(sIdentifier);
			AddToPending(objDB);
		}

        /// <summary>
        /// Lowercases the text, splits it on spaces, escapes each word for regex use and joins the
        /// words with ".*". For example, "Red  Oak" gives ".*red.*oak.*", which matches text
        /// containing "red" and, later, "oak". Empty or all-space input gives ".*", which matches
        /// anything. A null argument throws on ToLower, so callers check for null first.
        /// </summary>
        private string GetSearchTermFormatted(string sSearch)
        {
            string[] arrSearchChunks = sSearch.ToLower().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sbSearch = new StringBuilder(".*");
            foreach (string sSearchChunk in arrSearchChunks)
            {
                sbSearch.Append(Regex.Escape(sSearchChunk) + ".*");
            }
            return sbSearch.ToString();
        }

        #region OptionDAO Members

        #region Posting
        /// <summary>
        /// Each overload only stages the change in a database and, for cached types, the cache.
        /// DoCommit must follow for the change to be written.
        /// </summary>
        protected void Post(IEDITABLE_OPTION objOption) { _objDataStrategy.PostOption(objOption); }
        protected void Post(IEDITABLE_OPTION_RULE objRule) { _objDataStrategy.PostOptionRule(objRule); }
        protected void Post(IEDITABLE_OPTION_GROUP objGroup) { _objDataStrategy.PostOptionGroup(objGroup); }
        protected void Post(IOPTION_LIMITATION objOptionLimitation) { _objDataStrategy.PostOptionLimitation(objOptionLimitation); }
        #endregion

        #region Deleting
        protected void DeleteOption(ILIBRARY objLibrary, string sOptionNumber) { _objDataStrategy.DeleteOption(objLibrary, sOptionNumber); }
        protected void DeleteOptionRule(ILIBRARY objLibrary, string sRuleNumber) { _objDataStrategy.DeleteOptionRule(objLibrary, sRuleNumber); }
        protected void DeleteOptionGroup(ILIBRARY objLibrary, string sGroupNumber) { _objDataStrategy.DeleteOptionGroup(objLibrary, sGroupNumber); }
        protected void DeleteOptionLimitation(ILIBRARY objLibrary, IOPTION_LIMITATION objLimitation) { _objDataStrategy.DeleteOptionLimitation(objLibrary, objLimitation); }
        #endregion

        #region Committing
        /// <summary>
        /// Commits each pending database in the order it was first changed, then empties the list.
        /// If one Commit throws, the databases after it are not committed and the list is not
        /// cleared.
        /// </summary>
        protected void DoCommit()
        {
            foreach (IXmlDB objDB in _lstPendingFlushDBs)
            {
                objDB.Commit();
            }
            _lstPendingFlushDBs.Clear();
        }
        #endregion

        #region Reseting
        /// <summary>
        /// Resets all four databases of one library. It then clears both caches for every library,
        /// because cache entries cannot be cleared per library here. The pending list is not
        /// changed.
        /// </summary>
        protected void DoReset(ILIBRARY objLibrary)
        {
            RALMETECOptionXmlDBManager objMgr = GetManager(objLibrary);
            objMgr.OptionsDB.Reset();
            objMgr.RulesDB.Reset();
            objMgr.GroupsDB.Reset();
            objMgr.OptionLimitationsDB.Reset();
            if (_objDataStrategy is CachedDataStrategy)
            {
                ((CachedDataStrategy)_objDataStrategy).ClearCaches();
            }
        }
        #endregion

        #region Aborting
        /// <summary>
        /// Aborts every pending database and clears the caches, because cached objects may hold
        /// values that were posted but never committed.
        /// </summary>
        protected void DoAbort()
        {
            foreach (IXmlDB objDB in _lstPendingFlushDBs)
            {
                objDB.Abort();
            }
            _lstPendingFlushDBs.Clear();
            if (_objDataStrategy is CachedDataStrategy)
            {
                ((CachedDataStrategy)_objDataStrategy).ClearCaches();
            }
        }
        #endregion

		#region Gets

        IEDITABLE_OPTION IOptionDAO.GetOption(ILIBRARY objLibrary, string sOptionNumber) { return _objDataStrategy.GetOption(objLibrary, sOptionNumber); }
        IEDITABLE_OPTION_RULE IOptionDAO.GetOptionRule(ILIBRARY objLibrary, string sNumber) { return _objDataStrategy.GetOptionRule(objLibrary, sNumber); }
        IEDITABLE_OPTION_GROUP IOptionDAO.GetOptionGroup(ILIBRARY objLibrary, string sGroupNumber) { return _objDataStrategy.GetOptionGroup(objLibrary, sGroupNumber); }

		/// <summary>
		/// Walks every rule node through a callback and builds the rules directly, without the
		/// strategy or the rule lock. Each rule gets its number from its own node.
		/// </summary>
		void IOptionDAO.LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary)
		{
			lstRules.Clear();
            GetManager(objLibrary).RulesDB.ExecuteOnAllNodes(delegate(XmlNode objNode, IList<XmlReader> lstParentReaders)
            {
                XmlOptionRule objRule = new XmlOptionRule(objLibrary);
                DoLoadOptionRule(objRule, objNode);
                lstRules.Add(objRule);
            }); 
		}

		/// <summary>
		/// Turns a page into node bounds: page 2 with 20 results per page asks GetAllNodes for
		/// bounds 40 and 60. The count written back through the ref argument is not used.
		/// </summary>
		void IOptionDAO.LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary, int iPage, int iMaxResultsCount)
		{
			int iLowerBound = iPage * iMaxResultsCount;
			int iUpperBound = iLowerBound + iMaxResultsCount;
			int iUnused = 0;

			List<XmlNode> lstNodes = GetManager(objLibrary).RulesDB.GetAllNodes(iLowerBound, iUpperBound, ref iUnused);
			lstRules.Clear();

			foreach (XmlNode objNode in lstNodes)
			{
				XmlOptionRule objNewRule = new XmlOptionRule(objLibrary);
                DoLoadOptionRule(objNewRule, objNode);
				lstRules.Add(objNewRule);
			}
		}

		/// <summary>
		/// Only rules whose desc attribute matches the search pattern from GetSearchTermFormatted
		/// are loaded. An all-space description therefore matches every rule.
		/// </summary>
		void IOptionDAO.LoadOptionRules(IList<IEDITABLE_OPTION_RULE> lstRules, ILIBRARY objLibrary, string sDescription)
		{
            string sSearch = GetSearchTermFormatted(sDescription);           
			lstRules.Clear();

            GetManager(objLibrary).RulesDB.ExecuteOnAllNodes(new string[]{CONST_S_DESCRIPTION_COLUMN}, 
                new Regex[]{new Regex(sSearch)}, delegate(XmlNode objNode, IList<XmlReader> lstParentReaders)
                           {
                               XmlOptionRule objRule = new XmlOptionRule(objLibrary);
                               DoLoadOptionRule(objRule, objNode);
                               lstRules.Add(objRule);
                           });
		}

		/// <summary>
		/// Builds matching attribute and regex arrays for whichever filters are not null. For
		/// example, display number "12" with no description filters only dsp with ".*12.*". With
		/// both null the arrays stay empty and the call asks for every node. The options are built
		/// directly and bypass the cache.
		/// </summary>
		void IOptionDAO.LoadOptionList(IList<IEDITABLE_OPTION> lstOptions, ILIBRARY objLibrary, string sDisplayNumber, string sDescription) 
        {
            string[] arrAttributes = new string[]{};
			Regex[] arrValues = new Regex[]{};
            if (sDisplayNumber != null && sDescription != null)
            {
                string sFormattedDisplayNumber = GetSearchTermFormatted(sDisplayNumber);
                string sFormattedDescription = GetSearchTermFormatted(sDescription);
                arrAttributes = new string[] { CONST_S_DISPLAY_NUMBER_COLUMN, CONST_S_DESCRIPTION_COLUMN };
                arrValues = new Regex[] { new Regex(sFormattedDisplayNumber), new Regex(sFormattedDescription) };
            }
            else if (sDisplayNumber != null)
            {
                string sFormattedDisplayNumber = GetSearchTermFormatted(sDisplayNumber);
                arrAttributes = new string[] { CONST_S_DISPLAY_NUMBER_COLUMN };
                arrValues = new Regex[] { new Regex(sFormattedDisplayNumber) };
            }
            else if (sDescription != null)
            {
                string sFormattedDescription = GetSearchTermFormatted(sDescription);
                arrAttributes = new string[] { CONST_S_DESCRIPTION_COLUMN };
                arrValues = new Regex[] { new Regex(sFormattedDescription) };
            }

            List<XmlNode> lstNodes = GetManager(objLibrary).OptionsDB.GetAllNodes(arrAttributes, arrValues);
            lstOptions.Clear();

            foreach (XmlNode objNode in lstNodes)
            {
                XmlOption objOption = new XmlOption(objLibrary);
                DoLoadOption(objOption, objNode);
                lstOptions.Add(objOption);
            }
        }

        /// <summary>
        /// Unlike the filtered overload, this one goes through the strategy, so with caching on it
        /// returns the cached option instances.
        /// </summary>
        void IOptionDAO.LoadOptionList(IList<IEDITABLE_OPTION> lstOptions, ILIBRARY objLibrary)
		{
			lstOptions.Clear();
			
			foreach (IEDITABLE_OPTION objOption in _objDataStrategy.GetAllOptions(objLibrary))
			{
				lstOptions.Add(objOption);	
			}
			
		}

		/// <summary>
		/// Reads the rule's current links from RulesDB rather than from the rule object, and
		/// appends hollow groups without clearing lstGroups. A rule number with no node leaves the
		/// collection as it was.
		/// </summary>
		void IOptionDAO.LoadOptionGroupList(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, IOPTION_RULE objRule)
		{
            XmlNode objRuleNode = GetManager(objRule.Library).RulesDB.GetNode(objRule.Number);
			if (objRuleNode != null)
            {
                DoLoadOptionRuleChildren(objRule, lstGroups, objRuleNode.ChildNodes);
            }
			
		}

		/// <summary>
		/// Builds full groups straight from the nodes, bypassing the group cache. Each group's
		/// linked options still come through the strategy.
		/// </summary>
		void IOptionDAO.LoadOptionGroupList(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, ILIBRARY objLibrary)
		{       
            List<XmlNode> lstNodes = GetManager(objLibrary).GroupsDB.GetAllNodes();
			lstGroups.Clear();
			
			foreach (XmlNode objNode in lstNodes)
			{				
				lstGroups.Add(DoGetOptionGroup(objNode, objLibrary));
			}
		}
		
		/// <summary>
		/// Links options as XmlHollowOption objects that carry IOptionDAO.GetOption and are not
		/// read while the groups load. This skips loading every option, but missing option numbers
		/// are kept as hollow entries.
		/// </summary>
		void IOptionDAO.LoadOptionGroupListHollowed(ICollection<IEDITABLE_OPTION_GROUP> lstGroups, ILIBRARY objLibrary)
		{
            List<XmlNode> lstNodes = GetManager(objLibrary).GroupsDB.GetAllNodes();
			lstGroups.Clear();
			
			foreach (XmlNode objNode in lstNodes)
			{				
				lstGroups.Add(DoGetOptionGroupHollowed(objNode, objLibrary));
			}
		}
		
		/// <summary>
		/// Counts the first-level children of the groups database, without loading any group.
		/// </summary>
		int IOptionDAO.GetAllGroupsCount(ILIBRARY objLibrary)
		{
			return GetManager(objLibrary).GroupsDB.GetFirstLevelChildrenCount();
		}

		/// <summary>
		/// Checks that the rule still has a node before loading. Matching limitations are appended
		/// to lstLimitations, which is not cleared first.
		/// </summary>
		void IOptionDAO.LoadOptionLimitationList(IList<IOPTION_LIMITATION> lstLimitations, IOPTION_RULE objRule)
		{
            XmlNode objRuleNode = GetManager(objRule.Library).RulesDB.GetNode(objRule.Number);
			
			if (objRuleNode != null) DoLoadOptionRuleLimitations(objRule, lstLimitations);
			
		}

        /// <summary>
        /// Adds the change counts of the options, groups and rules databases of this library.
        /// </summary>
        int IOptionDAO.GetTotalChangesCount(ILIBRARY objLibrary)
        {
            RALMETECOptionXmlDBManager objManager = GetManager(objLibrary);
            return objManager.OptionsDB.GetTotalChangesCount() + objManager.GroupsDB.GetTotalChangesCount() + objManager.RulesDB.GetTotalChangesCount();
        }
        /// <summary>
        /// Disables the old caches, then replaces the strategy so that their cached objects can no
        /// longer be reached. The forced collection and the wait for finalizers reclaim that memory
        /// at once, at the cost of a blocking full collection.
        /// </summary>
        public override void DisableCaching()
        {
            if (_objDataStrategy is CachedDataStrategy)
            {
                ((CachedDataStrategy)_objDataStrategy).DisableCaching();
            }
            _objDataStrategy = new NoCacheStrategy(this);
            // -----> Force garbage collection of unused cached objects...
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Leaves an existing cached strategy and its contents in place. Only a switch from
        /// NoCacheStrategy creates new empty caches at the default sizes of 500 options and 100
        /// groups.
        /// </summary>
        public override void EnableCaching()
        {
            if (!(_objDataStrategy is CachedDataStrategy))
            {
                _objDataStrategy = new CachedDataStrategy(this);
            }
            // -----> Force garbage collection of unused cached objects...
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Always replaces the strategy, even a cached one, so the current cache contents are
        /// dropped and both caches restart empty at iCacheSize.
        /// </summary>
        public void EnableCachingWithSize(int iCacheSize)
        {
            _objDataStrategy = new CachedDataStrategy(this, iCacheSize);
            // -----> Force garbage collection of unused cached objects...
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Reports whether the database has been created, not whether it holds any option. The
        /// three methods below work the same way for rules, groups and limitations.
        /// </summary>
        bool IOptionDAO.HasOptions(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary).OptionsDB.IsDatabaseCreated();
        }
        bool IOptionDAO.HasOptionRules(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary).RulesDB.IsDatabaseCreated();
        }
        bool IOptionDAO.HasOptionGroups(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary).GroupsDB.IsDatabaseCreated();
        }
        bool IOptionDAO.HasOptionLimitations(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary).OptionLimitationsDB.IsDatabaseCreated();
        }
        DateTime IOptionDAO.GetOptionsLastModificationDate(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary).GetOptionsLastModificationDate();
        }
        #endregion
        #endregion

        #region Serializing

        #region Loading

        #region Load Option Subroutines

        /// <summary>
        /// Number, display number and description are read as required string attributes. The four
        /// color values are optional, and each falls back to whatever the new XmlOption already
        /// holds. Texture layers are loaded last from the child nodes.
        /// </summary>
        private void DoLoadOption(XmlOption objOption, XmlNode objNode)
		{
            objOption.Number = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
            objOption.DisplayNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_DISPLAY_NUMBER_COLUMN);
			objOption.Description = AXmlDB.GetStringAttribute(objNode, CONST_S_DESCRIPTION_COLUMN);

            objOption.Color = AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_OPTION_COLOR_COLUMN, objOption.Color);
            objOption.ColorR = AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_OPTION_COLOR_R_COLUMN, objOption.ColorR);
            objOption.ColorG = AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_OPTION_COLOR_G_COLUMN, objOption.ColorG);
            objOption.ColorB = AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_OPTION_COLOR_B_COLUMN, objOption.ColorB);

			// The main texture is not fetched here. A hollow texture holding the number and
			// _evGetTexture stands in for it.
			string sMainTextureImageNumber = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_OPTION_MAIN_TEXTURE_COLUMN, null);
			if (sMainTextureImageNumber != null)
            {
                objOption.MainTexture = new XmlHollowTexture(objOption.Library.Author, sMainTextureImageNumber, _evGetTexture);
            }

            String sOptionGroupNumber = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_OPTION_SUB_GROUP_COLUMN, null);
            // An empty sub-group attribute is treated like a missing one, while an empty main
            // texture number above would still create a hollow texture.
            if (!String.IsNullOrEmpty(sOptionGroupNumber))
            {
                objOption.SubGroup = new XmlHollowOptionGroup(objOption.Library, sOptionGroupNumber, ((IOptionDAO)this).GetOptionGroup);
            }            
            DoLoadOptionChildren(objOption, objNode.ChildNodes);
		}

		/// <summary>
		/// Only children named "tlay", compared without regard to case, become texture layers.
		/// Children with other names are skipped.
		/// </summary>
		private void DoLoadOptionChildren(XmlOption objOption, XmlNodeList lstChildNodes)
		{
			XmlTextureLayer objNewLayer;
            foreach (XmlNode objChildNode in lstChildNodes)
			{
                if (objChildNode.Name.Equals(CONST_S_TEXTURE_LAYER_LINKED_TAG, StringComparison.InvariantCultureIgnoreCase))
				{
                    string sLayerNumber = AXmlDB.GetStringAttribute(objChildNode, CONST_S_NUMBER_COLUMN);

                    objNewLayer = new XmlTextureLayer(objOption.Library.Author);
                    DoLoadLayerAttributes(objNewLayer, objChildNode);
					objOption.AddLayer(objNewLayer);

				}
			}
		}

        /// <summary>
        /// The three text attributes and all four colors are always written. The main texture and
        /// sub-group attributes are left out when they are null, which DoLoadOption reads back as
        /// absent.
        /// </summary>
        private void DoSetOptionAttributes(XmlNode objNode, IOPTION objOption)
		{
			AXmlDB.AppendStringAttribute(objNode, CONST_S_NUMBER_COLUMN, objOption.Number);
			AXmlDB.AppendStringAttribute(objNode, CONST_S_DISPLAY_NUMBER_COLUMN, objOption.DisplayNumber);
			AXmlDB.AppendStringAttribute(objNode, CONST_S_DESCRIPTION_COLUMN, objOption.Description);

            AXmlDB.AppendIntegerAttribute(objNode, CONST_S_OPTION_COLOR_COLUMN, objOption.Color);
            AXmlDB.AppendIntegerAttribute(objNode, CONST_S_OPTION_COLOR_R_COLUMN, objOption.ColorR);
            AXmlDB.AppendIntegerAttribute(objNode, CONST_S_OPTION_COLOR_G_COLUMN, objOption.ColorG);
            AXmlDB.AppendIntegerAttribute(objNode, CONST_S_OPTION_COLOR_B_COLUMN, objOption.ColorB);

            if (objOption.MainTexture != null)
                AXmlDB.AppendStringAttribute(objNode, CONST_S_OPTION_MAIN_TEXTURE_COLUMN, objOption.MainTexture.Number);

            if (objOption.SubGroup != null)
                AXmlDB.AppendStringAttribute(objNode, CONST_S_OPTION_SUB_GROUP_COLUMN, objOption.SubGroup.Number);

            DoSetOptionChildren(objNode, objOption);
		}

        /// <summary>
        /// Writes one "tlay" child per texture layer, in the order of the option's TextureLayers,
        /// and DoLoadOptionChildren adds them back in that order.
        /// </summary>
        private void DoSetOptionChildren(XmlNode objNode, IOPTION objOption)
		{
			XmlElement objNewNode;
			foreach (ITEXTURE_LAYER objLayer in objOption.TextureLayers)
			{
				objNewNode = AXmlDB.CreateNewEmptyElement(CONST_S_TEXTURE_LAYER_LINKED_TAG);
                DoSetLayerAttributes(objNewNode, objLayer);
				objNode.AppendChild(objNewNode);
			}
		}

		#endregion

		#region Load Option Group Subroutines

		/// <summary>
		/// The group number is read again from the node, after DoGetOptionGroup has already passed
		/// it to the constructor.
		/// </summary>
		private void DoLoadOptionGroup(XmlOptionGroup objGroup, XmlNode objNode)
		{
			objGroup.Number = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
			objGroup.Name = AXmlDB.GetStringAttribute(objNode, CONST_S_NAME_COLUMN);
			
			DoLoadOptionGroupChildren(objGroup, objNode.ChildNodes);
		}

		private void DoLoadOptionGroupHollowed(XmlOptionGroup objGroup, XmlNode objNode)
		{
			objGroup.Name = AXmlDB.GetStringAttribute(objNode, CONST_S_NAME_COLUMN);
			objGroup.Number = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
			
			DoLoadHollowOptionGroupChildren(objGroup, objNode.ChildNodes);
		}

        /// <summary>
        /// Builds a fully loaded group. Its linked options come from the strategy and its layers
        /// from "tlay" children.
        /// </summary>
        protected IEDITABLE_OPTION_GROUP DoGetOptionGroup(XmlNode objNode, ILIBRARY objLibrary)
		{
			string sNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
			XmlOptionGroup objGroup = new XmlOptionGroup(objLibrary, sNumber);
			DoLoadOptionGroup(objGroup, objNode);
			return objGroup;
		}

        protected IEDITABLE_OPTION_GROUP DoGetOptionGroupHollowed(XmlNode objNode, ILIBRARY objLibrary)
		{	
			string sNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
			XmlOptionGroup objGroup = new XmlOptionGroup(objLibrary, sNumber);
			DoLoadOptionGroupHollowed(objGroup, objNode);
			return objGroup;
		}
        
        protected IEDITABLE_OPTION_RULE DoGetOptionRule(XmlNode objNode, ILIBRARY objLibrary)
        {
            string sNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
            XmlOptionRule objRule = new XmlOptionRule(objLibrary, sNumber);
            DoLoadOptionRule(objRule, objNode);
            return objRule;
        }
        
        protected IEDITABLE_OPTION DoGetOption(XmlNode objNode, ILIBRARY objLibrary)
        {
            string sNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
            XmlOption objOption = new XmlOption(objLibrary, sNumber);
            DoLoadOption(objOption, objNode);
            return objOption;
        }

		/// <summary>
		/// Each "lnko" child is resolved through the strategy by its "onb" number. A number with no
		/// option is skipped without error, so the loaded group can hold fewer options than its
		/// node lists. Children with other names are ignored.
		/// </summary>
		private void DoLoadOptionGroupChildren(XmlOptionGroup objGroup, XmlNodeList lstChildNodes)
		{
			foreach (XmlNode objChildNode in lstChildNodes)
			{
                if (objChildNode.Name.Equals(CONST_S_GROUP_LINKED_OPTION_TAG, StringComparison.InvariantCultureIgnoreCase))
				{
					IEDITABLE_OPTION objOption = _objDataStrategy.GetOption(objGroup.Library, objChildNode.Attributes.GetNamedItem(CONST_S_GROUP_OPTION_NUMBER_COLUMN).Value);
					
					if (objOption != null)
					{
						objGroup.AddOption(objOption);
					}
				}
                else if (objChildNode.Name.Equals(CONST_S_TEXTURE_LAYER_LINKED_TAG, StringComparison.InvariantCultureIgnoreCase))
				{                   
                    XmlTextureLayer objNewLayer = new XmlTextureLayer(objGroup.Library.Author);
                    DoLoadLayerAttributes(objNewLayer, objChildNode);
					objGroup.AddLayer(objNewLayer);
				}
			}
		}

		/// <summary>
		/// Creates a hollow option for each link without checking that the option exists, so a
		/// missing option is not dropped at this point.
		/// </summary>
		private void DoLoadHollowOptionGroupChildren(XmlOptionGroup objGroup, XmlNodeList lstChildNodes)
		{
			foreach (XmlNode objChildNode in lstChildNodes)
			{
                if (objChildNode.Name.Equals(CONST_S_GROUP_LINKED_OPTION_TAG, StringComparison.InvariantCultureIgnoreCase))
				{
					IEDITABLE_OPTION objOption = new XmlHollowOption(objGroup.Library, AXmlDB.GetStringAttribute(objChildNode, CONST_S_GROUP_OPTION_NUMBER_COLUMN), ((IOptionDAO)this).GetOption);
					objGroup.AddOption(objOption);
				}
                else if (objChildNode.Name.Equals(CONST_S_TEXTURE_LAYER_LINKED_TAG, StringComparison.InvariantCultureIgnoreCase))
				{
					XmlTextureLayer objNewLayer = new XmlTextureLayer(objGroup.Library.Author);
                    DoLoadLayerAttributes(objNewLayer, objChildNode);
					objGroup.AddLayer(objNewLayer);
				}
			}
		}

		private void DoSetOptionGroupAttributes(XmlNode objNode, IOPTION_GROUP objGroup)
		{	
			AXmlDB.AppendStringAttribute(objNode, CONST_S_NUMBER_COLUMN, objGroup.Number);
			AXmlDB.AppendStringAttribute(objNode, CONST_S_NAME_COLUMN, objGroup.Name);

			DoSetOptionGroupChildren(objNode, objGroup);
		}

		/// <summary>
		/// Option links are written first and texture layers second. Each option link keeps only
		/// the option's number in "onb", which both load paths read back.
		/// </summary>
		private void DoSetOptionGroupChildren(XmlNode objNode, IOPTION_GROUP objGroup)
		{
			XmlElement objNewNode;
			foreach (IOPTION objOption in objGroup.Options)
			{
				objNewNode = AXmlDB.CreateNewEmptyElement(CONST_S_GROUP_LINKED_OPTION_TAG);
                AXmlDB.AppendStringAttribute(objNewNode, CONST_S_GROUP_OPTION_NUMBER_COLUMN, objOption.Number);
				objNode.AppendChild(objNewNode);
			}
			foreach (ITEXTURE_LAYER objLayer in objGroup.TextureLayers)
			{
				objNewNode = AXmlDB.CreateNewEmptyElement(CONST_S_TEXTURE_LAYER_LINKED_TAG);
                DoSetLayerAttributes(objNewNode, objLayer);
				objNode.AppendChild(objNewNode);
			}
		}

		#endregion

		#region Load Option Rule Subroutines

        /// <summary>
        /// Reads the rule's attributes first, then its group links.
        /// </summary>
        private void DoLoadOptionRule(XmlOptionRule objRule, XmlNode objNode)
        {
            DoLoadOptionRuleAttributes(objRule, objNode);
            DoLoadOptionRuleChildren(objRule, objNode.ChildNodes);
        }
		private void DoLoadOptionRuleAttributes(XmlOptionRule objRule, XmlNode objNode)
		{
            objRule.Number = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
			objRule.Description = AXmlDB.GetStringAttribute(objNode, CONST_S_DESCRIPTION_COLUMN);
		}
		/// <summary>
		/// Every child node is read as a group link by its "gnb" attribute, whatever its tag name.
		/// Each link becomes a hollow group that resolves through IOptionDAO.GetOptionGroup.
		/// </summary>
		private void DoLoadOptionRuleChildren(XmlOptionRule objRule, XmlNodeList lstChildNodes)
		{
			IEDITABLE_OPTION_GROUP objGroup;
			foreach (XmlNode objChildNode in lstChildNodes)
			{
				objGroup = new XmlHollowOptionGroup(objRule.Library, AXmlDB.GetStringAttribute(objChildNode, CONST_S_RULE_GROUP_NUMBER_COLUMN), ((IOptionDAO)this).GetOptionGroup);
				if (objGroup != null)
				{
					objRule.AddGroup(objGroup);
				}
			}
		}
        /// <summary>
        /// Does the same as the overload above, but adds the hollow groups to a caller's collection
        /// instead of to the rule.
        /// </summary>
        private void DoLoadOptionRuleChildren(IOPTION_RULE objRule, ICollection<IEDITABLE_OPTION_GROUP> lstGroups, XmlNodeList lstChildNodes)
		{
			IEDITABLE_OPTION_GROUP objGroup;
			foreach (XmlNode objChildNode in lstChildNodes)
			{
				objGroup = new XmlHollowOptionGroup(objRule.Library, AXmlDB.GetStringAttribute(objChildNode, CONST_S_RULE_GROUP_NUMBER_COLUMN), ((IOptionDAO)this).GetOptionGroup);
				if (objGroup != null)
				{
					lstGroups.Add(objGroup);
				}
			}
		}

		#endregion

		#region Load Option Limitation Subroutines
		
		/// <summary>
		/// The limiter rule is fetched through IOptionDAO.GetOptionRule, so it goes through the
		/// strategy and its rule lock. Both options come from the strategy, so with caching on they
		/// are shared instances. Both position orders are required integer attributes.
		/// </summary>
		private void DoLoadOptionLimitation(XmlOptionLimitation objOptionLimitation, XmlNode objNode)
		{
			objOptionLimitation.OptionLimiterRule = ((IOptionDAO)this).GetOptionRule(objOptionLimitation.Library, AXmlDB.GetStringAttribute(objNode, CONST_S_OPTION_LIMITER_RULE_NUMBER_COLUMN));
			objOptionLimitation.OptionLimiterRulePositionOrder = AXmlDB.GetIntegerAttribute(objNode, CONST_S_OPTION_LIMITER_RULE_POSITION_ORDER_COLUMN);
			objOptionLimitation.OptionLimiter = _objDataStrategy.GetOption(objOptionLimitation.Library, AXmlDB.GetStringAttribute(objNode, CONST_S_OPTION_LIMITER_NUMBER_COLUMN));
			objOptionLimitation.AllowedOptionRulePositionOrder = AXmlDB.GetIntegerAttribute(objNode, CONST_S_ALLOWED_OPTION_RULE_POSITION_ORDER_COLUMN);
			objOptionLimitation.AllowedOption = _objDataStrategy.GetOption(objOptionLimitation.Library, AXmlDB.GetStringAttribute(objNode, CONST_S_ALLOWED_OPTION_NUMBER_COLUMN));
		}

		/// <summary>
		/// Selects limitation nodes whose rule attribute equals the rule number as a whole,
		/// ignoring case. Rule "R7" gives the pattern "^r7$", which matches "R7" but not "R70".
		/// Results are appended in node order.
		/// </summary>
		private void DoLoadOptionRuleLimitations(IOPTION_RULE objRule, IList<IOPTION_LIMITATION> lstLimitations)
		{			
			string sRule = string.Format("^{0}$", objRule.Number.ToLower());
			string[] arrAttributes = new string[]{CONST_S_OPTION_LIMITER_RULE_NUMBER_COLUMN};
			Regex[] arrValues = new Regex[] { new Regex(sRule, RegexOptions.IgnoreCase) };		

            List<XmlNode> objLimitationNodes = GetManager(objRule.Library).OptionLimitationsDB.GetAllNodes(arrAttributes, arrValues);
			
			XmlOptionLimitation objOptionLimitation;
			
			foreach (XmlNode objNode in objLimitationNodes)
			{
				objOptionLimitation = new XmlOptionLimitation(objRule.Library);
				DoLoadOptionLimitation(objOptionLimitation, objNode);
				
				lstLimitations.Add(objOptionLimitation);
			}
		}

		/// <summary>
		/// Writes the five attributes that also identify the limitation in its database. It is used
		/// both to post a limitation and to rebuild its identifier for deletion, so both paths need
		/// the rule and both options to be non-null.
		/// </summary>
		private void DoSetOptionLimitationAttributes(XmlNode objNode, IOPTION_LIMITATION objOptionLimitation)
		{
            AXmlDB.AppendStringAttribute(objNode, CONST_S_OPTION_LIMITER_RULE_NUMBER_COLUMN, objOptionLimitation.OptionLimiterRule.Number);
			AXmlDB.AppendIntegerAttribute(objNode, CONST_S_OPTION_LIMITER_RULE_POSITION_ORDER_COLUMN, objOptionLimitation.OptionLimiterRulePositionOrder);
            AXmlDB.AppendStringAttribute(objNode, CONST_S_OPTION_LIMITER_NUMBER_COLUMN, objOptionLimitation.OptionLimiter.Number);
			AXmlDB.AppendIntegerAttribute(objNode, CONST_S_ALLOWED_OPTION_RULE_POSITION_ORDER_COLUMN, objOptionLimitation.AllowedOptionRulePositionOrder);
            AXmlDB.AppendStringAttribute(objNode, CONST_S_ALLOWED_OPTION_NUMBER_COLUMN, objOptionLimitation.AllowedOption.Number);
		}

		#endregion
	
		#endregion

		#region Saving

		#region Post Option Texture Image Subroutines

		private string DoGetTextureImageNumber(XmlNode objNode)
		{
			return AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
		}

		private void DoSetTextureImageAttributes(XmlNode objNode, string sImageNumber)
		{
			AXmlDB.AppendStringAttribute(objNode, CONST_S_NUMBER_COLUMN, sImageNumber);
		}
		#endregion

		#region Post Option Rule Subroutines

		private void DoSetOptionRuleAttributes(XmlNode objNode, IOPTION_RULE objRule)
		{
			AXmlDB.AppendStringAttribute(objNode, CONST_S_NUMBER_COLUMN, objRule.Number);
			AXmlDB.AppendStringAttribute(objNode, CONST_S_DESCRIPTION_COLUMN, objRule.Description);
			DoSetOptionRuleChildren(objNode, objRule);
		}
		
		/// <summary>
		/// Writes one "lnkg" child carrying "gnb" for each group of the rule, which
		/// DoLoadOptionRuleChildren reads back as hollow groups.
		/// </summary>
		private void DoSetOptionRuleChildren(XmlNode objNode, IOPTION_RULE objRule)
		{
			XmlElement objNewNode;
			foreach (IOPTION_GROUP objGroup in objRule.Groups)
			{
                objNewNode = AXmlDB.CreateNewEmptyElement(CONST_S_RULE_LINKED_GROUP_TAG);
                AXmlDB.AppendStringAttribute(objNewNode, CONST_S_RULE_GROUP_NUMBER_COLUMN, objGroup.Number);
				objNode.AppendChild(objNewNode);
			}
		}

        /// <summary>
        /// Uses Set calls instead of Append calls, and removes an existing texture attribute when
        /// the layer has no texture, so the node never keeps the number of a texture that was
        /// removed.
        /// </summary>
        private void DoSetLayerAttributes(XmlNode objNode, ITEXTURE_LAYER objLayer)
        {
            AXmlDB.SetStringAttribute(objNode, CONST_S_NUMBER_COLUMN, objLayer.LayerNumber);
            AXmlDB.SetDoubleAttribute(objNode, CONST_S_ROTATION_COLUMN, objLayer.Rotation);
            if (objLayer.Texture != null)
            {
                AXmlDB.SetStringAttribute(objNode, CONST_S_TEXTURE_NUMBER_COLUMN, objLayer.Texture.Number);
            }
            else
            {
                if(objNode.Attributes[CONST_S_TEXTURE_NUMBER_COLUMN] != null) objNode.Attributes.RemoveNamedItem(CONST_S_TEXTURE_NUMBER_COLUMN);
            }

        }

        /// <summary>
        /// Rotation defaults to 0 when the attribute is missing. The texture is set only when a
        /// number is present, as a hollow texture owned by the layer's author.
        /// </summary>
        private void DoLoadLayerAttributes(XmlTextureLayer objLayer, XmlNode objNode)
        {
            objLayer.LayerNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER_COLUMN);
            objLayer.Rotation = AXmlDB.GetOptionalDoubleAttribute(objNode, CONST_S_ROTATION_COLUMN, 0);
            string sTextureImageNumber = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_TEXTURE_NUMBER_COLUMN, null);
            if (sTextureImageNumber != null)
                objLayer.Texture = new XmlHollowTexture(objLayer.Author, sTextureImageNumber, _evGetTexture);
        }

		#endregion
		#endregion

		#endregion
    }
} 
