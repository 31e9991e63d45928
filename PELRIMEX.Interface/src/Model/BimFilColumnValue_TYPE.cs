/*
 * Marks whether a filter column value is a number or a string.
 */
namespace PELRIMEX.Interface.Model
{
    public enum BimFilColumnValue_TYPE
    {
        enDouble,
        enString
    }
}
