/*
 * Manages the DVD title list, the preview players and the timeline strip of the video conversion
 * control. List events (check, clear, drop, Return key, drag) lead to LoadDVDItem or
 * gridDragPlayer_Drop, which store the chosen item in curLoadedVideoItem or curLoadedDVDItem.
 * EnhancePreview then reads that item to reopen the preview player, and the original player when
 * split view is on, with the current optimize, rotate and filter settings. The same calls also
 * start the thumbnail loader. CountItems and CleanUpPlayer keep menus, buttons and both players in
 * step with the list contents, so a list that becomes empty also unloads the player. Every
 * transport button drives both players together, so their positions stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;



namespace VideoMizer2
{
    /// <summary>
    /// Interaktionslogik für ctrlConvertVideo.xaml
    /// </summary>
    public partial class ctrlConvertVideo : UserControl
    {
        #region List Handling


        /// ---------------------------------------------------------------------------------
        public void menuDVDOpenPath_Click(object sender, RoutedEventArgs e)
        {
            // Get selected listItem
            if (listViewVideoDVD.SelectedItems.Count <= 0)
                return;

            // The count check above ensures SelectedItem is not null before the cast.
            VideoDVDListData.VideoDVDListItem selItem = (VideoDVDListData.VideoDVDListItem)listViewVideoDVD.SelectedItem;
            // Keeps only the text before the last backslash, so a link such as
            // D:\Movies\VIDEO_TS\VIDEO_TS.IFO becomes D:\Movies\VIDEO_TS, and starts that folder
            // path.
            Process.Start(selItem.FileLink.Remove(selItem.FileLink.LastIndexOf("\\")));
        }

        /// ---------------------------------------------------------------------------------
        public void menuDVDCheckItem_Click(object sender, RoutedEventArgs e)
        {
            // Checks the item's IsSelected flag, which is separate from the ListView selection;
            // CheckList reads this flag to decide whether anything can be converted.
            if (listViewVideoDVD.SelectedItems.Count > 0)
            {
                // Only the highlighted rows are changed; the other rows keep their check state.
                foreach (VideoDVDListData.VideoDVDListItem iItem in listViewVideoDVD.SelectedItems)
                {
                    iItem.IsSelected = true;
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        public void menuDVDUncheckItem_Click(object sender, RoutedEventArgs e)
        {
            // Reverse of menuDVDCheckItem_Click: it clears the check flag on the highlighted rows
            // only.
            if (listViewVideoDVD.SelectedItems.Count > 0)
            {
                foreach (VideoDVDListData.VideoDVDListItem iItem in listViewVideoDVD.SelectedItems)
                {
                    iItem.IsSelected = false;
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        public void menuDVDCheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Sets the check flag on every row, whether or not it is highlighted.
            if (listViewVideoDVD.Items.Count > 0)
            {
                foreach (VideoDVDListData.VideoDVDListItem iItem in listViewVideoDVD.Items)
                {
                    iItem.IsSelected = true;
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        public void menuDVDUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears the check flag on every row, whether or not it is highlighted.
            if (listViewVideoDVD.Items.Count > 0)
            {
                foreach (VideoDVDListData.VideoDVDListItem iItem in listViewVideoDVD.Items)
                {
                    iItem.IsSelected = false;
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        public void DVDItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // delete list fiels
            (listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Clear();

            // count
            CountItems();
        }


        /// ---------------------------------------------------------------------------------
        private void listViewVideoDVD_Drop(object sender, DragEventArgs e)
        {
            // A dropped VIDEO_TS.IFO or ISO image is opened like the DVD dialog does
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // FileDrop data is an array of full paths. Only the first one is looked at, and
                // any further dropped files are ignored.
                string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                string sDVDPath = files[0];
                // The test is run on a lower-cased copy, so VIDEO_TS.IFO, Video_ts.ifo and
                // movie.ISO are all accepted. Any other extension is silently ignored.
                if (sDVDPath.ToLower().EndsWith("video_ts.ifo") || sDVDPath.ToLower().EndsWith(".iso"))
                {
                    // Uses the same loading path as the DVD open dialog, so the list is filled the
                    // same way for both.
                    OpenVideoDVD(sDVDPath);
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        private void listViewVideoDVD_KeyDown(object sender, KeyEventArgs e)
        {
            // Return - play selected
            if (e.Key == Key.Return && listViewVideoDVD.SelectedItem != null)
            {
                // Takes the same path as dropping the title onto the player grid: the title is
                // loaded into the preview and its timeline strip is started.
                LoadDVDItem((VideoDVDListData.VideoDVDListItem)listViewVideoDVD.SelectedItem);
            }
        }

        /// ---------------------------------------------------------------------------------
        private void ResetListThumb()
        {
            // Restores the placeholder plate. The selection handler calls this first, so the
            // dashes stay visible when nothing can be shown.
            imgListThumb.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Main/no_preview.png"));
            borderThumbAudio.Visibility = Visibility.Hidden;
            txtListThumbName.Text = "-";
            txtListThumbFormat.Text = "-";
            txtListThumbDuration.Text = "-";
            txtListThumbVideo.Text = "-";
            txtListThumbAudio.Text = "-";
        }

        /// ---------------------------------------------------------------------------------
        private void listViewVideoDVD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reset thumbnail display
            ResetListThumb();

            // Selected item display
            try
            {
                // When the selection is empty, for example right after the list is cleared,
                // SelectedItem is null. The first property access then throws, and the empty catch
                // leaves the placeholders from ResetListThumb on screen.
                VideoDVDListData.VideoDVDListItem item = (VideoDVDListData.VideoDVDListItem)listViewVideoDVD.SelectedItem;
                txtListThumbName.Text = item.FileName;
                // DVD items have no container format of their own, so the plate shows a fixed DVD
                // label with the aspect ratio in brackets.
                txtListThumbFormat.Text = "DVD (" + item.DisplayRatio + ")";
                txtListThumbDuration.Text = item.FileDuration;
                // Joins bit rate, frame size and frame rate into one line. LoadDVDItem and
                // gridDragPlayer_Drop later copy this text into the timeline input label.
                txtListThumbVideo.Text = item.VideoRate + ", " + item.FileScreensize + ", " + item.FileFramerate;
                txtListThumbAudio.Text = item.AudioRate;
            }
            catch (Exception)
            {
            }
        }

        /// ---------------------------------------------------------------------------------
        private void listViewVideoDVD_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // These entries depend only on the list having rows, not on a highlighted row. The
            // selection-based handlers return early themselves when nothing is highlighted.
            bool bEnable = listViewVideoDVD.Items.Count > 0;

            dvdMenu_SelectFile.IsEnabled = bEnable;
            dvdMenu_UnselectFile.IsEnabled = bEnable;
            dvdMenu_SelectAll.IsEnabled = bEnable;
            dvdMenu_UnselectAll.IsEnabled = bEnable;
            dvdMenu_RemoveAll.IsEnabled = bEnable;
        }

        /// ---------------------------------------------------------------------------------
        private void ListDVD_MouseMove(object sender, MouseEventArgs e)
        {
            // Drag the selected title to the player or the timeline
            if (e.LeftButton == MouseButtonState.Pressed && Mouse.Captured == listViewVideoDVD && listViewVideoDVD.SelectedItem != null)
            {
                // The drag starts only while the left button is held, the list has mouse capture
                // and a row is selected. The payload format name dragDVDItem is the one
                // gridDragPlayer_Drop checks for. The item reference itself is handed over.
                DragDrop.DoDragDrop(listViewVideoDVD, new DataObject("dragDVDItem", listViewVideoDVD.SelectedItem), DragDropEffects.Copy);
            }
        }

        /// ---------------------------------------------------------------------------------
        private void CountItems()
        {
            // we need source type
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_FILE)
            {
                // count
                if (listViewVideoFiles.Items.Count >= 0)
                {
                    // show in plate
                    txtListCount.Text = listViewVideoFiles.Items.Count.ToString();
                }

                // show and hide main menu items
                if (listViewVideoFiles.Items.Count <= 0)
                {
                    // clean up player
                    CleanUpPlayer();
                    // The player has just been unloaded, so the loaded file item is dropped as
                    // well, which keeps EnhancePreview from reopening it.
                    curLoadedVideoItem = null;

                    // enhance
                    mainWindow.mainMenu_OpenRoot.IsEnabled = false;
                    // File mode: every list-related menu entry follows the list count. A disabled
                    // entry is also dimmed to half opacity; the else branch below restores both.
                    mainWindow.mainMenu_SelectFile.IsEnabled = false;
                    mainWindow.mainMenu_UnselectFile.IsEnabled = false;
                    mainWindow.mainMenu_SelectAll.IsEnabled = false;
                    mainWindow.mainMenu_UnselectAll.IsEnabled = false;
                    mainWindow.mainMenu_RemoveFile.IsEnabled = false;
                    mainWindow.mainMenu_RemoveAll.IsEnabled = false;

                    mainWindow.mainMenu_OpenRoot.Opacity = 0.5;
                    mainWindow.mainMenu_SelectFile.Opacity = 0.5;
                    mainWindow.mainMenu_UnselectFile.Opacity = 0.5;
                    mainWindow.mainMenu_SelectAll.Opacity = 0.5;
                    mainWindow.mainMenu_UnselectAll.Opacity = 0.5;
                    mainWindow.mainMenu_RemoveFile.Opacity = 0.5;
                    mainWindow.mainMenu_RemoveAll.Opacity = 0.5;


                    // The delete buttons in the main window follow the same empty or non-empty
                    // rule as the menu.
                    mainWindow.btnDeleteItem.IsEnabled = false;
                    mainWindow.btnDeleteList.IsEnabled = false;

                    mainWindow.btnDeleteItem.Opacity = 0.5;
                    mainWindow.btnDeleteList.Opacity = 0.5;


                    // optimize, stabilize
                    btnOptimizeAll.IsEnabled = false;
                    btnStabilizeAll.IsEnabled = false;
                    btnRotateAll.IsEnabled = false;

                    // play
                    playButton.IsEnabled = false;
                }
                else
                {
                    // The list has rows, so every entry is enabled and drawn at full opacity
                    // again.
                    mainWindow.mainMenu_OpenRoot.IsEnabled = true;
                    mainWindow.mainMenu_SelectFile.IsEnabled = true;
                    mainWindow.mainMenu_UnselectFile.IsEnabled = true;
                    mainWindow.mainMenu_SelectAll.IsEnabled = true;
                    mainWindow.mainMenu_UnselectAll.IsEnabled = true;
                    mainWindow.mainMenu_RemoveFile.IsEnabled = true;
                    mainWindow.mainMenu_RemoveAll.IsEnabled = true;

                    mainWindow.mainMenu_OpenRoot.Opacity = 1;
                    mainWindow.mainMenu_SelectFile.Opacity = 1;
                    mainWindow.mainMenu_UnselectFile.Opacity = 1;
                    mainWindow.mainMenu_SelectAll.Opacity = 1;
                    mainWindow.mainMenu_UnselectAll.Opacity = 1;
                    mainWindow.mainMenu_RemoveFile.Opacity = 1;
                    mainWindow.mainMenu_RemoveAll.Opacity = 1;


                    mainWindow.btnDeleteItem.IsEnabled = true;
                    mainWindow.btnDeleteList.IsEnabled = true;

                    mainWindow.btnDeleteItem.Opacity = 1;
                    mainWindow.btnDeleteList.Opacity = 1;

                    // optimize, stabilize
                    btnOptimizeAll.IsEnabled = true;
                    btnStabilizeAll.IsEnabled = true;
                    btnRotateAll.IsEnabled = true;
                }
            }

            // we need source type
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                // count
                if (listViewVideoDVD.Items.Count >= 0)
                {
                    // show in plate
                    txtListCount.Text = listViewVideoDVD.Items.Count.ToString();
                }

                // not available for DVD
                mainWindow.mainMenu_RemoveFile.IsEnabled = false;
                // In DVD mode these two entries stay disabled whatever the list holds; the
                // branches below never turn them back on.
                mainWindow.mainMenu_RemoveFile.Opacity = 0.5;
                mainWindow.mainMenu_OpenRoot.IsEnabled = false;
                mainWindow.mainMenu_OpenRoot.Opacity = 0.5;

                // show and hide main menu items
                if (listViewVideoDVD.Items.Count <= 0)
                {
                    // clean up player
                    CleanUpPlayer();
                    // CleanUpPlayer runs before this and clears both loaded items, so this
                    // assignment only confirms the DVD state.
                    curLoadedDVDItem = null;

                    // enhance
                    mainWindow.mainMenu_SelectFile.IsEnabled = false;
                    mainWindow.mainMenu_UnselectFile.IsEnabled = false;
                    mainWindow.mainMenu_SelectAll.IsEnabled = false;
                    mainWindow.mainMenu_UnselectAll.IsEnabled = false;
                    mainWindow.mainMenu_RemoveAll.IsEnabled = false;

                    mainWindow.mainMenu_SelectFile.Opacity = 0.5;
                    mainWindow.mainMenu_UnselectFile.Opacity = 0.5;
                    mainWindow.mainMenu_SelectAll.Opacity = 0.5;
                    mainWindow.mainMenu_UnselectAll.Opacity = 0.5;
                    mainWindow.mainMenu_RemoveAll.Opacity = 0.5;


                    // An empty DVD list disables both delete buttons, the same as file mode.
                    mainWindow.btnDeleteItem.IsEnabled = false;
                    mainWindow.btnDeleteList.IsEnabled = false;

                    mainWindow.btnDeleteItem.Opacity = 0.5;
                    mainWindow.btnDeleteList.Opacity = 0.5;


                    // optimize, stabilize
                    btnOptimizeAll.IsEnabled = false;
                    btnStabilizeAll.IsEnabled = false;
                    btnRotateAll.IsEnabled = false;

                    // play
                    playButton.IsEnabled = false;
                }
                else
                {
                    mainWindow.mainMenu_SelectFile.IsEnabled = true;
                    mainWindow.mainMenu_UnselectFile.IsEnabled = true;
                    mainWindow.mainMenu_SelectAll.IsEnabled = true;
                    mainWindow.mainMenu_UnselectAll.IsEnabled = true;
                    mainWindow.mainMenu_RemoveAll.IsEnabled = true;

                    mainWindow.mainMenu_SelectFile.Opacity = 1;
                    mainWindow.mainMenu_UnselectFile.Opacity = 1;
                    mainWindow.mainMenu_SelectAll.Opacity = 1;
                    mainWindow.mainMenu_UnselectAll.Opacity = 1;
                    mainWindow.mainMenu_RemoveAll.Opacity = 1;


                    // A non-empty DVD list enables only the whole-list delete. Single-item delete
                    // stays disabled and dimmed, matching the DVD context menu, which offers only
                    // Remove All.
                    mainWindow.btnDeleteItem.IsEnabled = false;
                    mainWindow.btnDeleteList.IsEnabled = true;

                    mainWindow.btnDeleteItem.Opacity = 0.5;
                    mainWindow.btnDeleteList.Opacity = 1;

                    // optimize, stabilize
                    btnOptimizeAll.IsEnabled = true;
                    btnStabilizeAll.IsEnabled = true;
                    btnRotateAll.IsEnabled = true;
                }
            }
        }



        /// ---------------------------------------------------------------------------------
        public bool CheckList()
        {
            // A conversion needs at least one checked item in the list in use
            if (eSourceType == eSOURCE_TYPE.SOURCE_TYPE_DVD)
            {
                // DVD mode scans the DVD list and returns on the first checked title. An empty
                // list, or one with no checked title, gives false.
                foreach (VideoDVDListData.VideoDVDListItem iItem in listViewVideoDVD.Items)
                {
                    if (iItem.IsSelected)
                        return true;
                }
                return false;
            }

            // Every source type other than DVD falls through to the file list, using the same
            // first-match rule.
            foreach (VideoFileListData.VideoFileListItem iItem in listViewVideoFiles.Items)
            {
                if (iItem.IsSelected)
                    return true;
            }
            return false;
        }


        /// ------------------------------------------------------
        private void radioSingleView_Checked(object sender, RoutedEventArgs e)
        {
            // init done ?
            if (!bControlInitialized)
                return;

            // do it
            try
            {
                // Single view closes the preview player window and hides the original one.
                // EnhancePreview(false) below then reopens the preview with only one player,
                // because split view is no longer checked.
                ctrlPreviewPlayer.ClosePlayerWindow();
                ctrlOriginalPlayer.HidePlayerWindow(true);
                // Passing false keeps the playback position and the play or pause state across the
                // reopen.
                EnhancePreview(false);
                txtOriginal.Visibility = Visibility.Hidden;
                rectPreviewSplit.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }


        /// ------------------------------------------------------
        private void radioSplitView_Checked(object sender, RoutedEventArgs e)
        {
            // init done ?
            if (!bControlInitialized)
                return;

            // do it
            try
            {
                // The original player is shown again. EnhancePreview then opens the source in it
                // because radioSplitView is now checked.
                ctrlOriginalPlayer.HidePlayerWindow(false);
                EnhancePreview(false);
                txtOriginal.Visibility = Visibility.Visible;
                rectPreviewSplit.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
            }
        }



        #endregion


        #region Player


        /// ---------------------------------------------------------------------------------
        public void EnhancePreview(bool bNewFile)
        {
            // resize player window
            try
            {
                // Both player windows are fitted to the current layout before any file is
                // reopened. Failures are ignored here, the same as in Grid_SizeChanged.
                ctrlPreviewPlayer.ResizePlayerWindow();
                ctrlOriginalPlayer.ResizePlayerWindow();
            }
            catch
            {
            }


            // VIDEO FILE
            // ************************
            if (curLoadedVideoItem != null)
            {
                // playback
                EnhanceVideoPreview(bNewFile);

                // plate
                if (bNewFile && curLoadedVideoItem.dCutStopPosition > 0)
                {
                    // Only a newly loaded file with a stored cut stop above zero restores the cut
                    // range. Zero or less leaves the slider and the time labels as they were.
                    cutSlider.LowerValue = curLoadedVideoItem.dCutStartPosition;
                    cutSlider.UpperValue = curLoadedVideoItem.dCutStopPosition;

                    string sStart = "";
                    string sStop = "";
                    // A negative position leaves its label empty instead of formatting it.
                    if (dStartPosition >= 0)
                    {
                        // Converts whole seconds to HH:MM:SS after dropping the fraction. For
                        // 3725.9 the steps give ss = 3725, then mi = 62 and ss = 5, then hh = 1
                        // and mi = 2, so the result is 01:02:05. D2 pads to two digits but does
                        // not cut, so 100 hours or more shows three digits.
                        int ss = (int)dStartPosition;
                        int mi = ss / 60;
                        ss = ss % 60;
                        int hh = mi / 60;
                        mi = mi % 60;
                        string shh = hh.ToString("D2");
                        string smi = mi.ToString("D2");
                        string sss = ss.ToString("D2");
                        sStart = shh + ":" + smi + ":" + sss;
                    }
                    // Same HH:MM:SS formatting as above, applied to the stop position.
                    if (dStopPosition >= 0)
                    {
                        int ss = (int)dStopPosition;
                        int mi = ss / 60;
                        ss = ss % 60;
                        int hh = mi / 60;
                        mi = mi % 60;
                        string shh = hh.ToString("D2");
                        string smi = mi.ToString("D2");
                        string sss = ss.ToString("D2");
                        sStop = shh + ":" + smi + ":" + sss;
                    }
                    txtCutTimeStart.Text = sStart;
                    txtCutTimeStop.Text = sStop;
                }
            }

            // DVD
            // ************************
            if (curLoadedDVDItem != null)
            {
                // playback
                EnhanceDVDPreview(bNewFile);

                // plate
                if (bNewFile && curLoadedDVDItem.dCutStopPosition > 0)
                {
                    // DVD branch: same cut range restore as for files, using the values stored on
                    // the DVD item.
                    cutSlider.LowerValue = curLoadedDVDItem.dCutStartPosition;
                    cutSlider.UpperValue = curLoadedDVDItem.dCutStopPosition;

                    string sStart = "";
                    string sStop = "";
                    // Same seconds to HH:MM:SS conversion as in the file branch above.
                    if (dStartPosition >= 0)
                    {
                        int ss = (int)dStartPosition;
                        int mi = ss / 60;
                        ss = ss % 60;
                        int hh = mi / 60;
                        mi = mi % 60;
                        string shh = hh.ToString("D2");
                        string smi = mi.ToString("D2");
                        string sss = ss.ToString("D2");
                        sStart = shh + ":" + smi + ":" + sss;
                    }
                    if (dStopPosition >= 0)
                    {
                        int ss = (int)dStopPosition;
                        int mi = ss / 60;
                        ss = ss % 60;
                        int hh = mi / 60;
                        mi = mi % 60;
                        string shh = hh.ToString("D2");
                        string smi = mi.ToString("D2");
                        string sss = ss.ToString("D2");
                        sStop = shh + ":" + smi + ":" + sss;
                    }
                    txtCutTimeStart.Text = sStart;
                    txtCutTimeStop.Text = sStop;
                }
            }



            // HEADER MENU
            // ***************************

            // no file loaded
            if (curLoadedDVDItem == null && curLoadedVideoItem == null)
                return;

            // loaded file - show

            // stabilize
            btnStabilizePreview.IsEnabled = true;

            // play
            playButton.IsEnabled = true;
            // Reached only when a file or a DVD title is loaded. CleanUpPlayer sets these same
            // controls back to disabled and half opacity.
            mainWindow.btnScreenshot.IsEnabled = true;
            mainWindow.btnScreenshot.Opacity = 1;
            mainWindow.mainMenu_Screenshot.IsEnabled = true;
            mainWindow.mainMenu_Screenshot.Opacity = 1;
            stackPlayerButtons.IsEnabled = true;
            stackPlayerButtons.Opacity = 1;
        }


        /// ---------------------------------------------------------------------------------
        private void EnhanceVideoPreview(bool bNewFile)
        {
            // get file
            VideoFileListData.VideoFileListItem iItem = curLoadedVideoItem;


            // init values
            bool bOptimizeEnabled = (bool)checkOptimizeVideo.IsChecked;
            // Starting values, replaced below either by the automatic defaults or by the stored
            // manual values.
            int iOptimizeValue = 100;
            bool bAutoColor = true;

            // The rotation comes from the item itself, so each file keeps its own angle.
            int iRotate = iItem.Angle;
            bool bEnableFilters = true;



            // ******** OPTIMIZE **************

            // global optimize ?
            if (holderOptimize.bAutoOptimize == true)
            {
                // Automatic optimize always uses strength 100 with auto colour, and ignores the
                // manual value and the HDR flag.
                iOptimizeValue = 100;
                bAutoColor = true;
            }
            // local value
            else
            {
                // Manual mode: the stored strength and colour choice are used and then adjusted.
                iOptimizeValue = holderOptimize.iOptimizeValue;
                bAutoColor = holderOptimize.bAutoColor;

                // src is HDR?
                if (holderOptimize.bHDR == true)
                {
                    // HDR sources get 20 extra strength and auto colour is forced on. For example,
                    // a stored 190 becomes 210 and is then clamped to 200.
                    iOptimizeValue += 20;
                    bAutoColor = true;
                }

                // STD range
                if (iOptimizeValue < 0)
                    iOptimizeValue = 0;
                // The strength is kept in the range 0 to 200 before it is passed to the player.
                if (iOptimizeValue > 200)
                    iOptimizeValue = 200;
            }


            // ******** PREVIEW STATE **************

            // overwrite ?
            if (toggleOptimizePreview.IsChecked == true)
                bOptimizeEnabled = false;

            // Each preview toggle, when checked, overrides one setting for playback only.
            // Optimize, the filters and rotation are turned off separately, and the item's stored
            // values stay unchanged.
            if (toggleStabilizePreview.IsChecked == true)
                bEnableFilters = false;

            // A rotation of zero shows the video unrotated while this toggle is checked.
            if (toggleRotatePreview.IsChecked == true)
                iRotate = 0;


            // PLAYER
            // ***********************


            // get current player position
            controlMiniPlayer.ePLAY_STATE iState = ctrlPreviewPlayer.GetState();
            // State and position are read before the file is reopened, because reopening resets
            // the player. They are restored further down when bNewFile is false.
            double dCurPos = ctrlPreviewPlayer.GetCurrentPosistion();
            // The preview player gets the computed settings. The profile link and the filter flag
            // are the same for both players.
            ctrlPreviewPlayer.miniPlayer_OpenFile(
                iItem.FileName,
                iItem.FileLink,
                bOptimizeEnabled, iOptimizeValue, bAutoColor, iRotate,
                mainWindow.ucSettings.sPreviewProfileLink, bEnableFilters);

            // In split view the original player opens the same file with optimization off and
            // strength 0. Rotation and filters are kept, so both frames stay comparable.
            if (radioSplitView.IsChecked == true)
            {
                // SRC
                ctrlOriginalPlayer.miniPlayer_OpenFile(
                    iItem.FileName,
                    iItem.FileLink,
                    false, 0, false, iRotate,
                    mainWindow.ucSettings.sPreviewProfileLink,
                    bEnableFilters);
            }


            // Video Plate
            txtPlayerFilename.Text = iItem.FileName;
            txtPlayerDuration.Text = iItem.FileDuration;
            // Reopening the same file after a settings change puts both players back at the saved
            // position and restores play or pause, and the toggle button is set to match.
            if (bNewFile == false)
            {
                ctrlPreviewPlayer.SetCurrentPosistion(dCurPos);
                ctrlOriginalPlayer.SetCurrentPosistion(dCurPos);

                if (iState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)
                {
                    playButton.IsChecked = true;
                    ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
                    ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
                }
                else
                {
                    playButton.IsChecked = false;
                    ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                    ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
                }
            }
            // A new file starts paused at position 0 in both players, with the timeline slider
            // back at the start.
            if (bNewFile == true)
            {
                ctrlPreviewPlayer.SetCurrentPosistion(0);
                ctrlOriginalPlayer.SetCurrentPosistion(0);
                playButton.IsChecked = false;
                ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
                playerSlider.Value = 0;
            }


            // SHOW PLAYER GRID
            imgDefault.Visibility = Visibility.Hidden;
            // Swaps the placeholder image for the player area; CleanUpPlayer does the reverse.
            gridPlayer.Visibility = Visibility.Visible;
        }


        /// ---------------------------------------------------------------------------------
        private void EnhanceDVDPreview(bool bNewFile)
        {
            // get file
            VideoDVDListData.VideoDVDListItem iItem = curLoadedDVDItem;


            // init values
            bool bOptimizeEnabled = (bool)checkOptimizeVideo.IsChecked;
            int iOptimizeValue = 100;
            bool bAutoColor = true;

            // DVD variant of EnhanceVideoPreview. The optimize, toggle and play-state rules are
            // the same; only the open call and the new-file reset differ.
            int iRotate = iItem.Angle;
            bool bEnableFilters = true;



            // ******** OPTIMIZE **************

            // global optimize ?
            if (holderOptimize.bAutoOptimize == true)
            {
                iOptimizeValue = 100;
                bAutoColor = true;
            }
            // local value
            else
            {
                iOptimizeValue = holderOptimize.iOptimizeValue;
                bAutoColor = holderOptimize.bAutoColor;

                // src is HDR?
                if (holderOptimize.bHDR == true)
                {
                    iOptimizeValue += 20;
                    bAutoColor = true;
                }

                // STD range
                if (iOptimizeValue < 0)
                    iOptimizeValue = 0;
                if (iOptimizeValue > 200)
                    iOptimizeValue = 200;
            }


            // ******** PREVIEW STATE **************

            // overwrite ?
            if (toggleOptimizePreview.IsChecked == true)
                bOptimizeEnabled = false;

            if (toggleStabilizePreview.IsChecked == true)
                bEnableFilters = false;

            if (toggleRotatePreview.IsChecked == true)
                iRotate = 0;


            // PLAYER
            // ***********************


            // get current player position
            controlMiniPlayer.ePLAY_STATE iState = ctrlPreviewPlayer.GetState();
            double dCurPos = ctrlPreviewPlayer.GetCurrentPosistion();
            // Opens a DVD title and not a file. The audio and subpicture IDs are looked up in the
            // item's collections using the selected indexes and cast to int. The start time is
            // divided by 10000000 as a long, so the remainder is dropped: 25,000,000 gives 2.
            ctrlPreviewPlayer.miniPlayer_OpenDVD(
                iItem.FileLink,
                iItem.iTitle, (int)iItem.ColLanguageIDs[iItem.iSelectedLanguage], (int)iItem.ColSubpictureIDs[iItem.iSelectedSubpicture], iItem.lStartTime / 10000000,
                bOptimizeEnabled, iOptimizeValue, bAutoColor, iRotate,
                mainWindow.ucSettings.sPreviewProfileLink,
                bEnableFilters);

            // The split view original player gets the same title, tracks and start point with
            // optimization turned off, as in the file branch.
            if (radioSplitView.IsChecked == true)
            {
                // SRC
                ctrlOriginalPlayer.miniPlayer_OpenDVD(
                iItem.FileLink,
                iItem.iTitle, (int)iItem.ColLanguageIDs[iItem.iSelectedLanguage], (int)iItem.ColSubpictureIDs[iItem.iSelectedSubpicture], iItem.lStartTime / 10000000,
                false, 0, false, iRotate,
                mainWindow.ucSettings.sPreviewProfileLink,
                bEnableFilters);
            }


            // Video Plate
            txtPlayerFilename.Text = iItem.FileName;
            txtPlayerDuration.Text = iItem.FileDuration;
            // Same restore of the saved position and play state as for files.
            if (bNewFile == false)
            {
                ctrlPreviewPlayer.SetCurrentPosistion(dCurPos);
                ctrlOriginalPlayer.SetCurrentPosistion(dCurPos);

                if (iState == controlMiniPlayer.ePLAY_STATE.PLAY_STATE_PLAY)
                {
                    playButton.IsChecked = true;
                    ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
                    ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
                }
                else
                {
                    playButton.IsChecked = false;
                    ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                    ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
                }
            }
            // Unlike the file branch, a new DVD title is paused and the slider is set to 0 without
            // seeking either player to position 0.
            if (bNewFile == true)
            {
                playButton.IsChecked = false;
                ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
                playerSlider.Value = 0;
            }


            // SHOW PLAYER GRID
            imgDefault.Visibility = Visibility.Hidden;
            gridPlayer.Visibility = Visibility.Visible;
        }



        /// ---------------------------------------------------------------------------------
        private void gridDragPlayer_Drop(object sender, DragEventArgs e)
        {
            // no files, only list items
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == false)
            {
                // item dragged
                if (e.Data.GetDataPresent("dragListItem"))
                {
                    // get file item
                    VideoFileListData.VideoFileListItem oItem = e.Data.GetData("dragListItem") as VideoFileListData.VideoFileListItem;

                    // get language strings
                    XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;
                    // Missing language nodes make SelectSingleNode return null and InnerText
                    // throw. The catch then leaves the previous label text in place.
                    try
                    {
                        string sStrVideo = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
                        string sStrAudio = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;
                        // The video and audio parts come from the list thumbnail plate, that is,
                        // from the row last shown by the selection handler.
                        txtTimelineInput.Text = oItem.FileFormat + ", " + sStrVideo + " " + txtListThumbVideo.Text + " - " + sStrAudio + " " + txtListThumbAudio.Text;
                    }
                    catch
                    {
                    }

                    // save for preview
                    curLoadedVideoItem = oItem;

                    // force refresh of all control values - dependencies
                    RefreshAllSettings();

                    // enhancePreview
                    EnhancePreview(true);


                    // generate stripe
                    try
                    {
                        // we have a new file - the old one needs to be stopped!
                        bTimelineLoaderNewFile = true;
                        // The loader is not started a second time while it is busy. Instead the
                        // new file parameters are written into the shared fields and the cancel
                        // flag is raised for the run in progress.
                        if (bgTimelineLoader.IsBusy)
                        {
                            // thumb 0
                            iTimelineLoaderCurThumbIndex = 0;
                            sTimelineLoaderCurFile = oItem.FileLink;
                            iTimelineLoaderTitle = -1;
                            // The slider range is split into ten thumbnail steps after the slider
                            // has been set up. For example, a maximum of 601 gives one thumbnail
                            // every 60 units.
                            nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10; // 10 pictures to generate
                            // Title -1 above marks a plain file; LoadDVDItem stores the DVD title
                            // number in the same field.
                            bCancelTimelineLoader = true;
                        }
                        else
                        {
                            // thumb 0    
                            iTimelineLoaderCurThumbIndex = 0;
                            sTimelineLoaderCurFile = oItem.FileLink;
                            iTimelineLoaderTitle = -1;
                            nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10; // 10 pictures to generate
                            // Idle loader: the same fields are set and a new run is started at
                            // once.
                            bgTimelineLoader.RunWorkerAsync();
                        }
                    }
                    catch
                    {
                    }
                }

                // item dragged
                else if (e.Data.GetDataPresent("dragDVDItem"))
                {
                    // get file item
                    LoadDVDItem(e.Data.GetData("dragDVDItem") as VideoDVDListData.VideoDVDListItem);
                }
            }
        }

        /// ---------------------------------------------------------------------------------
        private void LoadDVDItem(VideoDVDListData.VideoDVDListItem oItem)
        {
            // get language strings
            XmlElement xmlLangRoot = mainWindow.g_xmlLangRoot;
            // Same language lookup as in the file drop path. The label always starts with DVD,
            // because DVD items carry no container format.
            try
            {
                string sStrVideo = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_VIDEO").InnerText;
                string sStrAudio = xmlLangRoot.SelectSingleNode("/Resources/IDS_DLG_L0_DETAILS_AUDIO").InnerText;
                // The video and audio text is taken from the list plate, so it describes the row
                // shown there at this moment.
                txtTimelineInput.Text = "DVD, " + sStrVideo + " " + txtListThumbVideo.Text + " - " + sStrAudio + " " + txtListThumbAudio.Text;
            }
            catch
            {
            }

            // save for preview
            curLoadedDVDItem = oItem;

            // force refresh of all control values - dependencies
            RefreshAllSettings();

            // enhancePreview
            EnhancePreview(true);

            // generate stripe
            try
            {
                // we have a new file - the old one needs to be stopped!
                bTimelineLoaderNewFile = true;
                // Same busy check as for files: a running loader is told to cancel and is given
                // the new title, not started twice.
                if (bgTimelineLoader.IsBusy)
                {
                    // thumb 0
                    iTimelineLoaderCurThumbIndex = 0;
                    sTimelineLoaderCurFile = oItem.FileLink;
                    // The DVD title number goes to the loader so it takes thumbnails from that
                    // title and not from the first one.
                    iTimelineLoaderTitle = oItem.iTitle;
                    nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10; // 10 pictures to generate
                    bCancelTimelineLoader = true;
                }
                else
                {
                    // thumb 0    
                    iTimelineLoaderCurThumbIndex = 0;
                    sTimelineLoaderCurFile = oItem.FileLink;
                    iTimelineLoaderTitle = oItem.iTitle;
                    nTimelineLoaderCurDuration = (playerSlider.Maximum - 1) / 10; // 10 pictures to generate
                    // No run is active, so the loader starts at once for this title.
                    bgTimelineLoader.RunWorkerAsync();
                }
            }
            catch
            {
            }
        }


        /// ---------------------------------------------------------------------------------
        private void playerSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Seeking happens on button release, so dragging the thumb does not seek on every
                // step. Both players jump to the same slider value.
                ctrlPreviewPlayer.SetCurrentPosistion(playerSlider.Value);
                ctrlOriginalPlayer.SetCurrentPosistion(playerSlider.Value);
            }
            catch
            {
            }

            // reset
            bPlayerSliderChanged = false;
        }

        /// ---------------------------------------------------------------------------------
        private void playerSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// ---------------------------------------------------------------------------------
        private void playerSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// ---------------------------------------------------------------------------------
        private void playerSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void gridMovieSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void gridMovieSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks that the user has started moving the slider; the flag is cleared again when
            // the mouse button is released over the slider.
            bPlayerSliderChanged = true;
        }


        /// ---------------------------------------------------------------------------------
        private void playButton_Checked(object sender, RoutedEventArgs e)
        {
            // nothing to do here
        }

        /// ---------------------------------------------------------------------------------
        private void playButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // nothing to do here
        }


        /// ---------------------------------------------------------------------------------
        private void playButton_Click(object sender, RoutedEventArgs e)
        {
            // The toggle has already changed its state by the time Click runs, so IsChecked gives
            // the new state: checked means play, unchecked means pause.
            if (playButton.IsChecked == true)
            {
                ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
                ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
            }
            else
            {
                ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
                ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
            }
        }


        /// ---------------------------------------------------------------------------------
        public void btnPlayerPlay_Click(object sender, RoutedEventArgs e)
        {
            // Sets the toggle first so the play button also matches when playback is started from
            // outside the button, for example from the main window.
            playButton.IsChecked = true;
            ctrlPreviewPlayer.btnPlayerPlay_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPlay_Click(null, null);
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerPause_Click(object sender, RoutedEventArgs e)
        {
            // Pauses both players and unchecks the toggle so it matches.
            playButton.IsChecked = false;
            ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerStop_Click(object sender, RoutedEventArgs e)
        {
            // Stop means seek to 0 and pause. The players are not closed, so playback can start
            // again without reloading.
            ctrlPreviewPlayer.SetCurrentPosistion(0);
            ctrlOriginalPlayer.SetCurrentPosistion(0);
            playButton.IsChecked = false;
            ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPause_Click(null, null);
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerBack_Click(object sender, RoutedEventArgs e)
        {
            playButton.IsChecked = false;
            ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPause_Click(null, null);

            // The step is taken from the preview player's position and applied to both, so the
            // original player follows it even if it had drifted.
            double dCurPos = ctrlPreviewPlayer.GetCurrentPosistion();
            // Steps back 0.5 in the players' position units after pausing, so each press moves a
            // fixed amount.
            ctrlPreviewPlayer.SetCurrentPosistion(dCurPos - 0.5);
            ctrlOriginalPlayer.SetCurrentPosistion(dCurPos - 0.5);
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerNext_Click(object sender, RoutedEventArgs e)
        {
            playButton.IsChecked = false;
            ctrlPreviewPlayer.btnPlayerPause_Click(null, null);
            ctrlOriginalPlayer.btnPlayerPause_Click(null, null);

            double dCurPos = ctrlPreviewPlayer.GetCurrentPosistion();
            // Steps forward 0.5 from the preview player's position; both players are paused first,
            // the same as for the step back.
            ctrlPreviewPlayer.SetCurrentPosistion(dCurPos + 0.5);
            ctrlOriginalPlayer.SetCurrentPosistion(dCurPos + 0.5);
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerUnload_Click(object sender, RoutedEventArgs e)
        {
            // Unloads both players and resets the player area, as an empty list does through
            // CountItems.
            CleanUpPlayer();
        }

        /// ---------------------------------------------------------------------------------
        public void btnPlayerMute_Click(object sender, RoutedEventArgs e)
        {
            // Only the preview player plays sound
            bPlayerMuted = !bPlayerMuted;
            // The flag is toggled first and BoolToInt turns it into the int the player expects, so
            // each click switches between muted and audible.
            ctrlPreviewPlayer.PlayerMute(BoolToInt(bPlayerMuted));
        }


        /// ---------------------------------------------------------------------------------
        public void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Keeps both player windows fitted to the grid each time its size changes. Errors
                // are ignored, as in EnhancePreview.
                ctrlPreviewPlayer.ResizePlayerWindow();
                ctrlOriginalPlayer.ResizePlayerWindow();
            }
            catch
            {
            }
        }



        /// ---------------------------------------------------------------------------------
        public void CleanUpPlayer()
        {
            // stop everything
            try
            {
                // Any running conversion is cancelled first. Its failure is ignored so the rest of
                // the cleanup still runs.
                mainWindow.ucConvertProgress.CancelConvert();
            }
            catch
            {
            }
            // Resets the stabilize progress bar, then closes both player windows.
            progStabilize.Value = 0;
            ctrlPreviewPlayer.ClosePlayerWindow();
            ctrlOriginalPlayer.ClosePlayerWindow();

            // reset timeline
            mainWindow.ucConvertVideo.playerSlider.Minimum = 0;
            // The timeline is reset to the range 0 to 1 with value 0, which is also the state a
            // new load starts from.
            mainWindow.ucConvertVideo.playerSlider.Maximum = 1;
            mainWindow.ucConvertVideo.playerSlider.Value = 0;

            // when we have returned to the list, hide preview
            imgDefault.Visibility = Visibility.Visible;
            gridPlayer.Visibility = Visibility.Collapsed;

            // VIDEO
            ResetListThumb();

            // thumb generation abort
            if (bgTimelineLoader.IsBusy)
            {
                // Only a busy loader is told to cancel. An idle one has nothing to stop, and the
                // strip images are cleared below either way.
                bCancelTimelineLoader = true; // stop thumb generation
            }

            // image stripe
            imgTimline0.Source = null;
            // All ten strip images are cleared, matching the ten thumbnails the loader produces.
            imgTimline1.Source = null;
            imgTimline2.Source = null;
            imgTimline3.Source = null;
            imgTimline4.Source = null;
            imgTimline5.Source = null;
            imgTimline6.Source = null;
            imgTimline7.Source = null;
            imgTimline8.Source = null;
            imgTimline9.Source = null;

            // HEADER
            stackPlayerButtons.IsEnabled = false;
            stackPlayerButtons.Opacity = 0.5;

            // clean up
            curLoadedVideoItem = null;
            // With both items null, a later EnhancePreview opens nothing and returns before
            // enabling the header controls.
            curLoadedDVDItem = null;

            // stabilize
            btnStabilizePreview.IsEnabled = false;

            // play
            playButton.IsEnabled = false;
            playButton.IsChecked = false;
            // Screenshot actions in the main window are disabled and dimmed, the reverse of what
            // EnhancePreview sets when an item is loaded.
            mainWindow.btnScreenshot.IsEnabled = false;
            mainWindow.btnScreenshot.Opacity = 0.5;
            mainWindow.mainMenu_Screenshot.IsEnabled = false;
            mainWindow.mainMenu_Screenshot.Opacity = 0.5;

            // data plate
            txtPlayerFilename.Text = "-";
            // The player plate falls back to the same dash placeholder that ResetListThumb uses.
            txtPlayerDuration.Text = "-";
        }

        #endregion
    }
}
