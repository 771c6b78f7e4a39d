using System.Windows;

namespace VideoMizer2
{
    /// <summary>
    /// Modal message box. ShowDialog is true after Yes or OK, false after No, Cancel or Close.
    /// </summary>
    public partial class wndMessage : Window
    {
        public wndMessage(string sText)
        {
            InitializeComponent();
            txtMessage.Text = sText;
        }

        /// <summary>
        /// Shows the buttons asked for: yes, no, ok, cancel and close.
        /// </summary>
        public void ShowButtons(bool bYes, bool bNo, bool bOk, bool bCancel, bool bClose)
        {
            btnYes.Visibility = bYes ? Visibility.Visible : Visibility.Collapsed;
            btnNo.Visibility = bNo ? Visibility.Visible : Visibility.Collapsed;
            btnOk.Visibility = bOk ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Visibility = bCancel ? Visibility.Visible : Visibility.Collapsed;
            btnClose.Visibility = bClose ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
