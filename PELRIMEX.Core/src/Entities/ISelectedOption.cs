/*
 * A chosen option linked to its chosen sub-option, forming a chain.
 */
namespace PELRIMEX.Core.Entities
{
    public interface ISelectedOption
    {
        IOPTION Option { get; }
        ISelectedOption SelectedSubOption { get; }
        IOPTION_GROUP GetSubGroup();
    }
}
