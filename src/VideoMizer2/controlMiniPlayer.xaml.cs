using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using VideoMizer2;

namespace VideoMizer2
{
    public partial class controlMiniPlayer : UserControl
    {
        /// <summary>
        /// PLAY_STATE_NONE means nothing is open. Only the player_OnStart and player_OnPause
        /// callbacks move the state to PLAY or PAUSE, and ClosePlayerWindow sets it back to NONE.
        /// </summary>
        public enum ePLAY_STATE
        {
            PLAY_STATE_NONE = -1, PLAY_STATE_PLAY = 0, PLAY_STATE_PAUSE, PLAY_STATE_STOP,
        };

        /// <summary>
        /// Represents the possible options of a call to create a class instance. 
        /// </summary>
        [Flags]
        enum CLSCTX : uint
        {
            /// <summary>
            /// These are COM bit flags and may be ORed together. For example, CLSCTX_INPROC is 0x1
            /// | 0x2 = 0x3, CLSCTX_SERVER is 0x1 | 0x4 | 0x10 = 0x15, and CLSCTX_ALL is 0x15 | 0x2
            /// = 0x17.
            /// </summary>
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        /// <summary>
        /// The GUID is the COM IID of IClassFactory2. Because the interface derives straight from
        /// IUnknown, COM calls each method by its position, so the five methods must stay in this
        /// order. Reordering or inserting one would call the wrong slot.
        /// </summary>
        [ComImport, ComVisible(false)]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        interface IClassFactory2
        {
            /// <summary>
            /// Interface methods here default to PreserveSig false. A failing HRESULT therefore
            /// becomes a COMException, and the last out pointer comes back as the return value.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
                [In, MarshalAs(UnmanagedType.Interface)] Object unused,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
                [In, MarshalAs(UnmanagedType.Interface)] Object pUnkOuter,
                [In, MarshalAs(UnmanagedType.Interface)] Object pUnkReserved,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        /// <summary>
        /// Creates and returns an uninitialized object of the class associated with a specified CLSID and 
        /// return it as IClassFactory2, so the object license key can be acquired. 
        /// </summary>
        /// <param name="rclsid">The CLSID associated with the data and code that will be used to create the object</param>
        /// <param name="dwClsContext">This context in which the code that manages the newly created object will run. 
        /// The values are taken from the enumeration CLSCTX</param>
        /// <param name="pServerInfo">Reserved for future use</param>
        /// <param name="riid">A reference to the identifier of the interface that communicates with the 
        /// class object (=The factory).</param>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        static extern Object CoGetClassObject(
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            CLSCTX dwClsContext,
            IntPtr pServerInfo,
            [In, MarshalAs(UnmanagedType.LPStruct)]Guid riid);

        // Member declaration for MainWindow
        MainWindow mainWindow;

        /// <summary>
        /// Public and read directly by callers. It starts at NONE and changes only through the
        /// callbacks and ClosePlayerWindow.
        /// </summary>
        public ePLAY_STATE ePlayState = ePLAY_STATE.PLAY_STATE_NONE;
        private HDX4MediaPlayer2.HDX4MediaPlayer2Impl oPlayer;
        /// <summary>
        /// This gates PlayerCapture. It is set true right after Open succeeds, so it stays true
        /// even if a later step in the open methods throws. It is cleared only by
        /// ClosePlayerWindow.
        /// </summary>
        private bool bMediaLoaded;

        private IntPtr picBoxHwnd;

        private bool bPositionChanged;

        /// <summary>
        /// When true, the open methods add the stabilisation filter and an audio stream, and
        /// ResizePlayerWindow uses the border width as is instead of doubling it.
        /// </summary>
        private bool bPreviewPlayer;

        public controlMiniPlayer()
        {
            InitializeComponent();

            // The as-cast gives null if the application's main window is not a MainWindow. The
            // open methods read mainWindow to build the stabiliser folder path, so with null they
            // throw into their catch before the player is opened.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        private void wndMouseDoubleClick(int aMask)
        {
        }


        private void UserControlMiniPlayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Creates the player; the preview player adds the filters and the sound.
        /// </summary>
        public void InitMiniPlayer(bool bPreviewPlayer)
        {
            this.bPreviewPlayer = bPreviewPlayer;
            oPlayer = new HDX4MediaPlayer2.HDX4MediaPlayer2Impl();
            oPlayer.OnStart += new HDX4MediaPlayer2.OnStartEventHandler(player_OnStart);
            oPlayer.OnPause += new HDX4MediaPlayer2.OnPauseEventHandler(player_OnPause);

            if (bPreviewPlayer)
            {
                System.Windows.Threading.DispatcherTimer positionTimer = new System.Windows.Threading.DispatcherTimer();
                positionTimer.Interval = TimeSpan.FromMilliseconds(250);
                positionTimer.Tick += positionTimer_Tick;
                positionTimer.Start();
            }
        }

        /// <summary>
        /// While the preview plays, its position moves the seek slider, except while the user
        /// holds the slider.
        /// </summary>
        private void positionTimer_Tick(object sender, EventArgs e)
        {
            if (ePlayState == ePLAY_STATE.PLAY_STATE_PLAY && !mainWindow.ucConvertVideo.bPlayerSliderChanged)
                mainWindow.ucConvertVideo.playerSlider.Value = GetCurrentPosistion();
        }

        private void CreatePlayerWindow()
        {
            // The player draws into the hosted picture box.
            picBoxHwnd = picBox.Handle;
            oPlayer.SetVideoWindow(picBoxHwnd.ToInt32());
        }

        /// <summary>
        /// Closes the player
        /// </summary>
        public void ClosePlayerWindow()
        {
            // The flags are reset only inside this check, so with no player the state and the
            // loaded flag are left as they were.
            if (oPlayer != null)
            {
                oPlayer.Close();

                bMediaLoaded = false;
                ePlayState = ePLAY_STATE.PLAY_STATE_NONE;
            }
        }

        /// <summary>
        /// Open a file
        /// </summary>
        public void miniPlayer_OpenFile(string title, // Title of this track
            string filename, // The file to convert
            bool bEnhance,
            int iEnhance,
            bool bAutocolor,
            int iAngle,
            string sPrevProfileLink,
            bool bStab)
        {
            // Any failure while building the job or opening the player is swallowed. The caller
            // gets no signal, and steps already done, such as Open, stay done.
            try
            {
                CreatePlayerWindow();

                // The job describes the source, profile, part and streams. Its Get call yields the
                // link that the player opens.
                HDX4MediaConverter2.CHDX4MediaConverterJob2Impl theJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();
                theJob.CreateFileJob(filename);

                theJob.LoadProfile(sPrevProfileLink);
                // Every file preview job gets this same fixed target name.
                theJob.SetTargetFileName("c:\\vm_preview.tmp");

                // We want to preview the whole file...
                theJob.SelectPart(0, -1);

                HDX4MediaConverter2.HDX4MediaConverterProcessorManager toManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManagerClass();
                HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones;
                HDX4MediaConverter2.IHDX4MediaConverterProcessorJob toProcessor;
                HDX4MediaConverter2.EBEProcessingFilterType toFilterID;
                HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings;
                HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter;
                String tsFilterName;
                String tsFilterDescription;
                HDX4MediaConverter2.EBEProcessingFilterType toFilterType;

                // One picture processor carries all the filters. They are appended in this order:
                // enhancer always, then stabiliser and rotator only when their conditions hold.
                toManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.epstPicture, out toProcessor);

                // Step 3 ... create filters and add them to the processor
                toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureEnhancer, out toFilter);
                // Get the filters name and description
                tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                toFilter.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);

                // Create a new zones settings manager, this manager allows us defining zones on
                // a frame which are treated with non-default filter settings. 
                // If we do not need such zone based settings, we may skip this step and we would receive
                // a default settings zone which spans the entire frame , and which would be used by default.
                toFilter.GetSettingsZones(out toZones);

                toZones.AddZone(0, 0, out toSettings);

                // Singe here we are using default values, we do not need to retrieve the filters ID !!
                // If not we could use this caps for the filter .... 
                toFilterID = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                toSettings.GetID(out toFilterID);

                // Cast to the filter settings we are interested in and just modify the settings 
                // Note: This code does not cast a generic filter settings manager. Arguing such a filter
                // would just need to check the toGUID settings of the settings manager and to
                // cast to the corresponding interface .. The interface header is required also in this
                // case
                HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings toFilterSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)toSettings;

                // When enhancement is off, auto colour balance and strength are forced to false
                // and 0 whatever bAutocolor and iEnhance say. The uint cast does not range check,
                // so -1 becomes 4294967295.
                if (!bEnhance)
                {
                    toFilterSettings.SetAutoColorBalance(false);
                    toFilterSettings.SetEnhancementStrength(0);
                }
                else
                {
                    toFilterSettings.SetAutoColorBalance(bAutocolor);
                    toFilterSettings.SetEnhancementStrength((uint)iEnhance);
                }

                // Add filter to Processor!
                toProcessor.AddFilter(toFilter);

                String appDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // This builds ApplicationData\<vendor folder>\<g_sAppTitle>\Logs\<StabID> from the
                // currently loaded video item. The same folder decides below whether the
                // stabiliser is used and is then handed to it as its temp path.
                appDataFolder = appDataFolder + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Logs\\" + mainWindow.ucConvertVideo.curLoadedVideoItem.StabID;

                DirectoryInfo di = new DirectoryInfo(appDataFolder);

                // All three must hold: the folder already exists, this is the preview player, and
                // bStab is set. The filter is put in second pass mode, so without the folder no
                // stabiliser is added at all.
                if (di.Exists && bPreviewPlayer && bStab)
                {
                    HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter2 = null;
                    toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureStabilisator, out toFilter2);

                    // Get the filters name and description
                    tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toFilter2.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);

                    // Create and Get the Settings Zones
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones2 = null;
                    toFilter2.GetSettingsZones(out toZones2);

                    // Create and Get a default Settings Zone
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings2 = null;
                    toZones2.AddZone(0, 0, out toSettings2);

                    HDX4MediaConverter2.EBEProcessingFilterType toFilterID2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toSettings2.GetID(out toFilterID2);

                   
                    // Cast to the  stabilization filter settings interface
                    HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings toFilterSettings2 = (HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings)toSettings2;

                    // Set second pass
                    toFilterSettings2.SetSecondPass(true);

                    // Get Stabilization Mode
                    int iStabilizeMode = mainWindow.ucConvertVideo.curLoadedVideoItem.StabilizeMode;
                    // Mode and strength are cast straight to the filter's enums with no range
                    // check. The stored ints must match members of those enums.
                    int iStabilizeStrength = mainWindow.ucConvertVideo.curLoadedVideoItem.StabilizeStrength;
                    
                    toFilterSettings2.SetStabMode((HDX4MediaConverter2.EBEPFStabilisationMode)iStabilizeMode);
                    toFilterSettings2.SetLopassStrength((HDX4MediaConverter2.EBEPFStabilisationStrength)iStabilizeStrength);

                    // Set parameters
                    toFilterSettings2.SetFeatureCount(128);
                    toFilterSettings2.SetDrawMotion(false);
                    toFilterSettings2.SetResize(true);
                    toFilterSettings2.SetPreview(true);
                    toFilterSettings2.SetTempPath(appDataFolder);
                    
                    toProcessor.AddFilter(toFilter2);
                }

                // Get Angle and if it isn't special add Filter
                if (iAngle != 0)
                {
                    HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter3 = null;
                    toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureRotator, out toFilter3);

                    // Get the filters name and description
                    tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toFilter3.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);

                    // Create and Get the Settings Zones
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones3 = null;
                    toFilter3.GetSettingsZones(out toZones3);

                    // Create and Get a default Settings Zone
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings3 = null;
                    toZones3.AddZone(0, 0, out toSettings3);

                    HDX4MediaConverter2.EBEProcessingFilterType toFilterID3 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toSettings3.GetID(out toFilterID3);

                    
                    // Cast to the  rotator filter settings interface
                    HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings toFilterSettings3 = (HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings)toSettings3;

                    // Both signs map to one mode: 90 or -270 gives 90, -90 or 270 gives 270, and
                    // 180 or -180 gives 180, each with centre crop. Any other non-zero angle, such
                    // as 45 or 360, still adds the rotator but never sets a mode on it.
                    if (iAngle == 90 || iAngle == -270)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot90Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    if (iAngle == -90 || iAngle == 270)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot270Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    if (iAngle == -180 || iAngle == 180)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot180Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    toProcessor.AddFilter(toFilter3);
                }

                // This is the first video stream, addressed by index and copied from input, with
                // the filter processor attached.
                theJob.AddVideoStream(0,
                    HDX4MediaConverter2.EBEStreamIDType.eitIndex,
                    HDX4MediaConverter2.EBEStreamEditingMode.esemCopyFromInput,
                    toProcessor);

                if (bPreviewPlayer)
                {
                    // For files, audio stream 0 is chosen by index. The DVD path selects by handle
                    // instead.
                    theJob.AddAudioStream(0,
                        HDX4MediaConverter2.EBEStreamIDType.eitIndex,
                        HDX4MediaConverter2.EBEStreamEditingMode.esemCopyFromInput,
                        null);
                }

                string sTargetLink = null;
                // The player opens the link produced by the job, not the source file. The duration
                // is read only after Open.
                theJob.Get(out sTargetLink);
                
                oPlayer.Open(sTargetLink);
                bMediaLoaded = true;
                double playDuration = 0;
                oPlayer.GetPlayDuration(out playDuration);

                // Both sliders are reset to span the whole play duration, and the cut time boxes
                // are emptied.
                if (bPreviewPlayer)
                {
                    mainWindow.ucConvertVideo.playerSlider.Minimum = 0;
                    mainWindow.ucConvertVideo.playerSlider.Maximum = playDuration;
                    mainWindow.ucConvertVideo.playerSlider.Value = 0;

                    mainWindow.ucConvertVideo.cutSlider.Minimum = 0;
                    mainWindow.ucConvertVideo.cutSlider.Maximum = playDuration;
                    mainWindow.ucConvertVideo.cutSlider.LowerValue = 0;
                    mainWindow.ucConvertVideo.cutSlider.UpperValue = playDuration;

                    mainWindow.ucConvertVideo.txtCutTimeStart.Text = "";
                    mainWindow.ucConvertVideo.txtCutTimeStop.Text = "";
                }

                // Every successful open ends with the player paused.
                oPlayer.Pause();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Like miniPlayer_OpenFile but for a DVD title. It also chooses the audio and subpicture
        /// streams and can seek to a start time.
        /// </summary>
        public void miniPlayer_OpenDVD(
            string dvdpath, // Path to the DVD for instance D:\\VIDEO_TS
            int titel, // Titel number 
            int langIndex, // Index of audio stream to use 
            int subpicIndex, // Index of subpicture stream to use 
            double start, // Where to start playback preview in seconds
            bool bEnhance,
            int iEnhance,
            bool bAutocolor,
            int iAngle,
            string sPrevProfileLink,
            bool bStab)
        {
            try
            {
                CreatePlayerWindow();

                HDX4MediaConverter2.CHDX4MediaConverterJob2Impl theJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();

                theJob.CreateDVDJob(dvdpath, titel);
                theJob.LoadProfile(sPrevProfileLink);
                theJob.SetTargetFileName("c:\\vm_preview.tmp");

                // We want to preview the whole file...
                theJob.SelectPart(0, -1);

                // Create dynamic processor
                HDX4MediaConverter2.HDX4MediaConverterProcessorManager toManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManagerClass();
                HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones;
                HDX4MediaConverter2.IHDX4MediaConverterProcessorJob toProcessor;
                HDX4MediaConverter2.EBEProcessingFilterType toFilterID;
                HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings;
                HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter;
                String tsFilterName;
                String tsFilterDescription;
                HDX4MediaConverter2.EBEProcessingFilterType toFilterType;

                toManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.epstPicture, out toProcessor);
                // Part 3 ... create filters and add them to the processor
                toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureEnhancer, out toFilter);
                // Get the filters name and description
                tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                toFilter.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);
                // Create a new zones settings manager, this manager allows us defining zones on
                // a frame which are treated with non-default filter settings. 
                // If we do not need such zone based settings, we may skip this step and we would receive
                // a default settings zone which spans the entire frame , and which would be used by default.
                toFilter.GetSettingsZones(out toZones);
                toZones.AddZone(0, 0, out toSettings);
                // Singe here we are using default values, we do not need to retrieve the filters ID !!
                // If not we could use this caps for the filter .... 
                toFilterID = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                toSettings.GetID(out toFilterID);
                // Cast to the filter settings we are interested in and just modify the settings 
                // Note: This code does not cast a generic filter settings manager. Arguing such a filter
                // would just need to check the toGUID settings of the settings manager and to
                // cast to the corresponding interface .. The interface header is required also in this
                // case
                HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings toFilterSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)toSettings;

                if (!bEnhance)
                {
                    toFilterSettings.SetAutoColorBalance(false);
                    toFilterSettings.SetEnhancementStrength(0);
                }
                else
                {
                    toFilterSettings.SetAutoColorBalance(bAutocolor);
                    toFilterSettings.SetEnhancementStrength((uint)iEnhance);
                }

                // Add filter to Processor!
                toProcessor.AddFilter(toFilter);

                String appDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                appDataFolder = appDataFolder + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Logs\\" + mainWindow.ucConvertVideo.curLoadedDVDItem.StabID;

                DirectoryInfo di = new DirectoryInfo(appDataFolder);

                if (di.Exists && bPreviewPlayer && bStab)
                {
                    HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter2 = null;
                    toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureStabilisator, out toFilter2);

                    // Get the filters name and description
                    tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toFilter2.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);

                    // Create and Get the Settings Zones
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones2 = null;
                    toFilter2.GetSettingsZones(out toZones2);

                    // Create and Get a default Settings Zone
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings2 = null;
                    toZones2.AddZone(0, 0, out toSettings2);

                    HDX4MediaConverter2.EBEProcessingFilterType toFilterID2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toSettings2.GetID(out toFilterID2);


                    // Cast to the  stabilization filter settings interface
                    HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings toFilterSettings2 = (HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings)toSettings2;

                    // Set second pass
                    toFilterSettings2.SetSecondPass(true);

                    // Get Stabilization Mode
                    int iStabilizeMode = mainWindow.ucConvertVideo.curLoadedDVDItem.StabilizeMode;
                    int iStabilizeStrength = mainWindow.ucConvertVideo.curLoadedDVDItem.StabilizeStrength;
                    toFilterSettings2.SetStabMode((HDX4MediaConverter2.EBEPFStabilisationMode)iStabilizeMode);
                    toFilterSettings2.SetLopassStrength((HDX4MediaConverter2.EBEPFStabilisationStrength)iStabilizeStrength);

                    // Set parameters
                    toFilterSettings2.SetFeatureCount(128);
                    toFilterSettings2.SetDrawMotion(false);
                    toFilterSettings2.SetResize(true);
                    toFilterSettings2.SetPreview(true);
                    toFilterSettings2.SetTempPath(appDataFolder);

                    toProcessor.AddFilter(toFilter2);
                }

                // Get Angle and if it isn't special add Filter
                if (iAngle != 0)
                {
                    HDX4MediaConverter2.IHDX4MediaConverterFilter toFilter3 = null;
                    toManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.epftPictureRotator, out toFilter3);

                    // Get the filters name and description
                    tsFilterName = null; tsFilterDescription = null; toFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toFilter3.GetDescription(out tsFilterName, out tsFilterDescription, out toFilterType);

                    // Create and Get the Settings Zones
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones toZones3 = null;
                    toFilter3.GetSettingsZones(out toZones3);

                    // Create and Get a default Settings Zone
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings toSettings3 = null;
                    toZones3.AddZone(0, 0, out toSettings3);

                    HDX4MediaConverter2.EBEProcessingFilterType toFilterID3 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;
                    toSettings3.GetID(out toFilterID3);


                    // Cast to the rotator filter settings interface
                    HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings toFilterSettings3 = (HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings)toSettings3;

                    if (iAngle == 90 || iAngle == -270)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot90Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    if (iAngle == -90 || iAngle == 270)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot270Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    if (iAngle == -180 || iAngle == 180)
                    {
                        toFilterSettings3.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.eprot180Degree, HDX4MediaConverter2.EBEPFRotationPlacingMode.eprotCenterCrop);
                    }

                    toProcessor.AddFilter(toFilter3);
                }

                theJob.AddVideoStream(0,
                    HDX4MediaConverter2.EBEStreamIDType.eitIndex,
                    HDX4MediaConverter2.EBEStreamEditingMode.esemCopyFromInput,
                    toProcessor);

                if (bPreviewPlayer)
                {
                    // langIndex is used as a stream handle, not an index. A negative value wraps
                    // in the uint cast, so -1 becomes 4294967295.
                    theJob.AddAudioStream((uint)langIndex,
                        HDX4MediaConverter2.EBEStreamIDType.eitHandle,
                        HDX4MediaConverter2.EBEStreamEditingMode.esemCopyFromInput,
                        null);
                }

                // A negative subpicIndex means no subpicture stream is added.
                if (subpicIndex >= 0)
                {
                    theJob.AddSubpictureStream((uint)subpicIndex,
                        HDX4MediaConverter2.EBEStreamIDType.eitHandle,
                        HDX4MediaConverter2.EBEStreamEditingMode.esemCopyFromInput,
                        null);
                }

                string sTargetLink = null;
                theJob.Get(out sTargetLink);
                oPlayer.Open(sTargetLink);
                bMediaLoaded = true;
                double playDuration = 0;
                oPlayer.GetPlayDuration(out playDuration);

                if (bPreviewPlayer)
                {
                    mainWindow.ucConvertVideo.playerSlider.Minimum = 0;
                    mainWindow.ucConvertVideo.playerSlider.Maximum = playDuration;
                    mainWindow.ucConvertVideo.playerSlider.Value = 0;

                    mainWindow.ucConvertVideo.cutSlider.Minimum = 0;
                    mainWindow.ucConvertVideo.cutSlider.Maximum = playDuration;
                    mainWindow.ucConvertVideo.cutSlider.LowerValue = 0;
                    mainWindow.ucConvertVideo.cutSlider.UpperValue = playDuration;

                    mainWindow.ucConvertVideo.txtCutTimeStart.Text = "";
                    mainWindow.ucConvertVideo.txtCutTimeStop.Text = "";
                }

                // Only a positive start seeks. Zero or a negative value leaves playback at the
                // beginning. The seek happens before the final Pause.
                if (start > 0)
                {
                    oPlayer.SetPlayPosition(start);
                }

                oPlayer.Pause();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Play, Stop and Pause go straight to oPlayer. If no player exists, the
        /// NullReferenceException is swallowed and nothing happens.
        /// </summary>
        public void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Play();
            }
            catch (Exception ex)
            {
            }
        }

        public void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Stop();
            }
            catch (Exception ex)
            {
            }
        }

        public void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPlayer.Pause();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// These are the only places that set PLAY or PAUSE, so ePlayState lags until the player
        /// raises its events.
        /// </summary>
        private void player_OnStart()
        {
            ePlayState = ePLAY_STATE.PLAY_STATE_PLAY;
        }

        private void player_OnPause()
        {
            ePlayState = ePLAY_STATE.PLAY_STATE_PAUSE;
        }

        private void btnFullscreen_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnPlayerCapture_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnVideoCut_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This does nothing until media is loaded. The output path is always written as JPEG,
        /// whatever its extension.
        /// </summary>
        public void PlayerCapture(string output)
        {
            if (bMediaLoaded == false)
            {
                return;
            }

            int lSize = -1;
            int lSamplesX = -1;
            int lSamplesY = -1;
            int lPitch = -1;
            int lBPS = -1;
            int lColorDepth = -1;

            try
            {
                // The player reports the snapshot byte size, width, height, pitch, bytes per
                // sample and colour depth.
                oPlayer.GetSnapshotInfo(out lSize, out lSamplesX, out lSamplesY, out lPitch, out lBPS, out lColorDepth);

                IntPtr memBuffer = IntPtr.Zero;
                PixelFormat aPixelFormat;

                // Depth 15 means RGB555 held in 16 bits, and 16 means RGB565. Any other depth
                // returns without writing a file.
                switch (lColorDepth)
                {
                    case 32: aPixelFormat = PixelFormat.Format32bppRgb; break;
                    case 24: aPixelFormat = PixelFormat.Format24bppRgb; break;
                    case 16: aPixelFormat = PixelFormat.Format16bppRgb565; break;
                    case 15: aPixelFormat = PixelFormat.Format16bppRgb555; break;
                    default:
                        return;
                }

                // a -bitmap object from size
                Bitmap bitmap = new Bitmap(lSamplesX, lSamplesY, aPixelFormat);

                // creating a rectangle from sizes and locking memory
                Rectangle rectangle = new Rectangle(0, 0, lSamplesX, lSamplesY);

                // The player writes straight into the bitmap's locked pixels. The stride passed on
                // is GDI+'s row size, rounded up to 4 bytes. For example, 721 pixels at 24 bpp
                // need 2163 bytes, so the stride is 2164.
                BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, bitmap.PixelFormat);
                memBuffer = bitmapData.Scan0;

                oPlayer.GetSnapshot(memBuffer.ToInt32(),
                                bitmapData.Width,
                                bitmapData.Height,
                                bitmapData.Stride);

                // The bitmap must be unlocked before Save, because GDI+ cannot save a bitmap whose
                // bits are still locked.
                bitmap.UnlockBits(bitmapData);

                string lsFilename = output;

                bitmap.Save(lsFilename, ImageFormat.Jpeg);
                bitmap.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hidden keeps the border's layout space, unlike Collapsed. The hosted PictureBox hides
        /// with it.
        /// </summary>
        public void HidePlayerWindow(bool bHide)
        {
            if (bHide == true)
            {
                borderPlayerVideoDisplay.Visibility = Visibility.Hidden;
            }
            else
            {
                borderPlayerVideoDisplay.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This returns 0.0 when there is no player or the call fails, which looks the same as the
        /// start of the video.
        /// </summary>
        public double GetCurrentPosistion()
        {
            double lBookMark = 0.0;
            try
            {
                oPlayer.GetPlayPosition(out lBookMark);
            }
            catch (Exception ex)
            {
            }
            return lBookMark;
        }

        public void SetCurrentPosistion(double pos)
        {
            try
            {
                oPlayer.SetPlayPosition(pos);
            }
            catch (Exception ex)
            {
            }
        }

        public ePLAY_STATE GetState()
        {
            return ePlayState;
        }

        public void ResizePlayerWindow()
        {
            try
            {
                if (bPreviewPlayer)
                {
                    // ActualWidth and ActualHeight are truncated to int. Outside the preview
                    // player the width is doubled, so a 320x240 border asks for 640x240.
                    oPlayer.SetWindowSize((int)borderPlayerVideoDisplay.ActualWidth, (int)borderPlayerVideoDisplay.ActualHeight);
                }
                else
                {
                    oPlayer.SetWindowSize((int)borderPlayerVideoDisplay.ActualWidth * 2, (int)borderPlayerVideoDisplay.ActualHeight);
                }
            }
            catch
            {
            }
        }

        public void PlayerSetVolume(int vol)
        {
            // Math.Log is the natural log. vol 100 gives 0, vol 50 gives about -6.93, and vol 0
            // gives negative infinity.
            double val = 10 * Math.Log(vol / 100.0);
            try
            {
                oPlayer.SetVolume(val);
            }
            catch
            {
            }
        }

        public double GetCurrentDuration()
        {
            double dDuration = 0.0;
            try
            {
                // Like GetCurrentPosistion, this returns 0.0 if there is no player or the call
                // fails.
                oPlayer.GetPlayDuration(out dDuration);
            }
            catch
            {
            }
            return dDuration;
        }

        public void PlayerMute(int mute)
        {
            if (mute != 0)
            {
                PlayerSetVolume(0);
            }
            else
            {
                PlayerSetVolume(100);
            }
        }

        public void SetAudioStream(int audioindex)
        {
            try
            {
                // The index is passed to the player unchecked. Errors, including a missing player,
                // are swallowed, so a bad index changes nothing.
                oPlayer.SelectAudioStream(audioindex);
            }
            catch
            {
            }
        }

        public void SetSubtitleStream(int subindex)
        {
            try
            {
                oPlayer.SelectSubpictureStream(subindex);
            }
            catch
            {
            }
        }
    }
}
