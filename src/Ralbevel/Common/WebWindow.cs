/*
 * A modal WPF window that downloads an HTML page, configures itself from tags inside that page and
 * shows it in a WebBrowser control, optionally with a Close button and a "don't show again"
 * checkbox. ShowDialog(url) performs every step in order. It skips pages whose message ID is in
 * the registry exclusion list, downloads the page, strips comments, and reads the title,
 * background colour and meta settings. It then requires a way to close the window, builds the
 * content and shows the window modally. Opting out stores the message ID under
 * "Services"/"Exclude" through AppHelper. That happens via the checkbox, the #DontShowAgain link
 * or Close(true). Alt+F4 is swallowed.
 */
using System.Windows;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Controls;
using System.Diagnostics;
using System.Net.Mail;
using System.Xml.XPath;
using System.Reflection;

namespace Ralbevel.Common
{
    internal class WebWindow : Window
    {
        
        private string url;
        /// <summary>
        /// This is set only when the URL ends in ".&lt;word&gt;.html"; otherwise it stays null.
        /// </summary>
        private string messageID = null;
        private string textDontShowAgain = null;
        private string textCloseButton = null;
        private System.Windows.Controls.WebBrowser webBrowser;
        private Grid grid;
        private CheckBox checkBoxDontShowAgain;
        private Button buttonClose;

        public WebWindow()
        {
        }


        public bool? ShowDialog(string url)
        {
            // Captures the word before ".html", so "offer.tip7.html" gives the message ID "tip7".
            var match=Regex.Match(url, "\\.(\\w+)\\.html$");
            if (match.Success)
            {
                messageID = match.Groups[1].Value;
                // An excluded page is never downloaded, and the method returns false.
                if (AppHelper.Instance.ExistsInRegistyMultiString("Services", "Exclude", messageID))
                {
                    // WebDocument was ecxluded by user from beeing displayed again
                    base.Close();
                    return false;
                }
            }
            // Any download failure comes back as an empty string, so it takes the no-HTML path
            // below.
            string htmlString = GetHTMLDocument(url);
            if (String.IsNullOrEmpty(htmlString))
            {
                // there is no HTML document to display
                base.Close();
                Trace.WriteLine(String.Format("No HTML for {0}", url), MethodInfo.GetCurrentMethod().DeclaringType.ToString());
                return false;
            }
            else
            // remove HTML comments
            {
                // The lazy pattern removes each comment up to its first "-->". It runs before the
                // title and meta parsing, so commented-out meta tags are ignored.
                htmlString = Regex.Replace(htmlString, "<!--(.|\\s)*?-->", "");
            }
            // add handler to get notified when windows is closed. 
            Closed += WebWindow_Closed;

            // Parse title
            var page = Regex.Match(htmlString, "<\\s*title[^>]*>(?<title>[^<]*)</\\s*title\\s*>");
            // The title text may not contain '<'. Without a title tag the main window's title is
            // used, so Application.Current.MainWindow must exist.
            if (page.Success)
            {
                this.Title = page.Groups["title"].Value;
            }
            else
            {
                this.Title = Application.Current.MainWindow.Title;
            }

            // set defaults
            this.ResizeMode = ResizeMode.CanResize;
            this.WindowStyle = WindowStyle.SingleBorderWindow;
            // The owner is set so that CenterOwner has a window to centre on.
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Handle ALT-F4 key to avoid closing the window
            this.KeyDown+=this.WebWindow_KeyDown;
            // Read default body background color
            string bgColor = null;

            // Matches only when bgcolor is the first attribute after "<body". A BackgroundColor
            // meta tag parsed afterwards overrides it.
            var match0 = Regex.Match(htmlString, "<body\\s*bgcolor=\"(?<bgcolor>[^\"]*)\"");
            if (match0.Success)
            {
                bgColor = match0.Groups["bgcolor"].Value;
            }
            double top = 0, left = 0;
            // Requires id before content, both in double quotes.
            MatchCollection matches = Regex.Matches(htmlString, "<\\s*meta\\s+id=\"(?<id>[^\"]*)\"\\s*content=\"(?<content>[^\"]*)\".*>");
            foreach (Match match1 in matches)
            {
                Trace.WriteLine("id =" + match1.Groups["id"].Value + " value = " + match1.Groups["content"].Value);
                // Int32.Parse, double.Parse and Boolean.Parse throw on malformed content, and the
                // exception leaves ShowDialog. The enum entries take numeric values, for example
                // WindowStartupLocation "0" is Manual and WindowStyle "0" is None.
                if (match1.Groups["id"].Value == "Width")
                    this.Width = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "MinWidth")
                    this.MinWidth = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "MaxWidth")
                    this.MaxWidth = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "Height")
                    this.Height = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "MinHeight")
                    this.MinHeight = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "MaxHeight")
                    this.MaxHeight = Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "WindowStyle")
                    this.WindowStyle = (WindowStyle)Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "ResizeMode")
                    this.ResizeMode = (ResizeMode)Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "ShowInTaskbar")
                    this.ShowInTaskbar = Boolean.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "DontShowAgain")
                    textDontShowAgain = match1.Groups["content"].Value;
                else if (match1.Groups["id"].Value == "CloseButton")
                    textCloseButton = match1.Groups["content"].Value;
                else if (match1.Groups["id"].Value == "WindowStartupLocation")
                    this.WindowStartupLocation = (WindowStartupLocation)Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "Left") 
                    left = double.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "Top")
                    top = double.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "WindowState")
                    this.WindowState = (WindowState)Int32.Parse(match1.Groups["content"].Value);
                else if (match1.Groups["id"].Value == "BackgroundColor")
                    bgColor = match1.Groups["content"].Value;
            }
            // Adjust Top and Left position if Manual 
            if (this.WindowStartupLocation == WindowStartupLocation.Manual)
            {
                // A negative offset is measured from the bottom or right edge of the work area.
                // For example, a work-area height of 1040, Height 200 and top -10 give 1040 - 200
                // - 10 = 830. Height and Width are NaN unless meta tags set them.
                if (top < 0) top = SystemParameters.WorkArea.Height - this.Height + top;
                this.Top = top;
                if (left < 0) left = SystemParameters.WorkArea.Width - this.Width + left;
                this.Left = left;
            }

            // A window without border and without close button needs a close link in the document
            bool bControlWithAnchor = false;
            // A borderless window without a Close button can only be closed from the page, so the
            // document must reference "#Close" or "#DontShowAgain" anywhere in its text.
            if (String.IsNullOrEmpty(textCloseButton) && this.WindowStyle == WindowStyle.None)
            {
                if (htmlString.Contains("#Close")||(htmlString.Contains("#DontShowAgain")))
                    bControlWithAnchor = true;
                if (!bControlWithAnchor)
                {

                    Trace.WriteLine("Can't open document because missing close control or link", MethodInfo.GetCurrentMethod().DeclaringType.ToString());
                    base.Close();
                    return false;
                }
            }
            webBrowser = new System.Windows.Controls.WebBrowser();
            // The handler is attached before navigation so that link clicks inside the page are
            // intercepted. It checks for a null Uri.
            webBrowser.Navigating += webBrowser_Navigating;
            webBrowser.NavigateToString(htmlString);

            // Add Close button and DontShowAgain CheckBox when requested by the document
            if (!String.IsNullOrEmpty(textDontShowAgain) || !String.IsNullOrEmpty(textCloseButton))
            {

                this.grid = new Grid();
                // Only "#"-prefixed colours are converted, for example "#FF0000". Any other value
                // is ignored.
                if (!String.IsNullOrEmpty(bgColor) && bgColor.StartsWith("#"))
                {
                    var bc = new BrushConverter();
                    grid.Background = (Brush)bc.ConvertFrom(bgColor);
                }
                // Row for content
                var row0 = new RowDefinition();
                row0.Height = new GridLength(1, GridUnitType.Star);
                // The browser fills the star-sized row, and the button and checkbox share the
                // auto-sized row 1 at opposite edges.
                Grid.SetRow(webBrowser, 0);
                grid.RowDefinitions.Add(row0);
                // Row 1 for closing Button
                var row1 = new RowDefinition();
                row1.Height = new GridLength(1, GridUnitType.Auto);
                grid.RowDefinitions.Add(row1);
                // Close Button
                if (!String.IsNullOrEmpty(textCloseButton))
                {
                    buttonClose = new Button();
                    buttonClose.Content = textCloseButton;
                    buttonClose.MinWidth = 50;
                    buttonClose.Margin = new Thickness(8, 5, 8, 5);
                    buttonClose.VerticalAlignment = VerticalAlignment.Center;
                    buttonClose.HorizontalAlignment = HorizontalAlignment.Right;
                    buttonClose.Click += buttonClose_Click;
                    Grid.SetRow(buttonClose, 1);
                    grid.Children.Add(buttonClose);
                }
                // DontShowAgain CheckBox
                if (!String.IsNullOrEmpty(textDontShowAgain))
                {
                    checkBoxDontShowAgain = new CheckBox();
                    checkBoxDontShowAgain.Content = textDontShowAgain;
                    checkBoxDontShowAgain.Margin = new Thickness(8, 5, 8, 5);
                    checkBoxDontShowAgain.VerticalAlignment = VerticalAlignment.Center;
                    checkBoxDontShowAgain.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetRow(checkBoxDontShowAgain, 1);
                    grid.Children.Add(checkBoxDontShowAgain);
                }
                // Add all Elements
                grid.Children.Add(webBrowser);
                // The grid is used only when the page asks for a button or checkbox; otherwise the
                // browser is the whole content.
                this.Content = grid;
            }
            else
                this.Content = webBrowser;
            // Blocks until the window closes.
            return base.ShowDialog();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Overload resolution picks this class's Close(bool) with false, not Window.Close, so
            // the checkbox and focus handling below run.
            Close();
        }
        /// <summary>
        /// Covers closes that bypass Close(bool), such as the title-bar button. After Close(bool),
        /// this handler runs as well.
        /// </summary>
        private void WebWindow_Closed(object sender, EventArgs e)
        {
            if (checkBoxDontShowAgain != null && checkBoxDontShowAgain.IsChecked == true)
            {
                AppHelper.Instance.AddRegistyMultiString("Services", "Exclude",messageID);
                
            }
        }
        public void Close(bool bDontShowAgain=false)
        {
            // bDontShowAgain is true only when called from a #DontShowAgain link.
            if ( bDontShowAgain|| (checkBoxDontShowAgain != null && checkBoxDontShowAgain.IsChecked == true))
            {
                AppHelper.Instance.AddRegistyMultiString("Services", "Exclude",messageID);

            }
            // Activate MainWindow to have focus after Close
            if (!this.Equals(Application.Current.MainWindow))
                Application.Current.MainWindow.Activate();
            // Close the Service Window
            base.Close();
        }
        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Uri.Fragment includes the leading '#'. The return keeps a #Close link from also
            // being tested against #DontShowAgain.
            if (e.Uri!=null && e.Uri.Fragment == "#Close")
            {
               
                Close();
                return;
            }
            if (e.Uri != null && e.Uri.Fragment == "#DontShowAgain")
            {
                Close(true);
            }
        }

        private string GetHTMLDocument(string url)
        {
            try
            {
                // Forces UTF-8 decoding. Any exception is logged and turned into an empty string.
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    
                    return client.DownloadString(url);
                }
            }
            catch (Exception)
            {
                Trace.WriteLine(String.Format("Failed to download {0}",url), MethodInfo.GetCurrentMethod().DeclaringType.ToString());
            }
            return String.Empty;
            
        }
        private void WebWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // While Alt is held, WPF reports the key as Key.System and puts the real key in
            // SystemKey. The modifiers must be exactly Alt.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.F4)
            {
                // ALT+F4 do not close
                e.Handled = true;
            }
        }
    }
}
