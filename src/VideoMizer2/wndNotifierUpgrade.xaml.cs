/*
 * Shows an upgrade notice page in a web frame and keeps the close button disabled for a short
 * countdown. The constructor picks the page address in three steps, each able to override the one
 * before: a default notifier URL carrying the language last stored in the registry, then a
 * NotifierURL registry value, then the caller's slink argument. After navigation it starts a
 * one-second timer whose ticks count closeCount down, enabling btnClose at zero. Closing the
 * window clears the frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Net;
using System.Security.Permissions;
using System.Security.Policy;
using System.Windows.Threading;

namespace VideoMizer2
{
    public partial class wndNotifierUpgrade : Window
    {
        /// <summary>
        /// Cast from the application's main window; the constructor reads g_sAppRegKey from it, so
        /// it must be a MainWindow before this window is built.
        /// </summary>
        MainWindow mainWindow = null;
        System.Windows.Forms.Timer closeTimer;
        /// <summary>
        /// Seconds left before btnClose is enabled; with the 1000 ms interval, 10 gives about ten
        /// seconds.
        /// </summary>
        int closeCount = 10;

        public wndNotifierUpgrade(string slink)
        {
            InitializeComponent();
            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            // determine the URLs

            string languageID = "";
            string registryKey = mainWindow.g_sAppRegKey;

            // determine language ID used in last user session
            try
            {
                // If the key or the LanguageId value is absent, a null is dereferenced and the
                // exception lands in the catch, which falls back to "en".
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey);
                languageID = key.GetValue("LanguageId").ToString();
                key.Close();
            }
            catch
            {
                languageID = "en";
            }

            // first check connection
            try
            {
                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry("www.vendor.example");
            }
            catch
            {
            }

            String link = "http://notifier.example/notifier.php?upgrade=true&language=" + languageID;

            // check for special URl in registry
            String sNotifierURL = null;
            try
            {
                // Same registry key as above; a missing NotifierURL value throws into the catch
                // and leaves sNotifierURL null, so the default link stays.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey);
                sNotifierURL = key.GetValue("NotifierURL").ToString();
                key.Close();
            }
            catch
            {
                sNotifierURL = null;
            }

            if (sNotifierURL != null)
            {
                link = sNotifierURL;
            }

            if (slink != null)
            {
                link = slink;
            }

            // A ".jpg" link returns here, so the frame never navigates and the countdown timer is
            // never created or started.
            if (link.EndsWith(".jpg"))
            {
                return;
            }

            try
            {
                // A malformed link makes new Uri throw; the catch skips navigation but the
                // countdown still starts below.
                WebFrame.Source = new Uri(link);
                WebFrame.Refresh();
            }
            catch
            {
            }

            this.btnClose.IsEnabled = false;

            // A Windows Forms timer raises Tick on the thread that created it, so the handler can
            // touch btnClose directly.
            closeTimer = new System.Windows.Forms.Timer();
            closeTimer.Tick += new EventHandler(closeTimer_Tick);
            closeTimer.Interval = 1000;
            closeTimer.Start();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            closeCount--;

            if (closeCount <= 0)
            {
                // Stopping here means the button is enabled once and the counter stops
                // decrementing.
                closeTimer.Stop();
                this.btnClose.IsEnabled = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clearing Source and Content empties the frame before the window goes; Refresh is
            // wrapped so any exception cannot stop the close.
            WebFrame.Source = null;
            WebFrame.Content = null;

            try
            {
                WebFrame.Refresh();
            }
            catch
            {
            }
        }
    }
}
