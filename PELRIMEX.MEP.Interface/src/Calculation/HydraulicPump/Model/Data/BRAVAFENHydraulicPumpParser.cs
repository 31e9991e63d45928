using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data
{
    /// <summary>
    /// Lists every value of an enum, in declaration order, for the dialogs' pick lists.
    /// </summary>
    public static class BRAVAFENHydraulicPumpParser<T> where T : struct
    {
        public static List<RichEnum<T>> ParseFittings()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Select(x => new RichEnum<T>(x)).ToList();
        }
    }
}
