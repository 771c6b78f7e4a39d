/*
 * Hosts the main window of a video converter. The constructor reads the assembly title, keeps the
 * command-line paths that can be opened, resolves the install version and language, and loads a
 * translation XML. It also fills the usage statistics from the registry. Window_Loaded then sets
 * up the preview players, registration and the five panel controls, and may start an update check.
 * Most menu and toolbar handlers forward to the video panel. SwitchFunction shows one panel and
 * its button row at a time. Window_Closing confirms an abort, deletes logs, and saves statistics,
 * language and window placement.
 */
using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Xml;
using System.Globalization;
using System.Windows.Media.Imaging;
using Ralbevel.Common;
using mshtml;
using System.Windows.Threading;


namespace VideoMizer2
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from the assembly's title attribute. It is used as the window title, in the
        /// registry key path and in the log folder path.
        /// </summary>
        public string g_sAppTitle;
        public string g_sAppCompany;
        /// <summary>
        /// Built as "Software\&lt;company&gt;\&lt;title&gt;" and opened under HKEY_CURRENT_USER. It
        /// is the root for LastLangPath, the window placement values and the Statistic subkey.
        /// </summary>
        public string g_sAppRegKey;
        public string g_sAppInstallVersion;
        /// <summary>
        /// FindTranslations compares this string with each translation file's LCID attribute, so it
        /// only matches when the text is identical.
        /// </summary>
        public string g_sAppInstallLang;
        /// <summary>
        /// The default translation file picked by FindTranslations. The constructor uses it when
        /// the saved language path is missing or the file no longer exists.
        /// </summary>
        public string g_sAppInstallLangXmlPath;
        /// <summary>
        /// Read from the registry value LastLangPath, replaced by every SelectLocXML call, and
        /// written back to the registry in Window_Closing.
        /// </summary>
        public string g_sAppLastLangXmlPath;
        /// <summary>
        /// Root element of the loaded translation. Code-side strings are looked up by XPath as
        /// /Resources/&lt;id&gt;. While this is null those lookups throw, and the surrounding catch
        /// blocks leave the text empty or skip the message.
        /// </summary>
        public XmlElement g_xmlLangRoot = null;

        public MainWindow()
        {

            // Read before InitializeComponent because the title is needed to build the registry
            // key path on the next lines.
            AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)AssemblyTitleAttribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));

            g_sAppTitle = assemblyTitleAttribute.Title;
            g_sAppCompany = "Ralbevel Media";
            g_sAppRegKey = "Software\\" + g_sAppCompany + "\\" + g_sAppTitle;


            // Must run before any access to ucConvertVideo, the menu items or the other named
            // elements below.
            InitializeComponent();

            // evaluate command line arguments
            int iCmdCount = System.Environment.GetCommandLineArgs().Length;
            // Entry 0 of GetCommandLineArgs is the program itself, so files were passed only when
            // there is more than one entry; the loop therefore starts at 1.
            if (iCmdCount > 1)
            {
                // Created as soon as any argument exists. It stays non-null even if every path is
                // rejected, so Window_Loaded still calls OpenCmdFiles, possibly with an empty
                // list.
                cmdVideoArray = new System.Collections.ArrayList();
                for (int i = 1; i < iCmdCount; ++i)
                {
                    // Each argument has its own try, so a malformed path that makes FileInfo throw
                    // drops only that argument.
                    try
                    {
                        string curPath = System.Environment.GetCommandLineArgs()[i];
                        FileInfo tempInfo = new FileInfo(curPath);
                        // Extension includes the leading dot and is lower-cased before the lookup.
                        // For example "Clip.MP4" is checked as ".mp4". Nonexistent files and names
                        // without an extension are dropped.
                        if (tempInfo.Exists && tempInfo.Extension != "" &&
                            ucConvertVideo.stdFileFilter.Contains(tempInfo.Extension.ToLower()))
                        {
                            cmdVideoArray.Add(curPath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            // set window title =================================================================
            this.Title = assemblyTitleAttribute.Title;

            // get App Install Version ==========================================================
            g_sAppInstallVersion = GetInstallVersion();

            // get App Install Language =========================================================
            g_sAppInstallLang = GetInstallLanguage();

            // Read registry values
            String sRegKeyPath = g_sAppRegKey;
            // CreateSubKey opens the key or creates it. If LastLangPath is absent, GetValue
            // returns null and the saved path stays null.
            RegistryKey keyRoot = Registry.CurrentUser.CreateSubKey(sRegKeyPath);
            try
            {
                g_sAppLastLangXmlPath = (string)keyRoot.GetValue("LastLangPath");
            }
            catch { }
            keyRoot.Close();

            // find translation files ======================================================

            try
            {
                // Must run after GetInstallLanguage, because it compares file LCIDs with
                // g_sAppInstallLang, and before the next check, which relies on the
                // g_sAppInstallLangXmlPath it sets.
                FindTranslations();
                // The saved language wins only if that file still exists on disk; otherwise the
                // install-language default is used.
                if (g_sAppLastLangXmlPath == null || !File.Exists(g_sAppLastLangXmlPath))
                {
                    g_sAppLastLangXmlPath = g_sAppInstallLangXmlPath;
                }
                // Without a Translation folder both paths are null, so no language is loaded and
                // g_xmlLangRoot stays null for the statistics text below.
                if (g_sAppLastLangXmlPath != null)
                    SelectLocXML(g_sAppLastLangXmlPath);
            }
            catch
            {
                // Reached when a translation file fails to parse, lacks an attribute, or has an
                // LCID that CultureInfo rejects. Menu entries added before the failing file
                // remain.
                MessageBox.Show("ERROR: invalid translation data");
            }

            // update service ==================================================================
            UpdateWorker = new BackgroundWorker();
            // Each worker's DoWork only stores a URL in a field, and its completion handler later
            // reads that field on the UI thread. UpdateWorker is started from Window_Loaded when
            // auto-update is ticked.
            UpdateWorker.DoWork += new DoWorkEventHandler(UpdateWorker_DoWork);
            UpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateWorker_RunWorkerCompleted);

            ServiceWorker = new BackgroundWorker();
            ServiceWorker.DoWork += new DoWorkEventHandler(ServiceWorker_DoWork);
            ServiceWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ServiceWorker_RunWorkerCompleted);

            UpgradeWorker = new BackgroundWorker();
            UpgradeWorker.DoWork += new DoWorkEventHandler(UpgradeWorker_DoWork);
            UpgradeWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpgradeWorker_RunWorkerCompleted);

            // Polls the embedded order page every 300 ms. buyClever starts it; the overlay close
            // button stops it, and so does the tick that finds a licence key.
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(300);
            _dispatcherTimer.Tick += _dispatcherTimer_Tick;

          
            // get statistic
            dtAppStart = DateTime.Now;
            // The Statistic subkey holds an InstallDate string plus four DWORD counters:
            // StartCount, Minutes, ClipCount and ClipDuration.
            String sRegKeySta = g_sAppRegKey + "\\Statistic";
            RegistryKey keySta = Registry.CurrentUser.CreateSubKey(sRegKeySta);
            DateTime dt = DateTime.Now;
            string lastdate = dt.ToShortDateString();
            int startcount = 1;
            int minutes = 0;
            int clipcount = 0;
            int clipduration = 0;
            try
            {
                // On first run InstallDate is absent, so the default (today's short date) is kept.
                // StartCount is then absent, GetValue returns null, and the int cast throws,
                // sending control to the catch that writes defaults.
                lastdate = (string)keySta.GetValue("InstallDate", lastdate);
                startcount = (int)keySta.GetValue("StartCount");
                // StartCount is incremented before the remaining counters are read. If a later
                // counter is missing, the catch rewrites every value, including StartCount back to
                // 1 and InstallDate to today.
                keySta.SetValue("StartCount", startcount + 1, RegistryValueKind.DWord);
                minutes = (int)keySta.GetValue("Minutes");
                clipcount = (int)keySta.GetValue("ClipCount");
                clipduration = (int)keySta.GetValue("ClipDuration");
            }
            catch // only on first startup
            {
                DateTime dt2 = DateTime.Now;
                keySta.SetValue("InstallDate", dt2.ToShortDateString());
                keySta.SetValue("StartCount", 1, RegistryValueKind.DWord);
                keySta.SetValue("Minutes", 0, RegistryValueKind.DWord);
                keySta.SetValue("ClipCount", 0, RegistryValueKind.DWord);
                keySta.SetValue("ClipDuration", 0, RegistryValueKind.DWord);
            }
            keySta.Close();
            // Shows the stored date and the start count from before this run's increment. For
            // example, a stored 4 displays 4 while the registry now holds 5; a first run displays
            // 1.
            ucConvertVideo.txtStatisticDate.Text = lastdate;
            ucConvertVideo.txtStatisticStarts.Text = startcount.ToString();

            // Unit choice, with examples: 0 or 1 uses the singular minute string, and 45 gives "45
            // <minutes>". 75 gives hour 1 with remainder 15, so "1 <hour>, 15 <minutes>". 135
            // gives "2 <hours>, 15 <minutes>".
            if (minutes <= 1)
            {
                string sTemp = "";
                try
                {
                    // Throws when g_xmlLangRoot is null or the node is absent; the catch then
                    // leaves the unit text empty, so only the number shows.
                    sTemp = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTE").InnerText;
                }
                catch { }
                ucConvertVideo.txtStatisticRuntime.Text = minutes.ToString() + " " + sTemp;
            }
            else if (minutes > 1 && minutes < 60)
            {
                string sTemp = "";
                try
                {
                    sTemp = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                }
                catch { }
                ucConvertVideo.txtStatisticRuntime.Text = minutes.ToString() + " " + sTemp;
            }
            else if (minutes >= 60 && minutes < 120)
            {
                string sMinutes = "";
                string sHours = "";
                try
                {
                    sMinutes = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                    sHours = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HOUR").InnerText;
                }
                catch { }
                // Integer division yields the whole hours, and minutes is reused to hold the
                // remainder, e.g. 75 becomes hour 1 and minutes 15.
                int hour = minutes / 60;
                minutes = minutes - (hour * 60);
                ucConvertVideo.txtStatisticRuntime.Text = hour.ToString() + " " + sHours + ", " + minutes.ToString() + " " + sMinutes;
            }
            else if (minutes >= 120)
            {
                string sMinutes = "";
                string sHours = "";
                try
                {
                    sMinutes = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                    sHours = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HOURS").InnerText;
                }
                catch { }
                // Same split as above, e.g. 250 gives hour 4 and remainder 10.
                int hour = minutes / 60;
                minutes = minutes - (hour * 60);
                ucConvertVideo.txtStatisticRuntime.Text = hour.ToString() + " " + sHours + ", " + minutes.ToString() + " " + sMinutes;
            }
            else
            {
                ucConvertVideo.txtStatisticRuntime.Text = minutes.ToString();
            }

            // ClipCount is shown as the raw stored total.
            ucConvertVideo.txtStatisticClips.Text = clipcount.ToString();

            // ClipDuration is the stored total that Window_Closing adds to. It uses the same unit
            // rules as the runtime above: 0 or 1 singular, under 60 plural minutes, 60 to 119
            // singular hour, 120 and up plural hours.
            if (clipduration <= 1)
            {
                string sTemp = "";
                try
                {
                    sTemp = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTE").InnerText;
                }
                catch { }
                ucConvertVideo.txtStatisticDuration.Text = clipduration.ToString() + " " + sTemp;
            }
            else if (clipduration > 1 && clipduration < 60)
            {
                string sTemp = "";
                try
                {
                    sTemp = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                }
                catch { }
                ucConvertVideo.txtStatisticDuration.Text = clipduration.ToString() + " " + sTemp;
            }
            else if (clipduration >= 60 && clipduration < 120)
            {
                string sMinutes = "";
                string sHours = "";
                try
                {
                    sMinutes = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                    sHours = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HOUR").InnerText;
                }
                catch { }
                // For example a stored 90 shows "1 <hour>, 30 <minutes>".
                int hour = clipduration / 60;
                clipduration = clipduration - (hour * 60);
                ucConvertVideo.txtStatisticDuration.Text = hour.ToString() + " " + sHours + ", " + clipduration.ToString() + " " + sMinutes;
            }
            else if (clipduration >= 120)
            {
                string sMinutes = "";
                string sHours = "";
                try
                {
                    sMinutes = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_MINUTES").InnerText;
                    sHours = g_xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HOURS").InnerText;
                }
                catch { }
                // For example a stored 200 shows "3 <hours>, 20 <minutes>".
                int hour = clipduration / 60;
                clipduration = clipduration - (hour * 60);
                ucConvertVideo.txtStatisticDuration.Text = hour.ToString() + " " + sHours + ", " + clipduration.ToString() + " " + sMinutes;
            }
            else
            {
                ucConvertVideo.txtStatisticDuration.Text = clipduration.ToString();
            }

        }




        String cmdInputFile = null;
        /// <summary>
        /// Stays null unless at least one extra command-line argument was given; Window_Loaded
        /// opens it only when non-null.
        /// </summary>
        ArrayList cmdVideoArray = null;
        public int iMaxDemoDays = 0;
        public int iMaxTrialDays = 0;
        /// <summary>
        /// Set in the constructor. Window_Closing subtracts it from the current time to get this
        /// session's minutes.
        /// </summary>
        DateTime dtAppStart;

        /// <summary>
        /// Raised before the window is first shown, so restored size and position take effect
        /// before first display.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            // load last window position and size
            LoadSizePosition();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // init this player, codec check
            try
            {
                // The preview player is initialised with true and the original player with false.
                // If either throws, the rest of Window_Loaded is skipped. That means no
                // registration init, no panel init, no auto-maximize, no update check and no
                // command-line opening.
                ucConvertVideo.ctrlPreviewPlayer.InitMiniPlayer(true);
                ucConvertVideo.ctrlOriginalPlayer.InitMiniPlayer(false);
            }
            catch
            {
                MessageBox.Show("ERROR: HDX4MediaPlayer not found.");
                return;
            }

            // init registration
            Ralbevel.Common.ServiceManager.Instance.Init(iMaxDemoDays, iMaxTrialDays);
            // ServiceManager gets both day limits through Init before CheckForUpgrade is called on
            // the same instance.
            Ralbevel.Common.ServiceManager.Instance.CheckForUpgrade();

            // init user controls
            InitUserControls();

            // Checked after InitUserControls has run ucSettings.InitControl. Maximizing is skipped
            // if the window is already maximized, for example from the saved state restored in
            // Window_Initialized.
            if (ucSettings.checkBoxStartMaximized.IsChecked == true &&
                this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }

            // start updater
            if (ucSettings.checkBoxAutoUpdate.IsChecked == true)
            {
                // Runs the update lookup off the UI thread; UpdateWorker_RunWorkerCompleted
                // handles the result.
                UpdateWorker.RunWorkerAsync();
            }

            // open via commandline
            if (cmdVideoArray != null)
            {
                // Command-line files are opened last, after every panel control has been
                // initialised.
                ucConvertVideo.OpenCmdFiles(cmdVideoArray);
            }
        }
        /// <summary>
        /// Public flag. It is set to true only when the user confirms aborting a running conversion
        /// during close, just before CancelConvert is called.
        /// </summary>
        public bool bClosingApp = false;

        /// <summary>
        /// Order on close: confirm the abort, delete the logs, save the statistics, save the
        /// language, save the placement, and finally close the panel controls.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // abort conversion?
            if (ucConvertProgress.bConverting == true)
            {
                try
                {
                    // Declining the dialog cancels the close and returns at once, so nothing below
                    // runs. If the translation lookup throws, the catch swallows it and closing
                    // continues without cancelling the conversion.
                    wndMessage wndMsg = new wndMessage(g_xmlLangRoot.SelectSingleNode("/Resources/IDS_MSG_Q0_ABORT_CONVERSION").InnerText);
                    wndMsg.ShowButtons(true, true, false, false, false);
                    if (wndMsg.ShowDialog() == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        bClosingApp = true;
                        ucConvertProgress.CancelConvert();

                    }
                }
                catch
                {
                }
            }

            // delete log files ========================================================================
            try
            {
                // The Logs folder under the roaming application-data folder, in the company and
                // app-title subfolders.
                DirectoryInfo di = new DirectoryInfo(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                    "\\Ralbevel Media\\" + g_sAppTitle + "\\Logs");
                if (di.Exists)
                {
                    // Recursive delete. Any failure, such as a file still in use, is ignored and
                    // closing continues.
                    di.Delete(true);
                }
            }
            catch
            {
            }

            // save app statistic =========================================================================
            TimeSpan tsSpan = DateTime.Now - dtAppStart;
            // TotalMinutes is truncated by the int cast. A 90-second session adds 1 minute; a
            // session under a minute adds 0.
            int iMinutes = (int)tsSpan.TotalMinutes;
            String sRegKeySta = g_sAppRegKey + "\\Statistic";
            RegistryKey keySta = Registry.CurrentUser.CreateSubKey(sRegKeySta);
            try
            {
                // Adds this session's values to the stored totals. If any stored value is missing,
                // the catch writes this session's values alone.
                int minutes = (int)keySta.GetValue("Minutes");
                keySta.SetValue("Minutes", minutes + iMinutes, RegistryValueKind.DWord);
                int clipcount = (int)keySta.GetValue("ClipCount");
                keySta.SetValue("ClipCount", clipcount + ucConvertProgress.iClipCount, RegistryValueKind.DWord);
                int clipduration = (int)keySta.GetValue("ClipDuration");
                // Integer division by 60, so an iClipDuration of 150 adds 2 and 59 adds 0.
                keySta.SetValue("ClipDuration", clipduration + (ucConvertProgress.iClipDuration / 60), RegistryValueKind.DWord);
            }
            catch
            {
                keySta.SetValue("Minutes", iMinutes, RegistryValueKind.DWord);
                keySta.SetValue("ClipCount", ucConvertProgress.iClipCount, RegistryValueKind.DWord);
                keySta.SetValue("ClipDuration", ucConvertProgress.iClipDuration / 60, RegistryValueKind.DWord);
            }
            keySta.Close();

            // Save last language
            String sRegKeyPath = g_sAppRegKey;
            RegistryKey keyRoot = Registry.CurrentUser.CreateSubKey(sRegKeyPath);
            try
            {
                // When no language was ever loaded this value is null. RegistryKey.SetValue
                // rejects a null value, so the catch keeps the previous entry.
                keyRoot.SetValue("LastLangPath", g_sAppLastLangXmlPath);
            }
            catch { }
            keyRoot.Close();

            // Runs before CloseUserControls, while the window still has its handle and current
            // size.
            SaveSizePosition();

            CloseUserControls();
        }

        /// <summary>
        /// F1 and Ctrl+O are checked independently. Modifiers must equal Control exactly, so
        /// Ctrl+Shift+O does not open a file.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                OpenHelp();
            }
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O)
            {
                ucConvertVideo.btnOpenFile_Click(null, null);
            }
        }

        /// <summary>
        /// Every panel starts hidden except registration, which is shown first with its button row.
        /// The panels are then initialised in the order register, settings, format, progress,
        /// video.
        /// </summary>
        private void InitUserControls()
        {
            ucConvertVideo.Visibility = System.Windows.Visibility.Hidden;
            ucConvertFormat.Visibility = System.Windows.Visibility.Hidden;
            ucConvertProgress.Visibility = System.Windows.Visibility.Hidden;
            ucSettings.Visibility = System.Windows.Visibility.Hidden;
            ucRegister.Visibility = System.Windows.Visibility.Visible;

            stackButtonsVideo.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsFormat.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsProgress.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsSettings.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsRegister.Visibility = System.Windows.Visibility.Visible;

            // init control dialogs
            ucRegister.InitControl();
            ucSettings.InitControl();
            ucConvertFormat.InitControl();
            ucConvertProgress.InitControl();
            ucConvertVideo.InitControl();
        }
        /// <summary>
        /// Closes the panels in the same order InitUserControls initialised them.
        /// </summary>
        private void CloseUserControls()
        {
            // close control dialogs
            ucRegister.CloseControl();
            ucSettings.CloseControl();
            ucConvertFormat.CloseControl();
            ucConvertProgress.CloseControl();
            ucConvertVideo.CloseControl();
        }

        /// <summary>
        /// Each value selects one panel and its matching button row in SwitchFunction.
        /// </summary>
        public enum eFunctionDlg
        {
            DLG_REGISTER,
            DLG_SETTINGS,
            DLG_CON_VIDEO,
            DLG_CON_FORMAT,
            DLG_CON_PROGRESS

        }

        eFunctionDlg eFunction;

        private void ShowSplash()
        {
        }
        /// <summary>
        /// Hides all five panels and all five button rows, then shows exactly one pair. A value
        /// outside the enum leaves everything hidden.
        /// </summary>
        public void SwitchFunction(eFunctionDlg newfunction)
        {
            // hide controls
            ucConvertVideo.Visibility = System.Windows.Visibility.Hidden;
            ucConvertFormat.Visibility = System.Windows.Visibility.Hidden;
            ucConvertProgress.Visibility = System.Windows.Visibility.Hidden;
            ucSettings.Visibility = System.Windows.Visibility.Hidden;
            ucRegister.Visibility = System.Windows.Visibility.Hidden;

            stackButtonsVideo.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsFormat.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsProgress.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsSettings.Visibility = System.Windows.Visibility.Hidden;
            stackButtonsRegister.Visibility = System.Windows.Visibility.Hidden;

            switch (newfunction)
            {
                case eFunctionDlg.DLG_REGISTER:
                    ucRegister.Visibility = System.Windows.Visibility.Visible;
                    stackButtonsRegister.Visibility = System.Windows.Visibility.Visible;
                    break;
                case eFunctionDlg.DLG_SETTINGS:
                    ucSettings.Visibility = System.Windows.Visibility.Visible;
                    stackButtonsSettings.Visibility = System.Windows.Visibility.Visible;
                    break;
                case eFunctionDlg.DLG_CON_VIDEO:
                    ucConvertVideo.Visibility = System.Windows.Visibility.Visible;
                    stackButtonsVideo.Visibility = System.Windows.Visibility.Visible;
                    break;
                case eFunctionDlg.DLG_CON_FORMAT:
                    ucConvertFormat.Visibility = System.Windows.Visibility.Visible;
                    stackButtonsFormat.Visibility = System.Windows.Visibility.Visible;
                    break;
                case eFunctionDlg.DLG_CON_PROGRESS:
                    ucConvertProgress.Visibility = System.Windows.Visibility.Visible;
                    stackButtonsProgress.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }



        // update

        public String g_sUpdateUrl;
        public String g_sUpdateInstaller;
        BackgroundWorker UpdateWorker;
        /// <summary>
        /// Runs on a thread-pool thread. RegSys is built with the two day limits, and its UpdateUrl
        /// goes into g_sUpdateUrl for the completion handler. Any exception is swallowed and the
        /// field keeps its previous value.
        /// </summary>
        private void UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                RegSys RegSys = new RegSys(iMaxDemoDays, iMaxTrialDays);
                g_sUpdateUrl = RegSys.UpdateUrl;
            }
            catch
            {
            }
        }
        private void UpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. The prefix test also accepts "https" and "ftps" URLs; any
            // other non-null string is ignored.
            if (g_sUpdateUrl != null)
            {
                if (g_sUpdateUrl.StartsWith("http") || g_sUpdateUrl.StartsWith("ftp"))
                {
                    wndUpdate wndUpdate = new wndUpdate(g_sUpdateUrl);

                    // On confirmation, the installer is launched and the window closed. Close runs
                    // Window_Closing, so statistics and placement are still saved.
                    if (wndUpdate.ShowDialog() == true)
                    {
                        RunUpdate();
                        this.Close();
                    }
                }
            }
        }
        private void RunUpdate()
        {
            // Starts whatever g_sUpdateInstaller names. A failed start is swallowed, and the
            // caller closes the window either way.
            System.Diagnostics.Process prcProcess = new System.Diagnostics.Process();
            prcProcess.StartInfo.FileName = g_sUpdateInstaller;
            try
            {
                prcProcess.Start();
            }
            catch
            {
            }
        }



        // notifier msg
        public String g_sServiceUrl;
        BackgroundWorker ServiceWorker;
        /// <summary>
        /// Same pattern as UpdateWorker, but reads ServiceNotifierUrl.
        /// </summary>
        private void ServiceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                RegSys RegSys = new RegSys(iMaxDemoDays, iMaxTrialDays);
                g_sServiceUrl = RegSys.ServiceNotifierUrl;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Unlike the update dialog, the service window is shown modeless with Show, so the main
        /// window stays usable.
        /// </summary>
        private void ServiceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (g_sServiceUrl != null)
            {
                if (g_sServiceUrl.StartsWith("http") || g_sServiceUrl.StartsWith("ftp"))
                {
                    ServiceWindow wndNotifierService = new ServiceWindow(g_sServiceUrl);
                    wndNotifierService.Show();
                }
            }
        }


        // notifier upgrade
        public String g_sUpgradeUrl;
        BackgroundWorker UpgradeWorker;
        /// <summary>
        /// Has no try block. An exception here is captured by BackgroundWorker into the completion
        /// arguments, and g_sUpgradeUrl keeps its previous value for the handler below.
        /// </summary>
        private void UpgradeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            RegSys RegSys = new RegSys(iMaxDemoDays, iMaxTrialDays);
            g_sUpgradeUrl = RegSys.UpgradeNotifierUrl;
        }
        /// <summary>
        /// Shows the upgrade notifier modeless when the URL passes the same http/ftp prefix test.
        /// </summary>
        private void UpgradeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (g_sUpgradeUrl != null)
            {
                if (g_sUpgradeUrl.StartsWith("http") || g_sUpgradeUrl.StartsWith("ftp"))
                {
                    wndNotifierUpgrade wndNotifierUpgrade = new wndNotifierUpgrade(g_sUpgradeUrl);
                    wndNotifierUpgrade.Show();
                }
            }
        }

        /// <summary>
        /// The open-file, open-folder, DVD and Blu-ray menu items forward directly to the matching
        /// button handlers on the video panel.
        /// </summary>
        private void mainMenu_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.btnOpenFile_Click(sender, e);
        }

        private void mainMenu_OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.btnOpenFolder_Click(sender, e);
        }
        private void mainMenu_OpenDVD_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.btnOpenVideoDVD_Click(null, null);
        }

        private void mainMenu_OpenBluray_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.btnOpenBluray_Click(null, null);
        }


        private void mainMenu_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Toolbar buttons route through the menu handlers, so both entry points share one path
        /// into the video panel.
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_OpenFile_Click(null, null);
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_OpenFolder_Click(null, null);
        }

        private void btnOpenDVD_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_OpenDVD_Click(null, null);
        }

        private void btnOpenBluray_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_OpenBluray_Click(null, null);
        }


        /// <summary>
        /// For file sources, the list-view handler is used when the list view is visible and the
        /// box-view handler otherwise. DVD sources use the DVD handler. Other source types do
        /// nothing.
        /// </summary>
        private void mainMenu_OpenRoot_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuOpenPath_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxOpenPath_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.menuDVDOpenPath_Click(null, null);
            }
        }

        /// <summary>
        /// Uses the same source-type and view dispatch as mainMenu_OpenRoot_Click, calling the
        /// check-item handlers.
        /// </summary>
        private void mainMenu_Select_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuCheckItem_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxCheckItem_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.menuDVDCheckItem_Click(null, null);
            }
        }
        /// <summary>
        /// Uses the same dispatch, calling the uncheck-item handlers.
        /// </summary>
        private void mainMenu_Unselect_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuUncheckItem_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxUncheckItem_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.menuDVDUncheckItem_Click(null, null);
            }
        }

        /// <summary>
        /// Uses the same dispatch, calling the check-all handlers.
        /// </summary>
        private void mainMenu_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuCheckAll_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxCheckAll_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.menuDVDCheckAll_Click(null, null);
            }
        }
        /// <summary>
        /// Uses the same dispatch, calling the uncheck-all handlers.
        /// </summary>
        private void mainMenu_UnselectALL_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuUncheckAll_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxUncheckAll_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.menuDVDUncheckAll_Click(null, null);
            }
        }

        /// <summary>
        /// Acts only for file sources and picks the list or box delete handler by which view is
        /// visible.
        /// </summary>
        private void mainMenu_RemoveFile_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuDeleteItem_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxDeleteItem_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Like mainMenu_RemoveFile_Click for file sources, but DVD sources also clear through
        /// DVDItemDelete_Click.
        /// </summary>
        private void mainMenu_RemoveAll_Click(object sender, RoutedEventArgs e)
        {
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (ucConvertVideo.listViewVideoFiles.IsVisible)
                {
                    ucConvertVideo.menuDeleteAll_Click(null, null);
                }
                else
                {
                    ucConvertVideo.menuBoxDeleteAll_Click(null, null);
                }
            }
            if (ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                ucConvertVideo.DVDItemDelete_Click(null, null);
            }
        }
        private void btnDeleteItem_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_RemoveFile_Click(null, null);
        }
        private void btnDeleteList_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_RemoveAll_Click(null, null);
        }

        /// <summary>
        /// Selects the video panel's radio button and keeps the two view menu checks mutually
        /// exclusive.
        /// </summary>
        private void mainMenu_SingleView_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.radioSingleView.IsChecked = true;
            mainMenu_SingleView.IsChecked = true;
            mainMenu_DualView.IsChecked = false;
        }

        private void mainMenu_DualView_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.radioSplitView.IsChecked = true;
            mainMenu_DualView.IsChecked = true;
            mainMenu_SingleView.IsChecked = false;
        }

        private void mainMenu_Screenshot_Click(object sender, RoutedEventArgs e)
        {
            ucConvertVideo.btnCapture_Click(null, null);
        }
        private void btnScreenshot_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_Screenshot_Click(null, null);
        }

        private void btnViewSingle_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_SingleView_Click(null, null);
        }
        private void btnViewSplit_Click(object sender, RoutedEventArgs e)
        {
            mainMenu_DualView_Click(null, null);
        }

        /// <summary>
        /// Setting IsChecked from code does not raise the checkbox's Click event. The click handler
        /// is therefore called explicitly after the menu state is mirrored onto the checkbox.
        /// </summary>
        private void mainMenu_Optimize_Click(object sender, RoutedEventArgs e)
        {
            if (mainMenu_Optimize.IsChecked == true)
            {
                ucConvertVideo.checkOptimizeVideo.IsChecked = true;
                ucConvertVideo.checkOptimizeVideo_Click(null, null);
            }
            else
            {
                ucConvertVideo.checkOptimizeVideo.IsChecked = false;
                ucConvertVideo.checkOptimizeVideo_Click(null, null);
            }
        }

        /// <summary>
        /// Same mirroring as mainMenu_Optimize_Click, for stabilization.
        /// </summary>
        private void mainMenu_Stabilize_Click(object sender, RoutedEventArgs e)
        {
            if (mainMenu_Stabilize.IsChecked == true)
            {
                ucConvertVideo.checkStabilizeVideo.IsChecked = true;
                ucConvertVideo.checkStabilizeVideo_Click(null, null);
            }
            else
            {
                ucConvertVideo.checkStabilizeVideo.IsChecked = false;
                ucConvertVideo.checkStabilizeVideo_Click(null, null);
            }
        }

        /// <summary>
        /// Same mirroring as mainMenu_Optimize_Click, for rotation.
        /// </summary>
        private void mainMenu_Rotate_Click(object sender, RoutedEventArgs e)
        {
            if (mainMenu_Rotate.IsChecked == true)
            {
                ucConvertVideo.checkRotateVideo.IsChecked = true;
                ucConvertVideo.checkRotateVideo_Click(null, null);
            }
            else
            {
                ucConvertVideo.checkRotateVideo.IsChecked = false;
                ucConvertVideo.checkRotateVideo_Click(null, null);
            }
        }




        /// <summary>
        /// Hidden rather than Collapsed, so the statistics grid keeps its layout space when turned
        /// off.
        /// </summary>
        private void mainMenu_Statistic_Click(object sender, RoutedEventArgs e)
        {
            if (mainMenu_Statistic.IsChecked == true)
            {
                ucConvertVideo.gridStatisticEx.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ucConvertVideo.gridStatisticEx.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Toggles the video panel's control grid in the same way as the statistics menu.
        /// </summary>
        private void mainMenu_Controls_Click(object sender, RoutedEventArgs e)
        {
            if (mainMenu_Controls.IsChecked == true)
            {
                ucConvertVideo.gridControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ucConvertVideo.gridControl.Visibility = System.Windows.Visibility.Hidden;
            }
        }


        /// <summary>
        /// Opens the update dialog with a null URL. Otherwise it follows
        /// UpdateWorker_RunWorkerCompleted: install and close on confirmation.
        /// </summary>
        private void mainMenu_Update_Click(object sender, RoutedEventArgs e)
        {
            wndUpdate wndUpdate = new wndUpdate(null);
            if (wndUpdate.ShowDialog() == true)
            {
                RunUpdate();
                this.Close();
            }
        }


        private void mainMenu_Settings_Click(object sender, RoutedEventArgs e)
        {
            SwitchFunction(eFunctionDlg.DLG_SETTINGS);
        }
        private void mainMenu_Help_Click(object sender, RoutedEventArgs e)
        {
            OpenHelp();
        }

        /// <summary>
        /// The registration dialog is refreshed before it is shown, so it reflects the current
        /// registration state.
        /// </summary>
        private void mainMenu_Register_Click(object sender, RoutedEventArgs e)
        {
            ucRegister.refreshRegistrationDialog();
            SwitchFunction(eFunctionDlg.DLG_REGISTER);
        }

        private void mainMenu_About_Click(object sender, RoutedEventArgs e)
        {
            wndAbout wndAbout = new wndAbout();
            wndAbout.ShowDialog();
        }



        public void btnFormat_Click(object sender, RoutedEventArgs e)
        {
            SwitchFunction(eFunctionDlg.DLG_CON_FORMAT);
        }

        /// <summary>
        /// Demo notices come first, then the list check, player cleanup, conversion start, and
        /// finally the switch to the progress panel.
        /// </summary>
        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            if (ucRegister.g_bIsFreeDemo == true)
            {
                XmlElement lang = g_xmlLangRoot;
                try
                {
                    wndMessage wndMessage = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_FREE_DEMO_LIMIT").InnerText);
                    wndMessage.ShowButtons(false, false, false, false, true);
                    wndMessage.ShowDialog();
                }
                catch
                {
                }
            }

            if (ucRegister.g_bIsRegisteredDemo == true)
            {
                XmlElement lang = g_xmlLangRoot;
                   try
                {
                    XmlNode x = lang.SelectSingleNode("/Resources/IDS_MSG_T0_REGISTERED_DEMO_LIMIT");
                    // Example: an iDemoClipCount of 7 reports 3 clips left. A count of 12 gives
                    // -2, which is clamped to 0.
                    int iClipsLeft = 10 - ucConvertProgress.iDemoClipCount;
                    if (iClipsLeft < 0)
                    {
                        iClipsLeft = 0;
                    }

                    wndMessage wndMessage = new wndMessage(x.InnerText  + " " + iClipsLeft);
                    wndMessage.ShowButtons(false, false, false, false, true);
                    wndMessage.ShowDialog();
                }
                catch
                {
                }

                // Only counts above 10 set the fallback flag; exactly 10 does not.
                if (ucConvertProgress.iDemoClipCount > 10)
                {
                    ucConvertProgress.bDemoFallback = true;
                }
            }

            // A failed list check returns before player cleanup, so the video panel stays as it
            // was and no conversion starts.
            if (ucConvertVideo.CheckList() == false)
            {
                    return;
            }
            ucConvertVideo.CleanUpPlayer();
            ucConvertProgress.StartConvert();
            SwitchFunction(eFunctionDlg.DLG_CON_PROGRESS);
        }
        /// <summary>
        /// Saving the format writes the settings and then refreshes the output summary on the video
        /// panel before returning to it.
        /// </summary>
        private void btnFormatSave_Click(object sender, RoutedEventArgs e)
        {
            ucConvertFormat.SaveSettings();
            ucConvertVideo.SetOutputInfo();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }
        /// <summary>
        /// Cancelling reloads the stored settings, which discards edits, then refreshes the summary
        /// from them.
        /// </summary>
        private void btnFormatCancel_Click(object sender, RoutedEventArgs e)
        {
            ucConvertFormat.LoadSettings();
            ucConvertVideo.SetOutputInfo();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }
        /// <summary>
        /// Cancels the running conversion and returns to the video panel.
        /// </summary>
        private void btnProgressCancel_Click(object sender, RoutedEventArgs e)
        {
            ucConvertProgress.CancelConvert();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }

        /// <summary>
        /// ConvertDone runs on the progress panel before returning to the video panel.
        /// </summary>
        private void btnProgressDone_Click(object sender, RoutedEventArgs e)
        {
            ucConvertProgress.ConvertDone();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }

        /// <summary>
        /// Settings save and cancel mirror the format buttons: store or reload, then return to the
        /// video panel.
        /// </summary>
        private void btnSettingsSave_Click(object sender, RoutedEventArgs e)
        {
            ucSettings.SaveSettings();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }
        private void btnSettingsCancel_Click(object sender, RoutedEventArgs e)
        {
            ucSettings.LoadSettings();
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }


        public void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            ucRegister.btnBuyNow_Click(null, null);
        }

        readonly DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// A null URL falls back to a fixed order-page address. Polling starts before the overlay
        /// grid is shown so the key can be caught as soon as the page delivers it.
        /// </summary>
        public void buyClever(string cleverurl)
        {
            if (cleverurl != null)
            {
                _frame.Source = new Uri(cleverurl);
            }
            else
            {
                _frame.Source = new Uri("https://www.cleverbridge.com/YOUR_CLIENT_ID/purl-YOUR_PRODUCT");
            }
            _dispatcherTimer.Start();
            gridBuyClever.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Hides the order overlay and stops polling; the frame keeps its current page.
        /// </summary>
        private void _closeOrderProcessButton_Click(object sender, RoutedEventArgs e)
        {
            _dispatcherTimer.Stop();
            gridBuyClever.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Each tick reads the full innerHTML of the page shown in the frame. This works only when
        /// the frame holds a WebBrowser whose document is an MSHTML document.
        /// </summary>
        void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            const string sKeyPrefix = "<!-- LICENSEKEY=";
            const string sKeyPostfix = " -->";

            if (_frame.Content is WebBrowser)
            {
                var browser = _frame.Content as WebBrowser;

                if (browser.Document is HTMLDocument)
                {
                    var doc = browser.Document as HTMLDocument;
                    if (doc.documentElement != null)
                    {
                        string html = doc.documentElement.innerHTML;
                        // Example: the prefix is 16 characters. If it starts at index 100 and "
                        // -->" is found at 130, the key is the 14 characters from index 116 to
                        // 129.
                        int i = html.IndexOf(sKeyPrefix);
                        if (i >= 0)
                        {
                            int j = html.IndexOf(sKeyPostfix, i + sKeyPrefix.Length);
                            if (j >= 0)
                            {
                                string licenseeKey = html.Substring(i + sKeyPrefix.Length,
                                    j - (i + sKeyPrefix.Length));
                                // Stopped before the modal dialog. ShowDialog keeps the dispatcher
                                // running, so ticks would otherwise keep finding the same marker
                                // and open more dialogs.
                                _dispatcherTimer.Stop();
                                try
                                {
                                    // A failed write, for example to a read-only program folder,
                                    // is ignored, and the key is still shown in the dialog.
                                    File.WriteAllText(LicenseKeyPath, licenseeKey);
                                }
                                catch
                                {}
                                new LicenseeKeyWindow {LicenseeKey = licenseeKey}.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// License.txt in the directory of the executing assembly. Example: an assembly in C:\App
        /// gives C:\App\License.txt.
        /// </summary>
        public static string LicenseKeyPath
        {

            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                sb.Append(Path.DirectorySeparatorChar);
                sb.Append("License.txt");
                return sb.ToString();
            }
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            SwitchFunction(eFunctionDlg.DLG_CON_VIDEO);
        }
        private void btnExitDemo_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }







        /// <summary>
        /// Sources are tried in order: install.xml beside the program, then InstallVersion under
        /// HKEY_CURRENT_USER, then under HKEY_LOCAL_MACHINE, and finally the assembly version.
        /// </summary>
        private string GetInstallVersion()
        {
            string ver = null;
            // Installer?
            string path = AppDomain.CurrentDomain.BaseDirectory;
            path += "install.xml";

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                // A missing file or attribute throws, either from Load or from .Value on a null
                // node, and the catch moves on to the registry.
                ver = doc.DocumentElement.SelectSingleNode("/InstallData/Version/@Value").Value;
            }
            catch
            {
                ver = null;
            }

            // Registry?
            if (ver == null)
            {
                try
                {
                    // OpenSubKey returns null when the key does not exist. The following call then
                    // throws, and the catch falls through to the next source.
                    ver = Registry.CurrentUser.OpenSubKey("Software\\" + g_sAppCompany + "\\" + g_sAppTitle).GetValue("InstallVersion").ToString();
                }
                catch
                {
                    ver = null;
                }
            }
            if (ver == null)
            {
                try
                {
                    ver = Registry.LocalMachine.OpenSubKey("Software\\" + g_sAppCompany + "\\" + g_sAppTitle).GetValue("InstallVersion").ToString();
                }
                catch
                {
                    ver = null;
                }
            }

            // Assembly file?
            if (ver == null)
            {
                ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            return ver;
        }
        /// <summary>
        /// Reads the Language attribute from install.xml in the program folder. The result is later
        /// compared with the translation files' LCID attributes.
        /// </summary>
        private string GetInstallLanguage()
        {
            string lang = null;
            // Installer?
            string path = AppDomain.CurrentDomain.BaseDirectory;
            path += "install.xml";

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                lang = doc.DocumentElement.SelectSingleNode("/InstallData/Language/@Value").Value;

            }
            catch
            {
                // Any failure reading install.xml yields the fixed value 1031.
                lang = "1031";
            }
            // Tried only while lang is still null: LanguageId under the app key, then "en" if that
            // fails.
            if (lang == null)
            {
                try
                {
                    lang = Registry.CurrentUser.OpenSubKey(g_sAppRegKey).GetValue("LanguageId").ToString();
                }
                catch
                {
                    lang = "en";
                }
            }

            return lang;
        }







        private void RealmediaCheck()
        {
            try
            {
                String test = Registry.ClassesRoot.OpenSubKey("CLSID\\{238D0F23-5DC9-45A6-9BE2-666160C324DD}").GetValue("").ToString();
            }
            catch
            {
            }

        }
        private void QuicktimeCheck()
        {
            try
            {
                String test = Registry.ClassesRoot.OpenSubKey("CLSID\\{09571A4B-F1FE-4C60-9760-DE6D310C7C31}").GetValue("").ToString();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Called from Window_Initialized. The saved maximize flag is applied first; size and
        /// position are restored only when the current screen matches the saved one.
        /// </summary>
        private void LoadSizePosition()
        {
            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            // maximize
            RegistryKey keyCur = Registry.CurrentUser.OpenSubKey(g_sAppRegKey);
            int iMax = 0;
            try
            {
                // keyCur is null when the key does not exist yet. The call then throws, the catch
                // leaves iMax at 0, and the window is not maximized.
                iMax = (int)keyCur.GetValue("IsMaximized");
            }
            catch
            { }
            // Applied before the monitor check, so a saved maximized state is restored even on a
            // screen of a different size.
            if (iMax == 1)
            {
                this.WindowState = WindowState.Maximized;
            }

            bool isValid = false;
            try
            {
                double LastMonitorWidth = (int)keyCur.GetValue("LastMonitorWidth");
                double LastMonitorHeight = (int)keyCur.GetValue("LastMonitorHeight");

                // Example: saved 1920x1080 while the current screen is 1280x1024. Validation fails
                // and the window keeps its default placement.
                if (LastMonitorWidth == scr.Bounds.Width)
                {
                    if (LastMonitorHeight == scr.Bounds.Height)
                    {
                        isValid = true;
                    }
                }
            }
            catch
            {
                // Missing monitor values, as on first run, leave the window's default size and
                // position untouched.
                return;
            }

            if (!isValid)
            {
                return;
            }

            // Position and size
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            // Width/height and X/Y are restored in separate try blocks, so one missing pair does
            // not block the other. Manual startup location, set just before, is what lets Left and
            // Top take effect.
            try
            {
                // The values were written as DWORDs, so they come back as int and are widened to
                // double.
                double LastWidth = (int)keyCur.GetValue("LastWidth");
                double LastHeight = (int)keyCur.GetValue("LastHeight");
                this.Width = LastWidth;
                this.Height = LastHeight;
            }
            catch
            {
            }

            try
            {
                double LastX = (int)keyCur.GetValue("LastX");
                double LastY = (int)keyCur.GetValue("LastY");
                this.Left = LastX;
                this.Top = LastY;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Called from Window_Closing. It records the maximize flag, the screen size, the window
        /// size and the outer top-left position for LoadSizePosition.
        /// </summary>
        private void SaveSizePosition()
        {
            // A window with no measured size saves nothing.
            if (this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

                // Save registry settings
                try
                {
                    // When minimized, nothing is written and the previously saved placement stays.
                    if (this.WindowState == WindowState.Minimized)
                    {
                        return;
                    }

                    RegistryKey keyCur = Registry.CurrentUser.CreateSubKey(g_sAppRegKey);

                    // The maximize flag is recorded, then the window is set back to Normal.
                    if (this.WindowState == WindowState.Maximized)
                    {
                        keyCur.SetValue("IsMaximized", "1", RegistryValueKind.DWord);
                        this.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        keyCur.SetValue("IsMaximized", "0", RegistryValueKind.DWord);
                    }

                    // Stored so LoadSizePosition can skip restoring position on a screen of a
                    // different size.
                    keyCur.SetValue("LastMonitorWidth", scr.Bounds.Width, RegistryValueKind.DWord);
                    keyCur.SetValue("LastMonitorHeight", scr.Bounds.Height, RegistryValueKind.DWord);

                    keyCur.SetValue("LastWidth", this.ActualWidth, RegistryValueKind.DWord);
                    keyCur.SetValue("LastHeight", this.ActualHeight, RegistryValueKind.DWord);

                    // correct position

                    System.Windows.Point pointScreen = this.PointToScreen(new System.Windows.Point(0, 0));
                    // PointToScreen(0,0) is the client area's top-left corner. Subtracting the
                    // frame border, and for Y also the caption height, approximates the outer
                    // window corner that Left and Top refer to.
                    double dblLastX = pointScreen.X - SystemParameters.ResizeFrameVerticalBorderWidth;
                    double dblLastY = pointScreen.Y - SystemParameters.WindowCaptionHeight - SystemParameters.ResizeFrameHorizontalBorderHeight;

                    keyCur.SetValue("LastX", dblLastX, RegistryValueKind.DWord);
                    keyCur.SetValue("LastY", dblLastY, RegistryValueKind.DWord);

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// An HKEY_CURRENT_USER HelpURL wins, then one under HKEY_LOCAL_MACHINE. After that the
        /// first .chm, then the first .pdf, in the program folder is used. The chosen target is
        /// handed to Process.Start.
        /// </summary>
        private void OpenHelp()
        {
            string sURL = null;

            if (sURL == null)
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\" + g_sAppCompany + "\\" + g_sAppTitle);
                try
                {
                    // A null key or a missing value throws, and the catch leaves sURL null for the
                    // next source.
                    sURL = key.GetValue("HelpURL").ToString();
                }
                catch
                {
                    sURL = null;
                }
            }
            if (sURL == null)
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\" + g_sAppCompany + "\\" + g_sAppTitle);
                try
                {
                    sURL = key.GetValue("HelpURL").ToString();
                }
                catch
                {
                    sURL = null;
                }
            }
            string path = System.AppDomain.CurrentDomain.BaseDirectory;

            System.Diagnostics.Process prcProcess = new System.Diagnostics.Process();

            // search for help file in same directory

            DirectoryInfo dir = new DirectoryInfo(path);
            string sHelpFile = null;

            if (sHelpFile == null)
            {
                FileInfo[] info = dir.GetFiles("*.chm");
                try
                {
                    // An empty match array throws on index 0, and the catch records no help file.
                    sHelpFile = info[0].Name;
                }
                catch
                {
                    sHelpFile = null;
                }
            }

            if (sHelpFile == null)
            {
                FileInfo[] info = dir.GetFiles("*.pdf");
                try
                {
                    sHelpFile = info[0].Name;
                }
                catch
                {
                    sHelpFile = null;
                }
            }

            // With no URL and no local file, F1 and the Help menu silently do nothing.
            if (sURL == null && sHelpFile == null)
            {
                return;
            }

            if (sURL == null)
            {
                // BaseDirectory ends with a separator, so appending the file name gives a full
                // path.
                sURL = path + sHelpFile;
            }

            prcProcess.StartInfo.FileName = sURL;
            try
            {
                prcProcess.Start();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Lists every .xml in the Translation folder as a language menu item whose Tag holds the
        /// file path. It also picks g_sAppInstallLangXmlPath as the default.
        /// </summary>
        private void FindTranslations()
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory;
            path += "Translation\\";

            DirectoryInfo dir = new DirectoryInfo(path);

            if (!dir.Exists)
            {
                return;
            }

            // The language menu is made visible only when the Translation folder exists.
            mainMenu_Language.Visibility = Visibility.Visible;

            DirectoryInfo curdir = new DirectoryInfo(path);

            foreach (FileInfo file in curdir.GetFiles("*.xml"))
            {
                string TransFilePath = path + file.Name;

                XmlDocument doc = new XmlDocument();
                doc.Load(TransFilePath);
                XmlElement lang = doc.DocumentElement;
                // Missing LCID or Language attributes, or an LCID CultureInfo rejects, throw out
                // of this method. The constructor's catch then reports invalid translation data.
                string sLCID = lang.SelectSingleNode("@LCID").Value;
                string sLocName = lang.SelectSingleNode("@Language").Value;
                string sDisplayName = new CultureInfo(Convert.ToInt32(sLCID)).DisplayName;

                // Files named Resources_* are shown as developer resources. Their locale name
                // becomes "xx-XX", so they never match the install language, and their flag lookup
                // uses xx-XX.png.
                if (file.Name.StartsWith("Resources_"))
                {
                    sDisplayName = "Developer Resource (" + sLocName + ")";
                    sLocName = "xx-XX";
                }

                // Add eventhandler
                MenuItem mnu = new MenuItem();
                mnu.Click += new RoutedEventHandler(LanguageItem_Click);
                mnu.Header = sDisplayName;
                mnu.Tag = TransFilePath;
                try
                {
                    BitmapImage myBitmapImage = new BitmapImage();
                    myBitmapImage.BeginInit();
                    myBitmapImage.DecodePixelHeight = 16;
                    myBitmapImage.DecodePixelWidth = 16;
                    // The flag icon is resolved relative to the app. If creating it fails, the
                    // item simply has no icon.
                    myBitmapImage.UriSource = new Uri(@"..\..\..\Images\Flags\" + sLocName + ".png", UriKind.Relative);
                    myBitmapImage.EndInit();

                    Image image = new Image();
                    image.Source = myBitmapImage;
                    mnu.Icon = image;
                }
                catch
                {
                }

                mainMenu_Language.Items.Add(mnu);

                // set default for resources in developer mode
                if (g_sAppInstallLangXmlPath == null)
                {
                    // The first file found becomes the default, so some translation is always
                    // chosen when the folder contains at least one file.
                    g_sAppInstallLangXmlPath = TransFilePath;
                }

                // set default for install language
                if (g_sAppInstallLang == sLCID && sLocName != "xx-XX")
                {
                    // A later file whose LCID string equals the install language overrides that
                    // first default. For example, install language "1031" selects the file with
                    // LCID="1031".
                    g_sAppInstallLangXmlPath = TransFilePath;
                }
            }
        }

        private void LanguageItem_Click(object sender, RoutedEventArgs e)
        {
            // The Tag set in FindTranslations holds the file's full path.
            string filepath = (string)((MenuItem)sender).Tag;
            SelectLocXML(filepath);
        }
        /// <summary>
        /// The path is stored first, so it is saved on close even if loading fails. The
        /// XmlDataProvider "Translation" feeds XAML bindings, while the separate XmlDocument gives
        /// code-side lookups their root.
        /// </summary>
        private void SelectLocXML(string filepath)
        {
            g_sAppLastLangXmlPath = filepath;
            // FindResource throws if the resource is absent. Nothing here catches that, so callers
            // handle it: the constructor's catch or the menu click.
            XmlDataProvider resdata = (XmlDataProvider)this.FindResource("Translation");
            resdata.Source = new Uri(filepath, UriKind.Absolute);

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filepath);
                // If the load fails, the XAML bindings already point at the new file while
                // g_xmlLangRoot keeps the previous document, and the two refresh calls are
                // skipped.
                g_xmlLangRoot = doc.DocumentElement;
                // set row with of list box
                ucConvertVideo.FillListHeader();
                // refresh tooltips
                ucConvertVideo.RefreshTimlineStrings();
            }
            catch
            {
            }
        }


        /// <summary>
        /// The overlay is made visible before its storyboard starts, so the animation is seen.
        /// </summary>
        public void FadeIn()
        {
            gridFullOverlay.Visibility = Visibility.Visible;
            Storyboard sb = ((Storyboard)this.FindResource("StoryboardOverlayOut"));
            sb.Begin(this);
        }
        /// <summary>
        /// Only starts the storyboard; gridFullOverlay's Visibility is not changed here.
        /// </summary>
        public void FadeOut()
        {
            Storyboard sb = ((Storyboard)this.FindResource("StoryboardOverlayIn"));
            sb.Begin(this);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualWidth < 780)
            {
                 txtCopyright.Visibility = Visibility.Hidden;
            }
            else
            {
                txtCopyright.Visibility = Visibility.Visible;
            }
        }
    }


}
