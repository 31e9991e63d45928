/*
 * Three angles, about U, V and W, each an IAngleValue.
 */
namespace PELRIMEX.Core.Entities
{
    public interface IRotationData
    {
        IAngleValue UAngle { get; }
        IAngleValue VAngle { get; }
        IAngleValue WAngle { get; }
    }
}
