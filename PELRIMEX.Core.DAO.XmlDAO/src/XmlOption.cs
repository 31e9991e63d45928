/*
 * Option entities for a library. A full option owns its values and texture layers. A hollow option
 * stores only its library and number and forwards every other member to a full option, fetched
 * through a handler on first use.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Option of a library as read from an OPT_ file: &lt;opt nb dsp desc clr clrR clrG clrB maintex sg&gt;&lt;tlay/&gt;.
    /// </summary>
    internal class XmlOption : IEDITABLE_OPTION
    {
        private GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER> _lstLayers;
        private ReadOnlyCollection<ITEXTURE_LAYER> _lstReadOnlyLayers;

        public XmlOption(ILIBRARY objLibrary) : this(objLibrary, null) { }

        /// <summary>
        /// Number may be null through the one-argument constructor and can be set later.
        /// </summary>
        public XmlOption(ILIBRARY objLibrary, string sNumber)
        {
            Library = objLibrary;
            Number = sNumber;
            // One list backs both the editable layer list and the read-only view.
            // ReadOnlyCollection wraps it rather than copying it, so layers added through
            // TextureLayers or AddLayer show up in the view.
            List<ITEXTURE_LAYER> lstLayers = new List<ITEXTURE_LAYER>();
            _lstLayers = new GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER>(lstLayers);
            _lstReadOnlyLayers = new ReadOnlyCollection<ITEXTURE_LAYER>(lstLayers);
        }

        /// <summary>
        /// Same effect as adding through TextureLayers, since both reach _lstLayers.
        /// </summary>
        public void AddLayer(IEDITABLE_TEXTURE_LAYER objLayer) { _lstLayers.Add(objLayer); }

        public ILIBRARY Library { get; }
        public string Number { get; set; }
        public string DisplayNumber { get; set; }
        public string Description { get; set; }
        public int Color { get; set; }
        public int ColorR { get; set; }
        public int ColorG { get; set; }
        public int ColorB { get; set; }
        public IEDITABLE_TEXTURE MainTexture { get; set; }
        public IEDITABLE_OPTION_GROUP SubGroup { get; set; }
        public IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get { return _lstLayers; } }

        ITEXTURE IOPTION.MainTexture { get { return MainTexture; } }
        IOPTION_GROUP IOPTION.SubGroup { get { return SubGroup; } }
        ReadOnlyCollection<ITEXTURE_LAYER> IOPTION.TextureLayers { get { return _lstReadOnlyLayers; } }
    }

    /// <summary>
    /// Option known only by number; the option is read through the handler on first use.
    /// </summary>
    internal class XmlHollowOption : IEDITABLE_OPTION
    {
        private GetOptionHandler _evGetOption;
        /// <summary>
        /// Null until Real first asks the handler.
        /// </summary>
        private IEDITABLE_OPTION _objRealObject;

        public XmlHollowOption(ILIBRARY objLibrary, string sNumber, GetOptionHandler evGetOption)
        {
            Library = objLibrary;
            Number = sNumber;
            _evGetOption = evGetOption;
        }

        /// <summary>
        /// Calls the handler with this option's library and number on first access and keeps the
        /// result. If the handler gives null, it is asked again next time, and the forwarding
        /// member throws NullReferenceException.
        /// </summary>
        private IEDITABLE_OPTION Real
        {
            get
            {
                if (_objRealObject == null)
                    _objRealObject = _evGetOption(Library, Number);
                return _objRealObject;
            }
        }

        /// <summary>
        /// Library and Number are answered locally, so reading them never triggers the handler.
        /// </summary>
        public ILIBRARY Library { get; }
        public string Number { get; }
        public string DisplayNumber { get { return Real.DisplayNumber; } set { Real.DisplayNumber = value; } }
        public string Description { get { return Real.Description; } set { Real.Description = value; } }
        public int Color { get { return Real.Color; } set { Real.Color = value; } }
        public int ColorR { get { return Real.ColorR; } set { Real.ColorR = value; } }
        public int ColorG { get { return Real.ColorG; } set { Real.ColorG = value; } }
        public int ColorB { get { return Real.ColorB; } set { Real.ColorB = value; } }
        public IEDITABLE_TEXTURE MainTexture { get { return Real.MainTexture; } set { Real.MainTexture = value; } }
        public IEDITABLE_OPTION_GROUP SubGroup { get { return Real.SubGroup; } set { Real.SubGroup = value; } }
        public IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get { return Real.TextureLayers; } }

        /// <summary>
        /// Casts to IOPTION to reach the read-only members of the loaded option.
        /// </summary>
        ITEXTURE IOPTION.MainTexture { get { return ((IOPTION)Real).MainTexture; } }
        IOPTION_GROUP IOPTION.SubGroup { get { return ((IOPTION)Real).SubGroup; } }
        ReadOnlyCollection<ITEXTURE_LAYER> IOPTION.TextureLayers { get { return ((IOPTION)Real).TextureLayers; } }
    }
}
