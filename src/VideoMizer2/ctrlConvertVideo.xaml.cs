/*
 * Implements a WPF user control for video conversion, and every setting, language string and menu
 * item it touches is reached through the main window it finds at construction. The constructor
 * attaches handlers to two BackgroundWorkers, one for loading items and one for the timeline. It
 * also prepares a 100 ms timer that plays an intro image sequence, and it starts the player
 * buttons disabled. InitControl, called after construction, restores the last-used folders and the
 * view mode from a per-user registry key, then syncs the main-menu check marks with the control's
 * state. CloseControl writes those values back. RefreshTimlineStrings builds the localized
 * summaries of the optimize and stabilize choices.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using System.Threading;
using System.Windows.Threading;

using Microsoft.Win32;

namespace VideoMizer2
{
    /// <summary>
    /// Interaction logic for ctrlConvertVideo.xaml
    /// </summary>

    public partial class ctrlConvertVideo : UserControl
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow through an "as" cast, so it is null when the
        /// application's main window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Set to true as the first step of InitControl.
        /// </summary>
        private bool bControlInitialized;
        private wndLoader loaderWindow;
        public ctrlConvertVideo.eSOURCE_TYPE eSourceType;
        private string sLastFileDir;
        private string sLastFolderDir;
        private string sLastBlurayDir;
        private string sLastDVDDir;
        public bool bPlayerSliderChanged;
        private bool bCreateThumbs;
        private int iThumbPos;
        private BackgroundWorker bgItemLoader;
        public bool bCancelLoader;
        private ArrayList sInputFileArray;
        private string itemLoaderCurFile;
        private int itemLoaderCurFileIndex;
        private BackgroundWorker bgTimelineLoader;
        public bool bCancelTimelineLoader;
        public bool bTimelineLoaderNewFile;
        private string sTimelineLoaderCurFile;
        private double nTimelineLoaderCurDuration;
        private int iTimelineLoaderCurThumbIndex;
        public VideoFileListData.VideoFileListItem curLoadedVideoItem;
        public VideoDVDListData.VideoDVDListItem curLoadedDVDItem;
        private bool bIsBluray;
        private System.Windows.Forms.Timer introTimer;
        private int introCount;
        public bool bIntroDone;
        private bool bPlayerMuted;
        private double dStartPosition;
        private double dStopPosition;
        private double dDuration;
        private GridViewColumnHeader _lastHeaderClicked;
        private ListSortDirection _lastDirection;

        /// <summary>
        /// Uses the file-dialog filter format of alternating description|pattern pieces, giving two
        /// choices: the listed video extensions, then all files.
        /// </summary>
        public string stdFileFilter = "*.avi, *.asf, *.flv, *.divx, *.wmv, *.mkv, *.mov, *.mpg, *.mpeg, *.m1v, *.m2v, *.ts, *.mts, *.m2ts, *.mp4, *.3gp, *.3g2, *.dvr, *.pvr, *.tp0, *.tod, *.vro, *.mod|*.avi;*.asf;*.flv;*.divx;*.wmv;*.mkv;*.mov;*.mpg;*.mpeg;*.m1v;*.m2v;*.ts;*.mts;*.m2ts;*.mp4;*.3gp;*.3g2;*.dvr;*.pvr;*.tp0;*.tod;*.vro;*.mod|*.*|*.*";
        private SetOptimizeHolder holderOptimize = new SetOptimizeHolder();
        private SetStabilizeHolder holderStabilize = new SetStabilizeHolder();
        private SetRotateHolder holderRotate = new SetRotateHolder();
        private Set2Dto3DHolder holder2Dto3D = new Set2Dto3DHolder();
        private int iTimelineLoaderTitle = -1;

        public ctrlConvertVideo()
        {
            // Must run before the named XAML elements such as stackPlayerButtons are used below,
            // since it creates them.
            InitializeComponent();

            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            // The handlers of each worker are attached once, here in the constructor, so adding
            // them again elsewhere would make them run twice per job.
            bgItemLoader = new BackgroundWorker();
            bgItemLoader.DoWork += new DoWorkEventHandler(bgItemLoader_DoWork);
            bgItemLoader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgItemLoader_RunWorkerCompleted);

            bgTimelineLoader = new BackgroundWorker();
            bgTimelineLoader.DoWork += new DoWorkEventHandler(bgTimelineLoader_DoWork);
            bgTimelineLoader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgTimelineLoader_RunWorkerCompleted);

            // Init Intro
            introTimer = new System.Windows.Forms.Timer();
            // A Windows Forms timer raises Tick on the thread that created it, which lets the tick
            // handler set imgDefault without dispatching. The timer is only configured here, not
            // started.
            introTimer.Tick += new System.EventHandler(introTimer_Tick);
            // At 100 ms per tick, the 30-frame intro lasts about three seconds.
            introTimer.Interval = 100;

            // Disable Editing
            stackPlayerButtons.IsEnabled = false;

            // Half opacity marks the player buttons as disabled until editing is turned on.
            stackPlayerButtons.Opacity = 0.5;

            // Deactivate Draw Stabilization Window
            this.checkStabilizeDraw.Visibility = Visibility.Collapsed;
            this.btnStabilizePreview.IsEnabled = false;
        }

        public void InitControl()
        {
            // Raised before any step that can throw, so it is true even if the rest of the method
            // fails.
            bControlInitialized = true;

            // Needs mainWindow.g_xmlLangRoot to be loaded already, since every header text comes
            // from it.
            FillListHeader();

            // Check Init for Control Window
            if (mainWindow.ucSettings.checkBoxShowStatistics.IsChecked == true)
            {
                gridStatisticEx.Visibility = Visibility.Visible;
            }
            else
            {
                gridStatisticEx.Visibility = Visibility.Collapsed;
            }
            // Lasts only until the end of this method, which collapses gridControl and clears the
            // Controls menu check no matter what this setting says.
            if (mainWindow.ucSettings.checkBoxShowControls.IsChecked == true)
            {
                gridControl.Visibility = Visibility.Visible;
            }
            else
            {
                gridControl.Visibility = Visibility.Collapsed;
            }

            string sRegKey = mainWindow.g_sAppRegKey;

            // Get Last Filepath
            try
            {
                // When the key is missing, OpenSubKey returns null and GetValue throws. The empty
                // catch then leaves the path null, and CloseControl skips null paths when saving.
                // Each path is read in its own try, so a failure on one does not stop the others.
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(sRegKey, false);
                sLastFileDir = (string)myKey.GetValue("LastFilePath");
                myKey.Close();
            }
            catch
            {
            }
            // Get Last Folderpath
            try
            {
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(sRegKey, false);
                sLastFolderDir = (string)myKey.GetValue("LastFolderPath");
                myKey.Close();
            }
            catch
            {
            }
            // Get Last Blurayfolderpath
            try
            {
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(sRegKey, false);
                sLastBlurayDir = (string)myKey.GetValue("LastBlurayPath");
                myKey.Close();
            }
            catch
            {
            }
            // Get Last DVD/iso path
            try
            {
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(sRegKey, false);
                sLastDVDDir = (string)myKey.GetValue("LastDVDPath");
                myKey.Close();
            }
            catch
            {
            }
            // Get View configuration
            try
            {
                RegistryKey myNewKey = Registry.CurrentUser.OpenSubKey(sRegKey, false);
                // The int cast throws when the value is absent, because a null object cannot be
                // unboxed. For example, on a first run with no key, OpenSubKey gives null and
                // control goes to the catch, which seeds both values from the radio buttons'
                // current state.
                int iValue = (int)myNewKey.GetValue("SingleView");
                radioSingleView.IsChecked = IntToBool(iValue);

                iValue = (int)myNewKey.GetValue("SplitView");
                radioSplitView.IsChecked = IntToBool(iValue);

                // Only sets menu checks and never clears them, so a menu item already checked
                // stays checked.
                if (radioSingleView.IsChecked == true)
                {
                    mainWindow.mainMenu_SingleView.IsChecked = true;
                }
                if (radioSplitView.IsChecked == true)
                {
                    mainWindow.mainMenu_DualView.IsChecked = true;
                }
                myNewKey.Close();
            }
            catch
            {
                // CreateSubKey opens the key for writing, creating it if needed. The .Value reads
                // assume neither radio button is in the null state, and this catch has no guard of
                // its own.
                RegistryKey myKey = Registry.CurrentUser.CreateSubKey(sRegKey);
                myKey.SetValue("SingleView", BoolToInt(radioSingleView.IsChecked.Value), RegistryValueKind.DWord);
                myKey.SetValue("SplitView", BoolToInt(radioSplitView.IsChecked.Value), RegistryValueKind.DWord);
                myKey.Close();
            }

            LoadSettings();

            SetOutputInfo();

            CountItems();

            if (mainWindow.ucSettings.checkBoxShowStatistics.IsChecked == true)
            {
                gridStatisticEx.Visibility = Visibility.Visible;
                mainWindow.mainMenu_Statistic.IsChecked = true;
            }
            else
            {
                gridStatisticEx.Visibility = Visibility.Collapsed;
                mainWindow.mainMenu_Statistic.IsChecked = false;
            }
            gridControl.Visibility = Visibility.Collapsed;
            mainWindow.mainMenu_Controls.IsChecked = false;

            // The explicit bool casts assume each checkbox holds true or false; a null IsChecked
            // would throw here, outside any try.
            mainWindow.mainMenu_Optimize.IsChecked = (bool)checkOptimizeVideo.IsChecked;
            mainWindow.mainMenu_Stabilize.IsChecked = (bool)checkStabilizeVideo.IsChecked;
            mainWindow.mainMenu_Rotate.IsChecked = (bool)checkRotateVideo.IsChecked;
        }

        public void CloseControl()
        {
            string sRegKey = mainWindow.g_sAppRegKey;
            // CreateSubKey opens or creates the key with write access, unlike the read-only
            // OpenSubKey calls in InitControl.
            RegistryKey myKey = Registry.CurrentUser.CreateSubKey(sRegKey);

            // Save last Path
            if (sLastFileDir != null)
            {
                myKey.SetValue("LastFilePath", sLastFileDir);
            }
            // Save last Path
            if (sLastFolderDir != null)
            {
                myKey.SetValue("LastFolderPath", sLastFolderDir);
            }
            // Save last Path
            if (sLastBlurayDir != null)
            {
                myKey.SetValue("LastBlurayPath", sLastBlurayDir);
            }
            // Save last Path
            if (sLastDVDDir != null)
            {
                myKey.SetValue("LastDVDPath", sLastDVDDir);
            }
            // SAve Views
            try
            {
                myKey.SetValue("SingleView", BoolToInt(radioSingleView.IsChecked.Value), RegistryValueKind.DWord);
                myKey.SetValue("SplitView", BoolToInt(radioSplitView.IsChecked.Value), RegistryValueKind.DWord);
            }
            catch
            {
            }
            // Closed before SaveSettings runs.
            myKey.Close();

            SaveSettings();
        }

        public void FillListHeader()
        {
            // One try covers every header. If a resource node is missing, SelectSingleNode returns
            // null, the InnerText read throws, and every later header keeps the text it had
            // before.
            try
            {
                XmlElement xLangRoot = mainWindow.g_xmlLangRoot;

                XmlNode xNode;
                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_LHD_T0_NAME");
                lvNameHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_LHD_T0_DURATION");
                lvDurationHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_LHD_T0_FORMAT");
                lvFormatHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_OPTIMIZE");
                lvOptimizeHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_STABILIZE");
                lvStabilizeHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ROTATE");
                lvRotateHeader.Header = xNode.InnerText;

                xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_CUT_TITLE");
                lvCutHeader.Header = xNode.InnerText;
            }
            catch
            {
            }
        }

        public void RefreshTimlineStrings()
        {
            try
            {
                string sQuality;

                XmlElement xLangRoot = mainWindow.g_xmlLangRoot;

                sQuality = "";
                // In automatic mode only the localized "automatic" text is shown; if that node is
                // missing, the text stays empty.
                if (checkAutoOptimize.IsChecked == true)
                {
                    try
                    {
                        XmlNode xNode;
                        xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC");
                        sQuality = xNode.InnerText;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Example: slider at 75 with auto color and HDR checked gives "75%, " plus the
                    // auto-color text, then ", " plus the HDR text. A fractional value such as
                    // 75.5 is shown as "75.5%".
                    sQuality = "" + enhanceQualitySlider.Value.ToString() + "%";
                    try
                    {
                        if (checkAutoColor.IsChecked == true)
                        {
                            XmlNode xNode;
                            xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTO_COLOR");
                            sQuality = sQuality + ", " + xNode.InnerText;
                        }
                        if (checkHDR.IsChecked == true)
                        {
                            XmlNode xNode;
                            xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HDR_EFFECT");
                            sQuality = sQuality + ", " + xNode.InnerText;
                        }
                    }
                    catch
                    {
                    }
                }
                txtOptimizeInfo.Text = sQuality;

                sQuality = "";
                if (checkAutoStabilize.IsChecked == true)
                {
                    try
                    {
                        XmlNode xNode;
                        xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC");
                        sQuality = xNode.InnerText;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Starts as the slider value followed by a dash, for example "3-". That text
                    // is shown only when none of the three mode radio buttons is checked.
                    sQuality = "" + stabilizeQualitySlider.Value.ToString() + "-";
                    try
                    {
                        if (radioStabFull.IsChecked == true)
                        {
                            XmlNode xNode;
                            xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ENTIRE");
                            sQuality = sQuality + ", " + xNode.InnerText;
                            // This assignment replaces the string built so far, so the shown text
                            // is the mode name alone and the slider value prefix is dropped. The
                            // same happens in the two branches below.
                            sQuality = xNode.InnerText;
                        }
                        if (radioStabTranslation.IsChecked == true)
                        {
                            XmlNode xNode;
                            xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_SHAKE");
                            sQuality = sQuality + ", " + xNode.InnerText;
                            sQuality = xNode.InnerText;
                        }
                        if (radioStabRotation.IsChecked == true)
                        {
                            XmlNode xNode;
                            xNode = xLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_ROTATE");
                            sQuality = sQuality + ", " + xNode.InnerText;
                            sQuality = xNode.InnerText;
                        }
                    }
                    catch
                    {
                    }
                }
                txtStabilizeInfo.Text = sQuality;

                // Runs inside the outer try, so any exception from SetOutputInfo is swallowed
                // along with the rest.
                SetOutputInfo();
            }
            catch
            {
            }
        }

        void introTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Frame names pad introCount to five digits: 7 gives "back_only_00007.jpg" and 12
                // gives "back_only_00012.jpg". This padding covers counts of two digits, which is
                // enough for 0 to 29.
                string sIntroFilename = "back_only_000";
                if (introCount < 10)
                {
                    sIntroFilename = sIntroFilename + "0" + introCount + ".jpg";
                }
                else
                {
                    sIntroFilename = sIntroFilename + introCount + ".jpg";
                }
                // Loads the frame as a resource embedded in the application assembly through a
                // pack URI; any failure to load is swallowed by the catch.
                imgDefault.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Intro/" + sIntroFilename));

                introCount = introCount + 1;
                // After frame 29 the counter resets to 0 and the timer stops, so restarting the
                // timer replays the intro from its first frame.
                if (introCount >= 30)
                {
                    introCount = 0;
                    introTimer.Stop();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
