using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// Collection whose change notices are raised on the synchronization context captured at
    /// construction, so bound views are updated on that thread.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private SynchronizationContext _objSynchronizationContext;
        
        public AsyncObservableCollection()
        {
            InitializeAttributes();
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
            InitializeAttributes();
        }

        /// <summary>
        /// The context is captured on the dispatcher thread; from any other thread construction is
        /// re-run through ServiceMain.Invoke so the dispatcher's context is the one stored.
        /// </summary>
        private void InitializeAttributes()
        {
            if (!ServiceMain.CheckDispatcherAccess())
            {
                ServiceMain.Invoke(new VoidDelegate(() => InitializeAttributes()));
                return;
            }
            // If no context is current the field stays null, and a notice raised from another
            // thread would then fail on the Send or Post call.
            if (SynchronizationContext.Current != null)
            {
                _objSynchronizationContext = SynchronizationContext.Current;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Sending is synchronous, so a change made off the creator thread is reported before
            // the call returns, in order with later changes.
            if (SynchronizationContext.Current == _objSynchronizationContext)
            {
                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);
            }
            else
            {
                // Raises the CollectionChanged event on the creator thread
                _objSynchronizationContext.Send(RaiseCollectionChanged, e);
            }
        }

        private void RaiseCollectionChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            try
            {
                // Exceptions from CollectionChanged handlers are swallowed here, so a failing
                // handler never stops the caller or the posted callback.
                base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
            }
            catch (System.Exception exc)
            {
                exc.ToString();
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (SynchronizationContext.Current == _objSynchronizationContext)
            {
                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);
            }
            else
            {
                // Raises the PropertyChanged event on the creator thread
                _objSynchronizationContext.Post(RaisePropertyChanged, e);
            }
        }

        protected void RaisePropertyChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
