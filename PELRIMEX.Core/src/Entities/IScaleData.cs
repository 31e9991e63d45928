/*
 * Scale values along U, V and W, each a double.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IScaleData
    {
        double U { get; }
        double V { get; }
        double W { get; }
    }
}
