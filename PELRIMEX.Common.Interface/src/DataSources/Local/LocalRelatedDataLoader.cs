/*
 * Lists the items related to one source item across every available location, using
 * ALocalListDataLoader's paging loop. The constructor wraps the source metro item once in a
 * LibraryItem. That wrapper's library and author are minimal objects that carry only numbers and
 * the main location. Each location's statistics service receives this same wrapper together with
 * its offset and count. The minimal types answer all their other properties with null, false or
 * the type default.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Services;
using PELRIMEX.Requirements;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    public class LocalRelatedDataLoader : ALocalListDataLoader
    {
        /// <summary>
        /// Built once from the constructor argument and bound to the main location, even when a
        /// different location is being queried.
        /// </summary>
        private LibraryItem _objSourceItem;

        #region Construction
        public LocalRelatedDataLoader(IMetroItem objSourceItem, IGraphicTypeFilter iGraphicTypeFilter, SearchGraphicFilter objGraphicType):base(iGraphicTypeFilter, objGraphicType)
        {            
            // Reads ServiceCache.MainLocation.Location at construction; that one location is
            // shared by the wrapper's library and its author.
            _objSourceItem = new LibraryItem(objSourceItem, ServiceCache.MainLocation.Location);
        }
        #endregion

        protected override void DoLoadOriginalItems(ModelLocation objLocation, IList<ILIBRARY_ITEM> lstLibraryItems, int iOffset, int iPageSize)
        {        
            // The same wrapper is passed for every location and page; only iOffset and iPageSize
            // change between calls.
            objLocation.Manager.StatisticsServices.LoadRelatedItems(lstLibraryItems, _objSourceItem, iOffset, iPageSize);
        }
        
        /// <summary>
        /// Adapts an IMetroItem to ILIBRARY_ITEM: Identifier and Description come from the metro
        /// item, and Library is a HollowLibrary built from the item's library and author numbers.
        /// </summary>
        private class LibraryItem : ILIBRARY_ITEM, R_RALMETEC2013_0002, R_RALMETEC2013_0003, R_RALMETEC2013_0004, R_RALMETEC2013_0005, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0027, R_RALMETEC2013_0028, R_RALMETEC2013_0029, R_RALMETEC2013_0030
        {
            private IMetroItem _objMetroItem;

            /// <summary>
            /// objMetroItem must be non-null, because its AuthorNumber and LibraryNumber are read
            /// at once.
            /// </summary>
            public LibraryItem(IMetroItem objMetroItem, ILOCATION objLocation)
            {
                _objMetroItem = objMetroItem;

                // Only the numbers are copied; the resulting author and library hold no name,
                // version or dates.
                Library = new HollowLibrary(objLocation, new HollowAuthor(objLocation, objMetroItem.AuthorNumber), objMetroItem.LibraryNumber);
            }

            #region Implementation of ILIBRARY_ITEM
            public string Identifier
            {
                get { return _objMetroItem.Number; }
            }

            public string EntityType
            {
                // Always the library item type constant, whatever kind of metro item is wrapped.
                get { return ProductServices.CONST_S_LIBRARY_ITEM_TYPE; }
            }

            public ILIBRARY Library
            {
                get;
                // Set only in the constructor, so every read returns the same HollowLibrary
                // instance.
                private set;
            }

            public string Description
            {
                get { return _objMetroItem.Description; }
            }
            #endregion


            /// <summary>
            /// Equality and hashing delegate to the wrapped metro item, so two wrappers around
            /// equal items compare equal and hash alike.
            /// </summary>
            public override bool Equals(object obj)
            {
                var objOther = obj as LibraryItem;
                return objOther != null && _objMetroItem.Equals(objOther._objMetroItem);
            }

            public override int GetHashCode()
            {
                return _objMetroItem.GetHashCode();
            }

            /// <summary>
            /// Location and Number are fixed at construction; apart from these two values, the
            /// author carries no metadata.
            /// </summary>
            public class HollowAuthor : IAUTHOR, IIDSEntity, R_RALMETEC2013_0010
            {
                public HollowAuthor(ILOCATION objLocation, string sNumber)
                {
                    Location = objLocation;
                    Number = sNumber;
                }

                #region Implementation of IAUTHOR

                /// <summary>
                /// Location in which this author is registered in.
                /// </summary>
                public ILOCATION Location
                {
                    get;
                    private set;
                }

                public string Number
                {
                    get;
                    private set;
                }

                public string Name
                {
                    get { return null; }
                }

                public string AutoCADDefaultHeightName
                {
                    get { return null; }
                }

                public string RevitDefaultHeightName
                {
                    get { return null; }
                }

                public string ManufacturerCode
                {
                    get { return null; }
                }

                public AngleUnitType AngleUnit
                {
                    // default(AngleUnitType) is the enum's zero value.
                    get { return default(AngleUnitType); }
                }

                public ScaleUnitType ScaleUnit
                {
                    get { return default(ScaleUnitType); }
                }

                public bool ContainsTextures
                {
                    get { return false; }
                }

                /// <summary>
                /// default(DateTime) is DateTime.MinValue, not a real timestamp.
                /// </summary>
                public DateTime TexturesMetadataDateUTC
                {
                    get { return default(DateTime); }
                }
                #endregion
            }

            /// <summary>
            /// Within this loader only LibraryItem builds it, so Author is always a HollowAuthor on
            /// the same location as the library.
            /// </summary>
            public class HollowLibrary : ILIBRARY, IIDSEntity, R0012, R0013, R_RALMETEC2013_0010, R_RALMETEC2013_0011
            {
                public HollowLibrary(ILOCATION objLocation, IAUTHOR objAuthor, string sNumber)
                {
                    Location = objLocation;
                    Author = objAuthor;
                    Number = sNumber;
                }

                public ILOCATION Location
                {
                    get;
                    private set;
                }

                public IAUTHOR Author
                {
                    get;
                    private set;
                }

                public string Number
                {
                    get;
                    private set;
                }

                public string Name
                {
                    get { return null; }
                }

                public string Description
                {
                    get { return null; }
                }

                public string Version
                {
                    get { return null; }
                }

                public string CatalogCode
                {
                    get { return null; }
                }

                public AngleUnitType AngleUnit
                {
                    get { return default(AngleUnitType); }
                }

                public ScaleUnitType ScaleUnit
                {
                    get { return default(ScaleUnitType); }
                }

                public bool IsPricingON
                {
                    get { return false; }
                }

                public bool IsTexturesON
                {
                    get { return false; }
                }

                public DateTime PricesMetadataDateUTC
                {
                    get { return default(DateTime); }
                }

                public DateTime VersionDateUTC
                {
                    get { return default(DateTime); }
                }

                public bool IsPrivate
                {
                    get { return false; }
                }

                public bool IsPricesPrivate
                {
                    get { return false; }
                }
            }
        }
    }
}
