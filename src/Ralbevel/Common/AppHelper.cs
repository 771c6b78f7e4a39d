/*
 * Gives the application one shared place for per-user settings and folder paths, built from its
 * own assembly metadata. The single instance reads company, title and description attributes from
 * the executing assembly and an optional version from install.xml beside the executable. It then
 * opens or creates the HKEY_CURRENT_USER key Software\company\title and keeps it open for its
 * whole life. The public registry getters and setters all go through two private routines that
 * work on that key or on a named subkey under it. The folder helpers build paths under the user or
 * common application data folder from the same company and title.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;


namespace Ralbevel.Common
{
    /// <summary>
    /// The AppHelper class supports helper functions for your application.
    /// </summary>
    class AppHelper
    {
        /// <summary>
        /// Company and title stay null when their attribute is absent; they shape both the registry
        /// path and every folder path.
        /// </summary>
        string company;
        string title;
        /// <summary>
        /// Filled from the assembly description attribute.
        /// </summary>
        string productID;
        string registryPath;						
        string installerVersion;
        /// <summary>
        /// Writable handle to Software\company\title under HKEY_CURRENT_USER, opened once in the
        /// constructor and closed only by the finalizer; subkey handles are opened per call
        /// instead.
        /// </summary>
        RegistryKey currentUserRegistryKey = null;

        /// <summary>
        /// No public constructor. Use singleton to access the class.
        /// </summary>
        AppHelper()
        {
            Attribute attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
            if (attribute != null)
                this.company = ((AssemblyCompanyAttribute)attribute).Company;

            attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
            if (attribute != null)
                this.title = ((AssemblyTitleAttribute)attribute).Title;

            attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
            if (attribute != null)
                this.productID = ((AssemblyDescriptionAttribute)attribute).Description;

            {
                // set installer version
                string installXml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"install.xml");
                if (File.Exists(installXml))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(installXml);
                        var root = doc.DocumentElement;
                        if (root != null)
                        {
                            try
                            {
                                // SelectSingleNode returns null when the attribute path is absent,
                                // so .Value then throws and the inner catch logs it; a failure in
                                // Load is logged by the outer catch instead.
                                this.installerVersion = root.SelectSingleNode(@"/InstallData/Version/@Value").Value;
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(string.Format("Couldn't get version: {0}", ex.Message), @"Ralbevel.Common.AppHelper");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Couldn't get property from install.xml: {0}", ex.Message), @"Ralbevel.Common.AppHelper");
                    }
                }
            }

            // Example: company C and title T give Software\C\T; a null company or title formats as
            // an empty part.
            this.registryPath = string.Format(@"Software\{0}\{1}", this.company, this.title);
            // open registry key
            currentUserRegistryKey = Registry.CurrentUser.OpenSubKey(this.registryPath, true);
            // OpenSubKey returns null when the key does not exist yet, and that is the only case
            // that triggers creation.
            if (currentUserRegistryKey == null)
            {
                // create registry key CurrentUser if it doesn't exists
                string regkey = string.Empty;
                // Creates each level in turn: "Software", then "Software\X", then "Software\X\Y".
                // Path.Combine joins with '\', the registry separator. Only the key from the last
                // pass is kept; each earlier one is closed.
                foreach (string section in this.registryPath.Split(new char[] { '\\' }))
                {
                    regkey = Path.Combine(regkey, section);
                    if (currentUserRegistryKey != null)
                        currentUserRegistryKey.Close();
                    currentUserRegistryKey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.Default);
                }
            }
        }

        /// <summary>
        /// Releases the registry handle when the instance is collected; as the instance sits in a
        /// static field, this normally happens only at shutdown.
        /// </summary>
        ~AppHelper()
        {
            if (this.currentUserRegistryKey != null)
                this.currentUserRegistryKey.Close();
        }

        public string GetUserProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.ApplicationData, subfolder, create);
        }
        public string GetCommonProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.CommonApplicationData, subfolder, create);
        }
        /// <summary>
        /// Returns the application data folder.
        /// </summary>
        /// <param name="subfolder">own subfolder</param>
        /// <param name="create">true = the folder is created if it doesn't exist</param>
        /// <returns>Path to application data folder</returns>
        private string GetFolderPath(Environment.SpecialFolder folder, string subfolder = null, bool create = false)
        {
            // Path.Combine rejects null parts, so company and title must have been read from the
            // assembly. Example: company C, title T and subfolder logs give <folder>\C\T\logs.
            string path = Path.Combine(System.Environment.GetFolderPath(folder), this.company);
            path = Path.Combine(path, this.title);
            if (!string.IsNullOrEmpty(subfolder))
                path = Path.Combine(path, subfolder);
            // Creation is opt-in, so callers can ask for a path without touching the disk;
            // CreateDirectory also makes any missing parent levels.
            if (create)
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            return path;
        }

        #region Registry routines
        /// <summary>
        /// Reads a value from a registry section.
        /// </summary>
        /// <param name="section">section; the application key is used if null</param>
        /// <param name="key">key</param>
        /// <param name="registryValueKind">registryValueKind</param>
        /// <param name="defaultValue">default value</param>
        private object GetRegistyValue(string section, string key, RegistryValueKind registryValueKind, object defaultValue = null)
        {
            try
            {
                // CreateSubKey opens the subkey or creates it, so even a read leaves an empty
                // section behind when it did not exist.
                RegistryKey registryKey = section == null ? currentUserRegistryKey : currentUserRegistryKey.CreateSubKey(section);
                try
                {
                    // GetValueKind throws for a value that does not exist, which lands in the
                    // catch and returns defaultValue; a value of another kind skips the return and
                    // also yields defaultValue.
                    if (registryKey.GetValueKind(key) == registryValueKind)
                        return registryKey.GetValue(key, defaultValue);
                }
                finally
                {
                    // Only per-call subkeys are closed; the shared application key must stay open
                    // for later calls.
                    if (registryKey != null && registryKey != currentUserRegistryKey)
                        registryKey.Close();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, @"Ralbevel.Common.Registry");
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a value to a registry section
        /// </summary>
        /// <param name="section">section; the application key is used if null</param>
        /// <param name="key">key</param>
        /// <param name="registryValueKind">registryValueKind</param>
        /// <param name="value">value</param>
        private void SetRegistyValue(string section, string key, RegistryValueKind registryValueKind, object value)
        {
            try
            {
                // Same key choice as the getter; a missing section is created before the write.
                RegistryKey registryKey = section == null ? currentUserRegistryKey : currentUserRegistryKey.CreateSubKey(section);
                try
                {
                    registryKey.SetValue(key, value, registryValueKind);
                }
                finally
                {
                    if (registryKey != null && registryKey != currentUserRegistryKey)
                        registryKey.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, so callers get no sign that the write did not happen.
                System.Diagnostics.Trace.WriteLine(string.Format(@"Error={0} Key={1} value={2} -", ex.Message, key, value), @"Ralbevel.Common.Registry");
            }
        }

        public string[] GetRegistyMultiString(string section, string key, string defaultValue = null)
        {
            // The 'as string[]' cast turns a missing value or a string defaultValue into null,
            // which the callers below treat as an empty list.
            return GetRegistyValue(section, key, RegistryValueKind.MultiString, defaultValue) as string[];
        }

        public bool ExistsInRegistyMultiString(string section, string key, string value)
        {
            string[] registyMultiString = GetRegistyMultiString(section, key);
            if (registyMultiString == null)
                return false;

            // BinarySearch needs sorted input; the sort acts on the array just read, and both
            // calls use the same default string comparer.
            Array.Sort(registyMultiString);
            if (Array.BinarySearch(registyMultiString, value) >= 0)
                return true;
            return false;
        }

        public void AddRegistyMultiString(string section, string key, string value)
        {
            string[] registyMultiString = GetRegistyMultiString(section, key);
            if (registyMultiString != null)
            {
                // Example: stored {b, a}, adding c: sorting gives {a, b}, c is not found, the
                // array grows to {a, b, c}, and that order is written back. Adding a instead
                // returns early with no write.
                Array.Sort(registyMultiString);
                if (Array.BinarySearch(registyMultiString, value) >= 0)
                    return;
                Array.Resize(ref registyMultiString, registyMultiString.Length + 1);
                registyMultiString[registyMultiString.Length - 1] = value;
            }
            else
            {
                // With no stored value, or one of another kind, a one-element list is written over
                // it.
                registyMultiString = new string[1];
                registyMultiString[0] = value;
            }
            SetRegistyValue(section, key, RegistryValueKind.MultiString, registyMultiString);
        }

 
        public string GetRegistyString(string section, string key, string defaultValue = null)
        {
            return GetRegistyValue(section, key, RegistryValueKind.String, defaultValue) as string;
        }

        public void SetRegistyString(string section, string key, string value)
        {
            SetRegistyValue(section, key, RegistryValueKind.String, value);
        }

        public int GetRegistyInt(string section, string key, int defaultValue = 0)
        {
            // A DWord comes back boxed as an int; an absent value or another kind gives
            // defaultValue.
            return (int)GetRegistyValue(section, key, RegistryValueKind.DWord, defaultValue);
        }

        public void SetRegistyInt(string section, string key, int value)
        {
            SetRegistyValue(section, key, RegistryValueKind.DWord, value);
        }

        #endregion

        /// <summary>
        /// Built once when the type is first used, so the constructor's file and registry work
        /// happens on first access to AppHelper.
        /// </summary>
        public static readonly AppHelper Instance = new AppHelper();
    }
}
