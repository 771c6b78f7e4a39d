/*
 * A window whose constructor reads the number just before a trailing .html in the URL, so
 * page.42.html yields 42.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Text.RegularExpressions;
using System.Security.Cryptography;


namespace Ralbevel.Common
{
    class ServiceWindow:Window
    {
        public ServiceWindow(string sURL)
        {
            Regex rex = new Regex(@"\.(\d+)\.html$");
            Match match1 = rex.Match(sURL);
            if (match1.Success)
            {
                int transaction = int.Parse(match1.Groups[1].Value);
            }
        }

    }
}
