/*
 * A texture assigned to a layer number, with its rotation and author.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ITEXTURE_LAYER : IIDSEntity
    {
        IAUTHOR Author { get; }
        string LayerNumber { get; }
        double Rotation { get; }
        ITEXTURE Texture { get; }
    }
}
