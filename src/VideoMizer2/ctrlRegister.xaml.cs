/*
 * A WPF control that shows the program's licence state, lets the user enter a serial and sends
 * them to trial or buy pages. InitControl runs first: it reads the trial and buy URLs from the
 * registry, tests for a network connection with a DNS lookup, creates the RegSys licence object
 * from the main window's day limits, stores its state in curRegState and draws the dialog from it.
 * btnCheckKey_Click sends the typed serial to RegSys, takes a new snapshot of the state and
 * redraws through refreshRegistrationDialog. The three public g_bIs flags and several main-window
 * elements are changed along the way, so other screens see the result. Until InitControl has
 * created registerRegSys, key checks only show an error and refreshes do nothing.
 */
using System;
using System.Xml;
using System.Net;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace VideoMizer2
{
    public partial class ctrlRegister : UserControl
    {
        /// <summary>
        /// Set in the constructor with an "as" cast, so it is null if the application's main window
        /// is not a MainWindow. Most methods below use it without a check.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Exactly one of g_bIsFreeDemo, g_bIsRegisteredDemo and g_bIsRegistered is set true by
        /// InitControl or by a successful key check. This one starts true, so the program counts as
        /// a free demo until then, including when RegSys cannot be created.
        /// </summary>
        public bool g_bIsFreeDemo = true;
        /// <summary>
        /// Any failure of the DNS lookup, of whatever cause, counts as having no internet.
        /// </summary>
        private bool bNoInternet = true;

        /// <summary>
        /// Despite the names, sTrialKey and sBuyKey hold URLs read from the registry. A null value
        /// means the URL is not set, and the matching buttons are then hidden.
        /// </summary>
        string sTrialKey = null;
        string sBuyKey = null;
        
        /// <summary>
        /// Stays null if the RegSys constructor throws in InitControl. Every method that uses it
        /// first checks for null.
        /// </summary>
        Ralbevel.Common.RegSys registerRegSys;
        /// <summary>
        /// A snapshot of RegState, taken after setup and after each key check.
        /// refreshRegistrationDialog draws from this copy, not from the live property.
        /// </summary>
        Ralbevel.Common.RegSys.RegStates curRegState;

        public bool g_bIsRegisteredDemo = false;
        public bool g_bIsRegistered = false;


        public ctrlRegister()
        {
            this.InitializeComponent();

            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }


        #region Control Interface
        /// <summary>
        /// Sets up the buttons, tests the connection, creates the licence object, then sets the
        /// main window and the flags according to the registration state.
        /// </summary>
        public void InitControl()
        {
            // init the button panel
            InitButtons();

            // check for internet connection
            try
            {
                IPHostEntry host;
                // Only name resolution is tested. The returned host entry is not used.
                host = Dns.GetHostEntry("www.ralbevel.com");
                bNoInternet = false;
            }
            catch
            {
                bNoInternet = true;
            }

            // init register control
            try
            {
                registerRegSys = new Ralbevel.Common.RegSys(mainWindow.iMaxDemoDays, mainWindow.iMaxTrialDays);
            }
            catch
            {
                System.Windows.MessageBox.Show("ERROR: EMRegSys not found");
                // Returning here leaves the flags at their defaults and the dialog unfilled.
                return;
            }
            curRegState = registerRegSys.RegState;

            // fill dialog with reg state values
            refreshRegistrationDialog();

            // A fully registered copy skips this dialog: the main window switches to the video
            // screen and the register menu entry and demo info are hidden.
            if(registerRegSys.RegState == Ralbevel.Common.RegSys.RegStates.REGISTERED)
            {
                // switch directly to video select
                mainWindow.SwitchFunction(MainWindow.eFunctionDlg.DLG_CON_VIDEO);

                // main menu update
                mainWindow.mainMenu_Register.Visibility = Visibility.Collapsed;

                // demo text update
                mainWindow.stackDemoInfo.Visibility = Visibility.Collapsed;

                g_bIsRegistered = true;
                g_bIsFreeDemo = false;
                g_bIsRegisteredDemo = false;
            }
            else if (registerRegSys.RegState == Ralbevel.Common.RegSys.RegStates.REGISTEREDDEMO)
            {
                // show demo version, dont switch to video select
                mainWindow.txtUnregistered.Visibility = Visibility.Visible;
                // A registered demo shows the unregistered text but stays on this dialog.
                g_bIsRegistered = false;
                g_bIsFreeDemo = false;
                g_bIsRegisteredDemo = true;
            }
            else
            {
                // Covers the free demo and both expired states.
                mainWindow.txtUnregistered.Visibility = Visibility.Visible;
                g_bIsRegistered = false;
                g_bIsFreeDemo = true;
                g_bIsRegisteredDemo = false;
            }
            // if no demo version -> dont show the days
            if (registerRegSys.MaxFreeDemoDays == 0 && registerRegSys.MaxRegisteredDemoDays == 0)
            {
                // With both day limits at zero there is no demo period at all, so every display of
                // remaining days is hidden. This runs after the state branches and overrides them.
                mainWindow.stackDemoInfo.Visibility = Visibility.Collapsed;
                stackDemoDays.Visibility = Visibility.Collapsed;
                progDemoDays.Visibility = Visibility.Collapsed;
            }
        }

        public void CloseControl()
        {
            
        }
        #endregion

        #region register and buttons
        /// <summary>
        /// Each URL is looked up separately: a value in the current-user key wins, and the
        /// local-machine key only fills values that are still null. OpenSubKey returns null for a
        /// missing key, and GetValue returns null for a missing value. Either way the
        /// NullReferenceException is swallowed by the empty catch, and the field stays null.
        /// </summary>
        private void InitButtons()
        {
            // try to find the buy/trial url (first at HKEY_CURRENT_USER, then at HKKEY_LOCAL_MACHINE)
            RegistryKey keyLocal = Registry.CurrentUser.OpenSubKey(mainWindow.g_sAppRegKey);
            try { sTrialKey = keyLocal.GetValue("TrialURL").ToString(); }
            catch { };
            try { sBuyKey = keyLocal.GetValue("BuyURL").ToString(); }
            catch { };
            // keyLocal is reused for the local-machine key. It is read only for the values still
            // missing.
            keyLocal = Registry.LocalMachine.OpenSubKey(mainWindow.g_sAppRegKey); //HKEY_LOCAL_MACHINE
            if (sTrialKey == null)
            {
                try { sTrialKey = keyLocal.GetValue("TrialURL").ToString(); }
                catch { };
            }
            if (sBuyKey == null)
            {
                try { sBuyKey = keyLocal.GetValue("BuyURL").ToString(); }
                catch { };
            }

            if (sTrialKey == null)
            {
                btnTrialKey.Visibility = Visibility.Collapsed;
                btnPanelTrial.Visibility = Visibility.Collapsed;
            }

            // Without a buy URL, the buy buttons in both this control and the main window are
            // hidden.
            if (sBuyKey == null)
            {
                btnBuyNow.Visibility = Visibility.Collapsed;
                btnPanelBuy.Visibility = Visibility.Collapsed;
                
                // dont show the buy btn in windowed mode, bc is confusing in this mode!
                mainWindow.btnDemoBuy.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Redraws the dialog from curRegState. It returns at once if the licence object was never
        /// created.
        /// </summary>
        public void refreshRegistrationDialog()
        {
            if (registerRegSys == null)
                return;

            Ralbevel.Common.RegSys.RegStates regState = curRegState;

            // The key box is cleared on every refresh, including right after a key check.
            TextBox_Key.Text = "";

            progDemoDays.Minimum = 0;
            // The bar runs from 0 to the total demo length. For example, OverallDemoDays 30 and
            // RemainingDemoDays 12 fill 12/30 of the bar and show "12".
            progDemoDays.Maximum = registerRegSys.OverallDemoDays;
            progDemoDays.Value = registerRegSys.RemainingDemoDays;
            txt_iRemainingDays.Text = registerRegSys.RemainingDemoDays.ToString();

            System.Xml.XmlElement lang = mainWindow.g_xmlLangRoot;
            XmlNode node;

            switch (regState)
            {
                // During a free demo the user may continue to the program, so Continue is shown
                // and Exit Demo is hidden.
                case Ralbevel.Common.RegSys.RegStates.FREEDEMO:

                    mainWindow.btnContinue.Visibility = System.Windows.Visibility.Visible; 
                    mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Collapsed;
                    try
                    {
                        // test for free demo version
                        if (registerRegSys.MaxFreeDemoDays == 0 && registerRegSys.MaxRegisteredDemoDays == 0)
                        {
                            // This branch covers a copy with no demo days. It shows the
                            // full-version text, relabels the buy button as register, hides the
                            // trial button and swaps Continue for Exit Demo.
                            node = lang.SelectSingleNode("/Resources/IDS_DLG_T0_INFO_GET_FULLVERSION");
                            if (node != null)
                                txt_DemoMode.Text = node.InnerText;
                            else
                                txt_DemoMode.Text = "";
                            node = lang.SelectSingleNode("/Resources/IDS_BTN_T0_REGISTER_NOW");
                            if (node != null)
                                btnBuyNowText.Text = node.InnerText;

                            btnTrialKey.Visibility = Visibility.Collapsed;
                            mainWindow.btnContinue.Visibility = System.Windows.Visibility.Collapsed; 
                            mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            node = lang.SelectSingleNode("/Resources/IDS_DLG_T2_INFO_DEMOMODE");
                            // The resource text is formatted with {0} as remaining days and {1} as
                            // MaxRegisteredDemoDays. A missing node clears the text.
                            if (node != null)
                                txt_DemoMode.Text = String.Format(node.InnerText, registerRegSys.RemainingDemoDays, registerRegSys.MaxRegisteredDemoDays);
                            else
                                txt_DemoMode.Text = "";
                        }
                    }
                    catch{}
                    // Format errors are swallowed, so txt_DemoMode keeps whatever text it had
                    // before.
                    break;

                case Ralbevel.Common.RegSys.RegStates.REGISTEREDDEMO:
                    // A trial key has already been used, so the trial button is hidden.
                    btnTrialKey.Visibility = Visibility.Collapsed;
                    try
                    {
                        node = lang.SelectSingleNode("/Resources/IDS_DLG_T1_INFO_TRIALMODE");
                        // A missing node throws here and is caught, and the previous text stays,
                        // because txt_DemoMode is not cleared at the top.
                        txt_DemoMode.Text = String.Format(node.InnerText, registerRegSys.RemainingDemoDays);
                    }
                    catch { }

                    mainWindow.btnContinue.Visibility = System.Windows.Visibility.Visible; 
                    mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                // The free demo is over, so only Exit Demo is offered.
                case Ralbevel.Common.RegSys.RegStates.FREEDEMO_EXPIRED:
                    mainWindow.btnContinue.Visibility = System.Windows.Visibility.Collapsed; 
                    mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Visible;
                    try
                    {
                        // test for free demo version
                        if (registerRegSys.MaxFreeDemoDays == 0 && registerRegSys.MaxRegisteredDemoDays == 0)
                        {
                            node = lang.SelectSingleNode("/Resources/IDS_DLG_T0_INFO_GET_FULLVERSION");
                            if (node != null)
                                txt_DemoMode.Text = node.InnerText;
                            else
                                txt_DemoMode.Text = "";
                            node = lang.SelectSingleNode("/Resources/IDS_BTN_T0_REGISTER_NOW");
                            if (node != null)
                                btnBuyNowText.Text = node.InnerText;

                            btnTrialKey.Visibility = Visibility.Collapsed;
                            mainWindow.btnContinue.Visibility = System.Windows.Visibility.Collapsed; 
                            mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            node = lang.SelectSingleNode("/Resources/IDS_DLG_T1_INFO_DEMOEXPIRED");
                            // Fills {0} with the length of the registered trial that can still be
                            // requested.
                            txt_DemoMode.Text = String.Format(node.InnerText, registerRegSys.MaxRegisteredDemoDays);
                        }
                    }
                    catch { }
                    break;

                // The trial is over as well: the trial button is hidden and the message names
                // OverallDemoDays.
                case Ralbevel.Common.RegSys.RegStates.REGISTEREDDEMO_EXPIRED:
                    btnTrialKey.Visibility = Visibility.Collapsed;
                    try
                    {
                        node = lang.SelectSingleNode("/Resources/IDS_DLG_T1_INFO_TRIALEXPIRED");
                        txt_DemoMode.Text = String.Format(node.InnerText, registerRegSys.OverallDemoDays);
                    }
                    catch { }
                    mainWindow.btnContinue.Visibility = System.Windows.Visibility.Collapsed; 
                    mainWindow.btnExitDemo.Visibility = System.Windows.Visibility.Visible;
                    break;

                // REGISTERED reaches here and changes nothing but the key box and the days
                // display.
                default:
                    break;
            }
        }

        private void btnTrialKey_Click(object sender, RoutedEventArgs e)
        {
            GoToWebPage(sTrialKey);
        }

        /// <summary>
        /// Looks for a buy URL under a fixed vendor path built from g_sAppTitle, checking
        /// LocalMachine first and then CurrentUser. This is the opposite order to InitButtons. A
        /// value found here overwrites sBuyKey for all later clicks.
        /// </summary>
        public void btnBuyNow_Click(object sender, RoutedEventArgs e)
        {
            string sBtnBuyKey = null;            
            string key = null;
            // try to find the url (first at HKLM, then at HKCU)
            key = @"Software\Digital River\SoftwarePassport\Ralbevel Media GmbH\" + mainWindow.g_sAppTitle + @"\0";
            RegistryKey keyLocal = Registry.LocalMachine.OpenSubKey(key);
            RegistryKey keyCurrentUser = Registry.CurrentUser.OpenSubKey(key);
            // If the local-machine key is missing, keyLocal is null, and the exception falls
            // through to the current-user lookup.
            try { sBtnBuyKey = keyLocal.GetValue("BuyURL").ToString(); }
            catch
            {
                try { sBtnBuyKey = keyCurrentUser.GetValue("BuyURL").ToString(); }
                catch { }
            }
            // if a url is defined, use it instead of the file entry
            if (sBtnBuyKey != null)
                sBuyKey = sBtnBuyKey;

            // if the url contains the clever domain this it is a REST API call
            bool bIsClever = false;
            // A null sBuyKey throws here and is caught, leaving bIsClever false. GoToWebPage then
            // gets null, and its own catch swallows the failed start.
            try { bIsClever = sBuyKey.Contains("cleverbridge.com"); }
            catch { }
            if (bIsClever)
                mainWindow.buyClever(sBuyKey);
            else
                GoToWebPage(sBuyKey);
        }

        private void btnContinueDemo_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SwitchFunction(MainWindow.eFunctionDlg.DLG_CON_VIDEO);
        }
        #endregion


        #region input controls
        private void btnCopyClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Takes the first substring of clipboard text made of five hyphen-joined groups of six
            // letters or digits, ignoring case, and upper-cases it. For example, "serial:
            // ab12cd-ef34gh-ij56kl-mn78op-qr90st ok" puts "AB12CD-EF34GH-IJ56KL-MN78OP-QR90ST" in
            // the box. Text with no match leaves the box unchanged.
            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                // check if cp is containing a serial
                string cpString = Regex.Match(Clipboard.GetDataObject().GetData(DataFormats.Text).ToString(), "[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}", RegexOptions.IgnoreCase).Value.ToUpper();
                if (!string.IsNullOrEmpty(cpString))
                    TextBox_Key.Text = cpString;
            }
        }

        /// <summary>
        /// A null sender marks a call from the Enter key in TextBox_Key_KeyDown. Each message
        /// window is still built, but ShowDialog runs only when sender is not null, so a key
        /// entered with Enter gets no message.
        /// </summary>
        public void btnCheckKey_Click(object sender, RoutedEventArgs e)
        {
            if (registerRegSys == null)
            {
                System.Windows.MessageBox.Show("ERROR: EMRegSys not found");
                return;
            }

            System.Xml.XmlElement lang = mainWindow.g_xmlLangRoot;

            wndMessage msg = null;

            // check if internet connection is available
            try
            {
                IPHostEntry host;
                // The connection is tested again on every check, so the result reflects the state
                // at the time of the click.
                host = Dns.GetHostEntry("www.ralbevel.com");
                bNoInternet = false;
            }
            catch
            {
                bNoInternet = true;
            }
            if (bNoInternet)
            {
                try
                {
                    msg = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_REGISTER_NO_INTERNET").InnerText);
                    msg.ShowButtons(false, false, false, false, true);
                    if (sender != null)
                        msg.ShowDialog();
                }
                catch { }
                // With no connection the serial is never sent and the state is not refreshed.
                return;
            }

            // set the string to register            
            string testKey = TextBox_Key.Text;
            // Semicolons, colons and spaces are stripped, but hyphens are kept. For example,
            // "AB12CD - EF34GH" becomes "AB12CD-EF34GH".
            try { testKey = testKey.Replace(";", ""); }
            catch { }
            try { testKey = testKey.Replace(":", ""); }
            catch { }
            try { testKey = testKey.Replace(" ", ""); }
            catch { }

            // start the registration server request
            Ralbevel.Common.RegSys.KeyType result = registerRegSys.registerSerial(testKey);
            switch (result)
            {
                // A demo key leads to the video screen and the registered-demo flags. Unlike
                // InitControl, it does not change txtUnregistered.
                case Ralbevel.Common.RegSys.KeyType.DEMOKEY:
                    try
                    {
                        msg = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_DEMOKEY").InnerText);
                        msg.ShowButtons(false, false, false, false, true);
                        if (sender != null)
                            msg.ShowDialog();
                    }
                    catch { }
                    mainWindow.SwitchFunction(MainWindow.eFunctionDlg.DLG_CON_VIDEO);
                    g_bIsRegistered = false;
                    g_bIsFreeDemo = false;
                    g_bIsRegisteredDemo = true;
                    break;
                // The key was already used as a demo. Only the message is shown, and the flags are
                // unchanged.
                case Ralbevel.Common.RegSys.KeyType.ALREADYDEMO:
                    try
                    {
                        msg = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_ALREADY_DEMO").InnerText);
                        msg.ShowButtons(false, false, false, false, true);
                        if (sender != null)
                            msg.ShowDialog();
                    }
                    catch { }
                    break;
                // A full key causes the same main-window changes and flags as the REGISTERED
                // branch of InitControl.
                case Ralbevel.Common.RegSys.KeyType.FULLKEY:
                    try
                    {
                        msg = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_FULLKEY").InnerText);
                        msg.ShowButtons(false, false, false, false, true);
                        if (sender != null)
                            msg.ShowDialog();
                    }
                    catch { }
                    mainWindow.SwitchFunction(MainWindow.eFunctionDlg.DLG_CON_VIDEO);

                    // main menu update
                    mainWindow.mainMenu_Register.Visibility = Visibility.Collapsed;

                    // demo text update
                    mainWindow.stackDemoInfo.Visibility = Visibility.Collapsed;

                    g_bIsRegistered = true;
                    g_bIsFreeDemo = false;
                    g_bIsRegisteredDemo = false;
                    break;
                case Ralbevel.Common.RegSys.KeyType.INVALID:
                    try
                    {
                        msg = new wndMessage(lang.SelectSingleNode("/Resources/IDS_MSG_T0_INVALIDKEY").InnerText);
                        msg.ShowButtons(false, false, false, false, true);
                        if (sender != null)
                            msg.ShowDialog();
                    }
                    catch { }
                    break;
                default:
                    break;
            }

            // A new snapshot must be taken after registerSerial; otherwise the refresh below would
            // draw the old state.
            curRegState = registerRegSys.RegState;

            refreshRegistrationDialog();
        }

        private void TextBox_Key_KeyDown(object sender, KeyEventArgs e)
        {
            // Submitting with Enter calls the check with null arguments, which also hides its
            // message windows.
            if (e.Key == Key.Return)
                btnCheckKey_Click(null, null);
        }

        private void TextBox_Key_KeyUp(object sender, KeyEventArgs e)
        {
        }
        #endregion


        #region internet coneccction
        /// <summary>
        /// Starts a process with the URL as its file name. Any failure to start, including a null
        /// URL, is swallowed.
        /// </summary>
        private void GoToWebPage(string WebUrl)
        {
            //open homepage
            System.Diagnostics.Process pro = new System.Diagnostics.Process();
            pro.StartInfo.FileName = WebUrl;
            try { pro.Start(); }
            catch { }
        }
        #endregion


        #region Visibility Change Management
        /// <summary>
        /// While the control is visible, the main menu and menu buttons are disabled and the
        /// blocking grid is shown, and the sidebar storyboard plays. Hiding the control re-enables
        /// them without an exit animation. FindResource throws if the storyboard resource is
        /// missing.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                mainWindow.MainMenu.IsEnabled = false;
                mainWindow.stackMenuButtons.IsEnabled = false;
                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Visible;

                Storyboard sb = ((Storyboard)this.FindResource("StoryboardSidebarIn"));
                sb.Begin(this);
            }
            else
            {
                mainWindow.MainMenu.IsEnabled = true;
                mainWindow.stackMenuButtons.IsEnabled = true;
                mainWindow.gridDisableMenuBtn.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

    }
}
