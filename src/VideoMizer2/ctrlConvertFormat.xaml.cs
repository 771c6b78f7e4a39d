/*
 * Drives a WPF panel for choosing an output format. It lists XML encoder profiles from disk, fills
 * the bitrate, resolution, framerate and audio controls from the selected profile, and writes the
 * user's choices back into an in-memory copy of that profile as XML text. InitControl must run
 * first: it finds the profile folder, loads both profile lists and then restores saved choices
 * from the current-user registry key that SaveSettings rewrites. Most change handlers do nothing
 * until bControlInitialized is set. After that they call SyncVideoProfile, which rebuilds the
 * dependent lists and picks entries according to the three-step quality slider.
 * SetXMLVideoProfile, SetXMLIn2OutProfile and SetPreviewProfile each fill g_sProfile and
 * g_sExtension for the caller to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using System.IO;

namespace VideoMizer2
{
    public partial class ctrlConvertFormat : UserControl
    {
        /// <summary>
        /// Main application window, taken from Application.Current at construction. It supplies the
        /// app title and registry key, and it exposes the menu parts and sibling controls that this
        /// panel reads or disables.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Stays false until InitControl starts, so selection and value events raised while XAML
        /// loads do not call SyncVideoProfile on half-built controls.
        /// </summary>
        private bool bControlInitialized = false;
        /// <summary>
        /// Profiles root, ending in a backslash; video profiles are read from its Video subfolder.
        /// </summary>
        private string stdProfilePath;
        /// <summary>
        /// Personal documents folder with a trailing backslash; it is the default target path and
        /// the starting folder of the folder browser.
        /// </summary>
        private string stdUserFolder;

        /// <summary>
        /// File extension read from the sFileExt defValue attribute of the profile built most
        /// recently by one of the three Set methods.
        /// </summary>
        public string g_sExtension;
        /// <summary>
        /// Full XML text of the most recently built profile. Each build first resets it to an empty
        /// string, so it stays empty if that build throws.
        /// </summary>
        public string g_sProfile;

        public ctrlConvertFormat()
        {
            InitializeComponent();
            
            // The as-cast gives null when the application's main window is not a MainWindow.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        public void InitControl()
        {
            // Because the flag is set before the loads, the selection changes made below already
            // run the handlers. Each restored profile or quality choice therefore rebuilds the
            // dependent lists before the next saved index is applied.
            bControlInitialized = true;

            // PROFILES
            if (System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Profiles\\") == false)
            {
                // The per-user profile folder is used when it exists; otherwise the machine-wide
                // common application data folder with the same subpath is used.
                stdProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                stdProfilePath = stdProfilePath + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Profiles\\";
            }
            else 
            {
                stdProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                stdProfilePath = stdProfilePath + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Profiles\\";
            }

            // If no profile folder is found the method stops here, leaving the lists, the default
            // path and the saved settings unloaded.
            if (System.IO.Directory.Exists(stdProfilePath) == false)
            {
                MessageBox.Show("ERROR: Profiles not found");
                return;
            }

            // USER FOLDER
            stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Remove(0, Length - 1) keeps only the last character, so this tests for a trailing
            // backslash and appends one when it is missing.
            if (stdUserFolder.Remove(0, stdUserFolder.Length - 1) == "\\")
            {
                stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else { stdUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\"; }
            // Default target folder; LoadSettings replaces it with the saved Path when one is
            // found.
            TextboxConvertPath.Text = stdUserFolder;
            
            // Profiles are loaded before LoadSettings so that the saved Profile and In2Out indices
            // refer to lists that are already filled.
            LoadVideoProfiles();
            LoadIn2OutProfiles();

            // Runs last so that saved indices override the defaults chosen while the lists were
            // filled.
            LoadSettings();
        }

        public void CloseControl()
        {

        }

        /// <summary>
        /// Restores the panel from the Format subkey under the application's registry key. Any
        /// failure drops to the catch, which writes the current control values as a fresh set of
        /// defaults. Examples are a missing key, where OpenSubKey returns null, or a missing value,
        /// where unboxing null to int throws.
        /// </summary>
        public void LoadSettings()
        {
            string stdRegKey = mainWindow.g_sAppRegKey + "\\Format";
            try
            {
                RegistryKey tmpKey = Registry.CurrentUser.OpenSubKey(stdRegKey);
                // Each value is cast straight to int, so a value stored as another type also
                // throws and sends control to the catch.
                int iAutoFormat = (int)tmpKey.GetValue("AutoFormat");

                this.checkAutoFormat.IsChecked = IntToBool(iAutoFormat);

                comboIn2Out.SelectedIndex = (int)tmpKey.GetValue("In2Out");
                // Order matters here. Setting Profile and the quality slider runs their handlers,
                // which rebuild the dependent lists, and the later lines then reapply the saved
                // indices over what SyncVideoProfile picked.
                comboProfile.SelectedIndex = (int)tmpKey.GetValue("Profile");
               
                convertQualitySlider.Value = (int)tmpKey.GetValue("ConvertQuality");

                // A new aspect ratio also calls SyncVideoProfile, which resets resolution,
                // framerate, audio and extra choices, so those saved values are applied only after
                // it.
                comboAspectRatio.SelectedIndex = (int)tmpKey.GetValue("AspectRatio");
                comboScreensize.SelectedIndex = (int)tmpKey.GetValue("Resolution");
                videorateSlider.Value = (int)tmpKey.GetValue("VideoBitrate");
                comboFramerate.SelectedIndex = (int)tmpKey.GetValue("Framerate");
                comboStretch.SelectedIndex = (int)tmpKey.GetValue("StretchMode");
                comboResizeMode.SelectedIndex = (int)tmpKey.GetValue("ResizeMode");

                // A channel change reselects the audio bitrate when that list has six entries, so
                // the saved AudioBitrate index is set after it.
                comboChannels.SelectedIndex = (int)tmpKey.GetValue("Channels");
                comboAudioBitrate.SelectedIndex = (int)tmpKey.GetValue("AudioBitrate");
                comboSamplerate.SelectedIndex = (int)tmpKey.GetValue("Samplerate");

                comboKeepFramerate.SelectedIndex = (int)tmpKey.GetValue("KeepFramerate");
                comboKeepResolution.SelectedIndex = (int)tmpKey.GetValue("KeepResolution");

                // The saved target folder replaces the default set in InitControl.
                TextboxConvertPath.Text = (string)tmpKey.GetValue("Path");
                tmpKey.Close();
            }
            catch
            {
                // CreateSubKey opens the key if it exists or creates it, so this path also
                // rewrites a key that has missing or mistyped values.
                RegistryKey tmpKey = Registry.CurrentUser.CreateSubKey(stdRegKey);
                tmpKey.SetValue("AutoFormat", BoolToInt((bool)this.checkAutoFormat.IsChecked), Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("Profile", comboProfile.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("In2Out", comboIn2Out.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

                tmpKey.SetValue("ConvertQuality", convertQualitySlider.Value, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("AspectRatio", comboAspectRatio.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("Resolution", comboScreensize.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("VideoBitrate", videorateSlider.Value, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("Framerate", comboFramerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("StretchMode", comboStretch.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("ResizeMode", comboResizeMode.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

                tmpKey.SetValue("Channels", comboChannels.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("AudioBitrate", comboAudioBitrate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("Samplerate", comboSamplerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

                tmpKey.SetValue("KeepFramerate", comboKeepFramerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
                tmpKey.SetValue("KeepResolution", comboKeepResolution.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

                // Path is written without a value kind, so the registry stores it as a string.
                tmpKey.SetValue("Path", TextboxConvertPath.Text);
                tmpKey.Close();
            }
        }

        /// <summary>
        /// Writes every setting that LoadSettings reads, under the same names, and creates the
        /// Format subkey if needed. It has no catch, so a registry error reaches the caller.
        /// </summary>
        public void SaveSettings()
        {
            string stdRegKey = mainWindow.g_sAppRegKey + "\\Format";
            RegistryKey tmpKey = Registry.CurrentUser.CreateSubKey(stdRegKey);
            tmpKey.SetValue("AutoFormat", BoolToInt((bool)this.checkAutoFormat.IsChecked), Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("Profile", comboProfile.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("In2Out", comboIn2Out.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

            tmpKey.SetValue("ConvertQuality", convertQualitySlider.Value, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("AspectRatio", comboAspectRatio.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("Resolution", comboScreensize.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("VideoBitrate", videorateSlider.Value, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("Framerate", comboFramerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("StretchMode", comboStretch.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("ResizeMode", comboResizeMode.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

            tmpKey.SetValue("Channels", comboChannels.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("AudioBitrate", comboAudioBitrate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("Samplerate", comboSamplerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

            tmpKey.SetValue("KeepFramerate", comboKeepFramerate.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);
            tmpKey.SetValue("KeepResolution", comboKeepResolution.SelectedIndex, Microsoft.Win32.RegistryValueKind.DWord);

            tmpKey.SetValue("Path", TextboxConvertPath.Text);
            tmpKey.Close();
        }

        /// <summary>
        /// Rebuilds the dependent controls from the profile file selected in comboProfile, then
        /// picks values by the quality slider: 0 takes the lowest entry, 1 the middle and 2 the
        /// highest. It ends by resetting the extra options, so any manual edits to these controls
        /// are lost on each call.
        /// </summary>
        void SyncVideoProfile()
        {
            // An empty profile list ends here. Each item's Tag holds the full file path set by
            // LoadVideoProfiles.
            if (comboProfile.Items.Count <= 0) { return; }

            string sProfile = null;
            sProfile = (string)(comboProfile.Items[comboProfile.SelectedIndex] as ComboBoxItem).Tag;
            if (sProfile == null) { return; }

            XmlDocument xmlCurProfile = new XmlDocument();
            xmlCurProfile.Load(sProfile);
            XmlElement xmlCurDocRoot = xmlCurProfile.DocumentElement;
            XmlNode xmlCurNode = null;

            // SLIDER
            xmlCurNode = xmlCurDocRoot.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
            // Only the first encoder under vEncoders is read; its iBitrate minValue and maxValue
            // bound the slider.
            xmlCurNode = xmlCurNode.FirstChild;
            int iMaxValue = Convert.ToInt32(xmlCurNode.SelectSingleNode("iBitrate/@maxValue").Value, 10);
            int iMinValue = Convert.ToInt32(xmlCurNode.SelectSingleNode("iBitrate/@minValue").Value, 10);
            // Equal bounds mean only one bitrate is allowed, so the slider is pinned to it
            // whatever the quality.
            if (iMaxValue == iMinValue)
            {
                // Constant Videorate
                videorateSlider.Minimum = iMinValue;
                videorateSlider.Maximum = iMaxValue;
                
                videorateSlider.Value = iMaxValue;
            }
            else
            {
                // Midpoint uses integer division. For example, min 500 and max 1500 give 1000, and
                // min 500 and max 1501 give 500 + 500 = 1000.
                int iMidBitrate = iMinValue + ((iMaxValue - iMinValue) / 2);
                videorateSlider.Minimum = iMinValue;
                videorateSlider.Maximum = iMaxValue;
                
                // Any other slider value leaves Value as WPF coerces it into the new range.
                if ((int)convertQualitySlider.Value == 0) { videorateSlider.Value = iMinValue; }
                else if ((int)convertQualitySlider.Value == 1) { videorateSlider.Value = iMidBitrate; }
                else if ((int)convertQualitySlider.Value == 2) { videorateSlider.Value = iMaxValue; }
            }

            // RESOLUTION
            xmlCurNode = xmlCurDocRoot.SelectSingleNode("m_CmDevice/vDeviceScreenSizes");
            // A profile may list sizes per aspect ratio. When both ratio-specific lists are
            // absent, the general vDeviceScreenSizes list is used and the ratio choice is hidden.
            XmlNode xmlCurNode4_3 = xmlCurDocRoot.SelectSingleNode("m_CmDevice/vDeviceScreenSizes4_3");
            XmlNode xmlCurNode16_9 = xmlCurDocRoot.SelectSingleNode("m_CmDevice/vDeviceScreenSizes16_9");

            if (xmlCurNode4_3 == null && xmlCurNode16_9 == null)
            {
                stackAspectRatio.Visibility = Visibility.Collapsed;   
            }
            else
            {
                stackAspectRatio.Visibility = Visibility.Visible;

                // If one ratio list is missing, its item is hidden and the other item is selected,
                // so the choice below points at a list that exists.
                if (xmlCurNode4_3 == null)
                {
                    cbItem4_3.Visibility = Visibility.Collapsed;
                    cbItem16_9.IsSelected = true;
                }
                else { cbItem4_3.Visibility = Visibility.Visible; }

                if (xmlCurNode16_9 == null)
                {
                    cbItem16_9.Visibility = Visibility.Collapsed;
                    cbItem4_3.IsSelected = true;
                }
                else { cbItem16_9.Visibility = Visibility.Visible; }

                // 4:3 is used whenever the 16:9 item is not selected.
                if (cbItem16_9.IsSelected == true)
                {
                    xmlCurNode = xmlCurNode16_9;
                }
                else { xmlCurNode = xmlCurNode4_3; }

            }

            // Each child's sName attribute becomes one entry; SetXMLVideoProfile later parses the
            // chosen text back into width and height.
            int iResCount = xmlCurNode.ChildNodes.Count;
            comboScreensize.Items.Clear();
            string[] stStr = new string[iResCount];
            for (int i = 0; i < iResCount; i++)
            {
                string stValue = xmlCurNode.ChildNodes[i].SelectSingleNode("@sName").Value;

                stStr[i] = stValue;
                comboScreensize.Items.Add(stStr[i]);
            }
            // EXSTRA: Resolution SelectedIndex
            comboScreensize.SelectedIndex = 0;

            // Middle index by integer division: 5 sizes give 2 and 4 sizes give 1.
            int iMid = ((comboScreensize.Items.Count - 1) / 2);
            if ((int)convertQualitySlider.Value == 0) { comboScreensize.SelectedIndex = 0; }
            else if ((int)convertQualitySlider.Value == 1) { comboScreensize.SelectedIndex = iMid; }
            else if ((int)convertQualitySlider.Value == 2) { comboScreensize.SelectedIndex = comboScreensize.Items.Count - 1; }


            // FRAMERATE
            string stValues = xmlCurDocRoot.SelectSingleNode("m_CmDevice/vDeviceFrameRate/@vlValues").Value;
            comboFramerate.Items.Clear();
            // The pattern takes runs that start with a word character and stop at a semicolon. For
            // example, 25000;29970 yields 25000 and 29970, which become 25 and 29.97 after
            // dividing by 1000.
            MatchCollection collFR = Regex.Matches(stValues, "(\\w)([^;]*)");
            double[] osFRvalues = new double[collFR.Count];
            for (int i = 0; i < collFR.Count; i++)
            {
                // A non-numeric entry makes Convert throw here, which aborts the rest of the
                // rebuild.
                int iFramerate = Convert.ToInt32(collFR[i].Value, 10);
                double dFramerate = iFramerate / 1000.0;

                osFRvalues[i] = dFramerate;
                comboFramerate.Items.Add(osFRvalues[i]);
            }
            // EXSTRA: Framerate SelectedIndex
            comboFramerate.SelectedIndex = 0;
            // Same low, middle and high selection rule as for the resolution list.
            int iMidFramerate = ((comboFramerate.Items.Count - 1) / 2);
            if ((int)convertQualitySlider.Value == 0) { comboFramerate.SelectedIndex = 0; }
            else if ((int)convertQualitySlider.Value == 1) { comboFramerate.SelectedIndex = iMidFramerate; }
            else if ((int)convertQualitySlider.Value == 2) { comboFramerate.SelectedIndex = comboFramerate.Items.Count - 1; }


            // AUDIOBITRATE
            xmlCurNode = xmlCurDocRoot.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            xmlCurNode = xmlCurNode.FirstChild;

            comboAudioBitrate.Items.Clear();
            string stAudioBitrate = null;
            // A profile without vBitrate values makes SelectSingleNode return null, so the .Value
            // access throws. The catch turns that into a disabled, empty bitrate list.
            try { 
                stAudioBitrate = xmlCurNode.SelectSingleNode("vBitrate/@vlValues").Value;
                this.comboAudioBitrate.IsEnabled = true;
            } 
            catch { 
                this.comboAudioBitrate.IsEnabled = false; }

            if (stAudioBitrate != null)
            {
                MatchCollection collABR = Regex.Matches(stAudioBitrate, "(\\w)([^;]*)");
                int[] osARBvalues = new int[collABR.Count];
                for (int i = 0; i < collABR.Count; i++)
                {
                    string stABR = collABR[i].Value;

                    osARBvalues[i] = Convert.ToInt32(stABR, 10);
                    // Entries are wrapped in ComboBoxItem so that comboChannels_SelectionChanged
                    // can hide individual bitrates.
                    comboAudioBitrate.Items.Add(new ComboBoxItem { Content = osARBvalues[i] });
                }

                comboAudioBitrate.SelectedIndex = 0;
                int iMidAudioBitrate = (((comboAudioBitrate.Items.Count) - 1) / 2);
                if ((int)convertQualitySlider.Value == 0) { comboAudioBitrate.SelectedIndex = 0; }
                else if ((int)convertQualitySlider.Value == 1) { comboAudioBitrate.SelectedIndex = iMidAudioBitrate; }
                else if ((int)convertQualitySlider.Value == 2) { comboAudioBitrate.SelectedIndex = comboAudioBitrate.Items.Count - 1; }
            }

            // AUDIOSAMPLERATE
            comboSamplerate.Items.Clear();
            // The first audio encoder is looked up again; the attribute name vSampletrate matches
            // the spelling used in SetXMLVideoProfile.
            xmlCurNode = xmlCurDocRoot.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            xmlCurNode = xmlCurNode.FirstChild;

            string stAudioSampleRate = null;
            try { stAudioSampleRate = xmlCurNode.SelectSingleNode("vSampletrate/@vlValues").Value; }
            catch { }

            // Without sample rates the list is disabled; it was cleared above, so it stays empty.
            if (stAudioSampleRate == null) {
                this.comboSamplerate.IsEnabled = false;
            }
            else
            {
                MatchCollection collASR = Regex.Matches(stAudioSampleRate, "(\\w)([^;]*)");
                comboSamplerate.Items.Clear();
                comboSamplerate.IsEnabled = true;
                for (int i = 0; i < collASR.Count; i++)
                {
                    string stASR = collASR[i].Value;
                    comboSamplerate.Items.Add(stASR);
                    // Selecting each item in turn leaves the last listed rate selected, whatever
                    // the quality slider says.
                    comboSamplerate.SelectedIndex = i;
                }
            }

            // AUDIOSTEREO
            xmlCurNode = xmlCurDocRoot.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            xmlCurNode = xmlCurNode.FirstChild;
            string stAudioStereo = null;               
            try { stAudioStereo = xmlCurNode.SelectSingleNode("eStereoMode/@dwUserChoice").Value; }
            catch { }
            
            // Without a stereo mode attribute, the channel list is fixed at its first entry and
            // disabled.
            if (stAudioStereo == null) {
                comboChannels.SelectedIndex = 0;
                comboChannels.IsEnabled = false;
            }
            else {
                comboChannels.IsEnabled = true;

                // Each branch first sets the other index and then the target, so SelectionChanged
                // fires for the target even if it was already selected. With six bitrates,
                // comboChannels_SelectionChanged then overrides the quality-based bitrate choice.
                // A value of 3 ends on index 0, matching SetXMLVideoProfile, which writes 3 for
                // index 0.
                if (stAudioStereo != "3") {
                    comboChannels.SelectedIndex = 0;
                    comboChannels.SelectedIndex = 1;
                }
                else {
                    comboChannels.SelectedIndex = 1;
                    comboChannels.SelectedIndex = 0;
                }
            }

            // EXTRAS
            comboResizeMode.SelectedIndex = 0;
            comboStretch.SelectedIndex = 1;

            comboKeepResolution.SelectedIndex = 1;
            comboKeepFramerate.SelectedIndex = 1;

            comboSplitSize.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills comboProfile from every .xml file in the Video profile folder, showing each root
        /// sName and keeping the full path in Tag. The last file whose m_dwDefaultProfile is 1 is
        /// selected, or the first file when none is. A file lacking either attribute throws.
        /// </summary>
        void LoadVideoProfiles()
        {
            comboProfile.Items.Clear();
            
            string stPath = stdProfilePath + "Video\\";
            int i = 0;
            int iDefIndex = 0;

            DirectoryInfo oInfo = new DirectoryInfo(stPath);
            foreach (FileInfo f in oInfo.GetFiles("*.xml"))
            {
                string stCurProfile = stPath + f.Name;

                XmlDocument xmlCurProfile = new XmlDocument();
                xmlCurProfile.Load(stCurProfile);
                XmlElement xmlCurDocRoot = xmlCurProfile.DocumentElement;

                string stName = xmlCurDocRoot.SelectSingleNode("@sName").Value;
                string stDefault = xmlCurDocRoot.SelectSingleNode("@m_dwDefaultProfile").Value;
                // i counts the files added so far, so iDefIndex matches that item's position in
                // the list.
                if (stDefault == "1") { iDefIndex = i; }

                i++;

                ComboBoxItem cbProfile = new ComboBoxItem();
                cbProfile.Content = stName;
                cbProfile.Tag = stCurProfile;
                comboProfile.Items.Add(cbProfile);
            }

            // With bControlInitialized already set, these two assignments can run their handlers,
            // which call SyncVideoProfile. The explicit call below ensures a sync happens even
            // when neither value changes.
            comboProfile.SelectedIndex = iDefIndex;
            convertQualitySlider.Value = 1;
            SyncVideoProfile();
        }

        // Erstellt XML-Profil für Eingabe
        public void SetXMLVideoProfile()
        {
            // Reloads the selected video profile file and writes the current bitrate, size,
            // framerate, audio and extra choices into its attributes. The result is stored as XML
            // text in g_sProfile, with the extension in g_sExtension. Several required nodes are
            // read without null checks, so a profile lacking them throws and leaves g_sProfile
            // empty.
            this.g_sProfile = "";

            XmlDocument xmlENProfile = new XmlDocument();
            string stCurProfile = (string)(comboProfile.Items[comboProfile.SelectedIndex] as ComboBoxItem).Tag;
            xmlENProfile.Load(stCurProfile);
            XmlElement xmlENProfileRoot = xmlENProfile.DocumentElement;

            // BITRATE
            XmlNode xmlCurNode = xmlENProfileRoot.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
            xmlCurNode = xmlCurNode.FirstChild;

            int fibitrate = (int)videorateSlider.Value;
            // The slider value is truncated to an integer before it is written.
            xmlCurNode.SelectSingleNode("iBitrate/@value").Value = fibitrate.ToString();

            // RESIZE
            string sResolution = comboScreensize.Text;
            // The size text is split at spaces: the part before the first space is the width and
            // the part after the last space is the height, so 640 x 480 gives 640 and 480. Text
            // without a space throws, because IndexOf returns -1.
            int sResWidth = Convert.ToInt32(sResolution.Remove(sResolution.IndexOf(" ")), 10);
            int sResHeight = Convert.ToInt32(sResolution.Remove(0, sResolution.LastIndexOf(" ")+1), 10);
            // The resize attributes are on the same first video encoder node as the bitrate.
            xmlCurNode.SelectSingleNode("iResize_height/@value").Value = sResHeight.ToString();
            xmlCurNode.SelectSingleNode("iResize_width/@value").Value = sResWidth.ToString();

            // FRAMERATE
            XmlNode xmlCurNodeFramerate = xmlENProfileRoot.SelectSingleNode("m_CmFile/dFrameRate/@value");
            string stFramerate = comboFramerate.Text;
            // Commas become dots, so a framerate shown as 29,97 under a decimal-comma culture is
            // stored as 29.97.
            xmlCurNodeFramerate.Value = stFramerate.Replace(",", ".");

            // AUDIOBITRATE und CHANNELS
            const int MONO_MARKER = 0x00000000;
            // These values go to eStereoMode dwUserChoice; SyncVideoProfile reads 3 back as
            // channel index 0.
            const int STEREO_MARKER = 0x00000003;

            xmlCurNode = xmlENProfileRoot.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            xmlCurNode = xmlCurNode.FirstChild;

            XmlNode xmlCurNodeSync = null;
            // The try guards the lookup; a missing attribute gives null, which skips the channel
            // write below.
            try { xmlCurNodeSync = xmlCurNode.SelectSingleNode("eStereoMode/@dwUserChoice"); }
            catch { }
            
            if (xmlCurNodeSync != null )
            {
                // Channels are written only when there are exactly six bitrates, the same case in
                // which comboChannels_SelectionChanged splits that list into halves; otherwise the
                // profile's own stereo choice stays.
                if (comboAudioBitrate.Items.Count == 6)
                {
                    if (comboChannels.SelectedIndex == 0)
                    {
                        xmlCurNodeSync.Value = STEREO_MARKER.ToString();
                    }
                    else { xmlCurNodeSync.Value = MONO_MARKER.ToString(); }
                }
            }

            // Sample rate and bitrate are written as indices into the profile's own vlValues
            // lists, not as rates. The catch ignores a missing sample rate node.
            try { xmlCurNode.SelectSingleNode("vSampletrate/@lUserChoice").Value = comboSamplerate.SelectedIndex.ToString(); }
            catch { }
            
            // The bitrate index is written only when the profile lists bitrates, which is the same
            // case in which SyncVideoProfile enabled that list.
            if (xmlCurNode.SelectSingleNode("vBitrate/@vlValues") != null)
            {
                xmlCurNode.SelectSingleNode("vBitrate/@lUserChoice").Value = comboAudioBitrate.SelectedIndex.ToString();
            }

            // Image Enhancement
            // eImageEnhanceMode
            XmlNode xmlNodeEnhance = xmlENProfileRoot.SelectSingleNode("m_CmFile/eImageEnhanceMode/@dwUserChoice");
            if (xmlNodeEnhance != null)
            {
                // Combo indices are zero-based but these choices are written one-based, so index 0
                // becomes 1.
                int iResizeMode = 1 + comboResizeMode.SelectedIndex;
                xmlNodeEnhance.Value = iResizeMode.ToString();
            }

            // eResizeMode
            XmlNode xmlNodeStretch = xmlENProfileRoot.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (xmlNodeStretch != null)
            {
                int iStretch = 1 + comboStretch.SelectedIndex;
                xmlNodeStretch.Value = iStretch.ToString();
            }

            // This reads the same eResizeMode attribute as above, so a keep-resolution index of 0
            // overwrites the stretch choice with 0.
            XmlNode xmlNodeResSetting = xmlENProfileRoot.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (xmlNodeResSetting != null)
            {
                if (comboKeepResolution.SelectedIndex == 0)
                {
                    xmlNodeResSetting.Value = "0";
                }
            }

            XmlNode xmlNodeFramerateSetting = xmlENProfileRoot.SelectSingleNode("m_CmFile/bChangeFrameRate/@value");
            if (xmlNodeFramerateSetting != null)
            {
                // Index 0 writes 0; any other index writes 1.
                if (comboKeepFramerate.SelectedIndex == 0)
                {
                    xmlNodeFramerateSetting.Value = "0";
                }
                else 
                {
                    xmlNodeFramerateSetting.Value = "1";
                }
            }

            // Split Size
            if (comboSplitSize.SelectedIndex != 0)
            {
                // The chosen size is scaled by 0.7 and truncated, so 700 becomes 490. Split index
                // 0 leaves the profile's splitting settings untouched.
                int iSize = (int)(Convert.ToInt32(comboSplitSize.Text, 10) * 0.7);
                XmlNode xmlNodeSplitSize = xmlENProfileRoot.SelectSingleNode("m_CmFile/llSplittingSize/@value");
                if (xmlNodeSplitSize != null)
                {
                    xmlNodeSplitSize.Value = iSize.ToString();
                }

                // hrChangeable is set to 1 alongside the size when that attribute exists.
                XmlNode xmlNodeSplitSizeChange = xmlENProfileRoot.SelectSingleNode("m_CmFile/llSplittingSize/@hrChangeable");
                if (xmlNodeSplitSizeChange != null)
                {
                    xmlNodeSplitSizeChange.Value = "1";
                }
                
            }

            // During pass 1 as reported by the progress control, the analysis-pass flag is
            // switched on when the profile has one.
            if (mainWindow.ucConvertProgress.iCurrentPass == 1)
            {
                XmlNode xmlAnalysisPass1 = xmlENProfileRoot.SelectSingleNode("m_CmFile/m_CmVideo/bAnalysisPass/@value");
                if (xmlAnalysisPass1 != null)
                {
                    xmlAnalysisPass1.Value = "1";
                }
            }

            // sFileExt defValue is required; a profile without it throws before g_sProfile is set.
            string stExtension = null;

            // EXTENSION
            stExtension = xmlENProfileRoot.SelectSingleNode("m_CmFile/sFileExt/@defValue").Value;

            // InnerXml serializes the edited in-memory document; the profile file on disk is not
            // written.
            this.g_sProfile = xmlENProfile.InnerXml;
            this.g_sExtension = stExtension;
        }

        /// <summary>
        /// Fills comboIn2Out from the .xml files in the In2Out folder beside the executable. It
        /// uses the same name, default and Tag rules as LoadVideoProfiles but triggers no sync of
        /// other controls.
        /// </summary>
        void LoadIn2OutProfiles()
        {
            comboIn2Out.Items.Clear();

            string stPath = AppDomain.CurrentDomain.BaseDirectory + "In2Out\\";
            int i = 0;
            int iDefIndex = 0;

            DirectoryInfo oInfo = new DirectoryInfo(stPath);
            foreach (FileInfo f in oInfo.GetFiles("*.xml"))
            {
                string stCurProfile = stPath + f.Name;

                XmlDocument xmlCurProfile = new XmlDocument();
                xmlCurProfile.Load(stCurProfile);
                XmlElement xmlCurDocRoot = xmlCurProfile.DocumentElement;

                string stName = xmlCurDocRoot.SelectSingleNode("@sName").Value;
                string stDefault = xmlCurDocRoot.SelectSingleNode("@m_dwDefaultProfile").Value;
                if (stDefault == "1") { iDefIndex = i; }

                i++;

                ComboBoxItem cbProfile = new ComboBoxItem();
                cbProfile.Content = stName;
                cbProfile.Tag = stCurProfile;
                comboIn2Out.Items.Add(cbProfile);
            }

            comboIn2Out.SelectedIndex = iDefIndex;
        }

        // Erstellt XML-Profil für Eingabe
        public void SetXMLIn2OutProfile()
        {
            // Builds the profile from the selected In2Out file without applying any panel choices.
            // Only the pass-1 analysis flag and the extension are handled, as in
            // SetXMLVideoProfile.
            this.g_sProfile = "";

            XmlDocument xmlIn2OutProfile = new XmlDocument();
            string stCurProfile = (string)(comboIn2Out.Items[comboIn2Out.SelectedIndex] as ComboBoxItem).Tag;
            xmlIn2OutProfile.Load(stCurProfile);
            XmlElement xmlIn2OutProfileRoot = xmlIn2OutProfile.DocumentElement;

            if (mainWindow.ucConvertProgress.iCurrentPass == 1)
            {
                XmlNode xmlAnalysisPass1 = xmlIn2OutProfileRoot.SelectSingleNode("m_CmFile/m_CmVideo/bAnalysisPass/@value");
                if (xmlAnalysisPass1 != null)
                {
                    xmlAnalysisPass1.Value = "1";
                }
            }

            string stExtension = null;
            stExtension = xmlIn2OutProfileRoot.SelectSingleNode("m_CmFile/sFileExt/@defValue").Value;

            this.g_sProfile = xmlIn2OutProfile.InnerXml;
            this.g_sExtension = stExtension;
        }

        public void SetPreviewProfile()
        {
            // Builds the profile from the file path held by the settings control. This method
            // turns on the analysis-pass flag whenever the profile has one, whatever the current
            // pass.
            this.g_sProfile = "";

            XmlDocument xmlPreviewProfile = new XmlDocument();

            string stCurProfile = mainWindow.ucSettings.sPreviewProfileLink;
            xmlPreviewProfile.Load(stCurProfile);
            XmlElement xmlIn2OutProfileRoot = xmlPreviewProfile.DocumentElement;

            XmlNode xmlAnalysisPass1 = xmlIn2OutProfileRoot.SelectSingleNode("m_CmFile/m_CmVideo/bAnalysisPass/@value");
            if (xmlAnalysisPass1 != null)
            {
                xmlAnalysisPass1.Value = "1";
            }
           
            string stExtension = null;
            // As in the other builders, a missing sFileExt node throws and g_sProfile stays empty.
            stExtension = xmlIn2OutProfileRoot.SelectSingleNode("m_CmFile/sFileExt/@defValue").Value;

            this.g_sProfile = xmlPreviewProfile.InnerXml;
            this.g_sExtension = stExtension;
        }

        private void checkAutoFormat_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the automatic-format area, hides the profile choices and reset button, and
            // turns the advanced toggle off and locks it; the empty catch ignores any exception
            // from these updates.
            if (bControlInitialized == false) { return; }
            
            try 
            {
                stackAutoFormat.Visibility = Visibility.Visible;

                stackProfile.Visibility = Visibility.Collapsed;
                mainWindow.btnFormatSave.IsEnabled = true;
                btnReset.Visibility = Visibility.Collapsed;
                toggleAdvanced.IsChecked = false;
                toggleAdvanced.IsEnabled = false; 
            }
            catch { }
        }

        private void checkAutoFormat_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reverses the checked handler, showing the profile choices and forcing the advanced
            // toggle on. Both handlers enable the main window's save button.
            if (bControlInitialized == false) { return; }
            
            try
            {
                stackAutoFormat.Visibility = Visibility.Collapsed;

                stackProfile.Visibility = Visibility.Visible;
                mainWindow.btnFormatSave.IsEnabled = true;
                btnReset.Visibility = Visibility.Visible;
                toggleAdvanced.IsChecked = true;
                toggleAdvanced.IsEnabled = true;
            }
            catch { }
        }

        private void comboProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bControlInitialized == false) { return; }
            // Any profile change rebuilds every dependent control and discards manual edits.
            SyncVideoProfile();
        }

        private void convertQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bControlInitialized == false) { return; }
            // Moving the quality slider reselects the low, middle or high entry in each rebuilt
            // list.
            SyncVideoProfile();
        }

        private void comboChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bControlInitialized == false) { return; }
            if (comboAudioBitrate.IsEnabled == false) { return; }
            // Only a profile with exactly six audio bitrates is reshaped. Index 1 shows entries 3
            // to 5 and selects 4; any other index shows entries 0 to 2 and selects 1.
            if (comboAudioBitrate.Items.Count != 6) { return; }

            if (comboChannels.SelectedIndex == 1)
            {
                (this.comboAudioBitrate.Items[0] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (this.comboAudioBitrate.Items[1] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (this.comboAudioBitrate.Items[2] as ComboBoxItem).Visibility = Visibility.Collapsed;
                
                (this.comboAudioBitrate.Items[3] as ComboBoxItem).Visibility = Visibility.Visible;
                (this.comboAudioBitrate.Items[4] as ComboBoxItem).Visibility = Visibility.Visible;
                (this.comboAudioBitrate.Items[5] as ComboBoxItem).Visibility = Visibility.Visible;

                comboAudioBitrate.SelectedIndex = 4;
            }
            else
            {
                (this.comboAudioBitrate.Items[0] as ComboBoxItem).Visibility = Visibility.Visible;
                (this.comboAudioBitrate.Items[1] as ComboBoxItem).Visibility = Visibility.Visible;
                (this.comboAudioBitrate.Items[2] as ComboBoxItem).Visibility = Visibility.Visible;

                (this.comboAudioBitrate.Items[3] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (this.comboAudioBitrate.Items[4] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (this.comboAudioBitrate.Items[5] as ComboBoxItem).Visibility = Visibility.Collapsed;

                comboAudioBitrate.SelectedIndex = 1;
            }
        }

        private void comboKeepResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bControlInitialized == false) { return; }
            
            // Index 0 disables the size, resize and stretch controls, but SetXMLVideoProfile still
            // reads their values. Indices other than 0 and 1 leave the enabled states unchanged.
            if (comboKeepResolution.SelectedIndex == 0) //Disabled
            {
                comboScreensize.IsEnabled = false;

                comboResizeMode.IsEnabled = false;
                comboStretch.IsEnabled = false;

            }
            else if (comboKeepResolution.SelectedIndex == 1) //Enabled
            {
                comboScreensize.IsEnabled = true;
                comboResizeMode.IsEnabled = true;
                comboStretch.IsEnabled = true;
            }
        }

        private void comboKeepFramerate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bControlInitialized == false) { return; }
            
            // Only the framerate combo's enabled state changes here; SetXMLVideoProfile reads
            // comboKeepFramerate itself to set bChangeFrameRate.
            if (comboKeepFramerate.SelectedIndex == 0) //Disabled
            {
                comboFramerate.IsEnabled = false;
            }
            else if (comboKeepFramerate.SelectedIndex == 1) //Enabled
            {
                comboFramerate.IsEnabled = true;
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Resyncs from the selected profile, which restores the quality-based choices and the
            // extra defaults.
            SyncVideoProfile();
        }

        private void btnTargetPath_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms dialog. It opens at the documents folder, not at the path
            // currently in the textbox.
            System.Windows.Forms.FolderBrowserDialog getPath = new System.Windows.Forms.FolderBrowserDialog();
            getPath.SelectedPath = stdUserFolder;

            if (getPath.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string stCurPath = getPath.SelectedPath;
                // Appends a backslash when it is missing, giving the chosen folder the same
                // trailing-backslash form as the default path.
                if (stCurPath.Remove(0, stCurPath.Length - 1) != "\\")
                {
                    stCurPath = stCurPath + @"\";
                }
                TextboxConvertPath.Text = stCurPath;
            }
        }

        private bool IntToBool(int i)
        {
            // Any nonzero registry value counts as checked.
            if (i == 0) return false;
            return true;
        }

        private int BoolToInt(bool b)
        {
            if (b == false) return 0;
            return 1;
        }


        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While the panel is visible, the main menu and menu buttons are disabled and a
            // covering grid is shown; hiding the panel restores them.
            if (IsVisible == true)
            {
                mainWindow.MainMenu.IsEnabled = false;
                mainWindow.stackMenuButtons.IsEnabled = false;

                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Visible;

                // FindResource throws if the storyboard resource cannot be found; Begin runs it
                // against this control.
                var fadeIn = this.FindResource("StoryboardSidebarIn") as System.Windows.Media.Animation.Storyboard;
                fadeIn.Begin(this);
            }
            else
            {
                mainWindow.MainMenu.IsEnabled = true;
                mainWindow.stackMenuButtons.IsEnabled = true;

                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void comboAspectRatio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bControlInitialized == false) { return; }
            // A new aspect ratio switches which size list fills the resolution box, and the other
            // lists are rebuilt too.
            SyncVideoProfile();
        }
    }
}
