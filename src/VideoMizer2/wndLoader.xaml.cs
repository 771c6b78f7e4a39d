/*
 * Shows load progress passed in through UpdateLoadStatus and, on Cancel, sets the editor's
 * bCancelLoader flag before closing.
 */
using System.Windows;

namespace VideoMizer2
{
    /// <summary>
    /// Shown while files are analysed. Cancel stops the loader chain of the editor.
    /// </summary>
    public partial class wndLoader : Window
    {
        MainWindow mainWindow;

        public wndLoader()
        {
            InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        public void UpdateLoadStatus(string sCurrentFile, int iTotalCount, int iCurrentIndex)
        {
            txtLoadFile.Text = sCurrentFile;
            progLoad.Maximum = iTotalCount;
            progLoad.Value = iCurrentIndex;
            // Shows a 1-based count for a 0-based index: index 2 of 5 displays 3 / 5, while the
            // bar stands at 2 of 5.
            txtLoadCount.Text = (iCurrentIndex + 1).ToString() + " / " + iTotalCount.ToString();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ucConvertVideo.bCancelLoader = true;
            Close();
        }
    }
}
