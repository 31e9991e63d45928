/*
 * Pairs one item with its related-items source taken from MetroDataManager.Current, and raises
 * PropertyChanged whenever either of them is set.
 */
using System.ComponentModel;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Models.Metro;

namespace PELRIMEX.Common.Interface.DataSources
{
    public class MetroItemDetailsSource : INotifyPropertyChanged
    {
        private DoubleSource _objSource;
        private IMetroItem _objItem;

        public MetroItemDetailsSource(IMetroItem objItem)
        {
            // MetroDataManager.Initialize must have run, because Current is read directly; Source
            // is set before Item, so listeners receive the two notifications in that order.
            this.Source = MetroDataManager.Current.GetRelatedSource(objItem);
            this.Item = objItem;
        }

        public DoubleSource Source
        {
            get { return _objSource; }

            set
            {
                _objSource = value;
                // The property name comes from the lambda through ReflectOn rather than from a
                // string literal.
                RaisePropertyChanged(ReflectOn<MetroItemDetailsSource>.GetProperty(x => x.Source).Name);
            }
        }

        public IMetroItem Item
        {
            get { return _objItem; }

            private set
            {
                _objItem = value;
                RaisePropertyChanged(ReflectOn<MetroItemDetailsSource>.GetProperty(x => x.Item).Name);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
