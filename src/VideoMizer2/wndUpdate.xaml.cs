/*
 * Checks for a program update and, on request, downloads the installer into the temp folder. The
 * update URL comes either from the caller or from RegSys on a BackgroundWorker. Then
 * UpdateWorker_RunWorkerCompleted turns it into a localized message and a set of buttons.
 * btnDownload_Click starts an async MyWebClient download. Its progress and completion callbacks
 * marshal themselves onto the UI thread. On success they put the file path in the main window's
 * g_sUpdateInstaller and end the dialog with DialogResult true. Closing cancels any pending work
 * and fades the main window back; loading fades it in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Xml;
using Ralbevel.Common;

namespace VideoMizer2
{
    /// <summary>
    /// Interaction logic for wndUpdate.xaml
    /// </summary>
    public partial class wndUpdate : Window
    {
        /// <summary>
        /// Source of the language XML, license limits and fade effects, and receiver of the
        /// downloaded installer path.
        /// </summary>
        MainWindow mainWindow = null;
        BackgroundWorker UpdateWorker;

        /// <summary>
        /// Holds either a download address (prefix "http" or "ftp") or a status string. An empty
        /// string means no connection, "no…" means no update, "wrong…" means invalid data and
        /// "msg:…" means a server message. Null is also shown as no connection.
        /// </summary>
        string sUpdateUrl;
        MyWebClient wClient;
        string sTempUpdatePath;

        public wndUpdate(string link)
        {
            InitializeComponent();

            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            base.Owner = this.mainWindow;

            this.sTempUpdatePath = System.IO.Path.GetTempPath() + "VM2Update.exe";

            // no download, only cancel at startup
            this.btnDownload.Visibility = Visibility.Collapsed;
            this.btnCancel.Visibility = Visibility.Visible;
            this.btnOK.Visibility = Visibility.Collapsed;

            // query web server for available updates
            UpdateWorker = new BackgroundWorker();
            UpdateWorker.DoWork += new DoWorkEventHandler(UpdateWorker_DoWork);
            UpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateWorker_RunWorkerCompleted);

            if (link != null)
            {
                this.sUpdateUrl = link;
                // With a given link the background query is skipped and the completion handler
                // runs directly; this works because the handler never reads sender or e.
                UpdateWorker_RunWorkerCompleted(null, null);
            }
            else
            {
                // Started from the UI thread, the worker raises RunWorkerCompleted back on that
                // thread, so the handler may set controls directly.
                UpdateWorker.RunWorkerAsync();
            }

            System.Windows.Media.Imaging.IconBitmapDecoder ibd = new System.Windows.Media.Imaging.IconBitmapDecoder(new System.Uri("pack://application:,,,/vm2_window.ico"), BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.Default);

            this.Icon = ibd.Frames[0];
        }

        void UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and only assigns sUpdateUrl; the dialog's controls are
            // left to the completion handler.
            RegSys regSys = new RegSys(mainWindow.iMaxDemoDays, mainWindow.iMaxTrialDays);
            sUpdateUrl = regSys.UpdateUrl;
        }

        void UpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            XmlElement xmlRoot = mainWindow.g_xmlLangRoot;

            try
            {
                if (sUpdateUrl != null)
                {
                    if (sUpdateUrl.StartsWith("http") || sUpdateUrl.StartsWith("ftp"))
                    {
                        // update available

                        XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_DLG_T0_UPDATE_AVAILABLE");
                        txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;

                        this.btnDownload.Visibility = Visibility.Visible;
                        this.btnCancel.Visibility = Visibility.Visible;
                        this.btnOK.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Every non-download status ends with only OK visible. A status string
                        // that matches none of the prefixes below keeps the XAML text unchanged.
                        this.btnDownload.Visibility = Visibility.Collapsed;
                        this.btnCancel.Visibility = Visibility.Collapsed;
                        this.btnOK.Visibility = Visibility.Visible;

                        if (sUpdateUrl == "")
                        {
                            // no connection to update server

                            XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_MSG_T0_NO_CONNECTION_TO_UPDATESERVER");
                            txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;
                        }
                        else if (sUpdateUrl.StartsWith("no"))
                        {
                            // no update available

                            XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_DLG_T0_NO_UPDATE_AVAILABLE");
                            txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;
                        }
                        else if (sUpdateUrl.StartsWith("wrong"))
                        {
                            // update data invalid

                            XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_MSG_T0_NO_CONNECTION_TO_UPDATESERVER");
                            txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;
                        }
                        else if (sUpdateUrl.StartsWith("msg:"))
                        {
                            // message from update server

                            // also show "no connection" msg
                            XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_MSG_T0_NO_CONNECTION_TO_UPDATESERVER");
                            txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;
                        }
                    }
                }
                else
                {
                    this.btnDownload.Visibility = Visibility.Collapsed;
                    this.btnCancel.Visibility = Visibility.Collapsed;
                    this.btnOK.Visibility = Visibility.Visible;

                    XmlNode xmlTextUpdateInfo = xmlRoot.SelectSingleNode("/Resources/IDS_MSG_T0_NO_CONNECTION_TO_UPDATESERVER");
                    txtUpdateInfo.Text = xmlTextUpdateInfo.InnerText;
                }
            }
            catch
            {
                
            }

        }

        private void UpdateProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            // Download events can arrive off the UI thread. In that case the method re-posts
            // itself through the Dispatcher with the same arguments, so the progress bar is only
            // touched on the UI thread.
            if (this.CheckAccess())
            {
                progDownload.Minimum = 0;
                progDownload.Maximum = e.TotalBytesToReceive;
                progDownload.Value = e.BytesReceived;
            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DownloadProgressChangedEventHandler(UpdateProgressCallback), sender, e);
            }
        }

        private void UpdateFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            if (this.CheckAccess())
            {
                // Cancellation, for example from CancelAsync in Window_Closing, or an error clears
                // the installer path. DialogResult is only set if still unset, so a result already
                // given by Cancel is kept.
                if (e.Cancelled == true || e.Error != null)
                {
                    mainWindow.g_sUpdateInstaller = null;

                    if (this.DialogResult == null)
                    {
                        this.DialogResult = false;
                    }

                    return;
                }

                // Only a completed download publishes the temp path to the main window; assigning
                // DialogResult then closes the dialog.
                mainWindow.g_sUpdateInstaller = sTempUpdatePath;

                this.DialogResult = true;
            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new AsyncCompletedEventHandler(UpdateFileCompletedCallback), sender, e);
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            progDownload.Value = 0;
            // Download is only visible when sUpdateUrl starts with "http" or "ftp", so the string
            // here is one of those.
            Uri iLink = new Uri(sUpdateUrl);

            wClient = new MyWebClient();
            wClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(UpdateProgressCallback);
            wClient.DownloadFileCompleted += new AsyncCompletedEventHandler(UpdateFileCompletedCallback);
            // Returns at once; progress and completion arrive through the two callbacks registered
            // above.
            wClient.DownloadFileAsync(iLink, sTempUpdatePath);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Each cancel sits in its own try so a failure in one cannot skip the other or the
                // FadeOut call, which pairs with FadeIn in Window_Loaded.
                if (UpdateWorker != null && UpdateWorker.IsBusy)
                {
                    UpdateWorker.CancelAsync();
                }
            }
            catch
            {
            }

            try
            {
                if (wClient != null && wClient.IsBusy)
                {
                    wClient.CancelAsync();
                }
            }
            catch
            {
            }

            mainWindow.FadeOut();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindow.FadeIn();
        }
    }

    /// <summary>
    /// WebClient that switches FTP transfers to active mode and otherwise returns the base request
    /// as an HttpWebRequest.
    /// </summary>
    class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            try
            {
                // The "as" cast yields null for non-FTP addresses, which then fall through to the
                // HTTP path below.
                FtpWebRequest result = base.GetWebRequest(address) as FtpWebRequest;
                if (result != null)
                {
                    result.UsePassive = false;
                    return result;
                }
            }
            catch
            {
            }

            return (HttpWebRequest)base.GetWebRequest(address);
        }
    }
}
