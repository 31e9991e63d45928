namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>A named host item the user checks in a list (views, phases); the host subclasses keep its id.</summary>
    public abstract class ModelCheckableItem : NotifyPropertyChangedBase
    {
        private string _sName;
        private bool _bIsSelected;

        public string Name
        {
            get { return _sName; }
            set { _sName = value; FirePropertyChanged("Name"); }
        }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            set { _bIsSelected = value; FirePropertyChanged("IsSelected"); }
        }
    }

    public class ModelView : ModelCheckableItem
    {
    }

    public class ModelPhase : ModelCheckableItem
    {
    }
}
