/*
 * Wraps product models as start-page items. MetroProductItem reads every value live through its
 * ModelProduct, and equality and hashing go through ItemNumber so that items from different
 * sources can be compared.
 */
using System;
using System.Linq;

namespace PELRIMEX.Common.Interface.Models.Metro
{
    /// <summary>
    /// Builds the start-page items.
    /// </summary>
    public static class MetroItemFactory
    {
        public static IMetroItem CreateItem(ModelProduct objProduct)
        {
            // A null product gives a null item rather than an item that would fail on first read.
            return objProduct == null ? null : new MetroProductItem(objProduct);
        }
    }

    /// <summary>
    /// A catalogue product on the start page; equal to another item of the same author, library
    /// and number (ignoring case).
    /// </summary>
    public class MetroProductItem : IMetroItem
    {
        public MetroProductItem(ModelProduct objProduct)
        {
            Product = objProduct;
        }

        public ModelProduct Product { get; private set; }
        public string AuthorNumber { get { return Product.Product.Library.Author.Number; } }
        public string LibraryNumber { get { return Product.LibraryNumber; } }
        public string Number { get { return Product.PartNumber; } }
        public string Description { get { return Product.Description; } }
        public string Author { get { return Product.Product.Library.Author.Name; } }
        public string Library { get { return Product.Product.Library.Name; } }
        /// <summary>
        /// Tag names joined with a comma and a space; an empty string when the product has no tags.
        /// </summary>
        public string Tags { get { return string.Join(", ", Product.ReadOnlyModelTags.Select(t => t.Name)); } }
        public ModelThumbnail Thumbnail { get; set; }

        /// <summary>
        /// Filled means the image bytes are present, not merely that a thumbnail object was
        /// assigned.
        /// </summary>
        public bool IsThumbnailFilled()
        {
            return Thumbnail != null && Thumbnail.ImageData != null;
        }

        public override bool Equals(object obj)
        {
            var objOther = obj as IMetroItem;
            // Accepts any IMetroItem, so a product item can equal an online item of the same
            // numbers; a set may then hold only one of them.
            return objOther != null && new ItemNumber(this).Equals(new ItemNumber(objOther));
        }

        public override int GetHashCode()
        {
            // Built from the same ItemNumber as Equals, so the two agree as long as ItemNumber's
            // own do.
            return new ItemNumber(this).GetHashCode();
        }
    }
}
