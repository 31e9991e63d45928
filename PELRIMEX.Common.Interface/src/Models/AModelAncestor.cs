namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// Base of the catalogue models shown in lists and trees.
    /// </summary>
    public abstract class AModelAncestor : NotifyPropertyChangedBase
    {
    }
}
