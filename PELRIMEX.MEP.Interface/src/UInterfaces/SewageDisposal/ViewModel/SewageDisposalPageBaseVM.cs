/*
 * Base class for the sewage-disposal wizard page view models. Each page keeps a reference to one
 * calculation object, names itself through DisplayName, tracks whether it is the current page and
 * raises property-change notifications. Subclasses implement CheckMessage to report whether their
 * page passes.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal.ViewModel
{
    public abstract class SewageDisposalPageBaseVM:INotifyPropertyChanged
    {
        #region 常量声明
        /// <summary>
        /// A static, writable field rather than a const; it serves as the complementary-treatment
        /// page title.
        /// </summary>
        public static string DISPLAY_NAME_COMPLEMENTAR = "Tratamento complementar";//"后处理"
        #endregion
        #region 成员变量
        protected bool _isCurrentPage;
        protected Calculation.SewageDisposal.Model.SewageDisposalCalc _objCalc;
        #endregion
        #region 构造函数
        public SewageDisposalPageBaseVM(Calculation.SewageDisposal.Model.SewageDisposalCalc objCalc)
        {
            _objCalc = objCalc;
        }
        #endregion
        #region 公共属性
        public abstract string DisplayName { get; }
        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set
            {
                // Returns early when the value is unchanged, so assigning the same flag again
                // raises no event.
                if (value == _isCurrentPage)
                    return;

                _isCurrentPage = value;
                OnPropertyChanged("IsCurrentPage");
            }
        }
        public Calculation.SewageDisposal.Model.SewageDisposalCalc SewageDisposalCalc
        {
            get { return _objCalc; }
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion 
        #region 成员方法
        internal abstract bool CheckMessage();
        #endregion
    }
}
