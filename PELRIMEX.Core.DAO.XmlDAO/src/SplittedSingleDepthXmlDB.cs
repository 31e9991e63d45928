/*
 * Spreads one logical store of single-depth XML items over several files in one directory,
 * choosing the file for an item from the first characters of its identifier. Each prefix maps to a
 * SingleDepthXmlDB that is created on first use and then kept in a case-insensitive map.
 * Single-item reads, saves and removals go to that one store. Whole-store queries first scan the
 * directory so every matching file has a store, then add up or concatenate the results of all
 * loaded stores. Saves and removals record the store they touched, and Commit or Abort is
 * forwarded only to those recorded stores before the record is cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	public class SplittedSingleDepthXmlDB : AXmlDB
	{
		private string _sFilesRoot;
		/// <summary>
		/// Composite format whose {0} receives the prefix; for example "items_{0}.xml" with prefix
		/// "ab" names the file "items_ab.xml".
		/// </summary>
		private string _sFileFormat;
		private int _iPrefixLength;
		/// <summary>
		/// The file format with "*" in place of the prefix, used as the Directory.GetFiles search
		/// pattern.
		/// </summary>
		private string _sFileSearchPattern;
		/// <summary>
		/// The file format with a named group matching 1 to _iPrefixLength characters in place of
		/// the prefix; the rest of the format is inserted as is, so its characters are read as
		/// regex syntax.
		/// </summary>
		private string _sPrefixFinderRegex;
		private string _sRootTag;
		private XmlTagType _objItemTagType;

		/// <summary>
		/// Case-insensitive, so the prefixes "AB" and "ab" resolve to the same store and the same
		/// file.
		/// </summary>
		private Dictionary<string, SingleDepthXmlDB> _mapXmlDBs = new Dictionary<string, SingleDepthXmlDB>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// Stores touched since the last Commit or Abort; the Contains check before each Add keeps
		/// every store in it once.
		/// </summary>
		private List<SingleDepthXmlDB> _lstChangedDbs = new List<SingleDepthXmlDB>();
		private static char[] _arrInvalid = Path.GetInvalidPathChars();

		/// <summary>
		/// With a prefix length of 3, the prefix finder becomes the format with
		/// "(?&lt;prefix&gt;.{1,3})" in place of {0}; this overload keys items by several
		/// identifier attributes.
		/// </summary>
		public SplittedSingleDepthXmlDB(string sFilesRoot, string sFileFormat, int iPrefixLength, string sRootTag, string sItemTag, string[] arrIdentifierAttributeTag)
		{
			this._sFilesRoot = sFilesRoot;
			this._iPrefixLength = iPrefixLength;
			this._sFileFormat = sFileFormat;
			this._sFileSearchPattern = string.Format(sFileFormat, "*");
			this._sPrefixFinderRegex = string.Format(sFileFormat, @"(?<prefix>.{1," + this._iPrefixLength + "})");
			this._sRootTag = sRootTag;
			this._objItemTagType = new XmlTagType(sItemTag, arrIdentifierAttributeTag);
		}
		/// <summary>
		/// Same setup as the other constructor, but the item tag is keyed by a single identifier
		/// attribute.
		/// </summary>
		public SplittedSingleDepthXmlDB(string sFilesRoot, string sFileFormat, int iPrefixLength, string sRootTag, string sItemTag, string sIdentifierAttributeTag)
		{
			this._sFilesRoot = sFilesRoot;
			this._iPrefixLength = iPrefixLength;
			this._sFileFormat = sFileFormat;
			this._sFileSearchPattern = string.Format(sFileFormat, "*");
			this._sPrefixFinderRegex = string.Format(sFileFormat, @"(?<prefix>.{1," + this._iPrefixLength + "})");
			this._sRootTag = sRootTag;
			this._objItemTagType = new XmlTagType(sItemTag, sIdentifierAttributeTag);
		}

		private string GetPrefixIdentifier(string[] arrIdentifiers)
		{
			return this.GetPrefixIdentifier(GetIdentifier(arrIdentifiers));
		}

		/// <summary>
		/// Removes every character outside 0-9, a-z, A-Z, '.', '_' and '-', keeps at most
		/// _iPrefixLength characters, then trims trailing underscores. With length 3, "A/B_C9"
		/// becomes "AB_C9", then "AB_", then "AB". An identifier made only of removed characters
		/// yields an empty prefix, and a null identifier makes Regex.Replace throw.
		/// </summary>
		private string GetPrefixIdentifier(string sIdentifier)
		{
			sIdentifier = Regex.Replace(sIdentifier, @"[^0-9a-zA-Z._-]+?", "");

			if (sIdentifier.Length >= this._iPrefixLength)
			{
				return sIdentifier.Substring(0, this._iPrefixLength).TrimEnd('_');
			}
			else
			{
				return sIdentifier.TrimEnd('_');
			}
		}

		private String GetPath(string sPrefix)
		{
			return Path.Combine(this._sFilesRoot, string.Format(this._sFileFormat, sPrefix));
		}

		/// <summary>
		/// All GetDB overloads reduce their input to one identifier string, then to a prefix, and
		/// end in GetDBFromPrefix.
		/// </summary>
		private SingleDepthXmlDB GetDB(string[] arrIdentifiers)
		{
			return this.GetDBFromPrefix(this.GetPrefixIdentifier(GetIdentifier(arrIdentifiers)));
		}

		private SingleDepthXmlDB GetDB(string sIdentifier)
		{
			return this.GetDBFromPrefix(this.GetPrefixIdentifier(sIdentifier));
		}

		private SingleDepthXmlDB GetDB(XmlNode objNode)
		{
			return this.GetDBFromPrefix(this.GetPrefixIdentifier(GetIdentifier(objNode, this._objItemTagType.IdentifierAttributeTagArray)));
		}

		/// <summary>
		/// Creates the store for a path without checking that the file exists, and keeps it in the
		/// map. Later calls return the same instance, so unsaved changes made through it stay
		/// visible until Commit or Abort.
		/// </summary>
		private SingleDepthXmlDB GetDBFromPrefix(string sPrefix)
		{
			//If this is the first time loading the prefix file
			if (!this._mapXmlDBs.ContainsKey(sPrefix))
			{
				SingleDepthXmlDB objNewDb = new SingleDepthXmlDB(this.GetPath(sPrefix), this._sRootTag, _objItemTagType.TagName, this._objItemTagType.IdentifierAttributeTagArray);
				this._mapXmlDBs[sPrefix] = objNewDb;

				return objNewDb;
			}

			return this._mapXmlDBs[sPrefix];
		}

		/// <summary>
		/// The node's own identifier attributes pick the target file, so a node whose identifier
		/// changes lands in a different file.
		/// </summary>
		public override void SaveNode(XmlNode objNode)
		{
			SingleDepthXmlDB objDB = this.GetDB(objNode);
			objDB.SaveNode(objNode);
			if (!this._lstChangedDbs.Contains(objDB))
				this._lstChangedDbs.Add(objDB);
		}

		public override void RemoveNode(string[] arrIdentifiers)
		{
			SingleDepthXmlDB objDB = this.GetDB(arrIdentifiers);
			objDB.RemoveNode(arrIdentifiers);
			if (!this._lstChangedDbs.Contains(objDB))
				this._lstChangedDbs.Add(objDB);
		}

		public override void RemoveNode(string sIdentifier)
		{
			SingleDepthXmlDB objDB = this.GetDB(sIdentifier);
			objDB.RemoveNode(sIdentifier);
			if (!this._lstChangedDbs.Contains(objDB))
				this._lstChangedDbs.Add(objDB);
		}

		/// <summary>
		/// Reads the identifier from the node and takes the string overload, so routing uses the
		/// same prefix rules as SaveNode.
		/// </summary>
		public override void RemoveNode(XmlNode objNode)
		{
			this.RemoveNode(GetIdentifier(objNode, this._objItemTagType.IdentifierAttributeTagArray));
		}

		/// <summary>
		/// The tag type argument is not used; every item is treated as the configured item tag. The
		/// same applies to the other overloads that take a tag type.
		/// </summary>
		public override void RemoveNode(XmlTagType objTagType, string sIdentifier)
		{
			this.RemoveNode(sIdentifier);
		}

		public override void RemoveNode(XmlTagType objTagType, string[] arrIdentifiers)
		{
			this.RemoveNode(arrIdentifiers);
		}

		public override XmlNode GetNode(string sIdentifier)
		{
			return this.GetNode(this._objItemTagType, sIdentifier);
		}

		public override XmlNode GetNode(string[] arrIdentifiers)
		{
			return this.GetNode(this._objItemTagType, arrIdentifiers);
		}

		public override XmlNode GetNode(XmlTagType objTagType, string sIdentifier)
		{
			return this.GetNode(objTagType, sIdentifier, true);
		}

		/// <summary>
		/// Neither objTagType nor bUseCache reaches the inner store; only the identifier is used,
		/// both for routing and for the lookup.
		/// </summary>
		public override XmlNode GetNode(XmlTagType objTagType, string sIdentifier, bool bUseCache)
		{
			SingleDepthXmlDB objDB = this.GetDB(sIdentifier);
			return objDB.GetNode(sIdentifier);
		}

		public override XmlNode GetNode(XmlTagType objTagType, string[] arrIdentifiers)
		{
			SingleDepthXmlDB objDB = this.GetDB(arrIdentifiers);
			return objDB.GetNode(arrIdentifiers);
		}

		public override XmlReader GetNodeReader(string sIdentifier)
		{
			return this.GetNodeReader(this._objItemTagType, sIdentifier);
		}

		public override XmlReader GetNodeReader(string[] arrIdentifiers)
		{
			return this.GetNodeReader(this._objItemTagType, arrIdentifiers);
		}

		public override XmlReader GetNodeReader(XmlTagType objTagType, string sIdentifier)
		{
			SingleDepthXmlDB objDB = this.GetDB(sIdentifier);
			return objDB.GetNodeReader(sIdentifier);
		}

		public override XmlReader GetNodeReader(XmlTagType objTagType, string[] arrIdentifiers)
		{
			SingleDepthXmlDB objDB = this.GetDB(arrIdentifiers);
			return objDB.GetNodeReader(arrIdentifiers);
		}

		/// <summary>
		/// Results come file by file in the map's enumeration order, not in any global order across
		/// files.
		/// </summary>
		public override List<XmlNode> GetAllNodes(string[] arrAttributes, Regex[] arrSearchValues)
		{
			this.LoadAllDBs();

			List<XmlNode> lstAllNodes = new List<XmlNode>();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				lstAllNodes.AddRange(objDB.GetAllNodes(arrAttributes, arrSearchValues));
			}

			return lstAllNodes;
		}

		/// <summary>
		/// The same start and end positions and the same ref counter go to each store in turn, so
		/// each store sees the iTotalAlreadyRead value left by the stores before it.
		/// </summary>
		public override List<XmlNode> GetAllNodes(int iStartPosition, int iEndPosition, ref int iTotalAlreadyRead)
		{
			this.LoadAllDBs();

			List<XmlNode> lstAllNodes = new List<XmlNode>();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				lstAllNodes.AddRange(objDB.GetAllNodes(iStartPosition, iEndPosition, ref iTotalAlreadyRead));
			}

			return lstAllNodes;
		}

		public override List<XmlNode> GetAllNodes()
		{
			return this.GetAllNodes(true);
		}

		public override List<XmlNode> GetAllNodes(bool bUseCache)
		{
			this.LoadAllDBs();

			List<XmlNode> lstAllNodes = new List<XmlNode>();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				lstAllNodes.AddRange(objDB.GetAllNodes(bUseCache));
			}

			return lstAllNodes;
		}

		/// <summary>
		/// Sum of the counts of all stores after every matching file has been loaded.
		/// </summary>
		public override int GetFirstLevelChildrenCount()
		{
			this.LoadAllDBs();
			int iCount = 0;
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				iCount += objDB.GetFirstLevelChildrenCount();
			}

			return iCount;
		}

		/// <summary>
		/// Runs the handler on each loaded store in turn, after LoadAllDBs has created a store for
		/// every matching file.
		/// </summary>
		public override void ExecuteOnAllNodes(XmlNodeExecutionHandler evToExecute)
		{
			this.LoadAllDBs();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				objDB.ExecuteOnAllNodes(evToExecute);
			}
		}

		public override void ExecuteOnAllNodes(XmlReaderExecutionHandler evToExecute)
		{
			this.LoadAllDBs();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				objDB.ExecuteOnAllNodes(evToExecute);
			}
		}

		public override void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute)
		{
			this.LoadAllDBs();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				objDB.ExecuteOnAllNodes(arrAttributes, arrSearchValues, evToExecute);
			}
		}
		public override void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute)
		{
			this.LoadAllDBs();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				objDB.ExecuteOnAllNodes(arrAttributes, arrSearchValues, evToExecute);
			}
		}

		/// <summary>
		/// Does nothing when the root directory is missing. The regex is anchored and tested
		/// against the bare file name, so a name whose variable part is longer than the prefix
		/// length is skipped. With "items_{0}.xml" and length 2, "items_ab.xml" loads prefix "ab",
		/// but "items_abc.xml" is not loaded. Group 1 holds the captured prefix text.
		/// </summary>
		private void LoadAllDBs()
		{
			if (!Directory.Exists(this._sFilesRoot))
				return;

			Regex objPrefixFinder = new Regex("^" + this._sPrefixFinderRegex + "$", RegexOptions.IgnoreCase);
			string[] arrFiles = Directory.GetFiles(this._sFilesRoot, this._sFileSearchPattern);
			foreach (string sFile in arrFiles)
			{
				MatchCollection objMatches = objPrefixFinder.Matches(Path.GetFileName(sFile));
				if (objMatches.Count > 0 && objMatches[0].Groups.Count > 1)
				{
					this.GetDBFromPrefix(objMatches[0].Groups[1].ToString());
				}
			}
		}

		/// <summary>
		/// Unlike LoadAllDBs, the regex is not anchored and is tested against the full path that
		/// GetFiles returns, so any path containing a match is listed. Returns full paths, or an
		/// empty array when the directory is missing.
		/// </summary>
		public string[] GetAllDBFiles()
		{
			if (!Directory.Exists(this._sFilesRoot))
				return new string[0];

			List<string> lstFoundFiles = new List<string>();
			Regex objPrefixFinder = new Regex(this._sPrefixFinderRegex, RegexOptions.IgnoreCase);
			string[] arrFiles = Directory.GetFiles(this._sFilesRoot, this._sFileSearchPattern);
			foreach (string sFile in arrFiles)
			{
				MatchCollection objMatches = objPrefixFinder.Matches(sFile);
				if (objMatches.Count > 0 && objMatches[0].Groups.Count > 1)
				{
					lstFoundFiles.Add(sFile);
				}
			}

			return lstFoundFiles.ToArray();
		}

		/// <summary>
		/// Returns the latest local write time among the matching files, or DateTime.MinValue when
		/// none match. There is no directory check here, so a missing root surfaces as the
		/// exception Directory.GetFiles throws.
		/// </summary>
		public override DateTime GetDatabaseLastModificationDate()
		{
			string[] arrFiles = Directory.GetFiles(this._sFilesRoot, this._sFileSearchPattern);
			DateTime dLastModification = DateTime.MinValue;

			foreach (string sFile in arrFiles)
			{
				DateTime dFileModification = File.GetLastWriteTime(sFile);
				if (dFileModification > dLastModification)
				{
					dLastModification = dFileModification;
				}
			}

			return dLastModification;
		}

		/// <summary>
		/// True only when the directory exists and holds at least one file matching the search
		/// pattern.
		/// </summary>
		public override bool IsDatabaseCreated()
		{
			return Directory.Exists(this._sFilesRoot) && Directory.GetFiles(this._sFilesRoot, this._sFileSearchPattern).Length > 0;
		}

		/// <summary>
		/// Counts only stores that are already in the map; it does not call LoadAllDBs first.
		/// </summary>
		public override int GetTotalChangesCount()
		{
			int iTotalChanges = 0;
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				iTotalChanges += objDB.GetTotalChangesCount();
			}

			return iTotalChanges;
		}

		/// <summary>
		/// Loads every matching file first, so stores that were never touched are reset too.
		/// </summary>
		public override void Reset()
		{
			this.LoadAllDBs();
			foreach (IXmlDB objDB in this._mapXmlDBs.Values)
			{
				objDB.Reset();
			}
		}

		/// <summary>
		/// Iterates over a copy of the list. If a store's Commit throws, the exception propagates
		/// before Clear, so all recorded stores stay in the list.
		/// </summary>
		public override void Commit(bool bBackupFirst)
		{
			foreach (SingleDepthXmlDB objDB in this._lstChangedDbs.ToList())
			{
				objDB.Commit(bBackupFirst);
			}
			this._lstChangedDbs.Clear();
		}
		/// <summary>
		/// Mirrors Commit: aborts each recorded store from a copy of the list, and clears the list
		/// only when every Abort returns.
		/// </summary>
		public override void Abort()
		{
			foreach (SingleDepthXmlDB objDB in this._lstChangedDbs.ToList())
			{
				objDB.Abort();
			}
			this._lstChangedDbs.Clear();
		}

		public string FilesRoot
		{
			get
			{
				return this._sFilesRoot;
			}
		}
	}
}
