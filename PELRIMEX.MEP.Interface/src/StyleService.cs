/*
 * Keeps one shared style view whose suppliers hold lines, lines hold styles and styles hold
 * properties. Every member is static and needs Initialize first. AddSupplier fills the supplier
 * list, and the lookups walk it supplier by supplier, returning the first match. The last
 * selection is restored by calling three methods in order: SetLastSupplierSelected sets
 * CurrentLines, SetLastLineSelected uses CurrentLines to set CurrentStyle and CurrentProperties,
 * and SetLastDiameterSelected uses CurrentStyle. The part number and count lookups at the end read
 * CurrentProperties, so they depend on that sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.MEP.Interface.Service;

namespace PELRIMEX.MEP.Interface
{
    public class StyleService
    {
        /// <summary>
        /// Null until Initialize; every member reads it through CurrentStyleView.
        /// </summary>
        private static StyleView _objStyleView;

        private StyleService() { }

        public static void Initialize()
        {
            _objStyleView = new StyleView();
        }

        public static StyleView CurrentStyleView
        {
            get
            {
                return _objStyleView;
            }
        }

        /// <summary>
        /// The supplier's own Lines list is sorted in place with SortLineByName before it is added,
        /// so the passed object itself changes.
        /// </summary>
        public static void AddSupplier(SupplierProxy objSupplier)
        {
            if (objSupplier.Lines != null)
            {
                SortLineByName oSort = new SortLineByName();
                objSupplier.Lines.Sort(oSort);
            }

            CurrentStyleView.CurrentSuppliersList.Add(objSupplier);
        }

        /// <summary>
        /// Compares GUIDs ignoring case, whereas FindStyle and GetLineByGUID compare them exactly.
        /// A line stored as "ABC" is found here by "abc" but not there. The first supplier with a
        /// matching line wins, and the line's own Styles list is returned, not a copy.
        /// </summary>
        public static List<StyleProxy> GetStylesByLineGUID(string sLineGUID)
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    LineProxy oLine = oSupplier.Lines.Find(delegate(LineProxy element)
                    {
                        return element.GUID.Equals(sLineGUID, StringComparison.CurrentCultureIgnoreCase);
                    });
                    if (oLine != null)
                    {
                        return oLine.Styles;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list, but it holds the same line objects the suppliers own.
        /// </summary>
        public static List<LineProxy> GetLines()
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                List<LineProxy> lLine = new List<LineProxy>();
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    lLine.AddRange(oSupplier.Lines.ToArray());
                }
                return lLine;
            }
            return null;
        }

        /// <summary>
        /// Concatenates the styles of every line of every supplier in list order. Only the outer
        /// list is new; the styles are shared.
        /// </summary>
        public static List<StyleProxy> GetAllStyles()
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                List<StyleProxy> lStyles = new List<StyleProxy>();
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    for (int i = 0; i < oSupplier.Lines.Count; i++)
                    {
                        lStyles.AddRange(oSupplier.Lines.ToArray()[i].Styles);
                    }
                }
                return lStyles;
            }

            return null;
        }

        /// <summary>
        /// Stops at the first supplier that has a line with this GUID, compared exactly. If that
        /// line has no style whose Name matches sStyleID ignoring case, it returns null without
        /// looking at later suppliers.
        /// </summary>
        public static StyleProxy FindStyle(string sLineGUID, string sStyleID)
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    LineProxy oLine = oSupplier.Lines.Find(delegate(LineProxy x)
                    {
                        return x.GUID.Equals(sLineGUID);
                    });
                    if (oLine != null)
                    {
                        StyleProxy oStyle = oLine.Styles.Find(delegate(StyleProxy x)
                        {
                            return x.Name.Equals(sStyleID, StringComparison.CurrentCultureIgnoreCase);
                        });

                        return oStyle;
                    }
                }
            }
            return null;
        }

        public static LineProxy GetLineByGUID(string sLineGUID)
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    LineProxy oLine = oSupplier.Lines.Find(delegate(LineProxy x)
                    {
                        return x.GUID.Equals(sLineGUID);
                    });
                    if (oLine != null)
                    {
                        return oLine;

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a copy of the supplier list, so adding to or removing from it leaves the view
        /// unchanged.
        /// </summary>
        public static List<SupplierProxy> GetSuppliers()
        {
            if (CurrentStyleView.CurrentSuppliersList != null)
            {
                return CurrentStyleView.CurrentSuppliersList.ToList<SupplierProxy>();
            }
            return null;
        }

        /// <summary>
        /// Reads the last author name from the registry. The loop does not break, so if several
        /// suppliers share that name, the last one's index and lines are kept. IndexOf always finds
        /// the supplier being visited, so the count check always passes. With no registry value or
        /// no match, it falls back to the first supplier. It returns false only when the list is
        /// empty.
        /// </summary>
        public static bool SetLastSupplierSelected()
        {
            bool result = false;

            string sAuthor = string.Empty;
            if (ServiceRegistryMEP.getLastAuthorNameSelectedStyle(ref sAuthor))
            {
                foreach (SupplierProxy oSupplier in CurrentStyleView.CurrentSuppliersList)
                {
                    if (oSupplier.Name.Equals(sAuthor, StringComparison.CurrentCultureIgnoreCase))
                    {
                        CurrentStyleView.SupplierSelIndex = CurrentStyleView.CurrentSuppliersList.IndexOf(oSupplier);
                        if (CurrentStyleView.CurrentSuppliersList.Count > CurrentStyleView.SupplierSelIndex)
                        {
                            CurrentStyleView.CurrentLines = CurrentStyleView.CurrentSuppliersList[CurrentStyleView.SupplierSelIndex].Lines;
                        }
                        result = true;
                    }
                }
            }
            
            if(!result && CurrentStyleView.CurrentSuppliersList.Count > 0)
            {
                CurrentStyleView.SupplierSelIndex = 0;
                CurrentStyleView.CurrentLines = CurrentStyleView.CurrentSuppliersList[0].Lines;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Needs CurrentLines, as set by SetLastSupplierSelected; always selects the first style of
        /// the chosen line, and a line with no styles is not chosen.
        /// </summary>
        public static bool SetLastLineSelected()
        {
            // Line names match ignoring case. Without a break, the last matching line that has
            // styles wins. IndexOf returns oLine's own position, so the style taken is
            // oLine.Styles[0]. The fallback looks only at the first line, so if that line has no
            // styles, nothing is selected and false is returned. CurrentLine comes from the
            // style's Parent, not from the loop variable.
            bool result = false;

            string sLineName = string.Empty;
            if (ServiceRegistryMEP.getLastLineNameSelectedStyle(ref sLineName))
            {
                foreach (LineProxy oLine in CurrentStyleView.CurrentLines)
                {
                    if (oLine.Name.Equals(sLineName, StringComparison.CurrentCultureIgnoreCase) && oLine.Styles.Count > 0)
                    {
                        StyleProxy oStyle = CurrentStyleView.CurrentLines[CurrentStyleView.CurrentLines.IndexOf(oLine)].Styles[0];
                        oStyle.IsSelected = true;
                        CurrentStyleView.CurrentStyle = oStyle;
                        CurrentStyleView.CurrentLine = oStyle.Parent;
                        CurrentStyleView.CurrentProperties = oStyle.Properties;
                        result = true;
                    }
                }
            }
            
            if (!result && CurrentStyleView.CurrentLines.Count > 0 && CurrentStyleView.CurrentLines[0].Styles.Count > 0)
            {
                StyleProxy oStyle = CurrentStyleView.CurrentLines[0].Styles[0];
                oStyle.IsSelected = true;
                CurrentStyleView.CurrentStyle = oStyle;
                CurrentStyleView.CurrentLine = oStyle.Parent;
                CurrentStyleView.CurrentProperties = oStyle.Properties;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Needs CurrentStyle from SetLastLineSelected. The stored diameter must equal one of the
        /// "nominal_Diameter" values exactly, with case counted. Otherwise it returns false and the
        /// property's Value stays unchanged.
        /// </summary>
        public static bool SetLastDiameterSelected()
        {
            bool result = false;
            string sDiameter = string.Empty;
            if (ServiceRegistryMEP.getLastDiameterSelectedStyle(ref sDiameter))
            {
                int iPropertyIndex = CurrentStyleView.CurrentStyle.GetPropertyIndexByID("nominal_Diameter");

                if (iPropertyIndex >= 0)
                {
                    int iDiameterIndex = CurrentStyleView.CurrentStyle.Properties[iPropertyIndex].Values.FindIndex(x => x.Equals(sDiameter));
                    if (iDiameterIndex >= 0)
                    {
                        CurrentStyleView.CurrentStyle.Properties[iPropertyIndex].Value = 
                            CurrentStyleView.CurrentStyle.Properties[iPropertyIndex].Values[iDiameterIndex];
                        CurrentStyleView.CurrentProperties = CurrentStyleView.CurrentStyle.Properties;
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Order is stored as a string and compared with iOrder.ToString(). For example, 2 matches
        /// "2" but not "02". The first matching property's Value is returned, or an empty string
        /// when none matches.
        /// </summary>
        public static string GetSuggestedProductPartNumberByPriority(int iOrder)
        {
            int iProductIndex = CurrentStyleView.CurrentProperties.FindIndex(x => x.Order.Equals(iOrder.ToString()));
            if (iProductIndex >= 0)
                return CurrentStyleView.CurrentProperties[iProductIndex].Value;

            return string.Empty;
        }

        /// <summary>
        /// The property ID is compared exactly, with case counted, unlike the case-insensitive
        /// category count below.
        /// </summary>
        public static string GetAutoProductPartNumberById(string sIdProperty)
        {
            int iProductIndex = CurrentStyleView.CurrentProperties.FindIndex(x => x.ID.Equals(sIdProperty));
            if (iProductIndex >= 0)
                return CurrentStyleView.CurrentProperties[iProductIndex].Value;

            return string.Empty;
        }

        public static int CountPropertiesByCategory(string sPropertyCategory)
        {
            List<PropertyProxy> lProperties = CurrentStyleView.CurrentProperties.FindAll(x => x.Category.Equals(sPropertyCategory, StringComparison.CurrentCultureIgnoreCase));
            return lProperties.Count;
        }
    }
}
