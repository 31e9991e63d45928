/*
 * Predicate contract: implementations return true when a product passes their graphic-type check.
 */
namespace PELRIMEX.Common.Interface.DataSources
{
    using PELRIMEX.Common.Interface.Models;

    public interface IGraphicTypeFilter
    {
        bool IsValid(ModelProduct objProduct);
    }
}
