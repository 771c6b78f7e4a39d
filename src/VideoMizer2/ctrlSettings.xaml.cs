/*
 * A WPF settings panel that copies user options between its checkboxes, sliders, radio buttons and
 * custom text box and a per-user registry key named from the main window's application key plus
 * "\Settings". InitControl must be called first: it sets the flag that the change handlers check,
 * picks a preview profile path from the quality slider, adjusts that slider by core count and then
 * calls LoadSettings. LoadSettings reads three groups of values, and for any group that fails to
 * read it writes the controls' current values for the whole group instead. SaveSettings writes
 * every value back, and several handlers reach into MainWindow and its ucConvertVideo control to
 * show or hide grids and to lock the menu while this panel is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace VideoMizer2
{
  public partial class ctrlSettings : UserControl
  {
    /// <summary>
    /// Set once in the constructor from App.Current.MainWindow; the "as" cast leaves it null if the
    /// main window is not a MainWindow, and every registry method and handler below dereferences
    /// it.
    /// </summary>
    private MainWindow mainWindow = null;

    /// <summary>
    /// Until InitControl sets this, the checked and value-changed handlers return at once, so
    /// events raised while the controls get their markup values never touch the main window or the
    /// profile link.
    /// </summary>
    private bool bControlInitialized = false;       // true, if the control is initialized

    /// <summary>
    /// Stays null until InitControl or the quality slider handler sets it to the application base
    /// directory plus preview_1.xml, preview_2.xml or preview_3.xml.
    /// </summary>
    public string sPreviewProfileLink = null;     // ConvertExe profile link for video preview




    public ctrlSettings()
    {
      InitializeComponent();

      this.mainWindow = App.Current.MainWindow as MainWindow;
    }


    /// <summary>
    /// The flag is set before any slider change here, so the later assignments to
    /// previewQualitySlider fire previewQualitySlider_ValueChanged and recompute the link; for
    /// example, on an 8-core machine the slider becomes 2 (preview_3.xml), then a stored
    /// PreviewValue of 1 from LoadSettings turns it back to preview_2.xml.
    /// </summary>
    public void InitControl()
    {
      // settings control is initialized
      this.bControlInitialized = true;

      // set profile
      string sAppDir = AppDomain.CurrentDomain.BaseDirectory;

      // get profile link
      if (this.previewQualitySlider.Value == 0) this.sPreviewProfileLink = sAppDir + "preview_1.xml";
      // Exact double comparison: only the values 0, 1 and 2 map to a file, and any other value
      // leaves the previous link in place.
      if (this.previewQualitySlider.Value == 1) this.sPreviewProfileLink = sAppDir + "preview_2.xml";
      if (this.previewQualitySlider.Value == 2) this.sPreviewProfileLink = sAppDir + "preview_3.xml";

      // get CPU count
      int iCount = System.Environment.ProcessorCount;
      this.txtCoreCount.Text = iCount.ToString();

      // set low profile - if only one CPU
      if (iCount <= 1) this.previewQualitySlider.Value = 0;
      // With 2 or 3 cores the slider keeps its current value.
      if (iCount >= 4) this.previewQualitySlider.Value = 2;

      // load settings
      this.LoadSettings();
    }


    public void CloseControl()
    {


    }


    /// <summary>
    /// Each GetValue returns null for a missing value, and unboxing null to int throws, which sends
    /// control to that group's catch; values applied before the throw stay on the controls, and the
    /// catch then writes the current state of every control in the group, so a group with one
    /// missing entry ends up complete in the registry.
    /// </summary>
    public void LoadSettings()
    {
      string sKeyName = mainWindow.g_sAppRegKey + "\\Settings";
      // CreateSubKey opens the key if it exists and creates it otherwise, so the first run gets an
      // empty key and all three catches write defaults taken from the controls.
      RegistryKey regKey = Registry.CurrentUser.CreateSubKey(sKeyName);

      try
      {
        // General          
        int iStartMaximized = (int)regKey.GetValue("AutoMaximize");
        this.checkBoxStartMaximized.IsChecked = IntToBool(iStartMaximized);

        int iAutoUpdate = (int)regKey.GetValue("AutoUpdate");
        this.checkBoxAutoUpdate.IsChecked = IntToBool(iAutoUpdate);

        int iCreateThumb = (int)regKey.GetValue("CreateThumb");
        this.checkBoxThumbs.IsChecked = IntToBool(iCreateThumb);
        int iThumbValue = (int)regKey.GetValue("ThumbValue");
        this.thumbSlider.Value = iThumbValue;

        int iShowStatistic = (int)regKey.GetValue("ShowStatistic");
        this.checkBoxShowStatistics.IsChecked = IntToBool(iShowStatistic);

        int iShowControls = (int)regKey.GetValue("ShowControls");
        this.checkBoxShowControls.IsChecked = IntToBool(iShowControls);
      }
      catch
      {
        // the first setting is set - no key is available
        regKey.SetValue("AutoMaximize", BoolToInt(this.checkBoxStartMaximized.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("AutoUpdate", BoolToInt(this.checkBoxAutoUpdate.IsChecked.Value), RegistryValueKind.DWord);

        regKey.SetValue("CreateThumb", BoolToInt(this.checkBoxThumbs.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ThumbValue", (int)this.thumbSlider.Value, RegistryValueKind.DWord);

        regKey.SetValue("ShowStatistic", BoolToInt(this.checkBoxShowStatistics.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ShowControls", BoolToInt(this.checkBoxShowControls.IsChecked.Value), RegistryValueKind.DWord);
      }

      try
      {

        // Preview
        int iPreviewValue = (int)regKey.GetValue("PreviewValue");
        // Assigning the slider fires its ValueChanged handler, which updates sPreviewProfileLink
        // once the control is initialized.
        this.previewQualitySlider.Value = iPreviewValue;

        int iCPUMessage = (int)regKey.GetValue("CPUMessage");
        this.checkBoxCPUMessage.IsChecked = IntToBool(iCPUMessage);

        int iAllowDualView = (int)regKey.GetValue("AllowDualView");
        this.checkBoxAllowDualView.IsChecked = IntToBool(iAllowDualView);

        int iScrSingle = (int)regKey.GetValue("ScrSingle");
        // The two screenshot radio buttons are stored as separate values, and each is restored on
        // its own.
        this.radioScrSingle.IsChecked = IntToBool(iScrSingle);

        int iScrEvery = (int)regKey.GetValue("ScrEvery");
        this.radioScrEvery.IsChecked = IntToBool(iScrEvery);

        int iScrValue = (int)regKey.GetValue("ScrValue");
        this.sliderScreenshot.Value = iScrValue;       
      }
      catch
      {
        // the first setting is set - no key is available
        regKey.SetValue("PreviewValue", (int)this.previewQualitySlider.Value, RegistryValueKind.DWord);
        regKey.SetValue("CPUMessage", BoolToInt(this.checkBoxCPUMessage.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("AllowDualView", BoolToInt(this.checkBoxAllowDualView.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ScrSingle", BoolToInt(this.radioScrSingle.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ScrEvery", BoolToInt(this.radioScrEvery.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ScrValue", (int)this.sliderScreenshot.Value, RegistryValueKind.DWord);
      }

      try
      {
        
        // Convert
        int iAudioSignal = (int)regKey.GetValue("AudioSignal");
        this.checkBoxAudioSignal.IsChecked = IntToBool(iAudioSignal);

        int iKeepDate = (int)regKey.GetValue("KeepDate");
        this.checkBoxKeepDate.IsChecked = IntToBool(iKeepDate);

        int iKeepFolder = (int)regKey.GetValue("KeepFolders");
        this.checkBoxKeepFolder.IsChecked = IntToBool(iKeepFolder);

        int iAddNumber = (int)regKey.GetValue("AddNumber");
        this.radioAddNumber.IsChecked = IntToBool(iAddNumber);

        int iAddCustom = (int)regKey.GetValue("AddCustom");
        this.radioAddCustom.IsChecked = IntToBool(iAddCustom);

        int iKeepFileName = (int)regKey.GetValue("KeepName");
        this.radioKeepName.IsChecked = IntToBool(iKeepFileName);

        // Casting a missing value to string gives null without throwing, so CustomString alone
        // does not send the group to its catch.
        string sCustomString = (string)regKey.GetValue("CustomString");
        this.txtCustomString.Text = sCustomString;

        int iConvertOnly = (int)regKey.GetValue("ConvertOnly");
        this.checkBoxConvertOnly.IsChecked = IntToBool(iConvertOnly);

        int iConvOnlyValue = (int)regKey.GetValue("ConvOnlyValue");
        this.sliderConvert.Value = iConvOnlyValue;        
      }
      catch
      {
        // the first setting is set - no key is available
        regKey.SetValue("AudioSignal", BoolToInt(this.checkBoxAudioSignal.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("KeepDate", BoolToInt(this.checkBoxKeepDate.IsChecked.Value), RegistryValueKind.DWord);

        regKey.SetValue("KeepFolders", BoolToInt(this.checkBoxKeepFolder.IsChecked.Value), RegistryValueKind.DWord);

        regKey.SetValue("AddNumber", BoolToInt(this.radioAddNumber.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("AddCustom", BoolToInt(this.radioAddCustom.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("KeepName", BoolToInt(this.radioKeepName.IsChecked.Value), RegistryValueKind.DWord);

        // Without a value kind, SetValue stores the text as a registry string, unlike the DWord
        // entries around it.
        regKey.SetValue("CustomString", this.txtCustomString.Text);

        regKey.SetValue("ConvertOnly", BoolToInt(this.checkBoxConvertOnly.IsChecked.Value), RegistryValueKind.DWord);
        regKey.SetValue("ConvOnlyValue", (int)this.sliderConvert.Value, RegistryValueKind.DWord);
      }
      regKey.Close();
    }


    /// <summary>
    /// Value names must match those read in LoadSettings exactly; booleans are stored as 1 or 0,
    /// and sliders are truncated by the int cast, so 2.7 is saved as 2. Each IsChecked.Value
    /// requires the control to hold true or false rather than null.
    /// </summary>
    public void SaveSettings()
    {
      string sKeyName = mainWindow.g_sAppRegKey + "\\Settings";
      RegistryKey regKey = Registry.CurrentUser.CreateSubKey(sKeyName);

      // General
      regKey.SetValue("AutoMaximize", BoolToInt(this.checkBoxStartMaximized.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("AutoUpdate", BoolToInt(this.checkBoxAutoUpdate.IsChecked.Value), RegistryValueKind.DWord);

      regKey.SetValue("CreateThumb", BoolToInt(this.checkBoxThumbs.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ThumbValue", (int)this.thumbSlider.Value, RegistryValueKind.DWord);

      regKey.SetValue("ShowStatistic", BoolToInt(this.checkBoxShowStatistics.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ShowControls", BoolToInt(this.checkBoxShowControls.IsChecked.Value), RegistryValueKind.DWord);


      // Preview
      regKey.SetValue("PreviewValue", (int)this.previewQualitySlider.Value, RegistryValueKind.DWord);
      regKey.SetValue("CPUMessage", BoolToInt(this.checkBoxCPUMessage.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("AllowDualView", BoolToInt(this.checkBoxAllowDualView.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ScrSingle", BoolToInt(this.radioScrSingle.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ScrEvery", BoolToInt(this.radioScrEvery.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ScrValue", (int)this.sliderScreenshot.Value, RegistryValueKind.DWord);


      // Convert
      regKey.SetValue("AudioSignal", BoolToInt(this.checkBoxAudioSignal.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("KeepDate", BoolToInt(this.checkBoxKeepDate.IsChecked.Value), RegistryValueKind.DWord);

      regKey.SetValue("KeepFolders", BoolToInt(this.checkBoxKeepFolder.IsChecked.Value), RegistryValueKind.DWord);

      regKey.SetValue("AddNumber", BoolToInt(this.radioAddNumber.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("AddCustom", BoolToInt(this.radioAddCustom.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("KeepName", BoolToInt(this.radioKeepName.IsChecked.Value), RegistryValueKind.DWord);

      regKey.SetValue("CustomString", this.txtCustomString.Text);

      regKey.SetValue("ConvertOnly", BoolToInt(this.checkBoxConvertOnly.IsChecked.Value), RegistryValueKind.DWord);
      regKey.SetValue("ConvOnlyValue", (int)this.sliderConvert.Value, RegistryValueKind.DWord);
      regKey.Close();
    }


    /// <summary>
    /// Only the controls change here; nothing reaches the registry until SaveSettings runs. Once
    /// the control is initialized, these assignments fire the same handlers as user clicks, so the
    /// statistics and control grids are shown and the preview link becomes preview_2.xml.
    /// </summary>
    public void ResetSettings()
    {
      // General
      this.checkBoxStartMaximized.IsChecked = false;
      this.checkBoxAutoUpdate.IsChecked = true;

      this.checkBoxThumbs.IsChecked = true;            
      this.thumbSlider.Value = 1;

      this.checkBoxShowStatistics.IsChecked = true;
      this.checkBoxShowControls.IsChecked = true;

      
      // Preview
      this.previewQualitySlider.Value = 1;
      this.checkBoxCPUMessage.IsChecked = true;
      this.checkBoxAllowDualView.IsChecked = true;
      this.radioScrSingle.IsChecked = true;
      this.radioScrEvery.IsChecked = false;
      this.sliderScreenshot.Value = 1;

      // Convert
      this.checkBoxAudioSignal.IsChecked = false;
      this.checkBoxKeepDate.IsChecked = false;

      this.checkBoxKeepFolder.IsChecked = false;
      
      this.radioAddNumber.IsChecked = true;
      this.radioAddCustom.IsChecked = false;
      this.radioKeepName.IsChecked = false;

      this.txtCustomString.Text = "_videomizer";

      this.checkBoxConvertOnly.IsChecked = false;
      this.sliderConvert.Value = 10;
    }


    // **************************************************************************************************************

    private void checkBoxAllowDualView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

    }


    private void checkBoxAllowDualView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {

    }


    private void checkBoxAllowDualView_Checked(object sender, RoutedEventArgs e)
    {

    }


    private void checkBoxAllowDualView_Unchecked(object sender, RoutedEventArgs e)
    {

    }

    // **************************************************************************************************************



    private void checkBoxShowStatistics_Checked(object sender, RoutedEventArgs e)
    {
      // Before InitControl, the change is ignored so that initial markup values do not reach the
      // convert video control.
      if (this.bControlInitialized == false) return;

      this.mainWindow.ucConvertVideo.gridStatisticEx.Visibility = Visibility.Visible;
    }

    private void checkBoxShowStatistics_Unchecked(object sender, RoutedEventArgs e)
    {
      if (this.bControlInitialized == false) return;

      // Hidden keeps the grid's layout space, where Collapsed would release it.
      this.mainWindow.ucConvertVideo.gridStatisticEx.Visibility = Visibility.Hidden;
    }


    // preview quality changed
    private void previewQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      // Same guard as the checkbox handlers; afterwards the link is derived exactly as in
      // InitControl.
      if (this.bControlInitialized == false) return;

      // set profile
      string sAppDir = AppDomain.CurrentDomain.BaseDirectory;

      // get profile link
      if (this.previewQualitySlider.Value == 0) this.sPreviewProfileLink = sAppDir + "preview_1.xml";
      if (this.previewQualitySlider.Value == 1) this.sPreviewProfileLink = sAppDir + "preview_2.xml";
      if (this.previewQualitySlider.Value == 2) this.sPreviewProfileLink = sAppDir + "preview_3.xml";
    }



    private void btnReset_Click(object sender, RoutedEventArgs e)
    {
      // Resetting changes only the controls; the stored values stay as they were until
      // SaveSettings is called.
      this.ResetSettings();
    }


    private bool IntToBool(int i)
    {
      // Any nonzero value counts as true, so a stored 5 checks the box.
      if (i == 0) return false;
      else return true;
    }


    private int BoolToInt(bool b)
    {
      // Produces the 1 or 0 stored as a DWord and read back through IntToBool.
      if (b == true) return 1;
      else return 0;
    }


    // *******************************************************************************************************************************

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // While this panel is shown, the main menu and menu buttons are disabled and a shield grid
      // covers them; hiding the panel reverses all three, but without an animation.
      if (IsVisible == true)
      {
        // disable menu
        this.mainWindow.MainMenu.IsEnabled = false;
        this.mainWindow.stackMenuButtons.IsEnabled = false;
        // show menu shield and start animation
        this.mainWindow.gridDisableMenuBtn.Visibility = Visibility.Visible;
        // FindResource searches this control's resources and then its ancestors, and throws if no
        // StoryboardSidebarIn is found; Begin(this) resolves the storyboard's target names against
        // this control.
        Storyboard StoryboardSidebarIn = (Storyboard)FindResource("StoryboardSidebarIn");
        StoryboardSidebarIn.Begin(this);
      }
      else
      {
        // enable menu
        this.mainWindow.MainMenu.IsEnabled = true;
        this.mainWindow.stackMenuButtons.IsEnabled = true;
        // hide menu shield
        this.mainWindow.gridDisableMenuBtn.Visibility = Visibility.Hidden;
      }
    }

    private void checkBoxShowControls_Checked(object sender, RoutedEventArgs e)
    {
      if (this.bControlInitialized == false) return;

      // Mirrors the statistics handlers: the convert video control's gridControl is shown here and
      // hidden in the Unchecked handler, after the same initialization guard.
      this.mainWindow.ucConvertVideo.gridControl.Visibility = Visibility.Visible;
    }

    private void checkBoxShowControls_Unchecked(object sender, RoutedEventArgs e)
    {
      if (this.bControlInitialized == false) return;

      this.mainWindow.ucConvertVideo.gridControl.Visibility = Visibility.Hidden;
    }


  }
}
