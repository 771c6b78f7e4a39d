using System.Windows;
using System.Windows.Threading;
using System.Resources;
using VALSAFEN.DebugIO;

namespace VideoMizer2
{
    public partial class App : Application
    {
    }
}
