/*
 * Wraps a core library together with the author model it belongs to. Every value except Author
 * reads through to the wrapped ILIBRARY on each access, so changes to that object show at once.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A library of an author in a location.
    /// </summary>
    public class ModelLibrary : AModelAncestor
    {
        public ModelLibrary(ModelAuthor objAuthor, ILIBRARY objLibrary)
        {
            Author = objAuthor;
            Library = objLibrary;
        }

        public ModelAuthor Author { get; private set; }

        public ILIBRARY Library { get; private set; }

        /// <summary>
        /// The library holds no location of its own; it reaches it through its author.
        /// </summary>
        public ModelLocation Location { get { return Author.Location; } }

        public string Number { get { return Library.Number; } }

        public string Name { get { return Library.Name; } }

        public string CatalogCode { get { return Library.CatalogCode; } }

        public AngleUnitType AngleUnit { get { return Library.AngleUnit; } }

        public ScaleUnitType ScaleUnit { get { return Library.ScaleUnit; } }
    }
}
