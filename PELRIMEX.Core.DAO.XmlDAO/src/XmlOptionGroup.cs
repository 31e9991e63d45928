/*
 * Option group entities. A full group owns its options and texture layers. A hollow group holds
 * only its library and number and loads the full group through a handler when any other member is
 * used.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Option group as read from an OPTG_ file: &lt;grp nb nm&gt;&lt;lnko onb/&gt;&lt;tlay/&gt;.
    /// </summary>
    internal class XmlOptionGroup : IEDITABLE_OPTION_GROUP
    {
        private GenericDualList<IEDITABLE_OPTION, IOPTION> _lstOptions;
        private ReadOnlyCollection<IOPTION> _lstReadOnlyOptions;
        private GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER> _lstLayers;
        private ReadOnlyCollection<ITEXTURE_LAYER> _lstReadOnlyLayers;

        public XmlOptionGroup(ILIBRARY objLibrary, string sNumber)
        {
            Library = objLibrary;
            Number = sNumber;
            // Each backing list is given both to the editable list and to a ReadOnlyCollection,
            // which wraps the same list. The read-only Options and TextureLayers therefore show
            // what AddOption, AddLayer or the editable lists added.
            List<IOPTION> lstOptions = new List<IOPTION>();
            _lstOptions = new GenericDualList<IEDITABLE_OPTION, IOPTION>(lstOptions);
            _lstReadOnlyOptions = new ReadOnlyCollection<IOPTION>(lstOptions);
            List<ITEXTURE_LAYER> lstLayers = new List<ITEXTURE_LAYER>();
            _lstLayers = new GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER>(lstLayers);
            _lstReadOnlyLayers = new ReadOnlyCollection<ITEXTURE_LAYER>(lstLayers);
        }

        /// <summary>
        /// Same effect as adding through Options or TextureLayers.
        /// </summary>
        public void AddOption(IEDITABLE_OPTION objOption) { _lstOptions.Add(objOption); }
        public void AddLayer(IEDITABLE_TEXTURE_LAYER objLayer) { _lstLayers.Add(objLayer); }

        public ILIBRARY Library { get; }
        public string Number { get; set; }
        public string Name { get; set; }
        public IList<IEDITABLE_OPTION> Options { get { return _lstOptions; } }
        public IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get { return _lstLayers; } }

        ReadOnlyCollection<IOPTION> IOPTION_GROUP.Options { get { return _lstReadOnlyOptions; } }
        ReadOnlyCollection<ITEXTURE_LAYER> IOPTION_GROUP.TextureLayers { get { return _lstReadOnlyLayers; } }
    }

    /// <summary>
    /// Option group known only by number; the group is read through the handler on first use.
    /// </summary>
    internal class XmlHollowOptionGroup : IEDITABLE_OPTION_GROUP
    {
        private GetOptionGroupHandler _evGetGroup;
        private IEDITABLE_OPTION_GROUP _objRealObject;

        public XmlHollowOptionGroup(ILIBRARY objLibrary, string sNumber, GetOptionGroupHandler evGetGroup)
        {
            Library = objLibrary;
            Number = sNumber;
            _evGetGroup = evGetGroup;
        }

        /// <summary>
        /// The handler runs on first access with this group's library and number, and its result is
        /// kept. A null result means the handler runs again on the next access, and the forwarding
        /// member throws NullReferenceException.
        /// </summary>
        private IEDITABLE_OPTION_GROUP Real
        {
            get
            {
                if (_objRealObject == null)
                    _objRealObject = _evGetGroup(Library, Number);
                return _objRealObject;
            }
        }

        /// <summary>
        /// Answered without loading the real group.
        /// </summary>
        public ILIBRARY Library { get; }
        public string Number { get; }
        public string Name { get { return Real.Name; } set { Real.Name = value; } }
        public IList<IEDITABLE_OPTION> Options { get { return Real.Options; } }
        public IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get { return Real.TextureLayers; } }

        /// <summary>
        /// Casts to IOPTION_GROUP to return the loaded group's read-only views.
        /// </summary>
        ReadOnlyCollection<IOPTION> IOPTION_GROUP.Options { get { return ((IOPTION_GROUP)Real).Options; } }
        ReadOnlyCollection<ITEXTURE_LAYER> IOPTION_GROUP.TextureLayers { get { return ((IOPTION_GROUP)Real).TextureLayers; } }
    }
}
