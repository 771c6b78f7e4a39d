/*
 * Fills the title, version and company texts from fields of the application's main window, read
 * once when this window is created.
 */
using System.Windows;

namespace VideoMizer2
{
    public partial class wndAbout : Window
    {
        public wndAbout()
        {
            InitializeComponent();
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            txtTitle.Text = mainWindow.g_sAppTitle;
            txtVersion.Text = mainWindow.g_sAppInstallVersion;
            txtCompany.Text = mainWindow.g_sAppCompany;
        }
    }
}
