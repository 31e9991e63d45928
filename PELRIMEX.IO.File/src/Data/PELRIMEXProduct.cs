/*
 * A placed product that owns the author and library objects its constructor builds from their ids,
 * plus a property list and a list of sub-products. Property names are unique ignoring case, and
 * every lookup goes through GetProperty. Clone starts from MemberwiseClone and then replaces the
 * references the copy would otherwise share with the original: author, library, transform,
 * properties and sub-products, the last cloned recursively. The number, part-number and id
 * properties read the same values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data.Drawing;

namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// One placed product: its part number (Id), its handle in the drawing, its library and
    /// author, its placement (a 4x4 matrix, row by row) and what goes with it.
    /// </summary>
    public class PELRIMEXProduct : IProjectItem
    {
        /// <summary>
        /// Not readonly because Clone puts fresh lists on the copy.
        /// </summary>
        private List<PELRIMEXProductProperty> _lstProperties = new List<PELRIMEXProductProperty>();
        private List<PELRIMEXProduct> _lstSubProducts = new List<PELRIMEXProduct>();

        public PELRIMEXProduct(string sId, string sHandle, string sLibraryId, string sAuthorId)
        {
            Id = sId;
            Handle = sHandle;
            Author = new PELRIMEXAuthor(sAuthorId);
            Library = new PELRIMEXLibrary(sLibraryId, Author);
            // Identity matrix row by row, with 1 at indexes 0, 5, 10 and 15, so a new product has
            // no placement until Transform is set.
            Transform = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        public string Id { get; private set; }
        public string Handle { get; private set; }
        public PELRIMEXAuthor Author { get; private set; }
        public PELRIMEXLibrary Library { get; private set; }
        public string LibraryId { get { return Library.Id; } }
        public string AuthorId { get { return Author.Id; } }
        public string LibraryNumber { get { return Library.Id; } }
        public string AuthorNumber { get { return Author.Id; } }
        public string ProductPartNumber { get { return Id; } }

        public string LayerName { get; set; }
        public string PhaseCreatedName { get; set; }
        public string PhaseDemolishedName { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Builds a new group object from GroupName on each read; a null or empty name gives null.
        /// </summary>
        public PELRIMEXProjectGroup Group { get { return string.IsNullOrEmpty(GroupName) ? null : new PELRIMEXProjectGroup(GroupName); } }
        public string ViewName { get; set; }
        public bool Is3D { get; set; }
        public string OptionsNumber { get; set; }
        public string OptionsDescription { get; set; }
        public string Description { get; set; }
        public double[] Transform { get; set; }
        public PELRIMEXDrawing Drawing { get; set; }

        public void SetHandle(string sHandle) { Handle = sHandle; }

        /// <summary>
        /// A product holds one property of a name; a second one is refused.
        /// </summary>
        public bool AddProperty(PELRIMEXProductProperty objProperty)
        {
            // Duplicates are found ignoring case, so adding "Width" after "width" returns false
            // and the first property stays.
            if (objProperty == null || HasProperty(objProperty.Name)) return false;
            _lstProperties.Add(objProperty);
            return true;
        }

        public PELRIMEXProductProperty GetProperty(string sName)
        {
            // The first match wins; a null sName matches only a property whose Name is null.
            return _lstProperties.FirstOrDefault(o => string.Equals(o.Name, sName, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool HasProperty(string sName) { return GetProperty(sName) != null; }
        /// <summary>The typical's main part: property "isMain" is "1".</summary>
        public bool IsMain { get { PELRIMEXProductProperty objProp = GetProperty("isMain"); return objProp != null && objProp.Value == "1"; } }
        /// <summary>
        /// An unknown name gives GetProperty null, and Remove(null) returns false because
        /// AddProperty keeps nulls out of the list.
        /// </summary>
        public bool RemoveProperty(string sName) { return _lstProperties.Remove(GetProperty(sName)); }
        public PELRIMEXProductProperty[] GetProperties() { return _lstProperties.ToArray(); }

        public bool AddSubProduct(PELRIMEXProduct objProduct)
        {
            if (objProduct == null) return false;
            _lstSubProducts.Add(objProduct);
            return true;
        }

        public PELRIMEXProduct[] GetSubProducts() { return _lstSubProducts.ToArray(); }

        public static PELRIMEXProduct Clone(PELRIMEXProduct objProduct)
        {
            // The copy keeps the original's handle.
            return Clone(objProduct, objProduct.Handle);
        }

        /// <summary>
        /// A copy under another handle; properties, sub-products and placement are copied too.
        /// </summary>
        public static PELRIMEXProduct Clone(PELRIMEXProduct objProduct, string sHandle)
        {
            // MemberwiseClone copies every field by reference, including the lists and the
            // transform array. The lines below replace each of these so the copy and the original
            // change independently. Drawing is not replaced, so both refer to the same drawing
            // object.
            PELRIMEXProduct objClone = (PELRIMEXProduct)objProduct.MemberwiseClone();
            objClone.Handle = sHandle;
            objClone.Author = new PELRIMEXAuthor(objProduct.AuthorId) { Name = objProduct.Author.Name };
            // Names are carried over, but Resolved is not, so the new library starts with Resolved
            // false.
            objClone.Library = new PELRIMEXLibrary(objProduct.LibraryId, objClone.Author) { Name = objProduct.Library.Name };
            objClone.Transform = (double[])objProduct.Transform.Clone();
            // Each property is rebuilt from its Name and Value only.
            objClone._lstProperties = objProduct._lstProperties.Select(o => new PELRIMEXProductProperty(o.Name) { Value = o.Value }).ToList();
            // Each sub-product is cloned with its own handle, to any depth.
            objClone._lstSubProducts = objProduct._lstSubProducts.Select(o => Clone(o)).ToList();
            return objClone;
        }

        public override string ToString() { return Id; }
    }
}
