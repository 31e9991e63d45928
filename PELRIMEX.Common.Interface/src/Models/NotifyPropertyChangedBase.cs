/*
 * Base for models that raise PropertyChanged by name. FirePropertyChanged copies the handler to a
 * local first, so an unsubscribe between the check and the call cannot cause a null call.
 */
using System.ComponentModel;

namespace PELRIMEX.Common.Interface.Models
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string sPropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
    }
}
