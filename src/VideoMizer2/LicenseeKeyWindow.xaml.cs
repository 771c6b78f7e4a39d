using System.Windows;

namespace VideoMizer2
{
    /// <summary>
    /// Shows the licence key found on the order page, so the user can read and copy it.
    /// </summary>
    public partial class LicenseeKeyWindow : Window
    {
        public LicenseeKeyWindow()
        {
            InitializeComponent();
        }

        public string LicenseeKey
        {
            set { txtLicenseeKey.Text = value; }
        }
    }
}
