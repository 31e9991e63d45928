using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// How the contribution area is taken (NBR 10844 Figura 2): typed in, or from the dimensions
    /// a, b, c and h of one of the surface shapes, each with its own user control.
    /// </summary>
    public enum BRAVAFENContributionSurface
    {
        [Description("Área informada")]
        TYPED,
        [Description("Superfície plana horizontal")]
        FLAT_HORIZONTAL,
        [Description("Superfície inclinada")]
        SLANTING,
        [Description("Superfície inclinada trapezoidal")]
        SLANTING_TRAPEZOID,
        [Description("Superfície inclinada triangular")]
        SLANTING_TRIANGULAR,
        [Description("Superfície plana vertical única")]
        FLAT_VERTICAL_SINGLE,
        [Description("Duas superfícies planas verticais opostas de mesma altura")]
        OPPOSED_VERTICAL_FLAT_SIMPLE,
        [Description("Duas superfícies planas verticais opostas de alturas diferentes")]
        OPPOSED_VERTICAL_FLAT_DOUBLE,
        [Description("Duas superfícies planas verticais adjacentes e perpendiculares")]
        VERTICAL_ADJACENT_PERPENDICULAR_FLAT
    }
}
