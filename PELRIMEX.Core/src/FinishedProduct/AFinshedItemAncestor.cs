/*
 * The finished-product classes share one PropertyChanged event through this base; a subclass calls
 * FirePropertyChanged with a property's name after changing it.
 */
using System.ComponentModel;

namespace PELRIMEX.Core.FinishedProduct
{
    /// <summary>
    /// Change notification shared by the finished-product classes.
    /// </summary>
    public abstract class AFinshedItemAncestor : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string sPropertyName)
        {
            // The handler is copied first, so if the last subscriber leaves on another thread
            // between the null check and the call, no null delegate is invoked.
            PropertyChangedEventHandler evHandler = PropertyChanged;
            if (evHandler != null)
                evHandler(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
