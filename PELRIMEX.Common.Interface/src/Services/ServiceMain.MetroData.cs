/*
 * Completes the start-page step of ServiceMain's initialization by passing the display type and
 * graphic priorities straight to MetroDataManager.Initialize.
 */
using System.Collections.Generic;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.Services
{
    public static partial class ServiceMain
    {
        static partial void InitializeMetroData(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities)
        {
            MetroDataManager.Initialize(enumDisplayType, lstGraphicPriorities);
        }
    }
}
