using System.Collections.ObjectModel;

namespace PELRIMEX.MEP.Interface
{
    /// <summary>
    /// What MEP_Report binds to: the report messages in the order they were added.
    /// </summary>
    public class ReportView
    {
        private readonly ObservableCollection<ReportMessageProxy> _lstReports = new ObservableCollection<ReportMessageProxy>();

        public ObservableCollection<ReportMessageProxy> Reports
        {
            get { return _lstReports; }
        }
    }
}
