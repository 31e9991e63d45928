/*
 * Stores the user's typicals and their groups, and moves them in and out of inbox packages.
 * Several operations have a second overload that takes an ATypicalInboxPackage. Lookups go by
 * number through GetTypical, and presence checks go by name through HasTypical and
 * HasTypicalGroup.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// The user's own typicals and groups, and the inbox packages they are exported to.
    /// </summary>
    public interface ILocalTypicalDAO
    {
        void SaveGroup(ALocalTypicalGroup objGroup);
        void SaveTypical(ALocalTypical objTypical);
        void RemoveTypical(ALocalTypical objTypical);
        void RemoveTypical(ALocalTypical objTypical, ATypicalInboxPackage objPackage);
        void RemoveGroup(ALocalTypicalGroup objGroup);
        void RemoveGroup(ALocalTypicalGroup objGroup, ATypicalInboxPackage objPackage);
        bool HasTypicalGroup(string sSearchedName);
        bool HasTypical(string sSearchedName);
        /// <summary>
        /// Exports several typicals into one package in a single call.
        /// </summary>
        void ExportTypical(IList<ALocalTypical> lstTypicals, ATypicalInboxPackage objPackage);
        void LoadInboxPackages(IList<ATypicalInboxPackage> lstPackages, string sSourcePath);
        void LoadTypicalGroups(IList<ALocalTypicalGroup> lstGroups);
        /// <summary>
        /// Takes a concrete List rather than the IList the other loaders take, so a caller holding
        /// only an IList must pass a List.
        /// </summary>
        void LoadTypicalGroups(List<ALocalTypicalGroup> lstGroups, ATypicalInboxPackage objPackage);
        void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals);
        void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, bool bUseCache);
        void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, ATypicalInboxPackage objPackage);
        /// <summary>
        /// These two fill IList&lt;ITypical&gt;, not IList&lt;ALocalTypical&gt;.
        /// </summary>
        void LoadTypicalsByMainProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
        void LoadTypicalsByProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct);
        ALocalTypical GetTypical(string sNumber);
        ALocalTypical GetTypical(string sNumber, ATypicalInboxPackage objPackage);
        void Refresh();
    }
}
