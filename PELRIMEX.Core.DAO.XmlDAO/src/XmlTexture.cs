/*
 * Provides the in-memory texture model that the XML texture DAO reads and writes: a loaded
 * texture, a lazy proxy that fetches the real texture through a GetTextureHandler, a texture
 * layer, and plain data classes for color, angles, scale, offset, repeat, rotation, image, bump,
 * cutouts and transparency. The data classes expose editable interface-typed properties and
 * implement the read-only interfaces explicitly by returning the same objects, so both views share
 * state. Author and Number are fixed at construction in each texture class.
 */
using System;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Texture of an author, stored in &lt;number&gt;.xml through XmlConverter: the public read/write
    /// properties of this class and of the data classes below are the file's attributes and elements.
    /// </summary>
    internal class XmlTexture : IEDITABLE_TEXTURE
    {
        /// <summary>
        /// Author and Number are get-only, so they come from this constructor and not from the
        /// read/write properties filled from the file.
        /// </summary>
        public XmlTexture(IAUTHOR objAuthor, string sNumber)
        {
            Author = objAuthor;
            Number = sNumber;
        }

        public IAUTHOR Author { get; }
        public string Number { get; }
        public MaterialType Material { get; set; }
        public string Classes { get; set; }
        public TextureMapType MapType { get; set; }
        public IEditableColorData Color { get; set; }
        public IEditableImageData Image { get; set; }
        public double ImageFade { get; set; }
        public double Glossiness { get; set; }
        public IEditableTransparencyData TransparencyInfo { get; set; }
        public IEditableCutoutsData Cutouts { get; set; }
        public IEditableBumpData Bump { get; set; }

        /// <summary>
        /// Each read-only view returns the same object as the editable property, not a copy.
        /// </summary>
        IColorData ITEXTURE.Color { get { return Color; } }
        IImageData ITEXTURE.Image { get { return Image; } }
        ITransparencyData ITEXTURE.TransparencyInfo { get { return TransparencyInfo; } }
        ICutoutsData ITEXTURE.Cutouts { get { return Cutouts; } }
        IBumpData ITEXTURE.Bump { get { return Bump; } }
    }

    /// <summary>
    /// Texture known only by author and number; it is read through the handler on first use.
    /// </summary>
    internal class XmlHollowTexture : IEDITABLE_TEXTURE
    {
        /// <summary>
        /// Called with Author and Number on the first access to any other property.
        /// </summary>
        private GetTextureHandler _evGetTexture;
        private IEDITABLE_TEXTURE _objRealObject;

        public XmlHollowTexture(IAUTHOR objAuthor, string sNumber, GetTextureHandler evGetTexture)
        {
            Author = objAuthor;
            Number = sNumber;
            _evGetTexture = evGetTexture;
        }

        /// <summary>
        /// Calls the handler once and keeps the result. If the handler returns null, nothing is
        /// kept, the handler runs again on the next access, and the member access on the null
        /// result throws NullReferenceException.
        /// </summary>
        private IEDITABLE_TEXTURE Real
        {
            get
            {
                if (_objRealObject == null)
                    _objRealObject = _evGetTexture(Author, Number);
                return _objRealObject;
            }
        }

        /// <summary>
        /// Author and Number are answered without calling the handler.
        /// </summary>
        public IAUTHOR Author { get; }
        public string Number { get; }
        /// <summary>
        /// Every other property, getter or setter, forwards to the real texture, so a first write
        /// also triggers loading and changes the real object.
        /// </summary>
        public MaterialType Material { get { return Real.Material; } set { Real.Material = value; } }
        public string Classes { get { return Real.Classes; } set { Real.Classes = value; } }
        public TextureMapType MapType { get { return Real.MapType; } set { Real.MapType = value; } }
        public IEditableColorData Color { get { return Real.Color; } set { Real.Color = value; } }
        public IEditableImageData Image { get { return Real.Image; } set { Real.Image = value; } }
        public double ImageFade { get { return Real.ImageFade; } set { Real.ImageFade = value; } }
        public double Glossiness { get { return Real.Glossiness; } set { Real.Glossiness = value; } }
        public IEditableTransparencyData TransparencyInfo { get { return Real.TransparencyInfo; } set { Real.TransparencyInfo = value; } }
        public IEditableCutoutsData Cutouts { get { return Real.Cutouts; } set { Real.Cutouts = value; } }
        public IEditableBumpData Bump { get { return Real.Bump; } set { Real.Bump = value; } }

        IColorData ITEXTURE.Color { get { return Real.Color; } }
        IImageData ITEXTURE.Image { get { return Real.Image; } }
        ITransparencyData ITEXTURE.TransparencyInfo { get { return Real.TransparencyInfo; } }
        ICutoutsData ITEXTURE.Cutouts { get { return Real.Cutouts; } }
        IBumpData ITEXTURE.Bump { get { return Real.Bump; } }
    }

    /// <summary>
    /// One texture layer of an option, group or product: &lt;tlay nb rotation texture/&gt;.
    /// </summary>
    internal class XmlTextureLayer : IEDITABLE_TEXTURE_LAYER
    {
        /// <summary>
        /// Only the author is fixed; the layer number, rotation and texture are assigned after
        /// construction.
        /// </summary>
        public XmlTextureLayer(IAUTHOR objAuthor)
        {
            Author = objAuthor;
        }

        public IAUTHOR Author { get; }
        public string LayerNumber { get; set; }
        public double Rotation { get; set; }
        public IEDITABLE_TEXTURE Texture { get; set; }

        /// <summary>
        /// Returns the same object as the editable Texture property.
        /// </summary>
        ITEXTURE ITEXTURE_LAYER.Texture { get { return Texture; } }
    }

    /// <summary>
    /// Channel values are plain ints with no range check.
    /// </summary>
    public class ColorData : IEditableColorData
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    /// <summary>
    /// Unit says how Value is to be read.
    /// </summary>
    public class AngleValue : IEditableAngleValue
    {
        public double Value { get; set; }
        public AngleUnitType Unit { get; set; }
    }

    public class ScaleData : IEditableScaleData
    {
        public double U { get; set; }
        public double V { get; set; }
        public double W { get; set; }
    }

    public class OffsetData : IEditableOffsetData
    {
        public double U { get; set; }
        public double V { get; set; }
        public double W { get; set; }
    }

    public class RepeatData : IEditableRepeatData
    {
        public RepeatType Vertical { get; set; }
        public RepeatType Horizontal { get; set; }
    }

    public class RotationData : IEditableRotationData
    {
        public IEditableAngleValue UAngle { get; set; }
        public IEditableAngleValue VAngle { get; set; }
        public IEditableAngleValue WAngle { get; set; }

        IAngleValue IRotationData.UAngle { get { return UAngle; } }
        IAngleValue IRotationData.VAngle { get { return VAngle; } }
        IAngleValue IRotationData.WAngle { get { return WAngle; } }
    }

    /// <summary>
    /// XmlDAOTexture sets Texture back to the owning texture after loading, and refreshes FileSize
    /// and FileDateUTC from the file named by FileName in the author's graphics directory.
    /// </summary>
    public class ImageData : IEditableImageData
    {
        public IEDITABLE_TEXTURE Texture { get; set; }
        public long FileSize { get; set; }
        public DateTime FileDateUTC { get; set; }
        public string FileName { get; set; }
        public IEditableScaleData Scale { get; set; }
        public IEditableRotationData Rotation { get; set; }
        public IEditableOffsetData Offset { get; set; }
        public IEditableRepeatData Repeat { get; set; }

        ITEXTURE IImageData.Texture { get { return Texture; } }
        IScaleData IImageData.Scale { get { return Scale; } }
        IRotationData IImageData.Rotation { get { return Rotation; } }
        IOffsetData IImageData.Offset { get { return Offset; } }
        IRepeatData IImageData.Repeat { get { return Repeat; } }
    }

    /// <summary>
    /// Transparency holds the bump's own value next to its image.
    /// </summary>
    public class BumpData : IEditableBumpData
    {
        public double Transparency { get; set; }
        public IEditableImageData Image { get; set; }

        IImageData IBumpData.Image { get { return Image; } }
    }

    public class CutoutsData : IEditableCutoutsData
    {
        public IEditableImageData Image { get; set; }

        IImageData ICutoutsData.Image { get { return Image; } }
    }

    /// <summary>
    /// Amount, ImageFade, Translucency and Refraction are stored as given, with no range check.
    /// </summary>
    public class TransparencyData : IEditableTransparencyData
    {
        public double Amount { get; set; }
        public double ImageFade { get; set; }
        public double Translucency { get; set; }
        public double Refraction { get; set; }
        public IEditableImageData Image { get; set; }

        IImageData ITransparencyData.Image { get { return Image; } }
    }
}
