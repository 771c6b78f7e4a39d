/*
 * Drives batch conversion and single-clip stabilization preview through a MediaConverter, one item
 * at a time. StartConvert or StartPreview resets the shared state and queues the first selected
 * item from the file or DVD list. Each conversion's stop event is moved onto the UI thread and
 * reaches OnConvertStop, which advances iCurConvertIndex and queues the next item, until the list
 * runs out or is canceled. FinishList or FinishPreview then restores the UI. Stabilized items run
 * twice, and progress events drive per-item, overall and taskbar bars plus a remaining-time
 * estimate.
 */
namespace VideoMizer2
{
    using Microsoft.Win32;
    using System;
    using System.Collections.ObjectModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Xml;
    using System.IO;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Shell = System.Windows.Shell;
    using System.Media;
	
	
    public partial class ctrlConvertProgress : UserControl
    {
        /// <summary>
        /// Taken from the application's main window in the constructor; nearly every method reads
        /// the other controls' settings and the list views through it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Created in InitControl, which must run before any Start method, because every queueing
        /// path calls AddVideoFile/AddVideoDVD and Run on it.
        /// </summary>
        private MediaConverter cEncoder;
        /// <summary>
        /// True from a Start call until FinishList, FinishPreview, CancelConvert or ConvertDone
        /// clears it; the Start methods return early while it is set.
        /// </summary>
        public bool bConverting;
        /// <summary>
        /// Set by CancelConvert before Abort, so the stop event that follows skips the keep-date
        /// and counter updates and the next queue step ends the run.
        /// </summary>
        private bool bConvertCanceled;
        private string sCurConvertPath;
        /// <summary>
        /// Position in the current list view of the item being converted; OnConvertStop increments
        /// it, and decrements it first after a first pass so the same item is queued again.
        /// </summary>
        private int iCurConvertIndex;
        /// <summary>
        /// Number of selected items counted by StartConvert; iSelectedCur is the 1-based ordinal of
        /// the item now running, used for the "n / total" text and the overall bar.
        /// </summary>
        private int iSelectedAll;
        private int iSelectedCur;
        private DateTime dtConStartTime;
        private DateTime dtConCurTime;
        /// <summary>
        /// Running totals added to on every queued item and not reset anywhere in this control, so
        /// they span runs.
        /// </summary>
        public int iClipCount;
        public int iClipDuration;
        /// <summary>
        /// 0 for a normal single pass; 1 and 2 mark the first and second run of a stabilized item
        /// and decide how OnConvertProgress scales the per-item value.
        /// </summary>
        public int iCurrentPass;
        private bool bPreview;
        /// <summary>
        /// Kept from the previewed item so a canceled preview can delete that item's log folder in
        /// FinishPreview.
        /// </summary>
        private string sCurStabID;
        /// <summary>
        /// Loaded from and saved to the registry by InitControl and CloseControl; once it reaches
        /// 10 with g_bIsRegisteredDemo set, the list methods skip every remaining item.
        /// </summary>
        public int iDemoClipCount;
        public bool bDemoFallback;

        public ctrlConvertProgress()
        {
            InitializeComponent();
            // The cast yields null if the application's main window is of another type, and the
            // other methods dereference it without a check.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        public void InitControl()
        {
            try
            {
                // If creating the converter or attaching its handlers throws, a message is shown
                // and the method returns before the registry read, so iDemoClipCount keeps its
                // current value.
                cEncoder = new MediaConverter();
                cEncoder.OnMediaConverterProgress += new MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress);
                cEncoder.OnMediaConverterStop += new MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop);
                cEncoder.OnMediaConverterError += new MediaConverterErrorEventHandler(cEncoder_OnMediaConverterError);
            }
            catch (Exception)
            { System.Windows.MessageBox.Show("ERROR: HDX4MediaConverter not found"); return; }

            if (mainWindow.ucRegister.g_bIsRegisteredDemo)
            {
                string sPath = mainWindow.g_sAppRegKey + "\\Statistic";
                // CreateSubKey opens the key under HKEY_CURRENT_USER, creating it if absent.
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey(sPath);
                try
                {
                    // A missing ClipNr value comes back as null and the cast throws, so the catch
                    // seeds the value with 0 while the field stays at its current value.
                    iDemoClipCount = (int)RKey.GetValue("ClipNr");
                }
                catch (Exception)
                {
                    RKey.SetValue("ClipNr", 0, RegistryValueKind.DWord);
                }
            }
        }

        public void CloseControl()
        {
                if (mainWindow.ucRegister.g_bIsRegisteredDemo)
                {
                    string sPath = mainWindow.g_sAppRegKey + "\\Statistic";
                    RegistryKey RKey = Registry.CurrentUser.CreateSubKey(sPath);
                    // Persists the counter that InitControl loaded and OnConvertStop changed, so
                    // the limit checked in the list methods survives restarts.
                    RKey.SetValue("ClipNr", iDemoClipCount, RegistryValueKind.DWord);
                }
        }

        public void StartConvert()
        {
            if (bConverting)
                return;
            bPreview = false;

            XmlElement xmlLang = mainWindow.g_xmlLangRoot;

            try
            {
                // A missing language node makes InnerText throw, which the empty catch swallows
                // and leaves the status text as it was.
                XmlNode xmlNode = xmlLang.SelectSingleNode("/Resources/IDS_DLG_T0_INFO_WORKING");
                txtConvertStatus.Text = xmlNode.InnerText;
            }
            catch (Exception)
            { }

            mainWindow.btnProgressCancel.Visibility = Visibility.Visible;
            mainWindow.btnProgressDone.Visibility = Visibility.Hidden;
            txtInfoFile.Text = "";
            txtInfoFormat.Text = "";
            txtInfoOutput.Text = "";
            txtInfoOptimize.Text = "";
            txtInfoStabilize.Text = "";
            txtInfoRotate.Text = "";
            progConvertCurrent.Value = 0.0;
            progConvertAll.Value = 0.0;
            txtConvertAll.Text = "0%";
            sCurConvertPath = null;
            iCurConvertIndex = 0;
            iSelectedAll = 0;
            iSelectedCur = 0;
            iCurrentPass = 0;
            // State must be reset before queueing because ConvertFileList and ConvertDVDList read
            // the index, pass and cancel flag straight away.
            bConverting = true;
            bConvertCanceled = false;
            if (mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                int i;
                // Counts the selected rows first so progress can show "n / total" and scale the
                // overall bar from the very first event.
                for (i = 0; i < mainWindow.ucConvertVideo.listViewVideoFiles.Items.Count; i++)
                {
                    ObservableCollection<VideoFileListData.VideoFileListItem> videoCopy = 
                        mainWindow.ucConvertVideo.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                    if (videoCopy[i].IsSelected)
                        iSelectedAll++;
                }

                // Queues only the first selected item; the remaining ones are queued one by one
                // from OnConvertStop as each conversion ends.
                ConvertFileList();
            }
            
            if (mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                int i;
                for (i = 0; i < mainWindow.ucConvertVideo.listViewVideoDVD.Items.Count; i++)
                {
                    ObservableCollection<VideoDVDListData.VideoDVDListItem> videoCopy =
                        mainWindow.ucConvertVideo.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                    if (videoCopy[i].IsSelected)
                        iSelectedAll++;
                }

                ConvertDVDList();
            }

            // The start time is taken after the first item has been queued and run, unless the
            // run has already finished.
            if (!bConverting)
                return;
            // Shown as HH : MM : SS with two-digit fields; OnConvertProgress measures elapsed time
            // from this value.
            dtConStartTime = System.DateTime.Now;
            String sSec = String.Format("{0:D2}", dtConStartTime.Second);
            String sMin = String.Format("{0:D2}", dtConStartTime.Minute);
            String sHour = String.Format("{0:D2}", dtConStartTime.Hour);
            txtConvertStartTime.Text = sHour + " : " + sMin + " : " + sSec;
        }

        /// <summary>
        /// Runs one preview conversion of the item currently loaded in the video control, reporting
        /// into its stabilize progress bar instead of the progress panel.
        /// </summary>
        public void StartPreview()
        {
            if (bConverting)
                return;
            // With bPreview set, OnConvertProgress and OnConvertStop route to the preview bar and
            // FinishPreview instead of the list logic.
            bPreview = true;
            bConverting = true;
            bConvertCanceled = false;
            mainWindow.ucConvertVideo.btnStabilizePreview.Visibility = Visibility.Hidden;
            mainWindow.ucConvertVideo.btnStabilizeCancel.Visibility = Visibility.Visible;
            mainWindow.ucConvertVideo.progStabilize.Value = 0.0;

            if (mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                VideoFileListData.VideoFileListItem curitem = mainWindow.ucConvertVideo.curLoadedVideoItem;
                ConvertFileList(curitem);
            }
            if (mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                VideoDVDListData.VideoDVDListItem curitem = mainWindow.ucConvertVideo.curLoadedDVDItem;
                ConvertDVDList(curitem);
            }
        }

        /// <summary>
        /// Queues and runs the next selected file from iCurConvertIndex onward, or ends the run
        /// with FinishList when none is left or the run was canceled.
        /// </summary>
        private void ConvertFileList()
        {
            // Skips unselected rows; afterwards the index is either at a selected row or equal to
            // the item count.
            while (iCurConvertIndex < mainWindow.ucConvertVideo.listViewVideoFiles.Items.Count)
            {
                ObservableCollection<VideoFileListData.VideoFileListItem> videoCopy = 
                    mainWindow.ucConvertVideo.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                if (videoCopy[iCurConvertIndex].IsSelected)
                    break;

                iCurConvertIndex++;
            }

            // Pushing the index to the item count makes the check below fail, so the run finishes
            // as if the list were exhausted.
            if (mainWindow.ucRegister.g_bIsRegisteredDemo && iDemoClipCount >= 10)
                iCurConvertIndex = mainWindow.ucConvertVideo.listViewVideoFiles.Items.Count;

            if (mainWindow.ucConvertVideo.listViewVideoFiles.Items.Count > iCurConvertIndex && !bConvertCanceled)
            {
                bConvertCanceled = false;
                ObservableCollection<VideoFileListData.VideoFileListItem> videoCopy =
                            mainWindow.ucConvertVideo.listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListData.VideoFileListItem>;
                VideoFileListData.VideoFileListItem curitem = videoCopy[iCurConvertIndex];

                // A stabilized item is queued twice: pass 1 on its first visit, pass 2 when
                // OnConvertStop has stepped the index back; unstabilized items keep pass 0.
                if (curitem.UseStabilize == true && iCurrentPass == 0)
                    iCurrentPass = 1;
                else if (curitem.UseStabilize == true && iCurrentPass == 1)
                    iCurrentPass = 2;

                // Loads the output profile the encoder reads from g_sProfile and g_sExtension
                // below; which one depends on the auto-format check box.
                if(mainWindow.ucConvertFormat.checkAutoFormat.IsChecked == true)
                    mainWindow.ucConvertFormat.SetXMLIn2OutProfile();
                else
                    mainWindow.ucConvertFormat.SetXMLVideoProfile();
                
                //create filename
                bool bKeepName = false;
                if(mainWindow.ucSettings.radioKeepName.IsChecked == true)
                    bKeepName = true;

                string sCustom = null;
                // Strips the characters Windows forbids in file names, then appends what remains
                // to the item's name; for example "a:b" becomes "ab".
                if (mainWindow.ucSettings.radioAddCustom.IsChecked == true)
                {
                    sCustom = mainWindow.ucSettings.txtCustomString.Text;
                    sCustom = sCustom.Replace("\\", "");
                    sCustom = sCustom.Replace("/", "");
                    sCustom = sCustom.Replace(":", "");
                    sCustom = sCustom.Replace("*", "");
                    sCustom = sCustom.Replace("?", "");
                    sCustom = sCustom.Replace("\"", "");
                    sCustom = sCustom.Replace("<", "");
                    sCustom = sCustom.Replace(">", "");
                    sCustom = sCustom.Replace("|", "");
                }

                string sOutFile = curitem.FileName;
                if (sCustom != null)
                    sOutFile = curitem.FileName + sCustom;

                // add file to encoder
                int iStabFeatureCount = 128;
                bool bStabDrawMotion = false;
                
                bool bResize = false;
                // With auto format off every item is resized; with it on the item's own flag
                // decides.
                if(mainWindow.ucConvertFormat.checkAutoFormat.IsChecked == false)
                    bResize = true;
                else
                    bResize = curitem.bResize;

                bool b2Dto3D = false;
                int i3DMode = 0;
                bool b3DFlip = false;
                int i3DBrightness = 0;
                int i3DDepth = 0;
                int i3DFrames = 1;
                bool b3DNoFlow = false;
                int iRotateAngle = curitem.Angle;
                // A rotation angle is passed only when rotation is switched on for the item;
                // otherwise 0.
                if (curitem.UseRotate == false)
                    iRotateAngle = 0;

                string sOutPath = mainWindow.ucConvertFormat.TextboxConvertPath.Text;

                double dTimeSkipStart = curitem.dCutStartPosition;
                double dTimeSkipEnd = curitem.dCutStopPosition;
                // The convert-only setting replaces the item's cut window with one running from 0
                // to the slider's value.
                if (mainWindow.ucSettings.checkBoxConvertOnly.IsChecked == true)
                {
                    dTimeSkipStart = 0.0;
                    dTimeSkipEnd = mainWindow.ucSettings.sliderConvert.Value;
                }
                // Without a registration, or when bDemoFallback is set, the window is halved: a
                // cut of 10 to 30 ends at 20, and with no end set the end becomes half the
                // duration, or 3 when no duration is known.
                if (mainWindow.ucRegister.g_bIsRegistered == false)
                {
                    if (mainWindow.ucRegister.g_bIsRegisteredDemo == false || this.bDemoFallback == true)
                    {
                        if (curitem.lDuration > 0)
                        {
                            if (dTimeSkipEnd > 0)
                                dTimeSkipEnd = dTimeSkipStart + (dTimeSkipEnd - dTimeSkipStart) / 2;
                            else
                                dTimeSkipEnd = curitem.lDuration / 2;
                        }
                        else
                        {
                            if (dTimeSkipEnd > 0)
                                dTimeSkipEnd = dTimeSkipStart + (dTimeSkipEnd - dTimeSkipStart) / 2.0;
                            else
                                dTimeSkipEnd = 3;
                        }
                    }
                }

                // Queues the item with the assembled settings; null is passed for the
                // stabilization ID, which only the preview paths supply.
                cEncoder.AddVideoFile(bKeepName, curitem.FileLink, sOutFile, sOutPath, mainWindow.ucConvertFormat.g_sExtension, 
                    mainWindow.ucConvertFormat.g_sProfile, dTimeSkipStart, dTimeSkipEnd, 
                    curitem.UseOptimize, curitem.OptimizeValue, curitem.AutoColor, iRotateAngle, curitem.UseStabilize, curitem.StabilizeMode, curitem.StabilizeStrength,
                    iStabFeatureCount, iCurrentPass, bStabDrawMotion, bResize, null, b2Dto3D, i3DMode,
                    b3DFlip, i3DBrightness, i3DDepth, i3DFrames, b3DNoFlow);

                // iSelectedCur becomes the 1-based ordinal of the item now running, which
                // OnConvertProgress uses for the overall bar.
                iSelectedCur++;
                iClipCount++;
                iClipDuration += (int)curitem.lDuration;

                txtInfoFile.Text = "...";
                txtInfoFormat.Text = curitem.CutString;
                txtInfoOutput.Text = mainWindow.ucConvertVideo.txtTimelineOutput.Text;
                txtInfoOptimize.Text = curitem.OptimizeString;
                txtInfoStabilize.Text = curitem.StabilizeString;
                txtInfoRotate.Text = curitem.AngleString;
                try
                {
                    // Exceptions from Run are swallowed, so a failure to start leaves bConverting
                    // set until a stop event or CancelConvert arrives.
                    cEncoder.Run();
                }
                catch (Exception)
                {
                }
            }
            else
            { 
                FinishList(); 
            }
        }

        /// <summary>
        /// Same queue step as ConvertFileList for DVD titles, adding the source check, the time
        /// window and the language and subpicture selection.
        /// </summary>
        private void ConvertDVDList()
        {
            while (iCurConvertIndex < mainWindow.ucConvertVideo.listViewVideoDVD.Items.Count)
            {
                ObservableCollection<VideoDVDListData.VideoDVDListItem> videoCopy =
                    mainWindow.ucConvertVideo.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                if (videoCopy[iCurConvertIndex].IsSelected)
                    break;

                iCurConvertIndex++;
            }

            if (mainWindow.ucRegister.g_bIsRegisteredDemo && iDemoClipCount >= 10)
                iCurConvertIndex = mainWindow.ucConvertVideo.listViewVideoDVD.Items.Count;

            if (mainWindow.ucConvertVideo.listViewVideoDVD.Items.Count > iCurConvertIndex && !bConvertCanceled)
            {
                bConvertCanceled = false;
                ObservableCollection<VideoDVDListData.VideoDVDListItem> videoCopy =
                            mainWindow.ucConvertVideo.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>;
                VideoDVDListData.VideoDVDListItem curitem = videoCopy[iCurConvertIndex];

                //check dvd drive
                FileInfo fiImageFile = new FileInfo(curitem.FileLink);
                // A missing source path ends the run here, directly rather than through
                // FinishList, and restores the Cancel and Done buttons.
                if (!fiImageFile.Exists)
                {
                    XmlElement xmlLang = this.mainWindow.g_xmlLangRoot;
                    try
                    {
                        wndMessage wnd0 = new wndMessage(xmlLang.SelectSingleNode("/Resources/IDS_MSG_T0_DVD_NOT_FOUND").InnerText);
                        wnd0.ShowButtons(false, false, false, false, true);
                        wnd0.ShowDialog();
                    }
                    catch (Exception) { }
                    bConverting = false;
                    mainWindow.btnProgressCancel.Visibility = Visibility.Hidden;
                    mainWindow.btnProgressDone.Visibility = Visibility.Visible;
                    return;
                }

                if (curitem.UseStabilize == true && iCurrentPass == 0)
                    iCurrentPass = 1;
                else if (curitem.UseStabilize == true && iCurrentPass == 1)
                    iCurrentPass = 2;

                if (mainWindow.ucConvertFormat.checkAutoFormat.IsChecked == true)
                    mainWindow.ucConvertFormat.SetXMLIn2OutProfile();
                else
                    mainWindow.ucConvertFormat.SetXMLVideoProfile();

                //create filename
                bool bKeepName = false;
                if (mainWindow.ucSettings.radioKeepName.IsChecked == true)
                    bKeepName = true;
                string sCustom = null;
                if (mainWindow.ucSettings.radioAddCustom.IsChecked == true)
                {
                    sCustom = mainWindow.ucSettings.txtCustomString.Text;
                    sCustom = sCustom.Replace("\\", "");
                    sCustom = sCustom.Replace("/", "");
                    sCustom = sCustom.Replace(":", "");
                    sCustom = sCustom.Replace("*", "");
                    sCustom = sCustom.Replace("?", "");
                    sCustom = sCustom.Replace("\"", "");
                    sCustom = sCustom.Replace("<", "");
                    sCustom = sCustom.Replace(">", "");
                    sCustom = sCustom.Replace("|", "");
                }
                string sOutFile = curitem.FileName;
                if (sCustom != null)
                    sOutFile = curitem.FileName + sCustom;

                // add file to converter
                double dStartTime = 0;
                double dStopTime = 0;
                // Without chapters, the title window comes from the item's start and duration,
                // in seconds, so 25000000 gives 2.5. Items with chapters pass 0 and -1 instead.
                if (curitem.iNumberOfChapters == 0)
                {
                    dStartTime = curitem.lStartTime / 10000000.0;
                    dStopTime = (curitem.lStartTime + curitem.lDuration) / 10000000.0;
                }
                else
                {
                    dStartTime = 0;
                    dStopTime = -1;
                }

                // Converts the chosen audio language and subpicture indexes into the stream IDs
                // the converter expects.
                int iLanguageID = (int)curitem.ColLanguageIDs[curitem.iSelectedLanguage];
                int iSubpictureID = (int)curitem.ColSubpictureIDs[curitem.iSelectedSubpicture];

                int iStabFeatureCount = 128;
                bool bStabDrawMotion = false;
                bool bResize = false;
                if (mainWindow.ucConvertFormat.checkAutoFormat.IsChecked == false)
                    bResize = true;
                else
                    bResize = curitem.bResize;

                bool b2Dto3D = false;
                int i3DMode = 0;
                bool b3DFlip = false;
                int i3DBrightness = 0;
                int i3DDepth = 0;
                int i3DFrames = 1;
                bool b3DNoFlow = false;
                int iRotateAngle = curitem.Angle;
                if (curitem.UseRotate == false)
                    iRotateAngle = 0;

                string sOutPath = mainWindow.ucConvertFormat.TextboxConvertPath.Text;

                double dTimeSkipStart = curitem.dCutStartPosition;
                double dTimeSkipEnd = curitem.dCutStopPosition;
                if (mainWindow.ucSettings.checkBoxConvertOnly.IsChecked == true)
                {
                    dTimeSkipStart = 0.0;
                    dTimeSkipEnd = mainWindow.ucSettings.sliderConvert.Value;
                }
                if (mainWindow.ucRegister.g_bIsRegistered == false)
                {
                    if (mainWindow.ucRegister.g_bIsRegisteredDemo == false || this.bDemoFallback == true)
                    {
                        if (curitem.lDuration > 0)
                        {
                            if (dTimeSkipEnd > 0)
                                dTimeSkipEnd = dTimeSkipStart + (dTimeSkipEnd - dTimeSkipStart) / 2;
                            else
                                dTimeSkipEnd = curitem.lDuration / 10000000 / 2;
                        }
                        else
                        {
                            if (dTimeSkipEnd > 0)
                                dTimeSkipEnd = dTimeSkipStart + (dTimeSkipEnd - dTimeSkipStart) / 2.0;
                            else
                                dTimeSkipEnd = 3;
                        }
                    }
                }

                cEncoder.AddVideoDVD(bKeepName, curitem.FileLink, curitem.iTitle, sOutPath, dStartTime, dStopTime, 
                    iLanguageID, iSubpictureID, sOutFile, 
                    mainWindow.ucConvertFormat.g_sExtension, mainWindow.ucConvertFormat.g_sProfile, dTimeSkipStart, dTimeSkipEnd, 
                    curitem.UseOptimize, curitem.OptimizeValue, curitem.AutoColor, iRotateAngle, curitem.UseStabilize, curitem.StabilizeMode, curitem.StabilizeStrength,
                    iStabFeatureCount, iCurrentPass, bStabDrawMotion, bResize, null, b2Dto3D, i3DMode,
                    b3DFlip, i3DBrightness, i3DDepth, i3DFrames, b3DNoFlow);

                iSelectedCur++;
                iClipCount++;
                // Adds the duration scaled the same way, whereas the file path adds lDuration as
                // it stands.
                iClipDuration += (int)(curitem.lDuration / 10000000);

                txtInfoFile.Text = "...";
                txtInfoFormat.Text = curitem.CutString;
                txtInfoOutput.Text = mainWindow.ucConvertVideo.txtTimelineOutput.Text;
                txtInfoOptimize.Text = curitem.OptimizeString;
                txtInfoStabilize.Text = curitem.StabilizeString;
                txtInfoRotate.Text = curitem.AngleString;
                try
                {
                    cEncoder.Run();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                FinishList();
            }
        }

        /// <summary>
        /// Preview step for a single file: it uses the preview profile, no cut window, forced
        /// resizing and the item's StabID, and finishes the preview when the item is null or the
        /// run was canceled.
        /// </summary>
        private void ConvertFileList(VideoFileListData.VideoFileListItem curitem)
        {
            if (curitem != null && !bConvertCanceled)
            {
                bConvertCanceled = false;

                string sOutFile = curitem.FileName;

                mainWindow.ucConvertFormat.SetPreviewProfile();

                //add file to encoder
                int iStabFeatureCount = 128;
                bool bStabDrawMotion = false;
                bool bResize = true;
                bool b2Dto3D = false;
                int i3DMode = 0;
                bool b3DFlip = false;
                int i3DBrightness = 0;
                int i3DDepth = 0;
                int i3DFrames = 1;
                bool b3DNoFlow = false;

                int iRotateAngle = curitem.Angle;
                if (curitem.UseRotate == false)
                    iRotateAngle = 0;

                string sOutPath = mainWindow.ucConvertFormat.TextboxConvertPath.Text;

                double dTimeSkipStart = 0.0;
                double dTimeSkipEnd = 0.0;

                sCurStabID = curitem.StabID;
                // The keep-name flag is always false here, and the item's StabID is passed to the
                // converter, unlike in list conversion.
                cEncoder.AddVideoFile(false, curitem.FileLink, sOutFile, sOutPath, mainWindow.ucConvertFormat.g_sExtension, 
                    mainWindow.ucConvertFormat.g_sProfile, dTimeSkipStart, dTimeSkipEnd, 
                    curitem.UseOptimize, curitem.OptimizeValue, curitem.AutoColor, iRotateAngle, curitem.UseStabilize, curitem.StabilizeMode, curitem.StabilizeStrength,
                    iStabFeatureCount, iCurrentPass, bStabDrawMotion, bResize, curitem.StabID, b2Dto3D, i3DMode,
                    b3DFlip, i3DBrightness, i3DDepth, i3DFrames, b3DNoFlow);

                try
                {
                    cEncoder.Run();
                }
                catch (Exception)
                {
                }
            }
            else
            { FinishPreview(); }
        }

        /// <summary>
        /// Preview step for a single DVD title, built like the list version but with the preview
        /// profile, no cut window and the item's StabID.
        /// </summary>
        private void ConvertDVDList(VideoDVDListData.VideoDVDListItem curitem)
        {
            if (curitem != null && !bConvertCanceled)
            {
                bConvertCanceled = false;

                //check dvd drive
                FileInfo fiImageFile = new FileInfo(curitem.FileLink);
                // On a missing source the preview ends here and only the preview buttons are
                // restored; FinishPreview is not called.
                if (!fiImageFile.Exists)
                {
                    XmlElement xmlLang = this.mainWindow.g_xmlLangRoot;
                    try
                    {
                        wndMessage wnd0 = new wndMessage(xmlLang.SelectSingleNode("/Resources/IDS_MSG_T0_DVD_NOT_FOUND").InnerText);
                        wnd0.ShowButtons(false, false, false, false, true);
                        wnd0.ShowDialog();
                    }
                    catch (Exception) { }
                    bConverting = false;
                    mainWindow.ucConvertVideo.btnStabilizePreview.Visibility = Visibility.Visible;
                    mainWindow.ucConvertVideo.btnStabilizeCancel.Visibility = Visibility.Hidden;
                    return;
                }

                string sOutFile = curitem.FileName;

                mainWindow.ucConvertFormat.SetPreviewProfile();

                // add file to converter
                double dStartTime = 0;
                double dStopTime = 0;
                // Same window rule as the list conversion.
                if (curitem.iNumberOfChapters == 0)
                {
                    dStartTime = curitem.lStartTime / 10000000.0;
                    dStopTime = (curitem.lStartTime + curitem.lDuration) / 10000000.0;
                }
                else
                {
                    dStartTime = 0;
                    dStopTime = -1;
                }

                int iLanguageID = (int)curitem.ColLanguageIDs[curitem.iSelectedLanguage];
                int iSubpictureID = (int)curitem.ColSubpictureIDs[curitem.iSelectedSubpicture];

                int iStabFeatureCount = 128;
                bool bStabDrawMotion = false;
                bool bResize = true;
                bool b2Dto3D = false;
                int i3DMode = 0;
                bool b3DFlip = false;
                int i3DBrightness = 0;
                int i3DDepth = 0;
                int i3DFrames = 1;
                bool b3DNoFlow = false;

                int iRotateAngle = curitem.Angle;
                if (curitem.UseRotate == false)
                    iRotateAngle = 0;

                string sOutPath = mainWindow.ucConvertFormat.TextboxConvertPath.Text;

                double dTimeSkipStart = 0.0;
                double dTimeSkipEnd = 0.0;

                sCurStabID = curitem.StabID;
                cEncoder.AddVideoDVD(false, curitem.FileLink, curitem.iTitle, sOutPath,
                    dStartTime, dStopTime, iLanguageID, iSubpictureID,
                    sOutFile, mainWindow.ucConvertFormat.g_sExtension, 
                    mainWindow.ucConvertFormat.g_sProfile, dTimeSkipStart, dTimeSkipEnd, 
                    curitem.UseOptimize, curitem.OptimizeValue, curitem.AutoColor, iRotateAngle, curitem.UseStabilize, curitem.StabilizeMode, curitem.StabilizeStrength,
                    iStabFeatureCount, iCurrentPass, bStabDrawMotion, bResize, curitem.StabID, b2Dto3D, i3DMode,
                    b3DFlip, i3DBrightness, i3DDepth, i3DFrames, b3DNoFlow);

                try
                {
                    cEncoder.Run();
                }
                catch (Exception)
                {
                }
            }
            else
            { FinishPreview(); }
        }

        /// <summary>
        /// Ends a list run: it resets the counters, status and progress displays and swaps the
        /// Cancel and Done buttons. After a cancel it offers to delete the partial output;
        /// otherwise it may beep, shut down and report success.
        /// </summary>
        private void FinishList()
        {
            iCurConvertIndex = 0;
            iSelectedAll = 0;
            iSelectedCur = 0;

            XmlElement xmlLang = mainWindow.g_xmlLangRoot;

            try
            {
                XmlNode xmlNode = xmlLang.SelectSingleNode("/Resources/IDS_DLG_T0_INFO_DONE");
                txtConvertStatus.Text = xmlNode.InnerText;
            }
            catch (Exception)
            { }

            txtInfoFile.Text = "";
            txtInfoFormat.Text = "";
            txtInfoOutput.Text = "";
            txtInfoOptimize.Text = "";
            txtInfoStabilize.Text = "";
            txtInfoRotate.Text = "";
            progConvertCurrent.Value = 0.0;
            progConvertAll.Value = 0.0;
            txtConvertAll.Text = "0%";
            mainWindow.btnProgressCancel.Visibility = Visibility.Hidden;
            mainWindow.btnProgressDone.Visibility = Visibility.Visible;

            // sCurConvertPath is the last output path reported by a progress event; answering yes
            // deletes that partly written file.
            if (bConvertCanceled)
            {
                bConvertCanceled = false;
                try
                {
                    wndMessage wnd0 = new wndMessage(xmlLang.SelectSingleNode("/Resources/IDS_MSG_Q0_DELETE_INCOMPLETE_FILE").InnerText);
                    wnd0.ShowButtons(true, true, false, false, false);
                    bool? result = wnd0.ShowDialog();
                    if (result.Value == true)
                        System.IO.File.Delete(this.sCurConvertPath);
                }
                catch (Exception) { }
            }
            else
            {
                if(mainWindow.ucSettings.checkBoxAudioSignal.IsChecked == true)
                    SystemSounds.Beep.Play();

                // Runs the Windows shutdown command to power off at once and force running
                // applications to close.
                if (checkBoxShutdown.IsChecked == true)
                {
                    Process.Start("Shutdown", "-s -f -t 0");
                }
                
                try
                {
                    wndMessage wnd0 = new wndMessage(xmlLang.SelectSingleNode("/Resources/IDS_MSG_T0_CONVERT_SUCCESS").InnerText);
                    wnd0.ShowButtons(false, false, true, false, false);
                    wnd0.ShowDialog();
                }
                catch (Exception) { }
            }
            // Clearing bConverting here is what lets StartConvert or StartPreview begin a new run.
            sCurConvertPath = null;
            bConverting = false;
            txtConvertStartTime.Text = "00 : 00 : 00";
            txtConvertStopTime.Text = "00 : 00 : 00";
            mainWindow.TaskbarItemInfo.ProgressValue = 0.0;
            mainWindow.TaskbarItemInfo.ProgressState = Shell.TaskbarItemProgressState.None;
        }

        /// <summary>
        /// Ends a preview: it fills the preview bar unless canceled and restores its buttons. After
        /// a cancel it deletes the folder named by sCurStabID under the application-data folder,
        /// then turns enhanced preview off.
        /// </summary>
        private void FinishPreview()
        {
            if (!bConvertCanceled)
                mainWindow.ucConvertVideo.progStabilize.Value = 1000;

            mainWindow.ucConvertVideo.btnStabilizePreview.Visibility = Visibility.Visible;
            mainWindow.ucConvertVideo.btnStabilizeCancel.Visibility = Visibility.Hidden;
            if (bConvertCanceled)
            {
                bConvertCanceled = false;
                mainWindow.ucConvertVideo.progStabilize.Value = 0.0;

                try
                {
                    // The folder is built from the roaming application-data path, a fixed vendor
                    // folder, the application title, Logs and the stabilization ID; errors while
                    // deleting are ignored.
                    string path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    path = path + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Logs\\" + sCurStabID;
                    DirectoryInfo di = new DirectoryInfo(path);
                    if (di.Exists)
                        di.Delete(true);
                }
                catch (Exception) { }
            }

            mainWindow.ucConvertVideo.EnhancePreview(false);
            sCurConvertPath = null;
            bConverting = false;
            mainWindow.TaskbarItemInfo.ProgressValue = 0.0;
            mainWindow.TaskbarItemInfo.ProgressState = Shell.TaskbarItemProgressState.None;
        }

        /// <summary>
        /// Returns once the main window reports it is closing; a call arriving on a worker thread
        /// is posted back to this control's dispatcher.
        /// </summary>
        private void cEncoder_OnMediaConverterError(object sender, MediaConverterErrorEventArgs e)
        {
            if (mainWindow.bClosingApp)
                return;

            if (!mainWindow.ucConvertProgress.CheckAccess())
            {
                mainWindow.ucConvertProgress.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new MediaConverterErrorEventHandler(cEncoder_OnMediaConverterError),
                    sender, new object[] { e });
                return;
            }
        }

        /// <summary>
        /// Converter events may come from a worker thread; the handler re-posts itself through
        /// BeginInvoke so OnConvertStop always runs on the UI thread.
        /// </summary>
        private void cEncoder_OnMediaConverterStop(object sender, MediaConverterStopEventArgs e)
        {
            if (mainWindow.bClosingApp)
                return;

            // check for non UI thread
            if (!mainWindow.ucConvertProgress.CheckAccess())
            {
                mainWindow.ucConvertProgress.Dispatcher.
                    BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new MediaConverterStopEventHandler(cEncoder_OnMediaConverterStop),
                        sender, new object[] { e });
                return;
            }
            else
            {
                OnConvertStop();
            }
        }

        /// <summary>
        /// Marshals like the stop handler, then passes the reported value and output path to
        /// OnConvertProgress.
        /// </summary>
        private void cEncoder_OnMediaConverterProgress(object sender, MediaConverterProgressEventArgs e)
        {
            if (mainWindow.bClosingApp)
                return;

            // check for non UI thread
            if (!mainWindow.ucConvertProgress.CheckAccess())
            {
                mainWindow.ucConvertProgress.Dispatcher.
                    BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new MediaConverterProgressEventHandler(cEncoder_OnMediaConverterProgress),
                        sender, new object[] { e });
                return;
            }
            else
            {
                int iProgressValue = e.Progress;
                OnConvertProgress(iProgressValue, e.OutputFile);
            }
        }

        public void OnConvertError(int iErrorCode, string sErrorMsg)
        { 

        }

        /// <summary>
        /// Maps the converter's 0 to 1000 value onto the per-item bar, the overall bar, the percent
        /// text, the remaining-time estimate and the taskbar. In preview mode it only feeds the
        /// preview bar.
        /// </summary>
        public void OnConvertProgress(int iProgressValue, string outputfile)
        {
            if (mainWindow.bClosingApp)
                return;

            if (this.bPreview)
            {
                mainWindow.ucConvertVideo.progStabilize.Minimum = 0;
                mainWindow.ucConvertVideo.progStabilize.Maximum = 1000;
                mainWindow.ucConvertVideo.progStabilize.Value = iProgressValue;
                return;
            }

            this.sCurConvertPath = outputfile;
            // Keeps the text after the last backslash; with no backslash, LastIndexOf returns -1,
            // so nothing is removed.
            string sName = outputfile.Remove(0, outputfile.LastIndexOf("\\") + 1);

            // Each stabilization pass fills half of the item's bar: 400 in pass 1 shows as 200,
            // and 400 in pass 2 as 700.
            if (iCurrentPass == 1)
                iProgressValue = iProgressValue / 2;

            if (iCurrentPass == 2)
                iProgressValue = 500 + iProgressValue / 2;

            int iCur = iSelectedCur;
            txtInfoFile.Text = iCur.ToString() + " / " + iSelectedAll.ToString() + ", " + sName;
            progConvertCurrent.Minimum = 0;
            progConvertCurrent.Maximum = 1000;
            progConvertCurrent.Value = iProgressValue;
            progConvertAll.Minimum = 0;
            // The overall bar gives each selected item 1000 units. With 3 items and the second at
            // 500, the value is 1500 and the text is 1500 / 3 / 10 = 50.0 %.
            progConvertAll.Maximum = iSelectedAll * 1000;
            progConvertAll.Value = (iSelectedCur - 1) * 1000 + iProgressValue;
            double dPercent = (double)(progConvertAll.Value / iSelectedAll)/10.0;
            String sPercent = String.Format("{0:F1}", dPercent);
            txtConvertAll.Text = sPercent + " %";

            //update remaining time
            dtConCurTime = System.DateTime.Now;
            // Start minus now is negative, so the -1.0 below turns the estimate positive.
            TimeSpan tsDelta = dtConStartTime - dtConCurTime;
            double dSeconds = tsDelta.TotalSeconds;
            double dPercentAll = (double)(progConvertAll.Value / iSelectedAll);
            if (dPercentAll > 0)
            {
                // Remaining time is the elapsed time divided by the part done, times the part
                // left: 60 s elapsed at 250 of 1000 gives 60 / 250 * 750 = 180 s, shown as 00 : 03
                // : 00.
                int iSecDelta = (int)(dSeconds / dPercentAll * (1000.0 - dPercentAll) * -1.0);
                int iMin = iSecDelta / 60;
                iSecDelta = iSecDelta % 60;
                int iHour = iMin / 60;
                iMin = iMin % 60; 
                // The variable names do not match their contents, but the text is built as hours :
                // minutes : seconds.
                String sSec = String.Format("{0:D2}", iHour);
                String sMin = String.Format("{0:D2}", iMin);
                String sHour = String.Format("{0:D2}", iSecDelta);
                String asTimeString = sSec + " : " + sMin + " : " + sHour;
                txtConvertStopTime.Text = asTimeString;
            }

            try
            {
                mainWindow.TaskbarItemInfo.ProgressState = Shell.TaskbarItemProgressState.Normal;
                // The taskbar takes a 0 to 1 fraction, so 500 of 1000 becomes 0.5.
                mainWindow.TaskbarItemInfo.ProgressValue = (double)(progConvertAll.Value / iSelectedAll) / 1000.0;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on the UI thread after each conversion ends and advances the chain: preview goes to
        /// FinishPreview, and a list run steps the index and queues the next item.
        /// </summary>
        public void OnConvertStop()
        {
            if (mainWindow.bClosingApp)
                return;

            // update progress
            if (bPreview)
            {
                FinishPreview();
                return;
            }

            if (bConvertCanceled == false)
            {
                //update datetime
                if (mainWindow.ucSettings.checkBoxKeepDate.IsChecked == true && mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
                {
                    try
                    {
                        FileInfo newFile = new FileInfo(this.sCurConvertPath);
                        VideoFileListData.VideoFileListItem curitem = 
                            ((ObservableCollection<VideoFileListData.VideoFileListItem>)mainWindow.ucConvertVideo.listViewVideoFiles.ItemsSource)[iCurConvertIndex];
                        newFile.CreationTime = curitem.CreateTime;
                        newFile.LastWriteTime = curitem.WriteTime;
                        newFile.LastAccessTime = curitem.AccessTime;
                    }
                    catch (Exception) { }
                }
                
                iDemoClipCount++;
            }

            // After pass 1 both the index and the ordinal are stepped back so the increment below
            // lands on the same item, and the clip counter is undone so a stabilized clip counts
            // once.
            if (iCurrentPass == 1)
            {
                //skip index inc
                iCurConvertIndex--;
                iSelectedCur--;
                if (bConvertCanceled == false)
                    iDemoClipCount--;
            }

            // After pass 2 the pass resets to 0, so the next stabilized item starts again at pass
            // 1.
            if (iCurrentPass == 2)
                iCurrentPass = 0;

            iCurConvertIndex++;

            // The next step either queues another item or, when the list is done or canceled,
            // calls FinishList.
            if (mainWindow.ucConvertVideo.eSourceType == ctrlConvertVideo.eSOURCE_TYPE.SOURCE_TYPE_FILE)
                ConvertFileList();
            else
                ConvertDVDList();
        }

        private void btnOpenOutputPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(mainWindow.ucConvertFormat.TextboxConvertPath.Text);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The flags are set before Abort so the stop event that follows sees the cancel, skips the
        /// per-clip updates and ends the run via FinishList or FinishPreview.
        /// </summary>
        public void CancelConvert()
        {
            bConverting = false;
            bConvertCanceled = true;

            try
            {
                cEncoder.Abort();
            }
            catch (Exception) { }
        }

        public void ConvertDone()
        {
            bConverting = false;
        }

        /// <summary>
        /// While the control is visible the main menu and menu buttons are disabled and the sidebar
        /// storyboard plays; hiding the control enables them again.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                mainWindow.MainMenu.IsEnabled = false;
                mainWindow.stackMenuButtons.IsEnabled = false;
                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Visible;
                ((System.Windows.Media.Animation.Storyboard)this.FindResource("StoryboardSidebarIn")).Begin(this);
            }
            else
            {
                mainWindow.MainMenu.IsEnabled = true;
                mainWindow.stackMenuButtons.IsEnabled = true;
                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Collapsed;
            }
            
        }
	}
}
