#pragma warning disable 1591

namespace VideoMizer2 {
    using System;
    using System.Windows.Controls.Primitives;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shell;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// ctrlConvertVideo
    /// </summary>
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// Runs the intro timer once, the first time this control is shown. IsVisibleChanged is a
        /// plain CLR event, so it is attached with += in Connect (case 1) rather than through a
        /// routed-event handler.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            // The test reads this control's own Visibility, not e.NewValue or IsVisible. Any
            // IsVisibleChanged raised while Visibility is Visible passes the test, whichever way
            // IsVisible moved, including changes caused by an ancestor being shown or hidden.
            if (this.Visibility == System.Windows.Visibility.Visible) {
                // Once bIntroDone is true, later show/hide cycles return here and leave introTimer
                // alone.
                if (bIntroDone) {
                    return;
                }
                // Nothing in this handler clears bIntroDone, so introTimer is started from here at
                // most once per instance.
                introTimer.Start();
                bIntroDone = true;
            }
        }

        /// <summary>
        /// Drops the cut buttons when the player button bar gets narrow, so the play controls keep
        /// their room.
        /// </summary>
        private void stackPlayerButtons_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            // The limit is inclusive: an ActualWidth of 280 hides the cut group and 281 shows it.
            // Collapsed rather than Hidden frees the space the group took in layout.
            if (stackPlayerButtons.ActualWidth <= 280d) {
                stackCut.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            stackCut.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Loads and connects the XAML exactly once. The _contentLoaded guard makes a second call
        /// return at once, so the named fields and handlers are never wired twice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VideoMizer2;component/ctrlconvertvideo.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Used by the XAML loader to turn a handler name into a delegate bound to this instance.
        /// The name must match an instance method whose signature fits delegateType, or
        /// Delegate.CreateDelegate throws ArgumentException.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Called by the XAML loader during LoadComponent, once per connection id. Every field
        /// assigned here stays null until InitializeComponent has run. Each cast throws
        /// InvalidCastException if the element type in the XAML no longer matches the field type.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // Each case ends in return, so the _contentLoaded assignment after the switch runs
            // only for ids with no case here.
            switch (connectionId)
            {
            case 1:
            // Id 1 is the root element, which is this control itself.
            this.UserControl = ((VideoMizer2.ctrlConvertVideo)(target));
            this.UserControl.IsVisibleChanged += this.UserControl_IsVisibleChanged;
            return;
            case 5:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.borderBackMain = ((System.Windows.Controls.Border)(target));
            return;
            case 7:
            this.gridList = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.tabDetails = ((System.Windows.Controls.TabItem)(target));
            return;
            case 9:
            this.imgListThumb = ((System.Windows.Controls.Image)(target));
            return;
            case 10:
            this.borderThumbAudio = ((System.Windows.Controls.Border)(target));
            return;
            case 11:
            this.imgListThumbAudio = ((System.Windows.Controls.Image)(target));
            return;
            case 12:
            this.txtListThumbName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 13:
            this.txtListThumbFormat = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.txtListThumbDuration = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 15:
            this.txtListThumbVideo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.txtListThumbAudio = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 17:
            this.listViewVideoFiles = ((System.Windows.Controls.ListView)(target));
            // AddHandler catches Click events bubbling up from inside the list, such as
            // GridViewColumnHeader clicks, since a column header is a ButtonBase. Any other button
            // inside the list raises the same event here, so the handler has to check the source.
            // Clicks already marked handled do not arrive, because handledEventsToo is not set.
            this.listViewVideoFiles.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new System.Windows.RoutedEventHandler(this.GridViewColumnHeaderClickedHandler));
            // List item drag and drop handling is split across Drop and MouseMove, with MouseMove
            // presumably starting the drag.
            this.listViewVideoFiles.Drop += new System.Windows.DragEventHandler(this.listViewVideoFiles_Drop);
            this.listViewVideoFiles.MouseMove += new System.Windows.Input.MouseEventHandler(this.ListView_MouseMove);
            this.listViewVideoFiles.KeyDown += new System.Windows.Input.KeyEventHandler(this.listViewVideoFiles_KeyDown);
            this.listViewVideoFiles.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.listViewVideoFiles_SelectionChanged);
            this.listViewVideoFiles.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.listViewVideoFiles_ContextMenuOpening);
            return;
            case 19:
            this.lvCheckColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 20:
            this.lvNameHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 21:
            this.lvDurationHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 22:
            this.lvFormatHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 23:
            this.lvOptimizeHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 24:
            this.lvStabilizeHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 25:
            this.lvRotateHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 26:
            this.lvCutHeader = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 27:
            this.menuListView = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 28:
            this.fileMenu_OpenRoot = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_OpenRoot.Click += new System.Windows.RoutedEventHandler(this.menuOpenPath_Click);
            return;
            case 29:
            this.fileMenu_SelectFile = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_SelectFile.Click += new System.Windows.RoutedEventHandler(this.menuCheckItem_Click);
            return;
            case 30:
            this.fileMenu_UnselectFile = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_UnselectFile.Click += new System.Windows.RoutedEventHandler(this.menuUncheckItem_Click);
            return;
            case 31:
            this.fileMenu_SelectAll = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_SelectAll.Click += new System.Windows.RoutedEventHandler(this.menuCheckAll_Click);
            return;
            case 32:
            this.fileMenu_UnselectAll = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_UnselectAll.Click += new System.Windows.RoutedEventHandler(this.menuUncheckAll_Click);
            return;
            case 33:
            this.fileMenu_RemoveFile = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_RemoveFile.Click += new System.Windows.RoutedEventHandler(this.menuDeleteItem_Click);
            return;
            case 34:
            this.fileMenu_RemoveAll = ((System.Windows.Controls.MenuItem)(target));
            this.fileMenu_RemoveAll.Click += new System.Windows.RoutedEventHandler(this.menuDeleteAll_Click);
            return;
            case 35:
            this.listViewVideoDVD = ((System.Windows.Controls.ListView)(target));
            this.listViewVideoDVD.MouseMove += new System.Windows.Input.MouseEventHandler(this.ListDVD_MouseMove);
            this.listViewVideoDVD.KeyDown += new System.Windows.Input.KeyEventHandler(this.listViewVideoDVD_KeyDown);
            this.listViewVideoDVD.Drop += new System.Windows.DragEventHandler(this.listViewVideoDVD_Drop);
            this.listViewVideoDVD.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.listViewVideoDVD_SelectionChanged);
            this.listViewVideoDVD.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.listViewVideoDVD_ContextMenuOpening);
            return;
            case 37:
            this.menuListDVD = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 38:
            this.dvdMenu_SelectFile = ((System.Windows.Controls.MenuItem)(target));
            this.dvdMenu_SelectFile.Click += new System.Windows.RoutedEventHandler(this.menuDVDCheckItem_Click);
            return;
            case 39:
            this.dvdMenu_UnselectFile = ((System.Windows.Controls.MenuItem)(target));
            this.dvdMenu_UnselectFile.Click += new System.Windows.RoutedEventHandler(this.menuDVDUncheckItem_Click);
            return;
            case 40:
            this.dvdMenu_SelectAll = ((System.Windows.Controls.MenuItem)(target));
            this.dvdMenu_SelectAll.Click += new System.Windows.RoutedEventHandler(this.menuDVDCheckAll_Click);
            return;
            case 41:
            this.dvdMenu_UnselectAll = ((System.Windows.Controls.MenuItem)(target));
            this.dvdMenu_UnselectAll.Click += new System.Windows.RoutedEventHandler(this.menuDVDUncheckAll_Click);
            return;
            case 42:
            this.dvdMenu_RemoveAll = ((System.Windows.Controls.MenuItem)(target));
            this.dvdMenu_RemoveAll.Click += new System.Windows.RoutedEventHandler(this.DVDItemDelete_Click);
            return;
            case 43:
            this.tabThumbs = ((System.Windows.Controls.TabItem)(target));
            return;
            case 44:
            this.thumbSizeSlider = ((System.Windows.Controls.Slider)(target));
            return;
            case 45:
            this.listBoxVideoFiles = ((System.Windows.Controls.ListBox)(target));
            this.listBoxVideoFiles.MouseMove += new System.Windows.Input.MouseEventHandler(this.ListBox_MouseMove);
            this.listBoxVideoFiles.Drop += new System.Windows.DragEventHandler(this.listBoxVideoFiles_Drop);
            this.listBoxVideoFiles.KeyDown += new System.Windows.Input.KeyEventHandler(this.listBoxVideoFiles_KeyDown);
            this.listBoxVideoFiles.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.listBoxVideoFiles_ContextMenuOpening);
            return;
            case 47:
            this.menuListBox = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 48:
            this.boxMenu_OpenRoot = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_OpenRoot.Click += new System.Windows.RoutedEventHandler(this.menuBoxOpenPath_Click);
            return;
            case 49:
            this.boxMenu_SelectFile = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_SelectFile.Click += new System.Windows.RoutedEventHandler(this.menuBoxCheckItem_Click);
            return;
            case 50:
            this.boxMenu_UnselectFile = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_UnselectFile.Click += new System.Windows.RoutedEventHandler(this.menuBoxUncheckItem_Click);
            return;
            case 51:
            this.boxMenu_SelectAll = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_SelectAll.Click += new System.Windows.RoutedEventHandler(this.menuBoxCheckAll_Click);
            return;
            case 52:
            this.boxMenu_UnselectAll = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_UnselectAll.Click += new System.Windows.RoutedEventHandler(this.menuBoxUncheckAll_Click);
            return;
            case 53:
            this.boxMenu_RemoveFile = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_RemoveFile.Click += new System.Windows.RoutedEventHandler(this.menuBoxDeleteItem_Click);
            return;
            case 54:
            this.boxMenu_RemoveAll = ((System.Windows.Controls.MenuItem)(target));
            this.boxMenu_RemoveAll.Click += new System.Windows.RoutedEventHandler(this.menuBoxDeleteAll_Click);
            return;
            case 55:
            this.txtListCount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 56:
            this.gridWindow = ((System.Windows.Controls.Grid)(target));
            return;
            case 57:
            this.gridButtons = ((System.Windows.Controls.Grid)(target));
            return;
            case 58:
            // Only Checked is attached to the two view radio buttons. Switching views is seen
            // through the newly checked button, and the one that loses its check raises nothing
            // here.
            this.radioSingleView = ((System.Windows.Controls.RadioButton)(target));
            this.radioSingleView.Checked += new System.Windows.RoutedEventHandler(this.radioSingleView_Checked);
            return;
            case 59:
            this.radioSplitView = ((System.Windows.Controls.RadioButton)(target));
            this.radioSplitView.Checked += new System.Windows.RoutedEventHandler(this.radioSplitView_Checked);
            return;
            case 60:
            this.txtPlayerFilename = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 61:
            this.txtPlayerDuration = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 62:
            this.gridPreview = ((System.Windows.Controls.Grid)(target));
            this.gridPreview.SizeChanged += new System.Windows.SizeChangedEventHandler(this.Grid_SizeChanged);
            return;
            case 63:
            this.imgDefault = ((System.Windows.Controls.Image)(target));
            return;
            case 64:
            this.gridPlayer = ((System.Windows.Controls.Grid)(target));
            return;
            case 65:
            this.txtOriginal = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 66:
            this.rectPreviewSplit = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 67:
            this.txtPreview = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 68:
            this.gridPlayerWindow = ((System.Windows.Controls.Grid)(target));
            return;
            case 69:
            this.ctrlPreviewPlayer = ((VideoMizer2.controlMiniPlayer)(target));
            return;
            case 70:
            this.ctrlOriginalPlayer = ((VideoMizer2.controlMiniPlayer)(target));
            return;
            case 71:
            this.stackPlayerButtons = ((System.Windows.Controls.Grid)(target));
            this.stackPlayerButtons.SizeChanged += new System.Windows.SizeChangedEventHandler(this.stackPlayerButtons_SizeChanged);
            return;
            case 72:
            this.stackPlay = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 73:
            this.btnPlayerPlay = ((System.Windows.Controls.Button)(target));
            this.btnPlayerPlay.Click += new System.Windows.RoutedEventHandler(this.btnPlayerPlay_Click);
            return;
            case 74:
            this.btnPlayerPause = ((System.Windows.Controls.Button)(target));
            this.btnPlayerPause.Click += new System.Windows.RoutedEventHandler(this.btnPlayerPause_Click);
            return;
            case 75:
            this.btnPlayerStop = ((System.Windows.Controls.Button)(target));
            this.btnPlayerStop.Click += new System.Windows.RoutedEventHandler(this.btnPlayerStop_Click);
            return;
            case 76:
            this.btnPlayerBack = ((System.Windows.Controls.Button)(target));
            this.btnPlayerBack.Click += new System.Windows.RoutedEventHandler(this.btnPlayerBack_Click);
            return;
            case 77:
            this.btnPlayerNext = ((System.Windows.Controls.Button)(target));
            this.btnPlayerNext.Click += new System.Windows.RoutedEventHandler(this.btnPlayerNext_Click);
            return;
            case 78:
            this.stackCut = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 79:
            this.btnCutStart = ((System.Windows.Controls.Button)(target));
            this.btnCutStart.Click += new System.Windows.RoutedEventHandler(this.btnCutStart_Click);
            return;
            case 80:
            this.btnCutStop = ((System.Windows.Controls.Button)(target));
            this.btnCutStop.Click += new System.Windows.RoutedEventHandler(this.btnCutStop_Click);
            return;
            case 81:
            this.btnCutReset = ((System.Windows.Controls.Button)(target));
            this.btnCutReset.Click += new System.Windows.RoutedEventHandler(this.btnCutReset_Click);
            return;
            case 82:
            this.btnPlayerUnload = ((System.Windows.Controls.Button)(target));
            this.btnPlayerUnload.Click += new System.Windows.RoutedEventHandler(this.btnPlayerUnload_Click);
            return;
            case 83:
            this.btnPlayerMute = ((System.Windows.Controls.Button)(target));
            this.btnPlayerMute.Click += new System.Windows.RoutedEventHandler(this.btnPlayerMute_Click);
            return;
            case 84:
            this.gridDragPlayer = ((System.Windows.Controls.Grid)(target));
            this.gridDragPlayer.Drop += new System.Windows.DragEventHandler(this.gridDragPlayer_Drop);
            return;
            case 85:
            this.gridOptions = ((System.Windows.Controls.Grid)(target));
            return;
            case 86:
            this.scrollOptions = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 87:
            this.stackOptions = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 88:
            this.gridControl = ((System.Windows.Controls.Grid)(target));
            return;
            case 89:
            this.expControl = ((System.Windows.Controls.Expander)(target));
            return;
            case 90:
            this.checkControl = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 91:
            this.gridOptimizeEx = ((System.Windows.Controls.Grid)(target));
            return;
            case 92:
            this.expOptimize = ((System.Windows.Controls.Expander)(target));
            return;
            case 93:
            this.checkAutoOptimize = ((System.Windows.Controls.CheckBox)(target));
            // These check boxes take Checked, Unchecked and Click together. Checked and Unchecked
            // also fire when IsChecked is set from code, while Click fires only on user
            // interaction. On a user click, ToggleButton raises Checked or Unchecked before Click.
            this.checkAutoOptimize.Checked += new System.Windows.RoutedEventHandler(this.checkAutoOptimize_Checked);
            this.checkAutoOptimize.Unchecked += new System.Windows.RoutedEventHandler(this.checkAutoOptimize_Unchecked);
            this.checkAutoOptimize.Click += new System.Windows.RoutedEventHandler(this.checkAutoOptimize_Click);
            return;
            case 94:
            this.stackOptimizeSettings = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 95:
            this.stackManuelEnhance = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 96:
            this.enhanceQualitySlider = ((System.Windows.Controls.Slider)(target));
            // The quality value is taken on mouse-up and key-up rather than on ValueChanged, so it
            // is acted on once per finished drag or key press instead of for every intermediate
            // value. The tunnelling Preview event is used because the slider's thumb handles the
            // bubbling mouse-up itself.
            this.enhanceQualitySlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.enhanceQualitySlider_PreviewMouseLeftButtonUp);
            this.enhanceQualitySlider.KeyUp += new System.Windows.Input.KeyEventHandler(this.enhanceQualitySlider_KeyUp);
            return;
            case 97:
            this.checkAutoColor = ((System.Windows.Controls.CheckBox)(target));
            this.checkAutoColor.Checked += new System.Windows.RoutedEventHandler(this.checkAutoColor_Checked);
            this.checkAutoColor.Unchecked += new System.Windows.RoutedEventHandler(this.checkAutoColor_Unchecked);
            this.checkAutoColor.Click += new System.Windows.RoutedEventHandler(this.checkAutoColor_Click);
            return;
            case 98:
            this.checkHDR = ((System.Windows.Controls.CheckBox)(target));
            this.checkHDR.Checked += new System.Windows.RoutedEventHandler(this.checkHDR_Checked);
            this.checkHDR.Unchecked += new System.Windows.RoutedEventHandler(this.checkHDR_Unchecked);
            this.checkHDR.Click += new System.Windows.RoutedEventHandler(this.checkHDR_Click);
            return;
            case 99:
            this.btnOptimizeAll = ((System.Windows.Controls.Button)(target));
            this.btnOptimizeAll.Click += new System.Windows.RoutedEventHandler(this.btnOptimizeAll_Click);
            return;
            case 100:
            this.btnOptimizeDefault = ((System.Windows.Controls.Button)(target));
            this.btnOptimizeDefault.Click += new System.Windows.RoutedEventHandler(this.btnOptimizeDefault_Click);
            return;
            case 101:
            this.btnOptimizeReset = ((System.Windows.Controls.Button)(target));
            this.btnOptimizeReset.Click += new System.Windows.RoutedEventHandler(this.btnOptimizeReset_Click);
            return;
            case 102:
            this.checkOptimizeVideo = ((System.Windows.Controls.CheckBox)(target));
            this.checkOptimizeVideo.Checked += new System.Windows.RoutedEventHandler(this.checkOptimizeVideo_Checked);
            this.checkOptimizeVideo.Unchecked += new System.Windows.RoutedEventHandler(this.checkOptimizeVideo_Unchecked);
            this.checkOptimizeVideo.Click += new System.Windows.RoutedEventHandler(this.checkOptimizeVideo_Click);
            return;
            case 103:
            this.gridStabilizeEx = ((System.Windows.Controls.Grid)(target));
            return;
            case 104:
            this.expStabilize = ((System.Windows.Controls.Expander)(target));
            return;
            case 105:
            this.checkAutoStabilize = ((System.Windows.Controls.CheckBox)(target));
            this.checkAutoStabilize.Checked += new System.Windows.RoutedEventHandler(this.checkAutoStabilize_Checked);
            this.checkAutoStabilize.Unchecked += new System.Windows.RoutedEventHandler(this.checkAutoStabilize_Unchecked);
            this.checkAutoStabilize.Click += new System.Windows.RoutedEventHandler(this.checkAutoStabilize_Click);
            return;
            case 106:
            this.stackStabilizeSettings = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 107:
            // In one group, a switch raises Unchecked on the old radio button and Checked on the
            // new one, so both handlers run for a single user choice. Click is raised only for the
            // button the user pressed.
            this.radioStabFull = ((System.Windows.Controls.RadioButton)(target));
            this.radioStabFull.Checked += new System.Windows.RoutedEventHandler(this.radioStabFull_Checked);
            this.radioStabFull.Unchecked += new System.Windows.RoutedEventHandler(this.radioStabFull_Unchecked);
            this.radioStabFull.Click += new System.Windows.RoutedEventHandler(this.radioStabFull_Click);
            return;
            case 108:
            this.radioStabTranslation = ((System.Windows.Controls.RadioButton)(target));
            this.radioStabTranslation.Unchecked += new System.Windows.RoutedEventHandler(this.radioStabTranslation_Unchecked);
            this.radioStabTranslation.Checked += new System.Windows.RoutedEventHandler(this.radioStabTranslation_Checked);
            this.radioStabTranslation.Click += new System.Windows.RoutedEventHandler(this.radioStabTranslation_Click);
            return;
            case 109:
            this.radioStabRotation = ((System.Windows.Controls.RadioButton)(target));
            this.radioStabRotation.Checked += new System.Windows.RoutedEventHandler(this.radioStabRotation_Checked);
            this.radioStabRotation.Unchecked += new System.Windows.RoutedEventHandler(this.radioStabRotation_Unchecked);
            this.radioStabRotation.Click += new System.Windows.RoutedEventHandler(this.radioStabRotation_Click);
            return;
            case 110:
            this.stackManuelStabilize = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 111:
            this.stabilizeQualitySlider = ((System.Windows.Controls.Slider)(target));
            // Unlike enhanceQualitySlider, this slider reacts to ValueChanged. That fires for
            // every intermediate value during a drag and also when Value is set from code.
            this.stabilizeQualitySlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.stabilizeQualitySlider_ValueChanged);
            return;
            case 112:
            this.checkStabilizeResize = ((System.Windows.Controls.CheckBox)(target));
            // Only Click is attached, so setting IsChecked from code does not reach
            // checkStabilizeResize_Click.
            this.checkStabilizeResize.Click += new System.Windows.RoutedEventHandler(this.checkStabilizeResize_Click);
            return;
            case 113:
            // No event handler is attached here to checkStabilizeDraw.
            this.checkStabilizeDraw = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 114:
            this.btnStabilizeAll = ((System.Windows.Controls.Button)(target));
            this.btnStabilizeAll.Click += new System.Windows.RoutedEventHandler(this.btnStabilizeAll_Click);
            return;
            case 115:
            this.btnStabilizeDefault = ((System.Windows.Controls.Button)(target));
            this.btnStabilizeDefault.Click += new System.Windows.RoutedEventHandler(this.btnStabilizeDefault_Click);
            return;
            case 116:
            this.btnStabilizeReset = ((System.Windows.Controls.Button)(target));
            this.btnStabilizeReset.Click += new System.Windows.RoutedEventHandler(this.btnStabilizeReset_Click);
            return;
            case 117:
            this.checkStabilizeVideo = ((System.Windows.Controls.CheckBox)(target));
            this.checkStabilizeVideo.Unchecked += new System.Windows.RoutedEventHandler(this.checkStabilizeVideo_Unchecked);
            this.checkStabilizeVideo.Checked += new System.Windows.RoutedEventHandler(this.checkStabilizeVideo_Checked);
            this.checkStabilizeVideo.Click += new System.Windows.RoutedEventHandler(this.checkStabilizeVideo_Click);
            return;
            case 118:
            this.gridRotateEx = ((System.Windows.Controls.Grid)(target));
            return;
            case 119:
            this.expRotate = ((System.Windows.Controls.Expander)(target));
            return;
            case 120:
            this.stackRotateSettings = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 121:
            this.btnEditRotateLeft = ((System.Windows.Controls.Button)(target));
            this.btnEditRotateLeft.Click += new System.Windows.RoutedEventHandler(this.btnRotateLeft_Click);
            return;
            case 122:
            this.btnEditRotateRight = ((System.Windows.Controls.Button)(target));
            this.btnEditRotateRight.Click += new System.Windows.RoutedEventHandler(this.btnRotateRight_Click);
            return;
            case 123:
            this.txtRotateAngle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 124:
            this.btnRotateAll = ((System.Windows.Controls.Button)(target));
            this.btnRotateAll.Click += new System.Windows.RoutedEventHandler(this.btnRotateAll_Click);
            return;
            case 125:
            this.btnRotateDefault = ((System.Windows.Controls.Button)(target));
            this.btnRotateDefault.Click += new System.Windows.RoutedEventHandler(this.btnRotateDefault_Click);
            return;
            case 126:
            this.btnRotateReset = ((System.Windows.Controls.Button)(target));
            this.btnRotateReset.Click += new System.Windows.RoutedEventHandler(this.btnRotateReset_Click);
            return;
            case 127:
            this.checkRotateVideo = ((System.Windows.Controls.CheckBox)(target));
            this.checkRotateVideo.Unchecked += new System.Windows.RoutedEventHandler(this.checkRotateVideo_Unchecked);
            this.checkRotateVideo.Checked += new System.Windows.RoutedEventHandler(this.checkRotateVideo_Checked);
            this.checkRotateVideo.Click += new System.Windows.RoutedEventHandler(this.checkRotateVideo_Click);
            return;
            case 128:
            this.grid2Dto3DEx = ((System.Windows.Controls.Grid)(target));
            return;
            case 129:
            this.exp3D = ((System.Windows.Controls.Expander)(target));
            return;
            case 130:
            this.check2Dto3DVideo = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 131:
            this.gridStatisticEx = ((System.Windows.Controls.Grid)(target));
            return;
            case 132:
            this.expStatistic = ((System.Windows.Controls.Expander)(target));
            return;
            case 133:
            this.txtStatisticDate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 134:
            this.GroupSeperatorLine_Copy2 = ((System.Windows.Shapes.Path)(target));
            return;
            case 135:
            this.txtStatisticStarts = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 136:
            this.GroupSeperatorLine_Copy = ((System.Windows.Shapes.Path)(target));
            return;
            case 137:
            this.txtStatisticRuntime = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 138:
            this.GroupSeperatorLine_Copy1 = ((System.Windows.Shapes.Path)(target));
            return;
            case 139:
            this.txtStatisticClips = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 140:
            this.GroupSeperatorLine_Copy3 = ((System.Windows.Shapes.Path)(target));
            return;
            case 141:
            this.txtStatisticDuration = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 142:
            this.GroupSeperatorLine_Copy4 = ((System.Windows.Shapes.Path)(target));
            return;
            case 143:
            this.checkStatistic = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 144:
            this.gridTimeline = ((System.Windows.Controls.Grid)(target));
            this.gridTimeline.Drop += new System.Windows.DragEventHandler(this.gridTimeline_Drop);
            return;
            case 145:
            this.borderBackTimeline = ((System.Windows.Controls.Border)(target));
            return;
            case 146:
            this.scrollTimeline = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 147:
            this.stackTimeline = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 148:
            this.txtTimelineInput = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 149:
            this.ControlsGrid = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 150:
            // playButton is a ToggleButton with the same Checked, Unchecked and Click trio as the
            // option check boxes. Setting IsChecked from code raises Checked or Unchecked but not
            // Click.
            this.playButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.playButton.Checked += new System.Windows.RoutedEventHandler(this.playButton_Checked);
            this.playButton.Unchecked += new System.Windows.RoutedEventHandler(this.playButton_Unchecked);
            this.playButton.Click += new System.Windows.RoutedEventHandler(this.playButton_Click);
            return;
            case 151:
            this.txtCutTimeStart = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 152:
            this.txtCutTime = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 153:
            this.txtCutTimeStop = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 154:
            // cutSlider is a RangeSlider and has no handler attached in this method.
            this.cutSlider = ((VideoMizer2.RangeSlider)(target));
            return;
            case 155:
            this.gridMovieSlider = ((System.Windows.Controls.Grid)(target));
            // The tunnelling PreviewMouseLeftButtonDown reaches this grid before any child sees
            // the press. The bubbling MouseLeftButtonDown arrives only if no child marked the
            // press handled, so for one click either both handlers run or just the Preview one.
            this.gridMovieSlider.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.gridMovieSlider_MouseLeftButtonDown);
            this.gridMovieSlider.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.gridMovieSlider_PreviewMouseLeftButtonDown);
            return;
            case 156:
            this.gridPlayerSlider = ((System.Windows.Controls.Grid)(target));
            return;
            case 157:
            // Ten timeline images, numbered 0 to 9, are connected one per id.
            this.imgTimline0 = ((System.Windows.Controls.Image)(target));
            return;
            case 158:
            this.imgTimline1 = ((System.Windows.Controls.Image)(target));
            return;
            case 159:
            this.imgTimline2 = ((System.Windows.Controls.Image)(target));
            return;
            case 160:
            this.imgTimline3 = ((System.Windows.Controls.Image)(target));
            return;
            case 161:
            this.imgTimline4 = ((System.Windows.Controls.Image)(target));
            return;
            case 162:
            this.imgTimline5 = ((System.Windows.Controls.Image)(target));
            return;
            case 163:
            this.imgTimline6 = ((System.Windows.Controls.Image)(target));
            return;
            case 164:
            this.imgTimline7 = ((System.Windows.Controls.Image)(target));
            return;
            case 165:
            this.imgTimline8 = ((System.Windows.Controls.Image)(target));
            return;
            case 166:
            this.imgTimline9 = ((System.Windows.Controls.Image)(target));
            return;
            case 167:
            this.backSlider = ((VideoMizer2.BackSlider)(target));
            return;
            case 168:
            this.playerSlider = ((System.Windows.Controls.Slider)(target));
            // The Preview down and up events see the press and release even though the slider
            // handles the left button internally. The bubbling MouseDown arrives only for presses
            // no child marked handled.
            this.playerSlider.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.playerSlider_PreviewMouseLeftButtonDown);
            this.playerSlider.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.playerSlider_MouseDown);
            this.playerSlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.playerSlider_PreviewMouseLeftButtonUp);
            return;
            case 169:
            this.stackLineOptimize = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 170:
            this.toggleOptimizePreview = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.toggleOptimizePreview.Click += new System.Windows.RoutedEventHandler(this.toggleOptimizePreview_Click);
            return;
            case 171:
            this.txtOptimizeInfo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 172:
            this.stackLineStabilize = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 173:
            this.toggleStabilizePreview = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.toggleStabilizePreview.Click += new System.Windows.RoutedEventHandler(this.toggleStabilizePreview_Click);
            return;
            case 174:
            this.btnStabilizePreview = ((System.Windows.Controls.Button)(target));
            this.btnStabilizePreview.Click += new System.Windows.RoutedEventHandler(this.btnStabilizePreview_Click);
            return;
            case 175:
            this.btnStabilizeCancel = ((System.Windows.Controls.Button)(target));
            this.btnStabilizeCancel.Click += new System.Windows.RoutedEventHandler(this.btnStabilizeCancel_Click);
            return;
            case 176:
            this.progStabilize = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 177:
            this.txtStabilizeInfo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 178:
            this.stackLineRotate = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 179:
            this.toggleRotatePreview = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.toggleRotatePreview.Click += new System.Windows.RoutedEventHandler(this.toggleRotatePreview_Click);
            return;
            case 180:
            this.txtRotateInfo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 181:
            this.stackLine3D = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 182:
            this.txtTimelineOutput = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 183:
            this.btnChangeOutput = ((System.Windows.Controls.Button)(target));
            this.btnChangeOutput.Click += new System.Windows.RoutedEventHandler(this.btnChangeOutput_Click);
            return;
            }
            // Reached only by an id that matched no case above. It sets the same flag
            // InitializeComponent checks, so a later InitializeComponent call returns without
            // loading again.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
