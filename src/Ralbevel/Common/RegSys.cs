/*
 * Wraps a licensed IEMRegSys6 COM object that reports license state, demo and update days,
 * notifier URLs and feature flags, and that registers serial keys. The constructor takes the
 * product ID from the assembly description and gets an IClassFactory2 for CoEMRegSysClass through
 * ComObject.CoGetClassObject. It mixes the factory's key into a license string and creates the
 * IEMRegSys6 instance with that string. Every property getter calls into that instance again on
 * each read, and nothing is cached. Several calls return a double whose digits must match today's
 * day, month and year before its state digit is trusted; on a mismatch the result falls back to an
 * expired or invalid value.
 */
using System;
using System.Linq;

using System.Reflection;

using EMRegSysLib;


namespace Ralbevel.Common
{
    /// <summary>
    /// RegSys , licencing
    /// </summary>

    internal class RegSys : ComObject, IDisposable
    {
        #region Types
        /// <summary>
        /// RegState : REGISTERED | REGISTEREDDEMO | FREEDEMO | FREEDEMO_EXPIRED | REGISTEREDDEMO_EXPIRED
        /// States from License Request
        /// </summary>
        public enum RegStates
        {
            /// <summary>
            /// These enum values are not the digits decoded in getProductState; that method maps
            /// digit 4 to REGISTERED (0), 3 to REGISTEREDDEMO (1) and so on.
            /// </summary>
            REGISTERED = 0,
            REGISTEREDDEMO = 1,
            FREEDEMO = 2,
            FREEDEMO_EXPIRED = 3,
            REGISTEREDDEMO_EXPIRED = 4,
        }
        /// <summary>
        /// Returns :DEMOKEY | FULLKEY | INVALID | ALREADYDEMO | PLUGINKEY
        /// Types of registered  Key
        /// </summary>
        public enum KeyType
        {
            /// <summary>
            /// INVALID covers a wrong serial length, a failed date check and any state digit
            /// without a mapping.
            /// </summary>
            DEMOKEY,
            FULLKEY,
            INVALID,
            ALREADYDEMO,
            PLUGINKEY
        }
        public enum NotifierType
        {
            SERVICE,
            UPGRADE,
            PLUGIN
        }
        #endregion // Types
        #region Interface

        /// <summary>
        /// Remaining Days for Update
        /// </summary>

        int MAX_FREEDEMODAYS=3;
        /// <summary>
        /// Both day limits are overwritten by the constructor and passed on each licensing query.
        /// </summary>
        int MAX_REGISTEREDDEMODAYS = 7;
        int iMAX_TRIALDAYS = 14;
        public int RemainingUpdateDays
        {
            // Returns -1 when the product is not REGISTERED and 0 when the returned value fails
            // its date check.
            get { return getRemainigUpdateDays(); }
        }
        public int MaxFreeDemoDays
        {
            get { return MAX_FREEDEMODAYS; }
        }
        public int MaxRegisteredDemoDays
        {
            get { return MAX_REGISTEREDDEMODAYS; }
        }
        /// <summary>
        /// RegistryState : REGISTERED | REGISTEREDDEMO | FREEDEMO | FREEDEMO_EXPIRED | REGISTEREDDEMO_EXPIRED
        /// </summary>
        public RegStates RegState
        {
            // Each read repeats the full COM query and rewrites the regState field.
            get { return this.getProductState(); }
        }
        /// <summary>
        /// Overall Demo Days
        /// </summary>
        public int OverallDemoDays
        {
            get { return this.getMaxRemainigDemoDays(); }
        }
        /// <summary>
        /// Remainig demo days
        /// </summary>
        public int RemainingDemoDays
        {
            get { return this.getRemainigDemoDays(); }
        }
        /// <summary>
        /// Update url
        /// </summary>
        public string UpdateUrl
        {
            get { return this.getUpdateUrl(); }
        }
        /// <summary>
        /// Service Notifier Url
        /// </summary>
        public string ServiceNotifierUrl
        {
            get { return this.getServiceNotifier(); }
        }
        /// <summary>
        /// Upgrade Notifier Url
        /// </summary>
        public string UpgradeNotifierUrl
        {
            get { return this.getUpgradeNotifier(); }
        }
        /// <summary>
        /// Plugin Notifier Url
        /// </summary>
        public string PluginNotifierUrl
        {
            get { return this.getPluginNotifier(); }
        }



        /// <summary>
        /// Feature Flags
        /// </summary>
        public  double  FeatureFlags
        {
            get { return this.getFeatureFlags(); }
        }
        #endregion // Interface

        ///<remarks>
        /// used by licencing object
        ///</remarks>
        string _ProductID;
        /// <summary>
        /// Every getter dereferences this field without a check, so the properties require
        /// CreateInstanceLic to have returned an object.
        /// </summary>
        IEMRegSys6 _RegSys;
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RegSys(int nFreeDemoDays, int nRegisteredDemoDays)
        {
            MAX_FREEDEMODAYS = nFreeDemoDays;
            MAX_REGISTEREDDEMODAYS = nRegisteredDemoDays;
            // unique id
            var attr = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute));
            // The assembly must carry an AssemblyDescriptionAttribute, otherwise attr is null. Its
            // Description is the product ID that is passed by ref to every COM call.
            string sProductID = attr.Description;
            _ProductID = sProductID;

            ComObject.IClassFactory2 icf2;
            // PreserveSig is false, so a failing activation throws here. The as-cast yields null
            // if the returned object does not implement IClassFactory2.
            icf2 = CoGetClassObject(typeof(CoEMRegSysClass).GUID,
                ComObject.CLSCTX.CLSCTX_INPROC_SERVER, IntPtr.Zero,
                typeof(ComObject.IClassFactory2).GUID) as ComObject.IClassFactory2;
            // The key must be non-empty, because the loop below reads key.Substring(0, 1) on its
            // first pass.
            string key = icf2.RequestLicKey(0);
            string licString = "LICENSE_STRING_PLACEHOLDER";
            int liclen, keylen;
            liclen = licString.Length;
            keylen = key.Length;
            string newstring = "";
            int j = 0;
            // Interleaves one character of licString with one character of key, cycling the key.
            // For example "ABC" with key "xy" gives "AxByCx", which is always twice licString's
            // length.
            for (int i = 0; i < liclen; i++)
            {
                newstring = newstring + licString.Substring(i, 1);

                // Wraps the key index back to 0 once every key character has been used.
                if (j >= keylen) j = 0;
                newstring = newstring + key.Substring(j, 1);
                j++;
            }
            //Jetzt "echter" Objektaufruf
            _RegSys = (IEMRegSys6)icf2.CreateInstanceLic(null, null,
             typeof(IEMRegSys6).GUID, newstring);
            // Called once only for its effect on the licensing object and on regState; the
            // returned state is discarded.
            if (_RegSys != null)
            {

                // Create Registry Paths
                getProductState();
            }

        }
        #region Implementation
        /// <summary>
        /// RegState : REGISTERED | REGISTEREDDEMO | FREEDEMO | FREEDEMO_EXPIRED | REGISTEREDDEMO_EXPIRED
        /// States from License Request
        /// </summary>
        RegStates regState = RegStates.FREEDEMO_EXPIRED;
        /// <summary>
        /// Decodes the double from GetProductStateEx. The day is a % 100, the state digit is the
        /// hundreds digit, the month is the thousands-and-above pair, and the year comes from the
        /// first four fractional digits minus 456. For example, on day 15 of month 3 an integer
        /// part of 3415 gives day 15, digit 4 and month 3, which maps to REGISTERED.
        /// </summary>
        RegStates getProductState()
        {
            // The date is read before the COM call, and all three parts must match it for the
            // state digit to be used.
            DateTime date = DateTime.Now; // create an instance expensive!

            // Resetting first makes a failed date check return FREEDEMO_EXPIRED instead of the
            // previous state.
            regState = RegStates.FREEDEMO_EXPIRED;
            double a = _RegSys.GetProductStateEx(ref _ProductID, MAX_FREEDEMODAYS, MAX_REGISTEREDDEMODAYS);
            if ((int)(a % 100) == date.Day && (int)((a / 1000) % 100) == date.Month && (int)((a % 1) * 10000) % 10000 - 456 == date.Year)
            {
                int i = (int)((a / 100) % 10);
                // Any digit from 4 to 9 maps to REGISTERED.
                if (i >= 4)
                {
                    regState = RegStates.REGISTERED;
                }
                else if (i >= 3)
                {
                    regState = RegStates.REGISTEREDDEMO;
                }
                else if (i >= 2)
                {
                    regState = RegStates.REGISTEREDDEMO_EXPIRED;
                }
                else if (i >= 1)
                {
                    regState = RegStates.FREEDEMO;
                }
                else
                    regState = RegStates.FREEDEMO_EXPIRED;
            }
            return regState;
        }


        /// <summary>
        /// Reads RegState, which issues a full GetProductStateEx query before the update-day query.
        /// </summary>
        int getRemainigUpdateDays()
        {
            int _iRemainigUpdateDays = 0;
            DateTime date = DateTime.Now; // create an instance expensive!
            if (RegState == RegStates.REGISTERED)
            {
                double a = _RegSys.GetRemainingUpdateDays(ref _ProductID);
                // The thousands-and-above part must equal month times day. For example, on day 15
                // of month 3 the product is 45, so 45030 passes and yields 45030 % 1000 = 30 days.
                if ((int)(a / 1000) == date.Month * date.Day)
                {
                    _iRemainigUpdateDays = (int)(a % 1000);
                }
                else
                    _iRemainigUpdateDays = 0;

                return _iRemainigUpdateDays;
            }
            else
                return -1;

        }

        /// <summary>
        /// Maximum Demo Days = MAX_Demo_Days*no_Of_demo_keys
        /// </summary>
        /// <returns></returns>
        int getMaxRemainigDemoDays()
        {
            return _RegSys.GetMaxDemoDays(ref _ProductID, MAX_FREEDEMODAYS);
        }

        int getRemainigDemoDays()
        {
            // Both day limits are passed, whereas getMaxRemainigDemoDays passes only the free demo
            // limit.
            return _RegSys.GetProductRemainigDemoDays(ref _ProductID, MAX_FREEDEMODAYS, MAX_REGISTEREDDEMODAYS);
        }
        /// <summary>
        /// Registers a serial key
        /// </summary>
        /// <param name="sSerial">serial key, 34 characters</param>
        /// <returns>Returns :DEMOKEY | FULLKEY | ALREADYDEMO | PLUGINKEY | INVALID</returns>
        public KeyType registerSerial(string sSerial)
        {
            // A null serial throws here. A serial of any length other than 34 returns without
            // calling the COM object.
            if (sSerial.Length != 34)  // misssing formatatteion
            {
                return KeyType.INVALID;
            }
            // registriere Produkt
            double a = _RegSys.RegisterProduct(ref sSerial, ref _ProductID);
            DateTime date = DateTime.Now; // create an instance expensive!

            // Uses the same date check as getProductState, but the state digit is mapped
            // differently below.
            if ((int)(a % 100) == date.Day && (int)((a / 1000) % 100) == date.Month && (int)((a % 1) * 10000) % 10000 - 456 == date.Year)
            {

                // Digit 5 is FULLKEY, 7 is PLUGINKEY, 3 is ALREADYDEMO and 1 is DEMOKEY; digits 0,
                // 2, 4, 6, 8 and 9 fall through to INVALID.
                if ((int)((a / 100) % 10) == 5) // registriert
                {
                    return KeyType.FULLKEY; // Daten wurden entsprechend gültig zum Registrieren eingetragen
                }
                if ((int)((a / 100) % 10) == 7)
                {
                    return KeyType.PLUGINKEY; // Daten wurden entsprechend gültig zum Registrieren eingetragen
                }
                if ((int)((a / 100) % 10) == 3)
                {
                    return KeyType.ALREADYDEMO;
                }
                else if ((int)((a / 100) % 10) == 1)
                {
                    return KeyType.DEMOKEY;
                }
                return KeyType.INVALID;
            }
            return KeyType.INVALID;
        }


        string getUpdateUrl()
        {
            return _RegSys.GetUpdateURL(ref _ProductID);

        }


        string getServiceNotifier()
        {
            // The three notifier getters differ only in the ERequestType they send.
            return _RegSys.RequestService(ref _ProductID, ERequestType.TRequestService);
        }


        string getUpgradeNotifier()
        {
            return _RegSys.RequestService(ref _ProductID, ERequestType.TRequestUpgrade);
        }
        string getPluginNotifier()
        {
            return _RegSys.RequestService(ref _ProductID, ERequestType.TRequestPlugin);
        }
        #endregion // Implementation
        /// <summary>
        /// Feature Flags
        /// </summary>
        /// <returns></returns>
        double getFeatureFlags()
        {
            // The flags come back as a raw double, with no date check applied.
            return _RegSys.GetFeatureFlags(ref _ProductID);
        }
        #endregion // Constructor
        #region Destructor

        // Trivial Dispose method
        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// delegate for cleenup
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) has an empty body, so this call releases nothing that this class
            // holds.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
