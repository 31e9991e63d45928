/*
 * Transparency amount, image fade, translucency and refraction as doubles, plus an image.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ITransparencyData
    {
        double Amount { get; }
        double ImageFade { get; }
        double Translucency { get; }
        double Refraction { get; }
        IImageData Image { get; }
    }
}
