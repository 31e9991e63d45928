namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// 	Interface used for accessing texture layer properties.
    /// </summary>
    public interface IEDITABLE_TEXTURE_LAYER: ITEXTURE_LAYER, IIDSEntity
    {
        /// <summary>
        /// Gets or set the layer number. As a library is shared across many cadd backends, sometimes certain specific texture layers have a particular requirement for representing its types. This is done using layer numbers. For example in Revit a layer number of 1 represents the base layer of the model, 2 the structure layer, 3 substrate layer, 4 Finish 1 layer and a 5 Finish 2 layer.
        /// </summary>
        new string LayerNumber { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the texture layer. This is used to specify the rotation angle in which the layer should be applied to a parent object.
        /// </summary>
        new double Rotation { get; set; }

        /// <summary>
        /// Gets or sets the texture. The texture identifies the attributes of the layer including material type, image and color information.
        /// </summary>
        new IEDITABLE_TEXTURE Texture { get; set; }
    }
}
