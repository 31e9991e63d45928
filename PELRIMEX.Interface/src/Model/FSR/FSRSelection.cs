/*
 * Lists the ways items can be selected, each tagged with a resource key. The values are sequential
 * numbers, not distinct bits. BIMFILTER equals AREA | DIMENSION, so they cannot be combined as a
 * mask.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model.FSR
{
    public enum FSRSelection
    {
        [LocalizableDescription("selNone", typeof(Resources))]
        NONE    = 0x0000,

        [LocalizableDescription("selArea", typeof(Resources))]
        AREA        = 0x0001,

        [LocalizableDescription("selDimension", typeof(Resources))]
        DIMENSION   = 0x0002,

        [LocalizableDescription("selBimFilter", typeof(Resources))]
        BIMFILTER   = 0x0003,
    }

}
