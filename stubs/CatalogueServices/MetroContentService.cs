// Stands in for the start-page content service (001 MetroContentService.IMetroContentService) at
// <base>MetroContentService. Its catalogue is the stand-in's folder:
//   Libraries/<author>/<library>/items.txt   one item a line: number;description
// Favorites and recently inserted items are kept per session key while the stand-in runs; a call
// without a session key is refused. The graphic type of the request is not filtered on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using PELRIMEX.Common.Interface.MetroContentService;

namespace CatalogueServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal sealed class MetroContentService : IMetroContentService
    {
        private readonly string _sLibraries;
        private readonly Dictionary<string, List<MetroContentItem>> _mapFavorites = new Dictionary<string, List<MetroContentItem>>();
        private readonly Dictionary<string, List<MetroContentItem>> _mapRecent = new Dictionary<string, List<MetroContentItem>>();

        public MetroContentService(string sRoot) { _sLibraries = Path.Combine(sRoot, "Libraries"); }

        private static List<MetroContentItem> Of(Dictionary<string, List<MetroContentItem>> map, string sSessionKey)
        {
            if (string.IsNullOrEmpty(sSessionKey))
                throw new FaultException("Not signed in.");
            List<MetroContentItem> lst;
            if (!map.TryGetValue(sSessionKey, out lst))
                map[sSessionKey] = lst = new List<MetroContentItem>();
            return lst;
        }

        private static MetroContentResult Page(IList<MetroContentItem> lst, int iOffset, int iPageSize)
        {
            return new MetroContentResult { Items = lst.Skip(iOffset).Take(iPageSize).ToArray(), Total = lst.Count };
        }

        private static bool Same(MetroContentItem a, MetroContentItem b)
        {
            return string.Equals(a.AuthorNumber, b.AuthorNumber, StringComparison.OrdinalIgnoreCase) && string.Equals(a.LibraryNumber, b.LibraryNumber, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Number, b.Number, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<MetroContentItem> AllItems()
        {
            if (!Directory.Exists(_sLibraries))
                yield break;
            foreach (string sAuthor in Directory.GetDirectories(_sLibraries))
            {
                string sAuthorFile = Path.Combine(sAuthor, "author.txt");
                string sAuthorName = File.Exists(sAuthorFile) ? File.ReadAllLines(sAuthorFile).FirstOrDefault() : null;
                foreach (string sLibrary in Directory.GetDirectories(sAuthor))
                {
                    string sItems = Path.Combine(sLibrary, "items.txt");
                    if (!File.Exists(sItems))
                        continue;
                    string sLibraryFile = Path.Combine(sLibrary, "library.txt");
                    string sLibraryName = File.Exists(sLibraryFile) ? File.ReadAllLines(sLibraryFile).FirstOrDefault() : null;
                    foreach (string[] arrLine in File.ReadAllLines(sItems).Where(l => l.Length > 0).Select(l => l.Split(new[] { ';' }, 2)))
                        yield return new MetroContentItem { AuthorNumber = Path.GetFileName(sAuthor), AuthorName = sAuthorName, LibraryNumber = Path.GetFileName(sLibrary), LibraryName = sLibraryName, Number = arrLine[0], Description = arrLine.Length > 1 ? arrLine[1] : null };
                }
            }
        }

        private List<MetroContentItem> Search(string sSessionKey, string sTerm)
        {
            Of(_mapRecent, sSessionKey);
            return AllItems().Where(i => i.Number.IndexOf(sTerm, StringComparison.OrdinalIgnoreCase) >= 0 || (i.Description ?? "").IndexOf(sTerm, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public MetroContentResult ListFavorites(string sServiceKey, string sSessionKey, int iPageSize, int iGraphicType) { return ListNextFavorites(sServiceKey, sSessionKey, 1, iPageSize, iGraphicType); }
        public MetroContentResult ListNextFavorites(string sServiceKey, string sSessionKey, int iPage, int iPageSize, int iGraphicType) { return Page(Of(_mapFavorites, sSessionKey), (iPage - 1) * iPageSize, iPageSize); }
        public MetroContentResult ListNextRecent(string sServiceKey, string sSessionKey, int iOffset, int iPageSize, int iGraphicType) { return Page(Of(_mapRecent, sSessionKey), iOffset, iPageSize); }
        public MetroContentResult SearchContent(string sServiceKey, string sSessionKey, string sTerm, int iPageSize, int iGraphicType) { return SearchNextContent(sServiceKey, sSessionKey, sTerm, 1, iPageSize, iGraphicType); }
        public MetroContentResult SearchNextContent(string sServiceKey, string sSessionKey, string sTerm, int iPage, int iPageSize, int iGraphicType) { return Page(Search(sSessionKey, sTerm), (iPage - 1) * iPageSize, iPageSize); }

        public void LogFavorite(string sServiceKey, string sSessionKey, MetroContentItem objItem, bool bFavorite)
        {
            List<MetroContentItem> lst = Of(_mapFavorites, sSessionKey);
            lst.RemoveAll(i => Same(i, objItem));
            if (bFavorite)
                lst.Insert(0, objItem);
        }

        public void LogItemInsert(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource)
        {
            List<MetroContentItem> lst = Of(_mapRecent, sSessionKey);
            lst.RemoveAll(i => Same(i, objItem));
            lst.Insert(0, objItem);
        }

        public void LogItemView(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource) { Of(_mapRecent, sSessionKey); }
        public void LogSearch(string sServiceKey, string sSessionKey, string sTerm) { Of(_mapRecent, sSessionKey); }
    }
}
