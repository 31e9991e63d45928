/*
 * A named tag with the product part numbers it holds.
 */
using System.Collections.ObjectModel;

namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_TAG : IIDSEntity
    {
        string Name { get; }
        ReadOnlyCollection<string> ProductPartNumbers { get; }
    }
}
