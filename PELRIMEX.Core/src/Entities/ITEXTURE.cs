/*
 * A texture as read-only parts: author and number, material and map types, classes, color, an
 * image with its fade, glossiness, transparency, cutouts and bump.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ITEXTURE : IIDSEntity
    {
        IAUTHOR Author { get; }
        string Number { get; }
        MaterialType Material { get; }
        string Classes { get; }
        TextureMapType MapType { get; }
        IColorData Color { get; }
        IImageData Image { get; }
        double ImageFade { get; }
        double Glossiness { get; }
        ITransparencyData TransparencyInfo { get; }
        ICutoutsData Cutouts { get; }
        IBumpData Bump { get; }
    }
}
