/*
 * Classifies filtered model items by element category, with Other as catch-all.
 */
namespace PELRIMEX.Interface.Model
{
    public enum BimFilItem_TYPE
    {
        Other,
        Door,
        Window,
        Wall,
        Area,
        Room,
        Column,
        Beam
    }
}
