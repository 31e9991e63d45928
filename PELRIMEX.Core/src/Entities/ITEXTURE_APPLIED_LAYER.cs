/*
 * A texture applied to a layer number, with the layer's rotation and map type.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ITEXTURE_APPLIED_LAYER
    {
        IAUTHOR Author { get; }
        string LayerNumber { get; }
        double LayerRotation { get; }
        TextureMapType MapType { get; }
        ITEXTURE AppliedTexture { get; }
    }
}
