using System.Collections;
using System.Collections.Specialized;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// A list that reports changes and whether it is being filled (CurrentStatus.IsLoading).
    /// </summary>
    public interface IListNotifyStatus : IList, INotifyCollectionChanged
    {
        IListNotifyStatus CurrentStatus { get; }
        bool IsLoading { get; }
    }
}
