/*
 * Each activity kind has an explicit number, so stored values do not depend on member order; no
 * member has the value 7.
 */
namespace OblaDex.Core.Model
{
    public enum ActivityType
    {
        Meeting = 1,
        Transit = 2,
        Custom = 3,
        RevitDesign = 4,
        Application = 5,
        VSDevelopment = 6,
        Fitness = 8,
        Soccer = 9,
        AutoCADDesign = 10
    }
}
