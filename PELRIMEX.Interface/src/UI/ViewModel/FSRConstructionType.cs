/*
 * Defines construction types, each tagged with a LocalizableDescription that names a resource key
 * in the interface project's Resources.
 */
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.UI.ViewModel
{
    public enum FSRConstructionType
    {
        /// <summary>
        /// NONE comes first, so it has value 0 and is the value of any unset field of this type.
        /// </summary>
        [LocalizableDescription("ctNone", typeof(Resources))]
        NONE,
        [LocalizableDescription("ctResidential", typeof(Resources))]
        RESIDENTIAL,
        [LocalizableDescription("ctBusiness", typeof(Resources))]
        BUSINESS,
        [LocalizableDescription("ctCommercial", typeof(Resources))]
        COMMERCIAL,
        [LocalizableDescription("ctManufacturing", typeof(Resources))]
        MANUFACTURING,
        [LocalizableDescription("ctParkandSchools", typeof(Resources))]
        PARKSANDSCHOOLS,
        [LocalizableDescription("ctDowntown", typeof(Resources))]
        DOWNTOWN,
    }
}
