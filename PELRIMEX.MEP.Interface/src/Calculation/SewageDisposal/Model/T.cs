/*
 * Mutable value struct pairing an integer hour count with a double day count.
 */
namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public struct T
    {
        // Horas
        public int _iHours;
        // Dias
        public double _dDays;
    }
}
