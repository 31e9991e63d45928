using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.Services
{
    public static partial class ServiceMain
    {
        static partial void InitializeCaches(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities)
        {
            ServiceCache.Initialize();
            InitializeMetroData(enumDisplayType, lstGraphicPriorities);
        }

        /// <summary>
        /// Starts the start-page data (ServiceMain.MetroData.cs).
        /// </summary>
        static partial void InitializeMetroData(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities);
    }
}
