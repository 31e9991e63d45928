/*
 * An observable list with a loading flag. CurrentStatus returns the list itself, so a binding
 * through it reaches both the items and IsLoading.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// A list that also tells whether it is being filled.
    /// </summary>
    public class LoadableObservableCollection<T> : ObservableCollection<T>, IListNotifyStatus
    {
        private bool _bIsLoading;

        public IListNotifyStatus CurrentStatus
        {
            get { return this; }
        }

        public bool IsLoading
        {
            get { return _bIsLoading; }
            set
            {
                // Skipping unchanged values keeps bound views from refreshing for nothing.
                if (_bIsLoading == value)
                    return;
                _bIsLoading = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsLoading"));
            }
        }
    }
}
