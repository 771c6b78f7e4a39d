/*
 * Handles the effects side of the video conversion control: jpg snapshots from the preview and
 * original players, dropping a list item onto the timeline, the cut range, and the optimize,
 * stabilize and rotate settings. Each effect group reads its controls into a holder object, builds
 * a summary text and copies the values into the loaded file or DVD item, or into every row of the
 * current list when none is loaded, then refreshes the preview. A drop makes the item the loaded
 * one, refreshes all three groups and starts a BackgroundWorker chain that fills ten timeline
 * thumbnails, one run per image. The Default buttons write to the registry and the holders'
 * user-default fields; the Reset buttons read the holders' default fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Collections.ObjectModel;
using System.IO;
using System.Security;

using System.Windows.Controls.Primitives;

using System.Windows.Forms;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using System.Windows.Media.Effects;

using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Xml;
using MessBox = System.Windows.MessageBox;
using VideoFileListData;
using VideoDVDListData;
using VideoExplorer;

namespace VideoMizer2
{
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl
    {
        //input type
        public enum eSOURCE_TYPE
        {
            /// <summary>
            /// Only FILE and DVD are tested in this file; any other value of eSourceType sends the
            /// snapshot name lookup down the DVD branch and makes the three effect refreshers skip
            /// both the loaded-item and the apply-to-all updates.
            /// </summary>
            SOURCE_TYPE_FILE,
            SOURCE_TYPE_DVD,
            SOURCE_TYPE_STREAM,
            SOURCE_TYPE_UNKNOWN
        }

        //Snapshots
        public void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            // Nothing can be captured until a file or DVD item has been loaded, for example by a
            // drop on the timeline.
            if (curLoadedVideoItem == null && curLoadedDVDItem == null)
            {
                return;
            }

            System.Windows.Forms.SaveFileDialog destFileDlg = new System.Windows.Forms.SaveFileDialog();
            String destFileName = "";

            // The suggested name comes from the selected row of the list that matches the source
            // type, not from the loaded item; the checks below leave without showing a dialog when
            // the list is empty, no row is selected or more than one row is selected.
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    return;
                }

                //Check selection is valid
                if (listViewVideoFiles.SelectedIndex < 0 || listViewVideoFiles.SelectedIndex >= listViewVideoFiles.Items.Count)
                {
                    return;
                }
                //Check list is not empty
                if (listViewVideoFiles.Items.Count == 0)
                {
                    return;
                }
                //Check is only one selected
                if (listViewVideoFiles.SelectedItems.Count > 1)
                {
                    return;
                }
                // SelectedIndex is used directly as an index into the bound collection, so the row
                // order on screen is taken to match the collection order.
                int listIndex = listViewVideoFiles.SelectedIndex;

                ObservableCollection<VideoFileListItem> tmpCol = listViewVideoFiles.ItemsSource as ObservableCollection<VideoFileListItem>;

                destFileName = tmpCol[listIndex].FileName;
            }
            else
            {
                // The DVD branch takes the suggested name from the selected DVD row under the same
                // checks as the file branch.
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    return;
                }
                //Check selection is valid
                if (listViewVideoDVD.SelectedIndex < 0 || listViewVideoDVD.SelectedIndex >= listViewVideoDVD.Items.Count)
                {
                    return;
                }
                //Check list is not empty
                if (listViewVideoDVD.Items.Count == 0)
                {
                    return;
                }
                //Check is only one selected
                if (listViewVideoDVD.SelectedItems.Count > 1)
                {
                    return;
                }
                int listIndex = listViewVideoDVD.SelectedIndex;

                ObservableCollection<VideoDVDListItem> tmpCol = listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListItem>;

                destFileName = tmpCol[listIndex].FileName;
            }
            
            // Only jpg names are offered; DefaultExt adds .jpg when the user types a name without
            // an extension.
            destFileDlg.FileName = destFileName;
            destFileDlg.DefaultExt = "jpg";
            destFileDlg.Filter = "(*.jpg)|*.jpg";

            // Cancel or closing the dialog leaves without creating any file.
            DialogResult result = destFileDlg.ShowDialog();
            // Process save file dialog box results 
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The settings panel chooses between one pair of pictures at the current position and
            // a series spread over the whole video.
            if (mainWindow.ucSettings.radioScrSingle.IsChecked == true)
            {
                // The base is the chosen path with .jpg removed; while '<base> videomizer.jpg'
                // exists a counter is added. With 'clip.jpg' chosen and 'clip videomizer.jpg' and
                // 'clip 1 videomizer.jpg' present, the loop stops at counter 2 and passes 'clip
                // 2.jpg' on, which becomes 'clip 2 videomizer.jpg' and 'clip 2 original.jpg'. With
                // no clash the bare base 'clip' is passed on.
                String FileNameOnly = destFileDlg.FileName.Replace(".jpg", "");
                String FileNameOnly2 = FileNameOnly;
                FileInfo fi = new FileInfo(FileNameOnly + " videomizer.jpg");
                int counter = 0;
                while (fi.Exists == true)
                {
                    counter++;
                    fi = new FileInfo(FileNameOnly + " " + counter + " videomizer.jpg");
                    FileNameOnly2 = FileNameOnly + " " + counter + ".jpg";
                }
                CreateSingleScreenshot(FileNameOnly2);
            }
            else
            {
                // Series mode probes the first picture of a series, '<base> 0001 videomizer.jpg',
                // and on a clash switches to '<base> (n)'. With 'clip.jpg' chosen and only 'clip
                // 0001 videomizer.jpg' present, 'clip (1).jpg' is passed on and the series is
                // written as 'clip (1) 0001 videomizer.jpg', 'clip (1) 0002 videomizer.jpg' and so
                // on.
                String FileNameOnly = destFileDlg.FileName.Replace(".jpg", "");
                String FileNameOnly2 = FileNameOnly;
                FileInfo fi = new FileInfo(FileNameOnly + " 0001 videomizer.jpg");
                int counter = 0;
                while (fi.Exists == true)
                {
                    counter++;
                    fi = new FileInfo(FileNameOnly + " (" + counter + ") 0001 videomizer.jpg");
                    FileNameOnly2 = FileNameOnly + " (" + counter + ").jpg";
                }
                CreateScreenshots(FileNameOnly2);
            }
        }
        //
        private void CreateSingleScreenshot(String outname)
        {
            //create a Diff capture
            double dPos = ctrlPreviewPlayer.GetCurrentPosistion();
            // The original player is moved to the preview player's position first, so the two
            // pictures show the same moment and can be compared.
            ctrlOriginalPlayer.SetCurrentPosistion(dPos);

            // Each capture sits in its own try block, so a failed preview capture does not stop
            // the original capture; failures are dropped without any message.
            try
            {
                //outEncodePlayer
                String outname_1 = outname.Replace(".jpg", "");
                // With outname 'clip 2.jpg' this gives 'clip 2 videomizer.jpg'; the original
                // picture below uses the same base with ' original.jpg'.
                outname_1 = outname_1 + " videomizer.jpg";
                ctrlPreviewPlayer.PlayerCapture(outname_1);
            }
            catch (Exception ex1)
            {
            }

            try
            {
                //outOrgPlayer
                String outname_2 = outname.Replace(".jpg", "");
                outname_2 = outname_2 + " original.jpg";
                ctrlOriginalPlayer.PlayerCapture(outname_2);
            }
            catch (Exception ex1)
            {
            }
        }
        //
        private void CreateScreenshots(String outname)
        {
            //create a Diff capture
            double dPos = ctrlPreviewPlayer.GetCurrentPosistion();
            ctrlOriginalPlayer.SetCurrentPosistion(dPos);

            // Duration and interval are cut to whole numbers in the players' position units. The
            // slider gives the spacing and fileStep the number of pictures, so a duration of 125
            // with a slider of 30 gives 4 pairs at 30, 60, 90 and 120.
            int fileDur = (int)(ctrlPreviewPlayer.GetCurrentDuration());
            int fileScreenshot = (int)(mainWindow.ucSettings.sliderScreenshot.Value);
            int fileStep = fileDur / fileScreenshot;

            // Pictures are numbered from 1 and taken at whole multiples of the interval, never at
            // position 0; both players are set to the same position before each pair, which
            // overrides the position copied above.
            for (int iScr = 1; iScr <= fileStep; iScr++)
            {
                ctrlPreviewPlayer.SetCurrentPosistion(iScr * fileScreenshot);
                ctrlOriginalPlayer.SetCurrentPosistion(iScr * fileScreenshot);
                try
                {
                    String outname_1 = outname.Replace(".jpg", "");
                    // The number is padded to four digits, so picture 7 from base 'clip' becomes
                    // 'clip 0007 videomizer.jpg' and 'clip 0007 original.jpg'; a failed capture
                    // skips only that picture and the loop goes on.
                    outname_1 = outname_1 + " " + string.Format("{0:0000}", iScr) + " videomizer.jpg";
                    ctrlPreviewPlayer.PlayerCapture(outname_1);
                }
                catch (Exception ex1)
                {
                }

                try
                {
                    String outname_2 = outname.Replace(".jpg", "");
                    outname_2 = outname_2 + " " + string.Format("{0:0000}", iScr) + " original.jpg";
                    ctrlOriginalPlayer.PlayerCapture(outname_2);
                }
                catch (Exception ex1)
                {
                }
            }
        }

        // gridTimeline_Drop
        private void gridTimeline_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // File drops from outside are recognised but do nothing; only the two custom drag
            // formats below load an item.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
            }
            else if(e.Data.GetDataPresent("dragListItem"))            
            {
                // For plain files the thumbnail title is -1, while DVD drops pass the item's own
                // title number.
                String   sFileResource = "";
                int      iFileResourceTitle = -1;
                
                //sideload info, codec, size...
                VideoFileListData.VideoFileListItem droppedItem = e.Data.GetData("dragListItem") as VideoFileListData.VideoFileListItem;

                XmlElement rootNode = mainWindow.g_xmlLangRoot;

                try
                {
                    // The summary joins the item's format with the localised video and audio
                    // labels and whatever the two thumb detail text blocks show at the moment; a
                    // missing resource node throws and leaves the previous summary in place.
                    String videoLoc = rootNode.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
                    String audioLoc = rootNode.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;
                    txtTimelineInput.Text = droppedItem.FileFormat + ", " + videoLoc + " " + txtListThumbVideo.Text + " - " + audioLoc + " " + txtListThumbAudio.Text;
                }
                catch (Exception ex1)
                {
                }

                // The item is made the loaded one before RefreshAllSettings because each refresher
                // writes the current effect controls into curLoadedVideoItem, so the dropped item
                // takes on the panel's present settings.
                curLoadedVideoItem = droppedItem;

                RefreshAllSettings();
                // RefreshAllSettings has already refreshed the preview after each group with
                // false; this call passes true once the new item is in place.
                EnhancePreview(true);

                //Thumb from file
                // 1) title 2) first 10 thumbs
                try
                {
                    sFileResource = droppedItem.FileLink;
                    iFileResourceTitle = -1;
                    
                    //sideload thumbs...
                    bTimelineLoaderNewFile = true;
                    // A BackgroundWorker throws if started while busy, so a running chain is only
                    // flagged for cancel; the new file, title and spacing are stored now, and the
                    // completion handler restarts from thumbnail 0 once the current run ends.
                    if (bgTimelineLoader.IsBusy == true)
                    {

                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = sFileResource;
                        iTimelineLoaderTitle = iFileResourceTitle;
                        // Thumbnails are spaced one tenth of the player slider's maximum less 1;
                        // with a maximum of 601 the spacing is 60 and the ten runs ask for
                        // positions 60, 120 and so on up to 600.
                        nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10;

                        bCancelTimelineLoader = true;
                    }
                    else
                    {
                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = sFileResource;
                        iTimelineLoaderTitle = iFileResourceTitle;
                        nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10;
                        
                        // Starts the first run; each completed run starts the next one until ten
                        // images are shown.
                        bgTimelineLoader.RunWorkerAsync();
                    }
                }
                catch (Exception ex1)
                {
                }

            }
            else if (e.Data.GetDataPresent("dragDVDItem"))
            {
                String sFileResource = "";
                int iFileResourceTitle = -1;

                //sideload info, codec, size...
                VideoDVDListData.VideoDVDListItem droppedItem = e.Data.GetData("dragDVDItem") as VideoDVDListData.VideoDVDListItem;

                XmlElement rootNode = mainWindow.g_xmlLangRoot;

                try
                {
                    String videoLoc = rootNode.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
                    String audioLoc = rootNode.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;
                    // DVD drops show the fixed word 'DVD' where file drops show the item's format.
                    txtTimelineInput.Text = "DVD" + ", " + videoLoc + " " + txtListThumbVideo.Text + " - " + audioLoc + " " + txtListThumbAudio.Text;
                }
                catch (Exception ex1)
                {   
                }

                // As for files, the DVD item becomes the loaded one before the refresh, so it
                // takes the panel's current effect settings.
                curLoadedDVDItem = droppedItem;

                RefreshAllSettings();
                EnhancePreview(true);

                //Thumb from file
                // 1) title 2) first 10 thumbs
                try
                {
                    sFileResource = droppedItem.FileLink;
                    // DVD thumbnails are read from the item's title number instead of -1.
                    iFileResourceTitle = droppedItem.iTitle;

                    //sideload thumbs...
                    bTimelineLoaderNewFile = true;

                    // Same cancel-or-start choice as in the file branch, with the same spacing
                    // rule.
                    if (bgTimelineLoader.IsBusy == true)
                    {

                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = sFileResource;
                        iTimelineLoaderTitle = iFileResourceTitle;
                        nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10;

                        bCancelTimelineLoader = true;
                    }
                    else
                    {
                        iTimelineLoaderCurThumbIndex = 0;
                        sTimelineLoaderCurFile = sFileResource;
                        iTimelineLoaderTitle = iFileResourceTitle;
                        nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10;

                        bgTimelineLoader.RunWorkerAsync();
                    }
                }
                catch (Exception ex1)
                {
                }
            }
        }

        // bgTimelineLoader_DoWork
        private void bgTimelineLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            //process other thumbValues...
            VideoThumbnail thumbHndl = new VideoThumbnail();
            // Runs on a worker thread and fetches one thumbnail for the index in
            // iTimelineLoaderCurThumbIndex; if fetching throws, the result stays null and that
            // slot later shows no image.
            BitmapSource resultBitMap = null;

            // Index 0 asks for one spacing in, not position 0, so the ten images cover spacings 1
            // to 10; index 3 with a spacing of 60 asks for position 240.
            double smartIndex = (iTimelineLoaderCurThumbIndex + 1) * nTimelineLoaderCurDuration;
            try
            {
                thumbHndl.GetThumbnailBitmap(sTimelineLoaderCurFile, iTimelineLoaderTitle, smartIndex, out resultBitMap);
            }
            catch (Exception ex1)
            {   
            }

            // Return the result through the Result property
            e.Result = resultBitMap;
        }

        // bgTimelineLoader_RunWorkerCompleted
        private void bgTimelineLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after each thumbnail. After a cancel the bitmap belongs to the
            // old file and is dropped; if a new file is waiting the chain restarts at index 0 with
            // the stored fields, otherwise it stops here.
            if (bCancelTimelineLoader == true)
            {
                bCancelTimelineLoader = false;

                if (bTimelineLoaderNewFile == true)
                {
                    bTimelineLoaderNewFile = false;

                    //sideload thumbs...
                    iTimelineLoaderCurThumbIndex = 0;
                    bgTimelineLoader.RunWorkerAsync();
                }

                return;
            }

            // The finished index picks one of the ten image controls; the cast gives null when the
            // worker returned no bitmap, which clears that slot.
            if (iTimelineLoaderCurThumbIndex == 0)
            {
                imgTimline0.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 1)
            {
                imgTimline1.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 2)
            {
                imgTimline2.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 3)
            {
                imgTimline3.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 4)
            {
                imgTimline4.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 5)
            {
                imgTimline5.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 6)
            {
                imgTimline6.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 7)
            {
                imgTimline7.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 8)
            {
                imgTimline8.Source = (BitmapSource)e.Result;
            }
            else if (iTimelineLoaderCurThumbIndex == 9)
            {
                imgTimline9.Source = (BitmapSource)e.Result;
            }

            // After index 9 the chain ends; otherwise the worker is started again, which is
            // allowed because IsBusy is already false when this handler runs.
            iTimelineLoaderCurThumbIndex++;
            if (iTimelineLoaderCurThumbIndex > 9)
            {
                return;
            }

            bgTimelineLoader.RunWorkerAsync();
        }
        //
        private void cutSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the cut slider copies both thumbs into the cut range, then recomputes and
            // saves it.
            dStartPosition = cutSlider.LowerValue;
            dStopPosition = cutSlider.UpperValue;

            CalculateValues();

            //if set full length then unset
            if (cutSlider.LowerValue == cutSlider.Minimum && cutSlider.UpperValue == cutSlider.Maximum)
            {
                // Both thumbs at the ends count as no cut, so the reset clears the item's stored
                // cut and the two time boxes.
                btnCutReset_Click(null, null);
            }
        }
        //
        private void btnCutStart_Click(object sender, RoutedEventArgs e)
        {  
            // The playhead is cut to whole units before it becomes the cut start, so 12.8 sets the
            // start and the slider's lower thumb to 12.
            int tmpPos = (int)playerSlider.Value;
            cutSlider.LowerValue = tmpPos;
            dStartPosition = tmpPos;

            CalculateValues();
        }
        //
        private void btnCutStop_Click(object sender, RoutedEventArgs e)
        {
            // Same whole-unit truncation for the cut stop and the upper thumb.
            int tmpPos = (int)playerSlider.Value;
            cutSlider.UpperValue = tmpPos;
            dStopPosition = tmpPos;

            CalculateValues();
        }
        //
        private void btnCutReset_Click(object sender, RoutedEventArgs e)
        {
            // Resets the cut to the full slider range and marks the loaded item as uncut with
            // start and stop 0 and CutString '-'.
            cutSlider.LowerValue = cutSlider.Minimum;
            cutSlider.UpperValue = cutSlider.Maximum;
            dStartPosition = cutSlider.LowerValue;
            dStopPosition = cutSlider.UpperValue;

            txtCutTimeStart.Text = "";
            txtCutTimeStop.Text = "";

            if (curLoadedVideoItem != null)
            {
                try
                {
                    curLoadedVideoItem.dCutStopPosition = 0;
                    curLoadedVideoItem.dCutStartPosition = 0;
                    curLoadedVideoItem.CutString = "-";
                }
                catch (Exception ex1)
                {
                }
            }
            // The DVD item is cleared in its own try block, so a failure on the file item does not
            // stop it, and both are cleared when both are loaded.
            if (curLoadedDVDItem != null)
            {
                try
                {
                    curLoadedDVDItem.dCutStopPosition = 0;
                    curLoadedDVDItem.dCutStartPosition = 0;
                    curLoadedDVDItem.CutString = "-";
                }
                catch (Exception ex1)
                {
                }
            }
        }
        //
        private void CalculateValues()
        {
            //Updated values via slider
            // Start Time
            if (dStartPosition > 0)
            {
                // Splits whole seconds into hours, minutes and seconds, for example 3725 gives
                // 01:02:05.
                int totalSec = (int)(dStartPosition);
                int totalMin = totalSec / 60;
                totalSec = totalSec % 60;
                int totalHour = totalMin / 60;
                totalMin = totalMin % 60;

                String hoursString = String.Format("{0:D2}", totalHour);
                String minString = String.Format("{0:D2}", totalMin);
                String secString = String.Format("{0:D2}", totalSec);

                String timeString = hoursString + ":" + minString + ":" + secString;
            }
            //
            if (dStopPosition > 0)
            {
                int totalSec = (int)(dStopPosition);
                int totalMin = totalSec / 60;
                totalSec = totalSec % 60;
                int totalHour = totalMin / 60;
                totalMin = totalMin % 60;

                String hoursString = String.Format("{0:D2}", totalHour);
                String minString = String.Format("{0:D2}", totalMin);
                String secString = String.Format("{0:D2}", totalSec);

                String timeString = hoursString + ":" + minString + ":" + secString;
            }
            //
            if (dStartPosition > 0 || dStopPosition > 0)
            {
                // SaveCut reads dDuration; when start and stop are both 0 it keeps its previous
                // value, and a stop at or before the start makes it 0 or less.
                dDuration = dStopPosition - dStartPosition;

                if (dDuration > 0)
                {
                    int totalSec = (int)(dDuration);
                    int totalMin = totalSec / 60;
                    totalSec = totalSec % 60;
                    int totalHour = totalMin / 60;
                    totalMin = totalMin % 60;

                    String hoursString = String.Format("{0:D2}", totalHour);
                    String minString = String.Format("{0:D2}", totalMin);
                    String secString = String.Format("{0:D2}", totalSec);

                    String timeString = hoursString + ":" + minString + ":" + secString;
                }
            }

            // Saving follows every recalculation, so each cut change goes straight into the loaded
            // item.
            SaveCut();
        }
        //
        private void SaveCut()
        {
            //save
            if (dDuration <= 0)
            {
                // An empty or reversed range is not stored; start 90 and stop 30 give -60 and the
                // items and time boxes are left unchanged.
                return;
            }

            String startTimeString = "";
            String stopTimeString = "";

            //Updated values via slider
            // Start Time
            if (dStartPosition >= 0)
            {
                // Same hh:mm:ss split as in CalculateValues, except a position of 0 is formatted
                // too, as 00:00:00.
                int totalSec = (int)(dStartPosition);
                int totalMin = totalSec / 60;
                totalSec = totalSec % 60;
                int totalHour = totalMin / 60;
                totalMin = totalMin % 60;

                String hoursString = String.Format("{0:D2}", totalHour);
                String minString = String.Format("{0:D2}", totalMin);
                String secString = String.Format("{0:D2}", totalSec);

                startTimeString = hoursString + ":" + minString + ":" + secString;
            }
            //
            if (dStopPosition >= 0)
            {
                int totalSec = (int)(dStopPosition);
                int totalMin = totalSec / 60;
                totalSec = totalSec % 60;
                int totalHour = totalMin / 60;
                totalMin = totalMin % 60;

                String hoursString = String.Format("{0:D2}", totalHour);
                String minString = String.Format("{0:D2}", totalMin);
                String secString = String.Format("{0:D2}", totalSec);

                stopTimeString = hoursString + ":" + minString + ":" + secString;
            }

            // CutString and the time boxes show start and stop joined by ' - ', for example
            // '00:01:30 - 00:04:00' for 90 and 240.
            if (curLoadedVideoItem != null)
            {
                try
                {
                    curLoadedVideoItem.dCutStopPosition = dStopPosition;
                    curLoadedVideoItem.dCutStartPosition = dStartPosition;
                }
                catch (Exception ex1)
                {
                }

                // Positions and text sit in separate try blocks, so the summary and boxes are
                // still updated if setting the positions throws.
                try
                {
                    curLoadedVideoItem.CutString = startTimeString + " - " + stopTimeString;
                    txtCutTimeStart.Text = startTimeString;
                    txtCutTimeStop.Text = stopTimeString;
                }
                catch (Exception ex1)
                {
                }
            }

            // A DVD item loaded at the same time gets the same cut and rewrites the same two time
            // boxes.
            if (curLoadedDVDItem != null)
            {
                try
                {
                    curLoadedDVDItem.dCutStopPosition = dStopPosition;
                    curLoadedDVDItem.dCutStartPosition = dStartPosition;
                }
                catch (Exception ex1)
                {
                }

                try
                {
                    curLoadedDVDItem.CutString = startTimeString + " - " + stopTimeString;
                    txtCutTimeStart.Text = startTimeString;
                    txtCutTimeStop.Text = stopTimeString;
                }
                catch (Exception ex1)
                {
                }
            }
        }
        //Category: Optimize
        //
        // toggleOptimizePreview_Click
        private void toggleOptimizePreview_Click(object sender, RoutedEventArgs e)
        {
            // The preview toggles only refresh the player; the effect values stored in the items
            // are not changed.
            EnhancePreview(false);
        }
        //
        // toggleStabilizePreview_Click
        private void toggleStabilizePreview_Click(object sender, RoutedEventArgs e)
        {
            EnhancePreview(false);
        }
        //
        // toggleRotatePreview_Click
        private void toggleRotatePreview_Click(object sender, RoutedEventArgs e)
        {
            EnhancePreview(false);
        }
        //
        //Optimize: Pass current data into SETTINGS
        private void RefreshCurOptimizeSettings()
        {
            // Any exception in the refresh skips everything after it, including the item update
            // and the preview refresh.
            try
            {
                // IsChecked.Value throws if a check box is in its indeterminate null state, which
                // ends the whole refresh through the outer catch.
                holderOptimize.bUseOptimize = checkOptimizeVideo.IsChecked.Value;
                holderOptimize.bAutoOptimize = checkAutoOptimize.IsChecked.Value;
                holderOptimize.iOptimizeValue = (int)enhanceQualitySlider.Value;
                holderOptimize.bAutoColor = checkAutoColor.IsChecked.Value;
                holderOptimize.bHDR = checkHDR.IsChecked.Value;

                // Turning optimize on expands its panel, and Auto greys out the manual settings;
                // turning it off greys out both Auto and the manual settings at half opacity.
                if (checkOptimizeVideo.IsChecked == true)
                {
                    checkAutoOptimize.IsEnabled = true;
                    checkAutoOptimize.Opacity = 1;

                    stackOptimizeSettings.IsEnabled = true;
                    stackOptimizeSettings.Opacity = 1;
                    
                    expOptimize.IsExpanded = true;

                    if (checkAutoOptimize.IsChecked == true)
                    {
                        stackOptimizeSettings.IsEnabled = false;
                        stackOptimizeSettings.Opacity = 0.5;
                    }
                    else
                    {
                        stackOptimizeSettings.IsEnabled = true;
                        stackOptimizeSettings.Opacity = 1;
                    }
                }
                else
                {
                    checkAutoOptimize.IsEnabled = false;
                    checkAutoOptimize.Opacity = 0.5;

                    stackOptimizeSettings.IsEnabled = false;
                    stackOptimizeSettings.Opacity = 0.5;
                }

                String sOptimiseStr = "";

                //quality has no meaning if auto is on
                if (checkAutoOptimize.IsChecked == true)
                {
                    try
                    {
                        // The check box content is an XmlNode from the language data, so its text
                        // is the localised label; content of any other type makes the cast throw
                        // and the summary stays empty.
                        sOptimiseStr = ((XmlNode)checkAutoOptimize.Content).InnerText;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    // The manual summary starts with the slider value and a percent sign and
                    // appends the colour and HDR labels after commas, so 75 with both ticked gives
                    // '75%' followed by two labels.
                    sOptimiseStr = enhanceQualitySlider.Value.ToString() + "%";

                    try
                    {
                        if (checkAutoColor.IsChecked == true)
                        {
                            String sVideoColor = ((XmlNode)checkAutoColor.Content).InnerText;
                            sOptimiseStr = sOptimiseStr + ", " + sVideoColor;
                        }
                        if (checkHDR.IsChecked == true)
                        {
                            String sVideoHDR = ((XmlNode)checkHDR.Content).InnerText;
                            sOptimiseStr = sOptimiseStr + ", " + sVideoHDR;
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                }

                // Set before the item update because btnOptimizeAll_Click copies
                // txtOptimizeInfo.Text into every row.
                txtOptimizeInfo.Text = sOptimiseStr;

                //pass to file item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
                {
                    if (curLoadedVideoItem != null)
                    {
                        // With an item loaded only that item changes; with none loaded but rows in
                        // the list, the same values go to every row through btnOptimizeAll_Click.
                        curLoadedVideoItem.UseOptimize = holderOptimize.bUseOptimize;
                        curLoadedVideoItem.AutoOptimize = holderOptimize.bAutoOptimize;
                        curLoadedVideoItem.OptimizeValue = holderOptimize.iOptimizeValue;

                        curLoadedVideoItem.AutoColor = holderOptimize.bAutoColor;
                        curLoadedVideoItem.HDR = holderOptimize.bHDR;

                        // '-' marks the item as not optimized in its summary, while the other
                        // optimize fields above still carry the holder's values.
                        curLoadedVideoItem.OptimizeString = "-";

                        //Current
                        if (checkOptimizeVideo.IsChecked == true)
                        {
                            curLoadedVideoItem.OptimizeString = sOptimiseStr;
                        }
                    }
                    else if (listViewVideoFiles.Items.Count > 0)
                    {
                        //Apply to all
                        btnOptimizeAll_Click(null, null);
                    }
                }
                //pass to dvd item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
                {
                    if (curLoadedDVDItem != null)
                    {
                        curLoadedDVDItem.UseOptimize = holderOptimize.bUseOptimize;
                        curLoadedDVDItem.AutoOptimize = holderOptimize.bAutoOptimize;
                        curLoadedDVDItem.OptimizeValue = holderOptimize.iOptimizeValue;

                        curLoadedDVDItem.AutoColor = holderOptimize.bAutoColor;
                        curLoadedDVDItem.HDR = holderOptimize.bHDR;

                        curLoadedDVDItem.OptimizeString = "-";

                        //Current
                        if (checkOptimizeVideo.IsChecked == true)
                        {
                            curLoadedDVDItem.OptimizeString = sOptimiseStr;
                        }
                    }
                    else if (listViewVideoDVD.Items.Count > 0)
                    {
                        //Apply to all
                        btnOptimizeAll_Click(null, null);
                    }
                }

                //pass to player
                EnhancePreview(false);
            }
            catch (Exception ex1)
            {
            }
        }
        //
        public void checkOptimizeVideo_Click(object sender, RoutedEventArgs e)
        {   
            // Each optimize click rereads all optimize controls, not only the one clicked, so the
            // holder, summary and item are rebuilt together.
            RefreshCurOptimizeSettings();            
        }
        //
        private void checkAutoOptimize_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurOptimizeSettings();
        }
        //
        private void checkAutoColor_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurOptimizeSettings();
        }
        //
        private void checkHDR_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurOptimizeSettings();
        }

        //---
        private void checkOptimizeVideo_Checked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                // Checked also fires while the control is being set up; until bControlInitialized
                // is true the main window menu is left alone.
                return;
            }
            // Keeps the main window's Optimize menu tick in step with this check box.
            mainWindow.mainMenu_Optimize.IsChecked = true;
        }
        //
        private void checkOptimizeVideo_Unchecked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }
            mainWindow.mainMenu_Optimize.IsChecked = false;
        }
        //
        private void checkAutoOptimize_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void checkAutoOptimize_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void enhanceQualitySlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {   
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                // The optimize slider is applied when the mouse button or a key is released, not
                // on each value change.
                return;
            }

            RefreshCurOptimizeSettings();
        }
        //
        private void enhanceQualitySlider_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }

            RefreshCurOptimizeSettings();
        }
        //
        //
        private void checkAutoColor_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void checkAutoColor_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void checkHDR_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void checkHDR_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void btnOptimizeAll_Click(object sender, RoutedEventArgs e)
        {
            //pass to file item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // Copies the holder's values, not the controls, to every row of the current
                // source's list; each row's summary is txtOptimizeInfo.Text, so a refresh must
                // have set it first.
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoFileListItem tmpFileItem in listViewVideoFiles.Items)
                {
                    //---
                    tmpFileItem.UseOptimize = holderOptimize.bUseOptimize;
                    tmpFileItem.AutoOptimize = holderOptimize.bAutoOptimize;
                    tmpFileItem.OptimizeValue = holderOptimize.iOptimizeValue;

                    tmpFileItem.AutoColor = holderOptimize.bAutoColor;
                    tmpFileItem.HDR = holderOptimize.bHDR;

                    //---
                    tmpFileItem.OptimizeString = "-";
                    if (checkOptimizeVideo.IsChecked == true)
                    {
                        tmpFileItem.OptimizeString = txtOptimizeInfo.Text;
                    }
                }
            }
            //pass to dvd item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoDVDListItem tmpFileItem in listViewVideoDVD.Items)
                {
                    //---
                    tmpFileItem.UseOptimize = holderOptimize.bUseOptimize;
                    tmpFileItem.AutoOptimize = holderOptimize.bAutoOptimize;
                    tmpFileItem.OptimizeValue = holderOptimize.iOptimizeValue;

                    tmpFileItem.AutoColor = holderOptimize.bAutoColor;
                    tmpFileItem.HDR = holderOptimize.bHDR;

                    //---
                    tmpFileItem.OptimizeString = "-";
                    if (checkOptimizeVideo.IsChecked == true)
                    {
                        tmpFileItem.OptimizeString = txtOptimizeInfo.Text;
                    }
                }
            }
        }
        //
        private void btnOptimizeDefault_Click(object sender, RoutedEventArgs e)
        {
            //Save as default
            String myRegKeyPath = mainWindow.g_sAppRegKey + @"\Effects";
            // CreateSubKey opens the Effects key under the application's key in HKEY_CURRENT_USER
            // and creates it if it does not exist.
            RegistryKey myRegKey1 = Registry.CurrentUser.CreateSubKey(myRegKeyPath);

            // Booleans go through BoolToInt so they can be stored as DWORD values.
            myRegKey1.SetValue("Optimize", BoolToInt(checkOptimizeVideo.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("AutoOptimize", BoolToInt(checkAutoOptimize.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("OptimizeQuality", enhanceQualitySlider.Value, RegistryValueKind.DWord);//dword

            myRegKey1.SetValue("AutoColor", BoolToInt(checkAutoColor.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("HDR", BoolToInt(checkHDR.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.Close();

            //userdef
            holderOptimize.bUseOptimizeUserDef = (Boolean)(checkOptimizeVideo.IsChecked);
            // The same choices become the holder's user defaults for this session; the casts from
            // bool? throw if a box is indeterminate.
            holderOptimize.bAutoOptimizeUserDef = (Boolean)(checkAutoOptimize.IsChecked);
            holderOptimize.iOptimizeValueUserDef = (int)(enhanceQualitySlider.Value);
            holderOptimize.bAutoColorUserDef = (Boolean)(checkAutoColor.IsChecked);
            holderOptimize.bHDRUserDef = (Boolean)(checkHDR.IsChecked);
        }
        //
        private void btnOptimizeReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reset reads the ...Def fields, which the Default button never writes; Default
                // sets only the ...UserDef fields and the registry.
                checkOptimizeVideo.IsChecked = holderOptimize.bUseOptimizeDef;
                checkAutoOptimize.IsChecked = holderOptimize.bAutoOptimizeDef;
                enhanceQualitySlider.Value = holderOptimize.iOptimizeValueDef;
                checkAutoColor.IsChecked = holderOptimize.bAutoColorDef;
                checkHDR.IsChecked = holderOptimize.bHDRDef;
            }
            catch (Exception ex1)
            {   
            }

            // Setting IsChecked in code does not raise Click, so the refresh is called here to
            // push the restored values to the holder, items and preview.
            RefreshCurOptimizeSettings();
        }

        //
        //All effects: Pass current data into SETTINGS
        private void RefreshAllSettings()
        {
            // Runs the three group refreshers in turn; each rereads its own controls, so the
            // loaded item ends up with every current effect setting.
            RefreshCurOptimizeSettings();
            RefreshCurStabilizeSettings();
            RefreshCurRotateSettings();
        }
        //
        //Stabilize: Pass current data into SETTINGS
        private void RefreshCurStabilizeSettings()
        {
            try
            {
                // A mode is written only for a ticked radio button, so with none ticked the holder
                // keeps its previous mode.
                holderStabilize.bUseStabilize = checkStabilizeVideo.IsChecked.Value;
                holderStabilize.bAutoStabilize = checkAutoStabilize.IsChecked.Value;
                // Mode numbers as in LoadSettings: 0 Full, 1 Translation, 2 Rotation
                if (radioStabFull.IsChecked == true)
                { holderStabilize.iStabilizeMode = 0; }
                if (radioStabTranslation.IsChecked == true)
                { holderStabilize.iStabilizeMode = 1; }
                if (radioStabRotation.IsChecked == true)
                { holderStabilize.iStabilizeMode = 2; }
                holderStabilize.iStabilizeStrength = (int)stabilizeQualitySlider.Value;
                // No control sets the feature count; it is copied from the holder's user default
                // on every refresh.
                holderStabilize.iFeatureCount = holderStabilize.iFeatureCountUserDef;
                holderStabilize.bDrawMotion = checkStabilizeDraw.IsChecked.Value;
                holderStabilize.bResize = checkStabilizeResize.IsChecked.Value;

                // Turning stabilize on expands its panel, and Auto greys out the manual settings;
                // turning it off greys out both Auto and the manual settings.
                if (checkStabilizeVideo.IsChecked == true)
                {
                    checkAutoStabilize.IsEnabled = true;
                    checkAutoStabilize.Opacity = 1;

                    expStabilize.IsExpanded = true;

                    if (checkAutoStabilize.IsChecked == true)
                    {
                        stackStabilizeSettings.IsEnabled = false;
                        stackStabilizeSettings.Opacity = 0.5;
                    }
                    else
                    {
                        stackStabilizeSettings.IsEnabled = true;
                        stackStabilizeSettings.Opacity = 1;
                    }
                }
                else
                {
                    checkAutoStabilize.IsEnabled = false;
                    checkAutoStabilize.Opacity = 0.5;

                    stackStabilizeSettings.IsEnabled = false;
                    stackStabilizeSettings.Opacity = 0.5;
                }

                String sStabilizeStr = "";
                XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;
                try
                {
                    if (checkAutoStabilize.IsChecked == true)
                    {
                        // The summary is a localised label: the automatic one when Auto is on,
                        // otherwise one per mode; a missing node throws and the summary stays
                        // empty.
                        sStabilizeStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_AUTOMATIC").InnerText;
                    }
                    else if (holderStabilize.iStabilizeMode == 0)
                    {
                        sStabilizeStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ENTIRE").InnerText;
                    }
                    else if (holderStabilize.iStabilizeMode == 1)
                    {
                        sStabilizeStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_SHAKE").InnerText;
                    }
                    else if (holderStabilize.iStabilizeMode == 2)
                    {
                        sStabilizeStr = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_T0_ONLY_ROTATE").InnerText;
                    }
                }
                catch (Exception ex)
                {
                }

                // Must be set before the item update below, because btnStabilizeAll_Click copies
                // this text into every item.
                txtStabilizeInfo.Text = sStabilizeStr;

                //pass to file item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
                {
                    if (curLoadedVideoItem != null)
                    {
                        // Only the loaded item changes, or every row when none is loaded;
                        // StabilizeString holds the summary only while stabilize is on and '-'
                        // otherwise.
                        curLoadedVideoItem.UseStabilize = holderStabilize.bUseStabilize;
                        curLoadedVideoItem.AutoStabilize = holderStabilize.bAutoStabilize;
                        curLoadedVideoItem.StabilizeMode = holderStabilize.iStabilizeMode;
                        curLoadedVideoItem.StabilizeStrength = holderStabilize.iStabilizeStrength;
                        curLoadedVideoItem.FeatureCount = holderStabilize.iFeatureCount;
                        curLoadedVideoItem.DrawMotion = holderStabilize.bDrawMotion;
                        curLoadedVideoItem.bResize = holderStabilize.bResize;

                        curLoadedVideoItem.StabilizeString = "-";
                        if (checkStabilizeVideo.IsChecked == true)
                        {
                            curLoadedVideoItem.StabilizeString = sStabilizeStr;
                        }
                    }
                    else if (listViewVideoFiles.Items.Count > 0)
                    {
                        //Apply to all
                        btnStabilizeAll_Click(null, null);
                    }
                }
                //pass to dvd item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
                {
                    if (curLoadedDVDItem != null)
                    {
                        curLoadedDVDItem.UseStabilize = holderStabilize.bUseStabilize;
                        curLoadedDVDItem.AutoStabilize = holderStabilize.bAutoStabilize;
                        curLoadedDVDItem.StabilizeMode = holderStabilize.iStabilizeMode;
                        curLoadedDVDItem.StabilizeStrength = holderStabilize.iStabilizeStrength;
                        curLoadedDVDItem.FeatureCount = holderStabilize.iFeatureCount;
                        curLoadedDVDItem.DrawMotion = holderStabilize.bDrawMotion;
                        curLoadedDVDItem.bResize = holderStabilize.bResize;

                        curLoadedDVDItem.StabilizeString = "-";
                        if (checkStabilizeVideo.IsChecked == true)
                        {
                            curLoadedDVDItem.StabilizeString = sStabilizeStr;
                        }
                    }
                    else if (listViewVideoDVD.Items.Count > 0)
                    {
                        //Apply to all
                        btnStabilizeAll_Click(null, null);
                    }
                }

                //pass to player
                EnhancePreview(false);
            }
            catch (Exception ex1)
            {
            }
        }
        //
        public void checkStabilizeVideo_Click(object sender, RoutedEventArgs e)
        {
            // All stabilize clicks share one refresh that rereads every stabilize control.
            RefreshCurStabilizeSettings();
        }
        //
        private void btnStabilizeAll_Click(object sender, RoutedEventArgs e)
        {
            //pass to file item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // Copies the holder's stabilize values to every row of the current source's list,
                // with txtStabilizeInfo.Text as each row's summary while stabilize is ticked.
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoFileListItem tmpFileItem in listViewVideoFiles.Items)
                {
                    tmpFileItem.UseStabilize = holderStabilize.bUseStabilize;
                    tmpFileItem.AutoStabilize = holderStabilize.bAutoStabilize;
                    tmpFileItem.StabilizeMode = holderStabilize.iStabilizeMode;
                    tmpFileItem.StabilizeStrength = holderStabilize.iStabilizeStrength;
                    tmpFileItem.FeatureCount = holderStabilize.iFeatureCount;
                    tmpFileItem.DrawMotion = holderStabilize.bDrawMotion;
                    tmpFileItem.bResize = holderStabilize.bResize;

                    tmpFileItem.StabilizeString = "-";
                    if (checkStabilizeVideo.IsChecked == true)
                    {
                        tmpFileItem.StabilizeString = txtStabilizeInfo.Text;
                    }
                }
            }
            //pass to dvd item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoDVDListItem tmpFileItem in listViewVideoDVD.Items)
                {
                    tmpFileItem.UseStabilize = holderStabilize.bUseStabilize;
                    tmpFileItem.AutoStabilize = holderStabilize.bAutoStabilize;
                    tmpFileItem.StabilizeMode = holderStabilize.iStabilizeMode;
                    tmpFileItem.StabilizeStrength = holderStabilize.iStabilizeStrength;
                    tmpFileItem.FeatureCount = holderStabilize.iFeatureCount;
                    tmpFileItem.DrawMotion = holderStabilize.bDrawMotion;
                    tmpFileItem.bResize = holderStabilize.bResize;

                    tmpFileItem.StabilizeString = "-";
                    if (checkStabilizeVideo.IsChecked == true)
                    {
                        tmpFileItem.StabilizeString = txtStabilizeInfo.Text;
                    }
                }
            }
        }
        //
        private void checkAutoStabilize_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurStabilizeSettings();
        }
        //
        private void radioStabFull_Click(object sender, RoutedEventArgs e)
        {
            // The mode is read from whichever radio button is ticked when the refresh runs.
            RefreshCurStabilizeSettings();
        }
        //
        private void radioStabTranslation_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurStabilizeSettings();
        }
        //
        private void radioStabRotation_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurStabilizeSettings();
        }
        //
        private void checkStabilizeResize_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurStabilizeSettings();
        }

        //---
        private void checkStabilizeVideo_Checked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }
            // Keeps the main window's Stabilize menu tick in step with this check box.
            mainWindow.mainMenu_Stabilize.IsChecked = true;
        }
        //
        private void checkStabilizeVideo_Unchecked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }
            mainWindow.mainMenu_Stabilize.IsChecked = false;
        }
        //
        private void checkAutoStabilize_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void checkAutoStabilize_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabFull_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabFull_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabTranslation_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabTranslation_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabRotation_Checked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void radioStabRotation_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        //
        private void stabilizeQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                // Unlike the optimize slider, this one refreshes on every value change once the
                // control is set up, so a drag rewrites the items at each step.
                return;
            }

            RefreshCurStabilizeSettings();
        }
        //
        private void btnStabilizeDefault_Click(object sender, RoutedEventArgs e)
        {
            //Save as default, under the names LoadSettings reads
            String myRegKeyPath = mainWindow.g_sAppRegKey + @"\Effects";
            RegistryKey myRegKey1 = Registry.CurrentUser.CreateSubKey(myRegKeyPath);

            // Each radio button is stored as its own DWORD flag rather than as the mode number
            // kept in the holder.
            myRegKey1.SetValue("Stabilize", BoolToInt(checkStabilizeVideo.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("AutoStabilize", BoolToInt(checkAutoStabilize.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("Full", BoolToInt(radioStabFull.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("Rotation", BoolToInt(radioStabRotation.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("Translation", BoolToInt(radioStabTranslation.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("StabilizeQuality", stabilizeQualitySlider.Value, RegistryValueKind.DWord);//dword
            myRegKey1.SetValue("StabilizeResize", BoolToInt(checkStabilizeResize.IsChecked.Value), RegistryValueKind.DWord);//dword
            myRegKey1.Close();

            //userdef
            holderStabilize.bUseStabilizeUserDef = (Boolean)(checkStabilizeVideo.IsChecked);
            // The user default mode comes from the holder, that is the mode from the last refresh,
            // not from the radio buttons read again here.
            holderStabilize.bAutoStabilizeUserDef = (Boolean)(checkAutoStabilize.IsChecked);
            holderStabilize.iStabilizeModeUserDef = holderStabilize.iStabilizeMode;
            holderStabilize.iStabilizeStrengthUserDef = (int)(stabilizeQualitySlider.Value);
            holderStabilize.bResizeUserDef = (Boolean)(checkStabilizeResize.IsChecked);
        }
        //
        private void btnStabilizeReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mode numbers as in LoadSettings: 0 Full, 1 Translation, 2 Rotation
                checkStabilizeVideo.IsChecked = holderStabilize.bUseStabilizeDef;
                checkAutoStabilize.IsChecked = holderStabilize.bAutoStabilizeDef;
                // Exactly one radio button is ticked for defaults 0 to 2; for any other value none
                // is, and the refresh then keeps the holder's previous mode.
                radioStabFull.IsChecked = holderStabilize.iStabilizeModeDef == 0;
                radioStabTranslation.IsChecked = holderStabilize.iStabilizeModeDef == 1;
                radioStabRotation.IsChecked = holderStabilize.iStabilizeModeDef == 2;
                stabilizeQualitySlider.Value = holderStabilize.iStabilizeStrengthDef;
                checkStabilizeResize.IsChecked = holderStabilize.bResizeDef;
            }
            catch (Exception ex1)
            {
            }

            // Applied explicitly because setting the controls in code raises no Click.
            RefreshCurStabilizeSettings();
        }
        //
        private void btnStabilizePreview_Click(object sender, RoutedEventArgs e)
        {
            // Analyses the loaded item
            mainWindow.ucConvertProgress.StartPreview();
        }
        //
        private void btnStabilizeCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancels through the same convert progress panel that started the preview analysis.
            mainWindow.ucConvertProgress.CancelConvert();
        }
        //
        //Rotate: Pass current data into SETTINGS
        private void RefreshCurRotateSettings()
        {
            try
            {
                // Only the on and off state comes from a control; the angle lives in
                // holderRotate.iRotateAngle and is changed by the left, right and reset buttons.
                holderRotate.bUseRotate = checkRotateVideo.IsChecked.Value;

                if (checkRotateVideo.IsChecked == true)
                {
                    stackRotateSettings.IsEnabled = true;
                    stackRotateSettings.Opacity = 1;

                    expRotate.IsExpanded = true;
                }
                else
                {
                    stackRotateSettings.IsEnabled = false;
                    stackRotateSettings.Opacity = 0.5;
                }

                // 90 shows as "+90" and 270 as "-90", as in CreateVideoFileItem
                String sAngleStr = holderRotate.iRotateAngle.ToString();
                // Angles 0 and 180 keep their plain number, so after two left turns the info reads
                // '180°'.
                if (holderRotate.iRotateAngle == 90)
                { sAngleStr = "+90"; }
                else if (holderRotate.iRotateAngle == 270)
                { sAngleStr = "-90"; }

                // txtRotateAngle shows the signed number alone; txtRotateInfo adds the degree
                // sign.
                txtRotateAngle.Text = sAngleStr;
                // Must be set before the item update below, because btnRotateAll_Click copies
                // this text into every item.
                txtRotateInfo.Text = sAngleStr + "°";

                //pass to file item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
                {
                    if (curLoadedVideoItem != null)
                    {
                        // Only the loaded item changes, or every row when none is loaded;
                        // AngleString holds the info text only while rotate is ticked.
                        curLoadedVideoItem.UseRotate = holderRotate.bUseRotate;
                        curLoadedVideoItem.Angle = holderRotate.iRotateAngle;

                        curLoadedVideoItem.AngleString = "-";
                        if (checkRotateVideo.IsChecked == true)
                        {
                            curLoadedVideoItem.AngleString = txtRotateInfo.Text;
                        }
                    }
                    else if (listViewVideoFiles.Items.Count > 0)
                    {
                        //Apply to all
                        btnRotateAll_Click(null, null);
                    }
                }
                //pass to dvd item
                if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
                {
                    if (curLoadedDVDItem != null)
                    {
                        curLoadedDVDItem.UseRotate = holderRotate.bUseRotate;
                        curLoadedDVDItem.Angle = holderRotate.iRotateAngle;

                        curLoadedDVDItem.AngleString = "-";
                        if (checkRotateVideo.IsChecked == true)
                        {
                            curLoadedDVDItem.AngleString = txtRotateInfo.Text;
                        }
                    }
                    else if (listViewVideoDVD.Items.Count > 0)
                    {
                        //Apply to all
                        btnRotateAll_Click(null, null);
                    }
                }

                //pass to player
                EnhancePreview(false);
            }
            catch (Exception ex1)
            {
            }
        }
        //
        public void checkRotateVideo_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurRotateSettings();
        }
        //
        private void btnRotateAll_Click(object sender, RoutedEventArgs e)
        {
            //pass to file item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // Copies the holder's rotate state and angle to every row of the current source's
                // list, with txtRotateInfo.Text as each row's summary while rotate is ticked.
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoFileListItem tmpFileItem in listViewVideoFiles.Items)
                {
                    tmpFileItem.UseRotate = holderRotate.bUseRotate;
                    tmpFileItem.Angle = holderRotate.iRotateAngle;

                    tmpFileItem.AngleString = "-";
                    if (checkRotateVideo.IsChecked == true)
                    {
                        tmpFileItem.AngleString = txtRotateInfo.Text;
                    }
                }
            }
            //pass to dvd item
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    return;
                }

                foreach (VideoDVDListItem tmpFileItem in listViewVideoDVD.Items)
                {
                    tmpFileItem.UseRotate = holderRotate.bUseRotate;
                    tmpFileItem.Angle = holderRotate.iRotateAngle;

                    tmpFileItem.AngleString = "-";
                    if (checkRotateVideo.IsChecked == true)
                    {
                        tmpFileItem.AngleString = txtRotateInfo.Text;
                    }
                }
            }
        }
        //
        private void btnRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            // Left adds 90 degrees, within 0 to 270; MediaConverter reads 90 as left
            holderRotate.iRotateAngle = (holderRotate.iRotateAngle + 90) % 360;
            // Four presses return to the start: 0, 90, 180, 270, 0; the refresh then pushes the
            // angle to the item and the preview.
            RefreshCurRotateSettings();
        }
        //
        private void btnRotateRight_Click(object sender, RoutedEventArgs e)
        {
            // Right takes 90 degrees away, within 0 to 270; MediaConverter reads 270 as right
            holderRotate.iRotateAngle = (holderRotate.iRotateAngle + 270) % 360;
            // Adding 270 takes away 90 without going negative: from 0 it gives 270, then 180.
            RefreshCurRotateSettings();
        }

        //---
        private void checkRotateVideo_Checked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }
            // Keeps the main window's Rotate menu tick in step with this check box.
            mainWindow.mainMenu_Rotate.IsChecked = true;
        }
        //
        private void checkRotateVideo_Unchecked(object sender, RoutedEventArgs e)
        {
            //avoid pre initialize complication
            if (bControlInitialized == false)
            {
                return;
            }
            mainWindow.mainMenu_Rotate.IsChecked = false;
        }
        //
        private void btnRotateDefault_Click(object sender, RoutedEventArgs e)
        {
            //Save as default, under the names LoadSettings reads
            String myRegKeyPath = mainWindow.g_sAppRegKey + @"\Effects";
            RegistryKey myRegKey1 = Registry.CurrentUser.CreateSubKey(myRegKeyPath);

            myRegKey1.SetValue("Rotate", BoolToInt(checkRotateVideo.IsChecked.Value), RegistryValueKind.DWord);//dword
            // The angle is stored from the holder because no control holds it.
            myRegKey1.SetValue("RotateAngle", holderRotate.iRotateAngle, RegistryValueKind.DWord);//dword
            myRegKey1.Close();

            //userdef
            holderRotate.bUseRotateUserDef = (Boolean)(checkRotateVideo.IsChecked);
            // The user default angle matches the value just written to the registry.
            holderRotate.iRotateAngleUserDef = holderRotate.iRotateAngle;
        }
        //
        private void btnRotateReset_Click(object sender, RoutedEventArgs e)
        {
            checkRotateVideo.IsChecked = holderRotate.bUseRotateDef;
            // Reset restores both the tick and the angle; the refresh is needed because changing
            // the holder's angle updates nothing on screen.
            holderRotate.iRotateAngle = holderRotate.iRotateAngleDef;

            RefreshCurRotateSettings();
        }
        //
        private void btnChangeOutput_Click(object sender, RoutedEventArgs e)
        {
            // Opens the format panel, as the main window's Format button does
            mainWindow.btnFormat_Click(sender, e);
        }
    }
}
