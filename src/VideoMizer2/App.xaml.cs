using System.Windows;
using System.Windows.Threading;
using System.Resources;

namespace VideoMizer2
{
    public partial class App : Application
    {
    }
}
