/*
 * Defines two kinds of favorite held in a favorites group: one for a catalogue product and one for
 * a user typical. Each stores its group, its own number, a name and the number of the object it
 * points at. Copy returns a new instance in another group with a freshly generated GUID as its
 * number, keeping the name and the object number. The product favorite builds its object number
 * with GetObjectNumber and resolves it back through ServiceCache on each read of Product.
 */
using System;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A catalogue product kept in a favorites group; ObjectNumber is "library|part number".
    /// </summary>
    public class PELRIMEXProductFavorite : IIDSFavorite
    {
        public PELRIMEXProductFavorite(PELRIMEXFavoriteGroup objGroup, string sNumber, string sName, string sObjectNumber)
        {
            Group = objGroup;
            Number = sNumber;
            Name = sName;
            ObjectNumber = sObjectNumber;
        }

        public PELRIMEXFavoriteGroup Group { get; private set; }
        public string Name { get; private set; }
        public string Number { get; private set; }
        public string ObjectNumber { get; private set; }

        public static string GetObjectNumber(IPRODUCT objProduct)
        {
            // Example: library "L1" and part "P-7" give "L1|P-7". A part number containing '|'
            // would split into three parts, and Product would then return null.
            return objProduct.Library.Number + "|" + objProduct.PartNumber;
        }

        /// <summary>
        /// The product, found in any location; null when no location holds it.
        /// </summary>
        public IPRODUCT Product
        {
            get
            {
                var arrParts = ObjectNumber.Split('|');
                // Any count of parts other than two gives null without a search.
                var objProduct = arrParts.Length == 2 ? ServiceCache.SearchProduct(arrParts[0], arrParts[1]) : null;
                return objProduct == null ? null : objProduct.Product;
            }
        }

        public IIDSFavorite Copy(PELRIMEXFavoriteGroup objNewGroup)
        {
            return new PELRIMEXProductFavorite(objNewGroup, Guid.NewGuid().ToString(), Name, ObjectNumber);
        }
    }

    /// <summary>
    /// A user typical kept in a favorites group; ObjectNumber is the typical's number.
    /// </summary>
    public class PELRIMEXProjectFavorite : IIDSFavorite
    {
        public PELRIMEXProjectFavorite(PELRIMEXFavoriteGroup objGroup, string sNumber, string sName, string sObjectNumber)
        {
            Group = objGroup;
            Number = sNumber;
            Name = sName;
            ObjectNumber = sObjectNumber;
        }

        public PELRIMEXFavoriteGroup Group { get; private set; }
        public string Name { get; private set; }
        public string Number { get; private set; }
        public string ObjectNumber { get; private set; }

        /// <summary>
        /// Only the typical favorite can be renamed after creation.
        /// </summary>
        public void SetName(string sName)
        {
            Name = sName;
        }

        public IIDSFavorite Copy(PELRIMEXFavoriteGroup objNewGroup)
        {
            return new PELRIMEXProjectFavorite(objNewGroup, Guid.NewGuid().ToString(), Name, ObjectNumber);
        }
    }
}
