/*
 * Loads the effect defaults from the per-user registry, builds the output summary line, and fills
 * the video file list from file dialogs, folders, Blu-ray folders, DVD sources, given path lists
 * and drag-and-drop. Each file source fills sInputFileArray, resets the loader flags and index,
 * and calls LoadItems. LoadItems starts one bgItemLoader run per file, and the completion handler
 * adds the finished item and calls LoadItems again for the next index. CreateVideoFileItem copies
 * the current optimize, stabilize and rotate holder values into each item, so items get whatever
 * effect settings are current when they are analyzed. The rest handles the file list: playing an
 * item, showing the selected item's details, check marks, removal, sorting and dragging, with the
 * list box commands reusing the list view handlers or the same helpers.
 */
using System;
using System.IO;
using System.Xml;
using System.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Interop;

using VideoExplorer;
using System.Diagnostics;

namespace VideoMizer2
{
    /// <summary>
    /// Interaction logic for ctrlConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl
    {
        // SETTINGS
        #region SETTINGS
		public void LoadSettings()
		{
			// Settings live under the application's key plus "\Effects" in HKEY_CURRENT_USER.
			string subkey = mainWindow.g_sAppRegKey + "\\Effects";

			// Read settings from registry
			try
			{
				// OpenSubKey returns null when the key is missing, and GetValue returns null for a
				// missing value, so the first call or the (int) cast then throws and control moves
				// to the catch block. Values read before the failing one stay applied to their
				// controls.
				RegistryKey rkey = Registry.CurrentUser.OpenSubKey(subkey);

				// Optimize settings
				int optimize = (int)rkey.GetValue("Optimize");
				// Each value is a DWORD flag converted by IntToBool, so any nonzero value checks
				// the box.
				checkOptimizeVideo.IsChecked = IntToBool(optimize);

				int autooptimize = (int)rkey.GetValue("AutoOptimize");
				checkAutoOptimize.IsChecked = IntToBool(autooptimize);

				enhanceQualitySlider.Value = (int)rkey.GetValue("OptimizeQuality");

				int autocolor = (int)rkey.GetValue("AutoColor");
				checkAutoColor.IsChecked = IntToBool(autocolor);

				int hdr = (int)rkey.GetValue("HDR");
				checkHDR.IsChecked = IntToBool(hdr);

				// The UserDef fields keep the user's saved choices apart from the current ("set
				// on") values that the RefreshCur calls at the end produce.
				holderOptimize.bUseOptimizeUserDef = (bool)checkOptimizeVideo.IsChecked;
				holderOptimize.bAutoOptimizeUserDef = (bool)checkAutoOptimize.IsChecked;
				holderOptimize.iOptimizeValueUserDef = (int)enhanceQualitySlider.Value;
				holderOptimize.bAutoColorUserDef = (bool)checkAutoColor.IsChecked;
				holderOptimize.bHDRUserDef = (bool)checkHDR.IsChecked;

				// Stabilize settings
				int stabilize = (int)rkey.GetValue("Stabilize");
				checkStabilizeVideo.IsChecked = IntToBool(stabilize);

				int autostabilize = (int)rkey.GetValue("AutoStabilize");
				checkAutoStabilize.IsChecked = IntToBool(autostabilize);

				radioStabFull.IsChecked = IntToBool((int)rkey.GetValue("Full"));
				radioStabRotation.IsChecked = IntToBool((int)rkey.GetValue("Rotation"));
				radioStabTranslation.IsChecked = IntToBool((int)rkey.GetValue("Translation"));

				stabilizeQualitySlider.Value = (int)rkey.GetValue("StabilizeQuality");

				int stabresize = (int)rkey.GetValue("StabilizeResize");
				checkStabilizeResize.IsChecked = IntToBool(stabresize);

				// Write Stabilize settings in UserDef holder
				holderStabilize.bUseStabilizeUserDef = (bool)checkStabilizeVideo.IsChecked;
				holderStabilize.bAutoStabilizeUserDef = (bool)checkAutoStabilize.IsChecked;
				// The three radio tests run in order, so if several radios are checked the last
				// match wins: Rotation (2) beats Translation (1), which beats Full (0). If none is
				// checked, the mode keeps its previous value. These numbers match the
				// StabilizeMode tests in CreateVideoFileItem.
				if (radioStabFull.IsChecked == true)
				{ holderStabilize.iStabilizeModeUserDef = 0; }
				if (radioStabTranslation.IsChecked == true)
				{ holderStabilize.iStabilizeModeUserDef = 1; }
				if (radioStabRotation.IsChecked == true)
				{ holderStabilize.iStabilizeModeUserDef = 2; }
				holderStabilize.iStabilizeStrengthUserDef = (int)stabilizeQualitySlider.Value;
				// The feature count and motion drawing are not stored in the registry; they are
				// fixed at 128 and off.
				holderStabilize.iFeatureCountUserDef = 128;
				holderStabilize.bDrawMotionUserDef = false;
				holderStabilize.bResizeUserDef = (bool)checkStabilizeResize.IsChecked;

				// Rotate settings
				int rotate = (int)rkey.GetValue("Rotate");
				checkRotateVideo.IsChecked = IntToBool(rotate);
				
				// The angle is read into both the current and the UserDef field, so both start out
				// equal.
				holderRotate.iRotateAngle = (int)rkey.GetValue("RotateAngle");

				holderRotate.bUseRotateUserDef = (bool)checkRotateVideo.IsChecked;
				holderRotate.iRotateAngleUserDef = (int)rkey.GetValue("RotateAngle");
				rkey.Close();
			}
			catch (Exception)
			{
				// Create new subkey if not existing
				RegistryKey rkey = Registry.CurrentUser.CreateSubKey(subkey);

				// Write settings to registry
				rkey.SetValue("Optimize", BoolToInt((bool)checkOptimizeVideo.IsChecked), RegistryValueKind.DWord);
				// The catch block writes the controls' current states as the new stored defaults.
				// Because of the partial reads above, these can mix registry values and the
				// controls' initial states.
				rkey.SetValue("AutoOptimize", BoolToInt((bool)checkAutoOptimize.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("OptimizeQuality", enhanceQualitySlider.Value, RegistryValueKind.DWord);
				rkey.SetValue("AutoColor", BoolToInt((bool)checkAutoColor.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("HDR", BoolToInt((bool)checkHDR.IsChecked), RegistryValueKind.DWord);

				rkey.SetValue("Stabilize", BoolToInt((bool)checkStabilizeVideo.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("AutoStabilize", BoolToInt((bool)checkAutoStabilize.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("Full", BoolToInt((bool)radioStabFull.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("Rotation", BoolToInt((bool)radioStabRotation.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("Translation", BoolToInt((bool)radioStabTranslation.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("StabilizeQuality", stabilizeQualitySlider.Value, RegistryValueKind.DWord);
				rkey.SetValue("StabilizeResize", BoolToInt((bool)checkStabilizeResize.IsChecked), RegistryValueKind.DWord);

				rkey.SetValue("Rotate", BoolToInt((bool)checkRotateVideo.IsChecked), RegistryValueKind.DWord);
				rkey.SetValue("RotateAngle", holderRotate.iRotateAngle, RegistryValueKind.DWord);
				rkey.Close();
			}

			// 'Set on' globals are used from here on - not user-set globals!
			RefreshCurOptimizeSettings();
			RefreshCurStabilizeSettings();
			RefreshCurRotateSettings();
		}

        public void SaveSettings()
        {

        }
		/// <summary>
		/// Zero maps to false and any other value to true, e.g. 2 gives true.
		/// </summary>
		private bool IntToBool(int i)
		{
			if (i == 0) return false;
			return true;
		}

		/// <summary>
		/// The reverse of IntToBool: true gives 1 and false gives 0, the form stored as registry
		/// DWORDs.
		/// </summary>
		private int BoolToInt(bool b)
		{
			if (b == false) return 0;
			return 1;
		}
		#endregion SETTINGS

		// OUTPUT ESTIMATION
		#region OUTPUT ESTIMATION
		// Set Output Info
		public void SetOutputInfo()
		{
			// Builds the one-line output description from the format control's current settings,
			// using localized labels from the language XML.
			XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;

			// With automatic format the line is the localized "automatic" text plus the combo's
			// text. A missing XML node makes InnerText throw, and the empty catch then leaves the
			// old text in place.
			if (mainWindow.ucConvertFormat.checkAutoFormat.IsChecked == true)
			{
				try
				{
					string sOutText = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC").InnerText;
					txtTimelineOutput.Text = sOutText + " " + mainWindow.ucConvertFormat.comboIn2Out.Text;
				}
				catch { }
			}
			else
			{
				try
				{
					string video = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
					string audio = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;
					string screenSize = mainWindow.ucConvertFormat.comboScreensize.Text;
					string frameRate = mainWindow.ucConvertFormat.comboFramerate.Text;

					// Example result: "<profile> (16:9) - <Video> 2000 kbps, 1280x720, 30 fps -
					// <Audio> Stereo, 128 kbps, 44100 Hz"; the channel count is always given as
					// "Stereo".
					video = video + " " + mainWindow.ucConvertFormat.videorateSlider.Value.ToString() + " kbps, " + screenSize + ", " + frameRate + " fps";
					string channels = "Stereo";
					string audioRate = mainWindow.ucConvertFormat.comboAudioBitrate.Text;
					string samplerate = mainWindow.ucConvertFormat.comboSamplerate.Text;
					audio = audio + " " + channels + ", " + audioRate + " kbps, " + samplerate + " Hz";

					string ar = "";
					// The aspect ratio part appears only while its selector row is shown;
					// otherwise ar stays empty and nothing is inserted.
					if (mainWindow.ucConvertFormat.stackAspectRatio.Visibility == Visibility.Visible)
						ar = " (" + mainWindow.ucConvertFormat.comboAspectRatio.Text + ")";

					txtTimelineOutput.Text = mainWindow.ucConvertFormat.comboProfile.Text + ar + " - " + video + " - " + audio;
				}
				catch { }
			}
		}
		#endregion OUTPUT ESTIMATION

		// LOAD FILES / PATHS
		//----------------------------------------------------------
		#region LOAD FILES / PATHS
		public void OpenCmdFiles(ArrayList paths)
		{
			// The given paths are used as they are, with no extension filtering and no change of
			// view or source type, unlike the dialog handlers.
			sInputFileArray = paths;

			bCancelLoader = false;
			bCreateThumbs = (bool)mainWindow.ucSettings.checkBoxThumbs.IsChecked;
			iThumbPos = (int)mainWindow.ucSettings.thumbSlider.Value;

			itemLoaderCurFileIndex = 0;
			LoadItems();
		}

		/// <summary>
		/// Lets the user pick several files. They are appended to the existing file list, except
		/// after a Blu-ray load, when the list is cleared first.
		/// </summary>
		public void btnOpenFile_Click(object sender, RoutedEventArgs e)
		{
			// Configure open file dialog box
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

			dlg.Multiselect = true;
			dlg.Filter = stdFileFilter;

			// Use opened file folder
			if (sLastFileDir != null)
			{
				if ((new System.IO.DirectoryInfo(sLastFileDir)).Exists == true)
					dlg.InitialDirectory = sLastFileDir;
			}

			// Show open file dialog box
			Nullable<bool> result = dlg.ShowDialog();

			// Quit if selection is canceled
			if (result != true) return;

			// Get folder of selected file
			FileInfo fi = new FileInfo(dlg.FileNames[0]);
			// The folder of the first chosen file becomes the dialog's starting folder next time,
			// but only while it still exists.
			sLastFileDir = fi.DirectoryName;

			// Close player / cleanup
			if (listViewVideoDVD.Visibility == Visibility.Visible)
				CleanUpPlayer();

			// A Blu-ray load fills the list with its own streams, so the first ordinary open after
			// it clears the list and leaves Blu-ray mode.
			if (bIsBluray)
			{
				try { (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear(); }
				catch { }

				bIsBluray = false;
			}

			// Addition to listview
			listViewVideoFiles.Visibility = Visibility.Visible;
			listViewVideoDVD.Visibility = Visibility.Hidden;

			eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
			sInputFileArray = new ArrayList();

			// No extension check is done here; only the dialog's filter limits the choice.
			for (int i = 0; i < dlg.FileNames.Length; i++)
			{
				string inputFile = dlg.FileNames[i];
				sInputFileArray.Add(inputFile);
			}

			bCancelLoader = false;
			bCreateThumbs = (bool)mainWindow.ucSettings.checkBoxThumbs.IsChecked;
			iThumbPos = (int)mainWindow.ucSettings.thumbSlider.Value;

			itemLoaderCurFileIndex = 0;
			LoadItems();
		}

		/// <summary>
		/// Adds all matching files from a chosen folder and all its subfolders.
		/// </summary>
		public void btnOpenFolder_Click(object sender, RoutedEventArgs e)
		{
			// Configure open folder dialog box
			System.Windows.Forms.FolderBrowserDialog openFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
			openFolderDlg.ShowNewFolderButton = false;

			// Use opened folder folder
			if (sLastFolderDir != null)
			{
				if ((new System.IO.DirectoryInfo(sLastFolderDir)).Exists == true)
					openFolderDlg.SelectedPath = sLastFolderDir;
			}

			// Show open folder dialog box
			System.Windows.Forms.DialogResult result = openFolderDlg.ShowDialog();
			if (result != System.Windows.Forms.DialogResult.OK)
				return;

			sLastFolderDir = openFolderDlg.SelectedPath;

			// Get selected folder name
			string folderName = openFolderDlg.SelectedPath;

			// Add '\' to folderName if necessary
			if (folderName.Remove(0, folderName.Length - 1) != "\\")
				folderName = folderName + "\\";

			// Open files from directory and subdirectories
			bool _OpenWithSubDirs = true;

			DirectoryInfo d = new DirectoryInfo(folderName);

			FileInfo[] Files = null;

			// If enumeration throws anywhere in the tree, Files stays null and the method returns
			// below before the player or the list is touched.
			if (_OpenWithSubDirs == true) { try { Files = d.GetFiles("*.*", SearchOption.AllDirectories); } catch { } }
			else { try { Files = d.GetFiles("*.*", SearchOption.TopDirectoryOnly); } catch { } }

			if (Files == null)
				return;

			// Close player / cleanup
			if (listViewVideoDVD.Visibility == Visibility.Visible)
				CleanUpPlayer();

			if (bIsBluray)
			{
				try { (listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear(); }
				catch { }

				bIsBluray = false;
			}

			// Addition to listview
			listViewVideoFiles.Visibility = Visibility.Visible;
			listViewVideoDVD.Visibility = Visibility.Hidden;

			eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;
			sInputFileArray = new ArrayList();

			foreach (FileInfo f in Files)
			{
				// The test is a substring match of the lower-cased extension, dot included (e.g.
				// ".mp4"), against the filter string. Files without an extension are skipped.
				if (f.Extension != "" && stdFileFilter.Contains(f.Extension.ToLower()))
				{
					string inputFile = f.FullName;
					sInputFileArray.Add(inputFile);
				}
			}

			bCancelLoader = false;
			bCreateThumbs = (bool)mainWindow.ucSettings.checkBoxThumbs.IsChecked;
			iThumbPos = (int)mainWindow.ucSettings.thumbSlider.Value;

			itemLoaderCurFileIndex = 0;
			LoadItems();
		}

		/// <summary>
		/// Loads every .m2ts stream under the chosen folder, recursively, as a fresh list, and
		/// turns on Blu-ray mode.
		/// </summary>
		public void btnOpenBluray_Click(object sender, RoutedEventArgs e)
		{
			// Configure open folder dialog box
			System.Windows.Forms.FolderBrowserDialog openFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
			openFolderDlg.ShowNewFolderButton = false;

			// Use opened folder folder
			if (sLastBlurayDir != null)
			{
				if ((new System.IO.DirectoryInfo(sLastBlurayDir)).Exists == true)
					openFolderDlg.SelectedPath = sLastBlurayDir;
			}

			// Show open folder dialog box
			System.Windows.Forms.DialogResult result = openFolderDlg.ShowDialog();
			if (result != System.Windows.Forms.DialogResult.OK)
				return;

			sLastBlurayDir = openFolderDlg.SelectedPath;

            // Get selected folder name
            string folderName = openFolderDlg.SelectedPath;

			// Add '\' to folderName if necessary
			if (folderName.Remove(0, folderName.Length - 1) != "\\")
				folderName = folderName + "\\";
			
            // Get path
			DirectoryInfo d = new DirectoryInfo(folderName);

			FileInfo[] Files = null;
			// The pattern is the only filter, so no stdFileFilter check follows.
			try { Files = d.GetFiles("*.m2ts", SearchOption.AllDirectories); }
			catch { }

			// An enumeration error returns with nothing changed. An empty result still clears the
			// list below, and LoadItems then returns at once because the count is zero.
			if (Files == null)
				return;

			// Close player / cleanup
			eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;

			// Unlike the other open handlers, this always cleans up the player and clears the
			// list, whatever view was showing.
			bIsBluray = true;
			CleanUpPlayer();
			(listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear();

			// Addition to listview
			listViewVideoFiles.Visibility = Visibility.Visible;
			listViewVideoDVD.Visibility = Visibility.Hidden;

			sInputFileArray = new ArrayList();
			foreach (FileInfo f in Files)
			{
				string inputFile = f.FullName;
				sInputFileArray.Add(inputFile);
			}

			bCancelLoader = false;
			bCreateThumbs = (bool)mainWindow.ucSettings.checkBoxThumbs.IsChecked;
			iThumbPos = (int)mainWindow.ucSettings.thumbSlider.Value;

			itemLoaderCurFileIndex = 0;
			LoadItems();
		}

		/// <summary>
		/// Picks a DVD's VIDEO_TS.IFO or an image file; the second filter entry allows any file.
		/// </summary>
		public void btnOpenVideoDVD_Click(object sender, RoutedEventArgs e)
		{
			// Configure open file dialog box for a DVD's VIDEO_TS.IFO or an ISO image
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.Filter = "VIDEO_TS.IFO, *.iso|VIDEO_TS.IFO;*.iso|*.*|*.*";

			// Use opened DVD folder
			if (sLastDVDDir != null)
			{
				if ((new System.IO.DirectoryInfo(sLastDVDDir)).Exists == true)
					dlg.InitialDirectory = sLastDVDDir;
			}

			// Show open file dialog box
			Nullable<bool> result = dlg.ShowDialog();

			// Quit if selection is canceled
			if (result != true) return;

			// Remembers the folder of the chosen file for the next dialog.
			sLastDVDDir = (new FileInfo(dlg.FileName)).DirectoryName;

			OpenVideoDVD(dlg.FileName);
		}

		/// <summary>
		/// Switches to the DVD list and asks MediaReveal to analyze the DVD source, passing this
		/// control along; the DVD list is cleared first.
		/// </summary>
		private void OpenVideoDVD(string sDVDPath)
		{
			// Close player / cleanup
			CleanUpPlayer();
			(listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Clear();

			// Addition to DVD listview
			listViewVideoDVD.Visibility = Visibility.Visible;
			listViewVideoFiles.Visibility = Visibility.Hidden;

			eSourceType = eSOURCE_TYPE.SOURCE_TYPE_DVD;

			// Get titles with MediaReveal
			MediaReveal mediaReveal;
			try
			{
				// A failed MediaReveal construction is reported and the empty list is counted.
				mediaReveal = new MediaReveal();
			}
			catch (Exception)
			{
				MessageBox.Show("ERROR: HDX4MediaReveal not found");
				CountItems();
				return;
			}
			// This call runs synchronously on the UI thread, unlike file analysis, which uses
			// bgItemLoader.
			mediaReveal.AnalyzeVideoDVD(this, sDVDPath);

			// count
			CountItems();
		}

		/// <summary>
		/// Drives the file loader one file per call: each bgItemLoader completion increments
		/// itemLoaderCurFileIndex and calls back here, until the index passes the end of
		/// sInputFileArray.
		/// </summary>
		private void LoadItems()
		{
			// Files to load?
			if (sInputFileArray.Count <= 0)
				return;

            // Loader working? The running file's completion then starts the new run at its
            // first file, in a new loader window.
            if (bgItemLoader.IsBusy == true)
            {
                // Setting the index to -1 works because the running completion increments it to 0,
                // so the next call opens a new loader window and starts at the new array's first
                // file.
                loaderWindow.Close();
                itemLoaderCurFileIndex = -1;
                return;
            }

			// Open loader window
			if (itemLoaderCurFileIndex == 0)
			{
				// The window is opened only at index 0, so it is created once per run, before the
				// cancel check below.
				loaderWindow = new wndLoader();
				loaderWindow.Show();
			}

			// Cancel called from Loader window?
            if (bCancelLoader == true)
            {
				// The flag is reset here, so the next load starts normally. The completion handler
				// has already dropped the item that was finishing.
				bCancelLoader = false;
                return;
            }

			// No files left, close loader window
            if (itemLoaderCurFileIndex >= sInputFileArray.Count)
			{
				// Normal end of a run: the index has passed the last file.
				loaderWindow.Close();
                return;
			}

			// Start analyzing current file, update Loader window
			itemLoaderCurFile = (string)sInputFileArray[itemLoaderCurFileIndex];
			// The file's path is stored in itemLoaderCurFile before the worker starts, because
			// DoWork reads it from there rather than from an argument.
			loaderWindow.UpdateLoadStatus(itemLoaderCurFile, sInputFileArray.Count, itemLoaderCurFileIndex);
			bgItemLoader.RunWorkerAsync();
		}	

        /// <summary>
        /// Runs on a worker thread. Any exception thrown inside CreateVideoFileItem ends up in
        /// e.Error for the completion handler.
        /// </summary>
        private void bgItemLoader_DoWork(object sender, DoWorkEventArgs e)
        {
			VideoFileListData.VideoFileListItem item =  CreateVideoFileItem(itemLoaderCurFile);
			e.Result = item;
        }

		/// <summary>
		/// Runs after each worker run and chains to the next file.
		/// </summary>
		private void bgItemLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Add item
			VideoFileListData.VideoFileListItem item = e.Error == null ? (VideoFileListData.VideoFileListItem)e.Result : null;
			if (item != null && bCancelLoader == false)
			{
				// Items created without a thumbnail, or whose thumbnail failed, get the packaged
				// placeholder image here.
				if (item.BmpSource == null)
					item.BmpSource = new BitmapImage(new Uri("pack://application:,,,/Images/Main/no_preview.png"));

				(listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Add(item);
			}

			// Update total duration
			CountItems();

			// Fire for next file
			itemLoaderCurFileIndex++;
			// This recursion through the worker is what moves the loader on to the next file.
			LoadItems();
		}

		/// <summary>
		/// Builds one list item from a file path, filling in MediaReveal's analysis, file system
		/// data and the current effect settings. It is called from bgItemLoader_DoWork, so it runs
		/// off the UI thread.
		/// </summary>
		private VideoFileListData.VideoFileListItem CreateVideoFileItem(string sInputFile)
		{
			eSourceType = eSOURCE_TYPE.SOURCE_TYPE_FILE;

			// New item
            VideoFileListData.VideoFileListItem newItem = new VideoFileListData.VideoFileListItem();

			// Filename
			string fileName = sInputFile.Remove(0, sInputFile.LastIndexOf("\\") + 1);
			fileName = fileName.Remove(fileName.LastIndexOf("."));
			newItem.FileName = fileName;

			// Format
			string fileFormat = sInputFile.Remove(0, sInputFile.LastIndexOf(".") + 1);
			newItem.FileFormat = fileFormat.ToUpper();

			// Link
			newItem.FileLink = sInputFile;

			// Checkbox
			newItem.IsSelected = true;

			// Get details with MediaReveal
            MediaReveal mediaReveal;
            // Without MediaReveal the item is null, and the completion handler skips it.
            try
            {
                mediaReveal = new MediaReveal();
            }
            catch (Exception)
            {
                MessageBox.Show("ERROR: HDX4MediaReveal not found");
                return null;
            }
            // Analysis fills MediaReveal's public fields, which the following lines copy one by
            // one.
            mediaReveal.AnalyzeFile(sInputFile);

			// Duration
			newItem.FileDuration = mediaReveal.sFileDuration;
			
			// Bitrate
			newItem.FileBitrate = mediaReveal.sFileBitrate;

			// Screensize
            newItem.FileScreensize = mediaReveal.sScreenSize;

			// Framerate
			newItem.FileFramerate = mediaReveal.sFramerate;

			// Channels
			newItem.FileChannels = mediaReveal.sChannels;

			// Samplerate
			newItem.FileSamplerate = mediaReveal.sSampleRate;

			// Video Rate
			newItem.VideoRate = mediaReveal.sVideoBitrate;

			// Audio Rate
			newItem.AudioRate = mediaReveal.sAudioBitrate;

			// Durations format
			newItem.lDuration = mediaReveal.lFileDuration;

			// Codecs
			newItem.VideoCodecName = mediaReveal.sVideoCodecName;
			newItem.VideoCodecDesc = mediaReveal.sVideoCodecDesc;

			newItem.AudioCodecName = mediaReveal.sAudioCodecName;
			newItem.AudioCodecDesc = mediaReveal.sAudioCodecDesc;

			// Display Ratio
			newItem.DisplayRatio = mediaReveal.sDisplayRatio;
			// The display and pixel ratio sizes are cast to int for the item.
			newItem.DRWidth = (int)mediaReveal.iDRWidth;
			newItem.DRHeight = (int)mediaReveal.iDRHeight;

			// Pixel Ratio
			newItem.PixelRatio = mediaReveal.sPixelRatio;
			newItem.PRWidth = (int)mediaReveal.iPRWidth;
			newItem.PRHeight = (int)mediaReveal.iPRHeight;

			// Stabilize temp path
			newItem.StabID = System.IO.Path.GetRandomFileName();

			// Calculate and save aspect ratio if pixel/display ratio invalid
			if (newItem.DRWidth == 0 && newItem.DRHeight == 0)
			{
				// Only when there is no display ratio size at all is the ratio worked out from the
				// frame size. The division is done in floating point, so a height of 0 gives
				// Infinity or NaN and falls through to "-" rather than throwing.
				double ar = 0;
				try { ar = mediaReveal.iWidth / (double)mediaReveal.iHeight; }
				catch { }

				// Example: 1920/1080 = 1.777… gives "16:9", 640/480 = 1.333… gives "4:3", and
				// 2560/1080 = 2.370… gives "21:9" (just within 2.37).
				if (ar >= 1.31 && ar <= 1.35) { newItem.DisplayRatio = "4:3"; }
				else if (ar >= 1.75 && ar <= 1.79) { newItem.DisplayRatio = "16:9"; }
				else if (ar >= 2.33 && ar <= 2.37) { newItem.DisplayRatio = "21:9"; }
				else { newItem.DisplayRatio = "-"; }
			}

			// Get file size - get only once and save!
			newItem.IsSingleSelect = false;
			FileInfo file = new FileInfo(sInputFile);
			long filesize = file.Length;
			// Integer division truncates: 1,536,000 bytes gives "1500 KB", and files under 1024
			// bytes show "0 KB".
			filesize = filesize / 1024;
			newItem.FileSize = filesize.ToString() + " KB";

			// Last changed date
			newItem.FileDateLastChanged = file.LastWriteTime.ToShortDateString();

			// Create time
			newItem.CreateTime = file.CreationTime;

			// Write time
			newItem.WriteTime = file.LastWriteTime;

			// Access time
			newItem.AccessTime = file.LastAccessTime;

			// Cut string
			newItem.CutString = "-";

			// Shortcut XmlRoot
			XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;			

			// Optimize section
			newItem.UseOptimize = holderOptimize.bUseOptimize;
			// The current ("set on") holder values are copied, not the UserDef ones, so each item
			// keeps the settings that were in effect when it was loaded.
			newItem.AutoOptimize = holderOptimize.bAutoOptimize;
			newItem.OptimizeValue = holderOptimize.iOptimizeValue;
			newItem.AutoColor = holderOptimize.bAutoColor;
			newItem.HDR = holderOptimize.bHDR;

			string optStr = "";
			if (newItem.AutoOptimize == true)
			{
				try
				{
					optStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC").InnerText;
				}
				catch {	}
			}
			else
			{
				try
				{
					// Example: value 75 with auto color and HDR gives "75%, <auto color>, <HDR>".
					// If an XML lookup fails, optStr keeps what was built so far, e.g. "75%".
					optStr = newItem.OptimizeValue.ToString() + "%";
					
					if (newItem.AutoColor == true)
					{
						string autoColor = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTO_COLOR").InnerText;
						optStr = optStr + ", " + autoColor;
					}

					if (newItem.HDR == true)
					{
						string hdr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_HDR_EFFECT").InnerText;
						optStr = optStr + ", " + hdr;
					}
				}
				catch {	}
			}

			// Optimize strings for listview
			newItem.OptimizeString = "-";
			// The summary text is shown only when optimize is on; otherwise the column shows "-".
			if (newItem.UseOptimize == true)
			{
				newItem.OptimizeString = optStr;
			}

			// Stabilize section
			newItem.UseStabilize = holderStabilize.bUseStabilize;
			newItem.AutoStabilize = holderStabilize.bAutoStabilize;
			newItem.StabilizeMode = holderStabilize.iStabilizeMode;
			newItem.StabilizeStrength = holderStabilize.iStabilizeStrength;
			newItem.FeatureCount = holderStabilize.iFeatureCount;
			newItem.DrawMotion = holderStabilize.bDrawMotion;
			newItem.bResize = holderStabilize.bResize;

			string stabiStr = "";
			if (newItem.AutoStabilize == true)
			{
				try
				{
					stabiStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC").InnerText;
				}
				catch { }
			}
			else
			{
				try
				{
					// Mode numbers match LoadSettings: 0 = entire video (Full), 1 = only shake
					// (Translation), 2 = only rotate (Rotation). Any other value leaves the text
					// empty.
					if (newItem.StabilizeMode == 0)
					{
						string entireVideo = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ENTIRE").InnerText;
						stabiStr = entireVideo;
					}

					if (newItem.StabilizeMode == 1)
					{
						string onlyShake = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_SHAKE").InnerText;
						stabiStr = onlyShake;
					}

					if (newItem.StabilizeMode == 2)
					{
						string onlyRotate = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_ROTATE").InnerText;
						stabiStr = onlyRotate;
					}
				}
				catch { }
			}

			// Stabiliy strings for listview
			newItem.StabilizeString = "-";
			if (newItem.UseStabilize == true)
			{
				newItem.StabilizeString = stabiStr;
			}

			// Rotate section
			newItem.UseRotate = holderRotate.bUseRotate;
			newItem.Angle = holderRotate.iRotateAngle;

			string angleStr = "";
			// 90 is shown as "+90" and 270 as "-90"; other angles such as 180 are shown as they
			// are, and "°" is added below.
			if (newItem.Angle == 90)
			{ angleStr = "+90"; }
			else if (newItem.Angle == 270)
			{ angleStr = "-90"; }
			else
			{ angleStr = newItem.Angle.ToString(); }

			// Angle strings for listview
			newItem.AngleString = "-";
			if (newItem.UseRotate == true)
			{
				newItem.AngleString = angleStr + "°";
			}
			
			// No thumbnail
			if (bCreateThumbs == false)
			{
				// CoverLink names the placeholder image for items without a bitmap.
				newItem.BmpSource = null;
				newItem.CoverLink = "Images\\Main\\no_preview.png";
			}

			// Create thumbnail
			else
			{
				try
				{
					VideoThumbnail thumb = new VideoThumbnail();
					BitmapSource bmpsrc;

					// The frame position comes from iThumbPos, which the caller took from the
					// thumbnail slider.
					thumb.GetThumbnailBitmap(sInputFile, -1, iThumbPos, out bmpsrc);

					newItem.BmpSource = bmpsrc;
				}

				// Use default picture if failed
				catch (Exception)
				{
					newItem.BmpSource = null;
					newItem.CoverLink = "Images\\Main\\no_preview.png";
				}
			}

			return newItem;
		}

        #endregion LOAD FILES

		#region FILE LIST
		/// <summary>
		/// Accepts files dropped from the shell and loads only those whose extension appears in
		/// stdFileFilter; the list view stays as it is.
		/// </summary>
		private void listViewVideoFiles_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
				sInputFileArray = new System.Collections.ArrayList();

				for (int i = 0; i < files.Length; i++)
				{
					string inputFile = files[i];

					string extension = inputFile;
					int pos = extension.LastIndexOf(".");

					// The extension is taken without its dot. For a path with no dot, pos is -1,
					// nothing is removed, and the whole path is tested against the filter.
					extension = extension.Remove(0, pos + 1);

					if (stdFileFilter.Contains(extension.ToLower()))
					{
						sInputFileArray.Add(inputFile);
					}
				}

				bCancelLoader = false;
				bCreateThumbs = (bool)mainWindow.ucSettings.checkBoxThumbs.IsChecked;
				iThumbPos = (int)mainWindow.ucSettings.thumbSlider.Value;

				itemLoaderCurFileIndex = 0;
				LoadItems();
			}
		}

		/// <summary>
		/// Delete removes the selected items; Return plays the selected item, the same way a double
		/// click does.
		/// </summary>
		private void listViewVideoFiles_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Delete
			if (e.Key == Key.Delete)
			{
				menuDeleteItem_Click(null, null);
			}

			// Return - play selected
			if (e.Key == Key.Return)
			{
				// Get selected items
				VideoFileListData.VideoFileListItem selItem = (VideoFileListData.VideoFileListItem)listViewVideoFiles.SelectedItem;

				// Track
				curLoadedVideoItem = selItem;
				// Clearing the DVD item makes the file item the only tracked source.
				curLoadedDVDItem = null;

				// Play file
				XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;

				try
				{
					string video = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
					string audio = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;

					// The details text reuses the video and audio lines that SelectionChanged put
					// in the thumbnail panel. With no selection, selItem is null and the empty
					// catch leaves the text as it was.
					txtTimelineInput.Text = selItem.FileFormat + ", " + video + " " + this.txtListThumbVideo.Text + " - " + audio + " " + this.txtListThumbAudio.Text;
				}
				catch { }

				RefreshAllSettings();
				EnhancePreview(true);

				// Generate Timeline
                try
                {
                    // When the timeline worker is busy, the new file's fields are set and the
                    // cancel flag is raised instead of starting a second run. Without a selection,
                    // reading FileLink throws and the empty catch skips the timeline step.
                    bTimelineLoaderNewFile = true;

                    if (bgTimelineLoader.IsBusy == true)
                    {
                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = selItem.FileLink;
                        iTimelineLoaderTitle = -1;
                        // Example: a slider maximum of 1201 gives (1201 - 1) / 10 = 120.
                        nTimelineLoaderCurDuration = ((double)playerSlider.Maximum - 1) / 10;
                        bCancelTimelineLoader = true;
                    }
                    else
                    {
                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = selItem.FileLink;
                        iTimelineLoaderTitle = -1;
                        nTimelineLoaderCurDuration = ((double)playerSlider.Maximum - 1) / 10;
                        bgTimelineLoader.RunWorkerAsync();
                    }
                }
                catch { }
			}
		}

		/// <summary>
		/// Plays the selected item: it records it as the loaded item, shows its details, refreshes
		/// the settings and preview, then starts or redirects the timeline loader. The list box's
		/// Return key also calls this, after copying its selection.
		/// </summary>
		private void listViewItem_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Get selected items
			VideoFileListData.VideoFileListItem selItem = (VideoFileListData.VideoFileListItem)listViewVideoFiles.SelectedItem;

			// Track
			curLoadedVideoItem = selItem;
			curLoadedDVDItem = null;

			// Play file
			XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;

			try
			{
				string video = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
				string audio = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;

				txtTimelineInput.Text = selItem.FileFormat + ", " + video + " " + this.txtListThumbVideo.Text + " - " + audio + " " + this.txtListThumbAudio.Text;
			}
			catch { }

			RefreshAllSettings();
			EnhancePreview(true);

			// Generate Timeline
            try
            {
                // Same steps as the Return key handler in the list view.
                bTimelineLoaderNewFile = true;

                if (bgTimelineLoader.IsBusy == true)
                {
                    iTimelineLoaderCurThumbIndex = 0;
                    sTimelineLoaderCurFile = selItem.FileLink;
                    iTimelineLoaderTitle = -1;
                    nTimelineLoaderCurDuration = ((double)playerSlider.Maximum - 1) / 10;
                    bCancelTimelineLoader = true;
                }
                else
                {
                    iTimelineLoaderCurThumbIndex = 0;
                    sTimelineLoaderCurFile = selItem.FileLink;
                    iTimelineLoaderTitle = -1;
                    nTimelineLoaderCurDuration = ((double)playerSlider.Maximum - 1) / 10;
                    bgTimelineLoader.RunWorkerAsync();
                }
            }
            catch { }
		}

		/// <summary>
		/// Resetting first means a cleared selection leaves the panel blank: item is then null, and
		/// the catch swallows the exception.
		/// </summary>
		private void listViewVideoFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
            // Reset thumbnail display
            ResetListThumb();

            // Selected item thumbnail display
            try
            {
                VideoFileListData.VideoFileListItem item = (VideoFileListData.VideoFileListItem)listViewVideoFiles.SelectedItem;
                imgListThumb.Source = item.BmpSource;
                txtListThumbName.Text = item.FileName;
                txtListThumbFormat.Text = item.FileFormat + " (" + item.DisplayRatio + ")";
                txtListThumbDuration.Text = item.FileDuration;
                txtListThumbVideo.Text = item.VideoRate + ", " + item.FileScreensize + ", " + item.FileFramerate;
                // An item with no channel text has no audio, so the audio box is hidden. A null
                // FileChannels throws after the earlier fields are already set.
                if (item.FileChannels.Length > 0)
                {
                    borderThumbAudio.Visibility = Visibility.Visible;
                    txtListThumbAudio.Text = item.AudioRate + ", " + item.FileChannels + ", " + item.FileSamplerate;
                }
                else
                {
                    borderThumbAudio.Visibility = Visibility.Hidden;
                    txtListThumbAudio.Text = "-";
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// All seven menu entries are turned on or off together, depending only on whether the list
		/// has any items.
		/// </summary>
		private void listViewVideoFiles_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (listViewVideoFiles.Items.Count == 0)
			{
				fileMenu_OpenRoot.IsEnabled = false;
				fileMenu_SelectFile.IsEnabled = false;
				fileMenu_UnselectFile.IsEnabled = false;
				fileMenu_SelectAll.IsEnabled = false;
				fileMenu_UnselectAll.IsEnabled = false;
				fileMenu_RemoveFile.IsEnabled = false;
				fileMenu_RemoveAll.IsEnabled = false;
				return;
			}

			fileMenu_OpenRoot.IsEnabled = true;
			fileMenu_SelectFile.IsEnabled = true;
			fileMenu_UnselectFile.IsEnabled = true;
			fileMenu_SelectAll.IsEnabled = true;
			fileMenu_UnselectAll.IsEnabled = true;
			fileMenu_RemoveFile.IsEnabled = true;
			fileMenu_RemoveAll.IsEnabled = true;
		}

		/// <summary>
		/// Opens the folder of the selected file. The folder is the link cut at its last backslash,
		/// e.g. "C:\v\clip.mp4" gives "C:\v".
		/// </summary>
		public void menuOpenPath_Click(object sender, RoutedEventArgs e)
		{
			// Get selected listItem
			if (listViewVideoFiles.SelectedItems.Count <= 0)
                return;

			try
			{
				VideoFileListData.VideoFileListItem selItem = (VideoFileListData.VideoFileListItem)listViewVideoFiles.SelectedItem;
				Process.Start(selItem.FileLink.Remove(selItem.FileLink.LastIndexOf("\\")));
			}
			catch (Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// "Check" sets the item's IsSelected flag (its check mark), not the list's selection.
		/// </summary>
		public void menuCheckItem_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listViewVideoFiles.SelectedItems, true);
		}

		public void menuUncheckItem_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listViewVideoFiles.SelectedItems, false);
		}

		public void menuCheckAll_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listViewVideoFiles.Items, true);
		}

		public void menuUncheckAll_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listViewVideoFiles.Items, false);
		}

		public void menuDeleteItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFileItems(listViewVideoFiles);
		}

		/// <summary>
		/// Clears every item and recounts. The box commands use this too, since both views show the
		/// same file list.
		/// </summary>
		public void menuDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			// delete list items
			(listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>).Clear();

			// count
			CountItems();
		}

		/// <summary>
		/// Same as menuOpenPath_Click, but for the box's selection and without a try block.
		/// </summary>
		public void menuBoxOpenPath_Click(object sender, RoutedEventArgs e)
		{
			// Get selected boxItem
			if (listBoxVideoFiles.SelectedItems.Count <= 0)
				return;

			VideoFileListData.VideoFileListItem selItem = (VideoFileListData.VideoFileListItem)listBoxVideoFiles.SelectedItem;
			Process.Start(selItem.FileLink.Remove(selItem.FileLink.LastIndexOf("\\")));
		}

		public void menuBoxCheckItem_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listBoxVideoFiles.SelectedItems, true);
		}

		public void menuBoxUncheckItem_Click(object sender, RoutedEventArgs e)
		{
			CheckFileItems(listBoxVideoFiles.SelectedItems, false);
		}

		// The box shows the same file list as the list view, so the whole-list commands are the
		// list view's.
		public void menuBoxCheckAll_Click(object sender, RoutedEventArgs e)
		{
			menuCheckAll_Click(sender, e);
		}

		public void menuBoxUncheckAll_Click(object sender, RoutedEventArgs e)
		{
			menuUncheckAll_Click(sender, e);
		}

		public void menuBoxDeleteItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFileItems(listBoxVideoFiles);
		}

		public void menuBoxDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			menuDeleteAll_Click(sender, e);
		}

		/// <summary>
		/// Each element is cast to VideoFileListItem as it is enumerated, so the collection must
		/// hold only such items.
		/// </summary>
		private void CheckFileItems(IEnumerable items, bool bChecked)
		{
			foreach (VideoFileListData.VideoFileListItem iItem in items)
			{
				iItem.IsSelected = bChecked;
			}
		}

		private void DeleteFileItems(ListBox list)
		{
			// delete selected items of the list view or the box
			ObservableCollection<VideoFileListData.VideoFileListItem> colItems = list.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
			// The selection is copied into an ArrayList first. Removing an item from the
			// collection also changes SelectedItems, and changing a collection while enumerating
			// it throws.
			foreach (VideoFileListData.VideoFileListItem iItem in new ArrayList(list.SelectedItems))
			{
				colItems.Remove(iItem);
			}

			// count
			CountItems();
		}

		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			// Only column header clicks sort; other buttons in the list are ignored
			GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
			if (headerClicked == null || headerClicked.Column == null)
				return;

			// A second click on the same header turns the order round
			ListSortDirection direction = ListSortDirection.Ascending;
			// Only a repeat click on a header whose last order was ascending gives descending; any
			// other click gives ascending, so a third click goes back to ascending.
			if (headerClicked == _lastHeaderClicked && _lastDirection == ListSortDirection.Ascending)
				direction = ListSortDirection.Descending;

			// The check column has no display binding and sorts by the check mark
			string sSortBy = "IsSelected";
			System.Windows.Data.Binding binding = headerClicked.Column.DisplayMemberBinding as System.Windows.Data.Binding;
			if (binding != null)
				sSortBy = binding.Path.Path;

			// Sort the collection itself, so the list shows the items in collection order
			ObservableCollection<VideoFileListData.VideoFileListItem> colItems = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
			System.Reflection.PropertyInfo sortProperty = typeof(VideoFileListData.VideoFileListItem).GetProperty(sSortBy);
			List<VideoFileListData.VideoFileListItem> sortedItems = new List<VideoFileListData.VideoFileListItem>(colItems);
			// Values are compared through Comparer<object>.Default, which uses their IComparable
			// order. Text columns therefore sort as strings, so "1500 KB" comes before "200 KB".
			sortedItems.Sort((a, b) => Comparer<object>.Default.Compare(sortProperty.GetValue(a, null), sortProperty.GetValue(b, null)));
			if (direction == ListSortDirection.Descending)
				sortedItems.Reverse();
			for (int i = 0; i < sortedItems.Count; i++)
			{
				// Each pass moves the item that belongs at position i into place. Positions before
				// i are already final, so after the loop the collection matches sortedItems
				// exactly.
				colItems.Move(colItems.IndexOf(sortedItems[i]), i);
			}

			// The header and direction are kept for the next click's toggle test.
			_lastHeaderClicked = headerClicked;
			_lastDirection = direction;
		}

		private void ListView_MouseMove(object sender, MouseEventArgs e)
		{
			// Drag the selected file to the player or the timeline
			if (e.LeftButton == MouseButtonState.Pressed && Mouse.Captured == listViewVideoFiles && listViewVideoFiles.SelectedItem != null)
			{
				// The drag starts only while the list holds the mouse capture with the left button
				// down. The item object itself travels under the "dragListItem" format, and
				// DoDragDrop returns only when the drag ends.
				DragDrop.DoDragDrop(listViewVideoFiles, new DataObject("dragListItem", listViewVideoFiles.SelectedItem), DragDropEffects.Copy);
			}
		}

		private void ListBox_MouseMove(object sender, MouseEventArgs e)
		{
			// Drag the selected file to the player or the timeline
			if (e.LeftButton == MouseButtonState.Pressed && Mouse.Captured == listBoxVideoFiles && listBoxVideoFiles.SelectedItem != null)
			{
				// Same drag as the list view's, started from the box.
				DragDrop.DoDragDrop(listBoxVideoFiles, new DataObject("dragListItem", listBoxVideoFiles.SelectedItem), DragDropEffects.Copy);
			}
		}

		private void listBoxVideoFiles_Drop(object sender, DragEventArgs e)
		{
			// Both views show the same file list
			listViewVideoFiles_Drop(sender, e);
		}

		private void listBoxVideoFiles_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Delete
			if (e.Key == Key.Delete)
			{
				menuBoxDeleteItem_Click(null, null);
			}

			// Return - play selected, as a double click on the list does
			if (e.Key == Key.Return && listBoxVideoFiles.SelectedItem != null)
			{
				// The selection is copied to the list view first, because listViewItem_DoubleClick
				// reads listViewVideoFiles.SelectedItem.
				listViewVideoFiles.SelectedItem = listBoxVideoFiles.SelectedItem;
				listViewItem_DoubleClick(null, null);
			}
		}

		private void listBoxVideoFiles_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// One flag drives all seven box menu entries, like the list view's context menu
			// handler.
			bool bEnable = listBoxVideoFiles.Items.Count > 0;

			boxMenu_OpenRoot.IsEnabled = bEnable;
			boxMenu_SelectFile.IsEnabled = bEnable;
			boxMenu_UnselectFile.IsEnabled = bEnable;
			boxMenu_SelectAll.IsEnabled = bEnable;
			boxMenu_UnselectAll.IsEnabled = bEnable;
			boxMenu_RemoveFile.IsEnabled = bEnable;
			boxMenu_RemoveAll.IsEnabled = bEnable;
		}
		#endregion FILE LIST
    }
}
