using System.Windows;

namespace PELRIMEX.Interface.UI
{
    public partial class WindowFSR
    {

    }
}
