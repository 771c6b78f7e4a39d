/*
 * Wraps a licensed in-process COM media-analysis engine. The constructor gets the engine's
 * licensing class factory through CoGetClassObject, builds an unlock code from the factory's
 * runtime key, and creates one engine instance that every later call reuses. IsDRM and IsCSS open
 * a file or a folder and reduce the engine's protection status to a flag. AnalyzeFile clears the
 * public fields, opens one file and fills them with display strings and numeric values; whenever
 * an engine call throws, it falls back to empty or zero values. AnalyzeVideoDVD opens a disc
 * folder and appends one row per title, plus one hidden row per chapter, to a control's bound
 * list. All methods share the engine and the public fields, so results always reflect the most
 * recent call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;
using System.Collections;
using System.IO;
using HDX4MediaRevealLib;
using VideoMizer2;
using System.Threading;
using System.Globalization; //CultureInfo

namespace VideoMizer2
{
    /// <summary>
    /// The public fields are the output of AnalyzeFile. Each string field holds a ready-to-display
    /// form, and the numeric fields beside it hold the value behind that text. ResetAll resets both
    /// together.
    /// </summary>
    public class MediaReveal
    {
        /// <summary>
        /// COM class-context bits for CoGetClassObject. The combined members are ORs of the basic
        /// ones. The code here passes only CLSCTX_INPROC_SERVER, so the engine DLL is loaded into
        /// this process.
        /// </summary>
        [Flags]
        private enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_SERVER | CLSCTX_INPROC_HANDLER
        }

        /// <summary>
        /// With PreserveSig false, a failing HRESULT is thrown as an exception, and the native out
        /// pointer comes back as the return value. The Guid arguments are marshalled as pointers to
        /// GUIDs, as the native signature needs.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "CoGetClassObject", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object CoGetClassObject([In][MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, CLSCTX dwClsContext, IntPtr pServerInfo, [In][MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Managed view of the COM licensing class factory. ComImport with InterfaceIsIUnknown
        /// dispatches by vtable slot in declaration order. The methods must keep exactly this
        /// order: moving or dropping one would make calls land on the wrong native method.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("B196B28F-BAB4-101A-B69C-00AA00341D07")]
        private interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance([In][MarshalAs(UnmanagedType.Interface)] object unused, [In][MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            void LockServer(int fLock);
            IntPtr GetLicInfo();
            /// <summary>
            /// Returns the runtime license key as a BSTR. It is called with 0 for the reserved
            /// argument.
            /// </summary>
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In][MarshalAs(UnmanagedType.U4)] int reserved);
            /// <summary>
            /// Creates an instance for the requested interface, given a license key. The two object
            /// arguments are passed as null below, so no aggregation is used.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic([In][MarshalAs(UnmanagedType.Interface)] object pUnkOuter, [In][MarshalAs(UnmanagedType.Interface)] object pUnkReserved, [In][MarshalAs(UnmanagedType.LPStruct)] Guid iid, [In][MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        /// <summary>
        /// The single engine instance created by the constructor. Every query method calls Open on
        /// it first, so any stream, status or tag read afterwards belongs to the source opened
        /// last.
        /// </summary>
        private HDX4MediaRevealLib.IMediaReveal oMediaReveal;

        /// <summary>
        /// Duration as "HH : MM : SS" text and as whole seconds. AnalyzeFile sets them to "" and 0
        /// when the engine gives no positive length.
        /// </summary>
        public String sFileDuration;
        public long lFileDuration;
        /// <summary>
        /// Average bitrate of the whole file, in kbps, with its "N kbps" text.
        /// </summary>
        public String sFileBitrate;
        public int iFileBitrate;
        /// <summary>
        /// Video and audio stream bitrates. They are raw engine values until AnalyzeFile divides
        /// them by 1000 into kbps.
        /// </summary>
        public String sVideoBitrate;
        public UInt32 iVideoBitrate;
        public String sAudioBitrate;
        public UInt32 iAudioBitrate;

        /// <summary>
        /// Audio properties of the first audio stream: channel count with a layout label, sample
        /// rate in Hz, and bits per sample.
        /// </summary>
        public String sChannels;
        public int iChannels;
        public String sSampleRate;
        public int iSampleRate;
        public String sBitsPerSample;
        public int iBitsPerSample;

        /// <summary>
        /// Frame size as "W x H" text, plus its two parts.
        /// </summary>
        public String sScreenSize;
        public int iWidth;
        public int iHeight;

        /// <summary>
        /// Frame rate as "N.NNN fps" text, plus the raw value.
        /// </summary>
        public String sFramerate;
        public double dFramerate;

        /// <summary>
        /// Tag metadata. Each value stays null unless a matching tag is found.
        /// </summary>
        public String sMetaArtist;
        public String sMetaTitle;
        public String sMetaAlbum;
        public String sMetaComment;
        public String sMetaTrackNo;

        /// <summary>
        /// Short protection label chosen from the engine's DRM status; "-" when the status is
        /// unknown.
        /// </summary>
        public String sDRM;

        /// <summary>
        /// Codec FourCC names and descriptions, written straight into these fields by the engine's
        /// out parameters.
        /// </summary>
        public String sVideoCodecName;
        public String sAudioCodecName;
        public String sVideoCodecDesc;
        public String sAudioCodecDesc;

        /// <summary>
        /// Display and pixel aspect ratios as "W:H" text. The analyzers set both parts to 0, and
        /// the text to "", unless both parts are positive.
        /// </summary>
        public String sDisplayRatio;
        public uint iDRWidth;
        public uint iDRHeight;
        public String sPixelRatio;
        public uint iPRWidth;
        public uint iPRHeight;

        /// <summary>
        /// The engine is created here. Construction fails with an exception if the COM class can't
        /// be obtained or licensed.
        /// </summary>
        public MediaReveal()
        {
            InitializeMediaReveal();
        }

		/// <summary>
		/// Runs on the finalizer thread when the wrapper is collected. It drops this object's
		/// reference to the engine's runtime callable wrapper.
		/// </summary>
		~MediaReveal()
		{
			// correctly release the object
			if (oMediaReveal != null)
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oMediaReveal);
		}

        #region Metoden
        /// <summary>
        /// Puts every public field back to null or 0, so nothing from an earlier analysis survives.
        /// AnalyzeFile and AnalyzeVideoDVD call it before they read anything.
        /// </summary>
        private void ResetAll()
        {
            sFileDuration = null;
            lFileDuration = 0;
            sFileBitrate = null;
            iFileBitrate = 0;
            sVideoBitrate = null;
            iVideoBitrate = 0;
            sAudioBitrate = null;
            iAudioBitrate = 0;

            sChannels = null;
            iChannels = 0;
            sSampleRate = null;
            iSampleRate = 0;
            sBitsPerSample = null;
            iBitsPerSample = 0;

            sScreenSize = null;
            iWidth = 0;
            iHeight = 0;

            sFramerate = null;
            dFramerate = 0;

            sMetaArtist = null;
            sMetaTitle = null;
            sMetaAlbum = null;
            sMetaComment = null;
            sMetaTrackNo = null;

            sDRM = null;

            sVideoCodecName = null;
            sAudioCodecName = null;
            sVideoCodecDesc = null;
            sAudioCodecDesc = null;

            sDisplayRatio = null;
            iDRWidth = 0;
            iDRHeight = 0;

            sPixelRatio = null;
            iPRWidth = 0;
            iPRHeight = 0;
        }

        /// <summary>
        /// Performs the engine's licensing handshake. It asks the class factory for a runtime key,
        /// mixes that key with the application's license string, and passes the result to
        /// CreateInstanceLic. Failures in CoGetClassObject or the factory calls are not caught, so
        /// they propagate out of the constructor.
        /// </summary>
        private void InitializeMediaReveal()
        {
            // Prüfcode generieren
            string sKey;
            string sLicense;
            string sCode;
            int lKeyLen, lLicLen;
            object objCom = null;
            IClassFactory2 factory = null;

            int j;

            // HDX Engine-Klasse aufbauen
            objCom = CoGetClassObject(typeof(CMediaRevealImplClass).GUID, CLSCTX.CLSCTX_INPROC_SERVER, IntPtr.Zero, typeof(IClassFactory2).GUID);
            // The `as` cast yields null if the returned object doesn't expose the interface, and
            // the next call then throws.
            factory = objCom as IClassFactory2;
            // The runtime key returned here is the second input to the unlock code built below.
            sKey = factory.RequestLicKey(0);

            // Prüfcode zusammenstellen
            sLicense = "LICENSE_KEY_PLACEHOLDER";
            // The loop runs once per license character, so the code is always twice as long as the
            // license string, whatever the key length.
            lLicLen = sLicense.Length;
            lKeyLen = sKey.Length;
            sCode = "";
            j = 0;

            // Alternates one license character with one key character, wrapping the key index. For
            // example, license "ABCD" and key "xy" give "AxByCxDy". With an empty key,
            // Substring(0, 1) throws on the first pass.
            for (int i = 0; i < lLicLen; i++)
            {
                sCode += sLicense.Substring(i, 1);
                if (j >= lKeyLen) j = 0;
                sCode += sKey.Substring(j, 1);
                ++j;
            }

            // HDX Engine-Instance holen
            this.oMediaReveal = factory.CreateInstanceLic(null, null, typeof(IMediaReveal).GUID, sCode) as IMediaReveal;
        }

        /// <summary>
        /// Reports whether the engine returns any status other than unknown for a file. If Open or
        /// GetDRMStatus throws, the status stays unknown and the result is false.
        /// </summary>
        public Boolean IsDRM(String inputfile)
        {
            HDX4MediaRevealLib.IMediaReveal pIMediaReveal = oMediaReveal;

            // Eingabedatei öffnen
            try
            {
                // An open failure is ignored. The status query still runs against whatever the
                // engine currently holds.
                pIMediaReveal.Open(inputfile, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OPEN_MODE_FILE, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OPEN_SPEED_NORMAL);
            }
            catch
            {

            }

            // DRM-Status überprüfen
            HDX4MediaRevealLib.EMR_DRM_STATUS EMR_DRM_STATUS = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN;
            // GetDRMStatus overwrites the preset unknown value only when it succeeds.
            try
            {
                pIMediaReveal.GetDRMStatus(out EMR_DRM_STATUS);
            }
            catch
            {
            }

            if (EMR_DRM_STATUS == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN)
            {
                return false;
            }
            else
            {
                return true;
            }


        }

        /// <summary>
        /// Same test as IsDRM, except the path is opened in folder mode. Here an open failure
        /// returns true at once instead of being ignored.
        /// </summary>
        public Boolean IsCSS(String folder)
        {
            HDX4MediaRevealLib.IMediaReveal pIMediaReveal = oMediaReveal;

            // Eingabedatei öffnen
            try
            {
                pIMediaReveal.Open(folder, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OPEN_MODE_FOLDER, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OPEN_SPEED_NORMAL);
            }
            catch
            {
                return true;
            }

            // DRM-Status überprüfen
            HDX4MediaRevealLib.EMR_DRM_STATUS EMR_DRM_STATUS = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN;
            try
            {
                pIMediaReveal.GetDRMStatus(out EMR_DRM_STATUS);
            }
            catch
            {
            }

            if (EMR_DRM_STATUS == HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Fills the public fields for one file. It reads only title 0, video stream 0 and audio
        /// stream 0. Every engine call sits in its own try block, so a failing step leaves that
        /// property at its empty or zero fallback while the rest still run.
        /// </summary>
        public void AnalyzeFile(String inputfile)
        {
            HDX4MediaRevealLib.IMediaReveal pIMediaReveal;

            // Must come first: the branches below only set some fields on some paths, and the
            // metadata loop relies on its fields starting at null.
            this.ResetAll();

            // Affected Objects zuordnen
            pIMediaReveal = oMediaReveal;

            // Eingabedatei öffnen
            try
            {
                // An open failure is swallowed. The later queries still run, and any that throw
                // keep their defaults.
                pIMediaReveal.Open(inputfile, HDX4MediaRevealLib.EMR_OPEN_MODE.EMR_OPEN_MODE_FILE, HDX4MediaRevealLib.EMR_OPEN_SPEED.EMR_OPEN_SPEED_NORMAL);
            }
            catch
            {
            }

            // DRM-Status überprüfen
            HDX4MediaRevealLib.EMR_DRM_STATUS EMR_DRM_STATUS = HDX4MediaRevealLib.EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN;

            try
            {
                pIMediaReveal.GetDRMStatus(out EMR_DRM_STATUS);
            }
            catch
            {

            }

            // Statuses not listed here fall through to the default "-", the same as unknown.
            switch (EMR_DRM_STATUS)
            {
                case EMR_DRM_STATUS.EMR_DRM_STATUS_UNKNOWN: sDRM = "-"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_AAC_AUDIOFILE_WITH_ITUNES_DRM: sDRM = "iTunes protected"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_AAC_AUDIOFILE_WITHOUT_ITUNES_DRM: sDRM = "iTunes free"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_MS_WMV_WMA_WITH_DRM_V9: sDRM = "WMF 9 protected"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_MS_WMV_WMA_WITHOUT_DRM_V9: sDRM = "WMF 9 free"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_MS_WMV_WMA_WITH_DRM_V10: sDRM = "WMF 10 protected"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_MS_WMV_WMA_WITHOUT_DRM_V10: sDRM = "WMF 10 free"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_ISO_MPEG4_WITH_DIVX_DRM: sDRM = "DivX6 protected"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_ISO_MPEG4_WITHOUT_DIVX_DRM: sDRM = "DivX6 free"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_DVD_WITH_DRM: sDRM = "css protected"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_DVD_WITHOUT_DRM: sDRM = "css free"; break;
                case EMR_DRM_STATUS.EMR_DRM_STATUS_DVD_WITH_DRM_REGION: sDRM = "css region"; break;
                default: sDRM = "-"; break;
            }


            // Dauer lesen

            long l = 0;

            try
            {
                // The length is in 100-nanosecond units, which is why it is divided by 10,000,000
                // to get seconds.
                pIMediaReveal.GetDuration(out l);
            }
            catch
            {

            }

            // Example: 366,150,000,000 units → 36,615 s → 610 min 15 s → 10 h 10 min, giving "10 :
            // 10 : 15" and lFileDuration 36,615.
            if (l > 0)
            {
                l = l / 10000000;
                int iSeconds = (int)l;
                int iMinutes = iSeconds / 60;
                iSeconds = iSeconds % 60;
                int iHours = iMinutes / 60;
                iMinutes = iMinutes % 60;

                String sHours = String.Format("{0:D2}", iHours);
                String sMinutes = String.Format("{0:D2}", iMinutes);
                String sSeconds = String.Format("{0:D2}", iSeconds);

                String entry = sHours + " : " + sMinutes + " : " + sSeconds;

                sFileDuration = entry;
                lFileDuration = l;
            }
            else
            {
                sFileDuration = "";
                lFileDuration = 0;
            }

            // Bitrate lesen

            UInt32 l1;
            l1 = 0;


            try
            {
                pIMediaReveal.GetAverageBitrate(out l1);
            }
            catch
            {

            }

            // Integer division to kbps, so any rate below 1000 becomes 0 and is treated as
            // unknown. For example, 1,411,200 becomes "1411 kbps".
            l1 = l1 / 1000;

            if (l1 > 0)
            {
                sFileBitrate = l1.ToString() + " kbps";
                iFileBitrate = (int)l1;
            }
            else
            {
                sFileBitrate = "";
                iFileBitrate = 0;
            }




            // Streamanzahl lesen
            UInt32 streamCount;
            streamCount = 0;


            try
            {
                // The title count is read, but the queries below always use title 0.
                pIMediaReveal.GetNumberOfTitles(out streamCount);
            }
            catch (Exception)
            {

            }

            // If this call fails, titleStream stays null. Every later call on it, or on the
            // streams taken from it, then throws inside its own try block, and the fallbacks
            // apply.
            IMediaRevealStreamsInfo titleStream = null;
            try
            {
                pIMediaReveal.GetTitleStreamsInfo(0, out titleStream);
            }
            catch (Exception)
            {

            }

            IMediaRevealVideoStreamDescription vStream = null;
            try
            {
                titleStream.GetVideoStreamInfo(0, out vStream);
            }
            catch (Exception)
            {

            }

            // Framesize lesen
            int width = 0;
            int height = 0;

            try
            {
                // GetFarmeSize is the engine's own method name.
                vStream.GetFarmeSize(out width, out height);
            }
            catch
            {
            }

            // Both sides must be positive. Otherwise the text is empty and both numbers are 0.
            if (width > 0 && height > 0)
            {
                sScreenSize = width.ToString() + " x " + height.ToString();
                iWidth = width;
                iHeight = height;
            }
            else
            {
                sScreenSize = "";
                iWidth = 0;
                iHeight = 0;
            }

            // Display Aspect Ratio lesen
            try
            {
                // The out arguments write straight into the fields. If the call throws, they keep
                // the zeros set by ResetAll.
                vStream.GetPictureAspectRatio(out this.iDRWidth, out this.iDRHeight);
            }
            catch
            {
            }
            

            // A ratio is shown only when both parts are positive, for example "16:9". Otherwise
            // both parts are zeroed.
            if (this.iDRWidth > 0 && this.iDRHeight > 0)
            {
                sDisplayRatio = this.iDRWidth.ToString() + ":" + this.iDRHeight.ToString();
               
            }
            else
            {
                sDisplayRatio = "";
                this.iDRWidth = 0;
                this.iDRHeight = 0;
            }

            try
            {
                // Same handling as the display ratio, applied to the pixel aspect ratio.
                vStream.GetPixelAspectRatio(out this.iPRWidth, out this.iPRHeight);
            }
            catch
            {
            }


            if (this.iPRWidth > 0 && this.iPRHeight > 0)
            {
                sPixelRatio = this.iPRWidth.ToString() + ":" + this.iPRHeight.ToString();

            }
            else
            {
                sPixelRatio = "";
                this.iPRWidth = 0;
                this.iPRHeight = 0;
            }

            


            // Framerate lesen
            double d = 0;
            

            try
            {
                // A failed call leaves d at 0, which later leaves sFramerate null.
                vStream.GetFramerate(out d);
            }
            catch
            {
            }

            dFramerate = d;

            // Bitrate lesen
            uint bitrate = 0;
            try
            {
                vStream.GetBitrate(out bitrate);
            }
            catch
            {
            }

            // The raw value is stored first and scaled to kbps only if it is positive.
            iVideoBitrate = bitrate;

            if (iVideoBitrate > 0)
            {
                // Bitrate umrechnen
                iVideoBitrate = iVideoBitrate / 1000;
                sVideoBitrate = iVideoBitrate.ToString() + " kbps";
            }
            else
            {
                sVideoBitrate = "-";
            }

            sFramerate = null;
            if (d > 0)
            {
                // Three decimals using the current culture's separator. For example, 29.97 becomes
                // "29.970 fps".
                sFramerate = String.Format("{0:F3}", d);
                sFramerate = sFramerate + " fps";
            }

            // Codecnamen lesen
            try
            {
                // On failure the codec fields keep the null set by ResetAll.
                vStream.GetDecoderFourCCName(out sVideoCodecName);
            }
            catch
            {
            }
            try
            {
                vStream.GetDecoderFourCCDescription(out sVideoCodecDesc);
            }
            catch
            {
            }

            // Audiostream holen
            IMediaRevealAudioStreamDescription aStream = null;
            try
            {
                // Only the first audio stream is described. If it can't be fetched, aStream stays
                // null and every audio query below falls back.
                titleStream.GetAudioStreamsInfo(0, out aStream);
            }
            catch (Exception)
            {
            }

            // Bitrate lesen
            UInt32 audiobitrate = 0;

            try
            {
                // Scaled to kbps in the same way as the video bitrate, for example 192,000 → "192
                // kbps".
                aStream.GetBitrate(out audiobitrate);
            }
            catch
            {
            }

            iAudioBitrate = audiobitrate;

            if (iAudioBitrate > 0)
            {
                // Bitrate umrechnen
                iAudioBitrate = iAudioBitrate / 1000;
                sAudioBitrate = iAudioBitrate.ToString() + " kbps";
            }
            else
            {
                sAudioBitrate = "-";
            }

            // Kanalanzahl
            UInt32 lcanals = 0;

            try
            {
                aStream.GetNumberOfChannels(out lcanals);
            }
            catch
            {
            }

            // Counts 1 to 6 get a layout label; for example, 6 becomes "5.1 (Surround)". Higher
            // counts get an empty label, but iChannels still holds the number.
            if (lcanals > 0)
            {
                if (lcanals == 1) sChannels = "1 (Mono)";
                else if (lcanals == 2) sChannels = "2 (Stereo)";
                else if (lcanals == 3) sChannels = "2.1 (Stereo)"; 
                else if (lcanals == 4) sChannels = "4 (Quadro)"; 
                else if (lcanals == 5) sChannels = "5 (Surround)";
                else if (lcanals == 6) sChannels = "5.1 (Surround)";
                else sChannels = "";

                iChannels = (int)lcanals;
            }
            else
            {
                sChannels = "";
                iChannels = 0;
            }

            // Samplerate lesen
            UInt32 samplerate = 0;

            try
            {
                // Stored unscaled, for example "48000 Hz".
                aStream.GetSamplesPerSec(out samplerate);
            }
            catch
            {
            }


            if (samplerate > 0)
            {
                sSampleRate = samplerate.ToString() + " Hz";
                iSampleRate = (int)samplerate;
            }
            else
            {
                sSampleRate = "";
                iSampleRate = 0;
            }

            // Bits per sample lesen
            UInt32 bitspersample = 0;

            try
            {
                // A positive value is shown as a bare number, with no unit.
                aStream.GetBitsPerSample(out bitspersample);
            }
            catch
            {
            }


            if (bitspersample > 0)
            {
                sBitsPerSample = bitspersample.ToString();
                iBitsPerSample = (int)bitspersample;
                
            }
            else
            {
                sBitsPerSample = "";
                iBitsPerSample = 0;
            }

            // Bitrate berechnen
            if (iVideoBitrate == 0 && iFileBitrate > iAudioBitrate)
            {
                // Reached only when the stream gave no video bitrate and the file rate, in kbps,
                // exceeds the audio rate. The video rate is then estimated as the difference; for
                // example, 1500 − 128 gives "1372 kbps".
                iVideoBitrate = (UInt32)iFileBitrate - iAudioBitrate;
                sVideoBitrate = iVideoBitrate.ToString() + " kbps";
            }
            else
            {
                // In every other case, the text is rebuilt from iVideoBitrate. This replaces the
                // earlier "-" with "0 kbps" when no rate was found.
                sVideoBitrate = iVideoBitrate.ToString() + " kbps";
            }

            // Audio-Codecnamen lesen
            try
            {
               // Audio codec name and description are written straight into the fields. A failure
               // leaves them null.
               aStream.GetFormatName(out sAudioCodecName);
            }
            catch
            {
            }
            try
            {
                aStream.GetFormatDescription(out sAudioCodecDesc);
            }
            catch
            {
            }


            // Meta-Daten abfragen

            String commentName;
            EMR_TAG_NAME eRTagName;

            // Each tag field starts at null. The loop below uses null to tell whether a field has
            // been filled yet.
            sMetaArtist = null;
            sMetaTitle = null;
            sMetaAlbum = null;
            sMetaComment = null;
            sMetaTrackNo = null;

            try
            {
                // Werte holen
                IMediaRevealComment nativeInfo;
                // GetCommnet is the engine's own method name. Any exception in this block ends the
                // whole tag scan, but values already found are kept.
                this.oMediaReveal.GetCommnet(out nativeInfo);

                uint infoCount;
                nativeInfo.GetCommentsCount(out infoCount);

                // Matches tag names case-insensitively through ToLower. Both "artist" and "author"
                // fill sMetaArtist. Values are read by tag type, with embedded NUL characters
                // removed.
                for (uint i = 0; i < infoCount; i++)
                {
                    nativeInfo.GetComment(i, out commentName, out eRTagName);

                    if (commentName.ToLower().Equals("artist") || commentName.ToLower().Equals("author"))
                    {
                        // A value whose tag type is the generic one (here EMR_TAG_AUTHOR) only
                        // fills an empty field. Any other tag type always overwrites. So a
                        // format-specific tag wins over the generic one in either order, and among
                        // format-specific tags the last one wins. The four checks below follow the
                        // same rule.
                        if (eRTagName != EMR_TAG_NAME.EMR_TAG_AUTHOR || sMetaArtist == null)
                            sMetaArtist = nativeInfo.GetCommentByTagTypeName(eRTagName).Replace("\0", "");
                    }
                    else if (commentName.ToLower().Equals("title"))
                    {
                        if (eRTagName != EMR_TAG_NAME.EMR_TAG_TITLE || sMetaTitle == null)
                            sMetaTitle = nativeInfo.GetCommentByTagTypeName(eRTagName).Replace("\0", "");
                    }
                    else if (commentName.ToLower().Equals("album"))
                    {
                        if (eRTagName != EMR_TAG_NAME.EMR_TAG_ALBUM || sMetaAlbum == null)
                            sMetaAlbum = nativeInfo.GetCommentByTagTypeName(eRTagName).Replace("\0", "");
                    }
                    else if (commentName.ToLower().Equals("comment"))
                    {
                        if (eRTagName != EMR_TAG_NAME.EMR_TAG_COMMENT || sMetaComment == null)
                            sMetaComment = nativeInfo.GetCommentByTagTypeName(eRTagName).Replace("\0", "");
                    }
                    else if (commentName.ToLower().Equals("track"))
                    {
                        if (eRTagName != EMR_TAG_NAME.EMR_TAG_TRACK || sMetaTrackNo == null)
                        sMetaTrackNo = nativeInfo.GetCommentByTagTypeName(eRTagName).Replace("\0", "");
                    }
                    
                }
            }
            catch
            {
            }
        }

        public void AnalyzeCD(String inputpath, int track)
        {
        }

        #endregion

        #region New DVD Analyzer

        /// <summary>
        /// Opens a disc folder and, for every title, appends a visible-row item to the control's
        /// list, followed by one collapsed item per chapter. The shared fields are reused as
        /// scratch space for codec and aspect-ratio values. Only the open is guarded, so a later
        /// engine failure propagates, with the rows added so far left in the list.
        /// </summary>
        public void AnalyzeVideoDVD(ctrlConvertVideo ctrl, String folder)
        {
            ctrlConvertVideo ctrl1 = ctrl;
            
            

            // Clears the shared fields so codec and ratio values from an earlier file can't end up
            // on these rows.
            this.ResetAll();

            // Objekt's zuordnen
            IMediaReveal pIMediaReveal = oMediaReveal;

            // Eingabedatei öffnen
            try
            {
                // If the folder can't be opened, the method returns without adding any rows.
                pIMediaReveal.Open(folder, EMR_OPEN_MODE.EMR_OPEN_MODE_FOLDER, EMR_OPEN_SPEED.EMR_OPEN_SPEED_NORMAL);
            }
            catch
            {
                return;
            }

            UInt32 uiTitleCount;
            // Not guarded, so an exception from here on reaches the caller.
            pIMediaReveal.GetNumberOfTitles(out uiTitleCount);

            long TitleLength = 0;

            // Each title is described by its first video stream. The title's audio and subpicture
            // streams fill the selection lists.
            for (int i = 0; i < uiTitleCount; i++)
            {
                IMediaRevealStreamsInfo pIMediaRevealStreamsInfo;
                pIMediaReveal.GetTitleStreamsInfo((uint)i, out pIMediaRevealStreamsInfo);


                IMediaRevealVideoStreamDescription pIMediaRevealVideoStreamDescription = null;
                pIMediaRevealStreamsInfo.GetVideoStreamInfo(0, out pIMediaRevealVideoStreamDescription);

                long duration = 0;
                // Length in 100-nanosecond units, as the division by 10,000,000 below shows.
                pIMediaRevealVideoStreamDescription.GetLength(out duration);



                Double framerate = 0;
                pIMediaRevealVideoStreamDescription.GetFramerate(out framerate);

                String sframerate;

                // Unformatted current-culture text, for example "25 fps", unlike the three-decimal
                // form in AnalyzeFile.
                sframerate = (framerate.ToString() + " fps");

                int width;
                int height;
                pIMediaRevealVideoStreamDescription.GetFarmeSize(out width, out height);

                // This local hides the field of the same name, so the field keeps its reset value.
                String sScreenSize = width.ToString() + " x " + height.ToString();

                try
                {
                    // Ratios are handled as in AnalyzeFile: both parts must be positive, otherwise
                    // the text is empty and both parts are 0.
                    pIMediaRevealVideoStreamDescription.GetPictureAspectRatio(out this.iDRWidth, out this.iDRHeight);
                }
                catch
                {
                }


                if (this.iDRWidth > 0 && this.iDRHeight > 0)
                {
                    sDisplayRatio = this.iDRWidth.ToString() + ":" + this.iDRHeight.ToString();

                }
                else
                {
                    sDisplayRatio = "";
                    this.iDRWidth = 0;
                    this.iDRHeight = 0;
                }

                try
                {
                    pIMediaRevealVideoStreamDescription.GetPixelAspectRatio(out this.iPRWidth, out this.iPRHeight);
                }
                catch
                {
                }


                if (this.iPRWidth > 0 && this.iPRHeight > 0)
                {
                    sPixelRatio = this.iPRWidth.ToString() + ":" + this.iPRHeight.ToString();

                }
                else
                {
                    sPixelRatio = "";
                    this.iPRWidth = 0;
                    this.iPRHeight = 0;
                }

                // An index into arraylangs. The value 0 means the "-" entry, which stays selected
                // only when the title has no audio streams.
                int iSelectedLanguage = 0;

                // Index 0 of each list is a "-" / -1 entry, so audio stream j sits at index j + 1
                // in both the name list and the parallel ID list.
                ArrayList arraylangs = new ArrayList();
                arraylangs.Add("-");

                ArrayList arraylangids = new ArrayList();
                arraylangids.Add(-1);

                UInt32 uiaudios = 0;
                pIMediaRevealStreamsInfo.GetNumberOfAudioStreams(out uiaudios);


                // Each audio stream adds a label such as "English AC3 (6)" and its stream ID, at
                // matching positions.
                for (UInt32 j = 0; j < uiaudios; j++)
                {
                    IMediaRevealAudioStreamDescription pIMediaRevealAudioStreamDescription = null;
                    pIMediaRevealStreamsInfo.GetAudioStreamsInfo(j, out pIMediaRevealAudioStreamDescription);

                    UInt32 audiolang;
                    pIMediaRevealAudioStreamDescription.GetMSLocateID(out audiolang);
                    
                    String langname = "";
                    try
                    {
                        // The stream's Windows locale ID becomes a culture display name. If that
                        // ID can't be turned into a culture, the exception is caught and the name
                        // stays empty.
                        CultureInfo ci = new CultureInfo((int)audiolang);
                        langname = ci.DisplayName;
                        // A stream whose culture's KeyboardLayoutId equals the current culture's
                        // LCID takes the selection. When several match, the last one wins.
                        if (ci.KeyboardLayoutId == Thread.CurrentThread.CurrentCulture.LCID)
                        {
                            iSelectedLanguage = (int)j + 1;
                        }

                    }
                    catch (Exception)
                    {
                    }

                    // Without a match, the first stream (index 1) stays selected. Checking for 0
                    // keeps this from overriding an earlier match.
                    if (iSelectedLanguage == 0)
                    {
                        iSelectedLanguage = (int)j + 1;
                    }

                    EMR_DVD_AUDIO_FORMAT audioformat;
                    pIMediaRevealAudioStreamDescription.GetAudioFormat(out audioformat);

                    String sformat = "";
                    // Formats not listed leave sformat empty.
                    switch (audioformat)
                    {
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_AC3: sformat = "AC3";  break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_DTS: sformat = "DTS"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_LPCM: sformat = "LPCM"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_MPEG1: sformat = "MPEG1"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_MPEG1_DRC: sformat = "MPEG1 DRC"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_MPEG2: sformat = "MPEG2"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_MPEG2_DRC: sformat = "MPEG2 DRC"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_SDDS: sformat = "SDDS"; break;
                        case EMR_DVD_AUDIO_FORMAT.EMR_DVD_AUDIO_FORMAT_UNKNOWN: sformat = ""; break;
                    }

                    UInt32 lcanals;
                    pIMediaRevealAudioStreamDescription.GetNumberOfChannels(out lcanals);

                    // Language, format and channel count in one label, for example "English AC3
                    // (6)". An unknown culture gives a leading space.
                    langname = langname + " " + sformat + " (" + lcanals + ")";
                    arraylangs.Add(langname);

                    UInt32 id = 0;
                    pIMediaRevealAudioStreamDescription.GetStreamID(out id);

                    // The stream ID goes into the same position as its label, so a selected index
                    // maps straight to an ID.
                    arraylangids.Add((int)id);

                    // These writes go into the shared fields on every pass, so the title row ends
                    // up with the last audio stream's codec name and description.
                    try
                    {
                        // Codecnamen lesen
                        pIMediaRevealAudioStreamDescription.GetFormatName(out sAudioCodecName);
                    }
                    catch
                    {
                    }
    
                    try
                    {
                        // Codecbeschreibung lesen
                        pIMediaRevealAudioStreamDescription.GetFormatDescription(out sAudioCodecDesc);
                    }
                    catch
                    {
                    }
                    
                }

                // Subpicture lists follow the same layout as the audio ones: a "-" / -1 entry at
                // index 0, then one name and one ID per stream.
                ArrayList arraysubtitles = new ArrayList();
                arraysubtitles.Add("-");

                ArrayList arraysubid = new ArrayList();
                arraysubid.Add(-1);

                UInt32 uisubs;
                pIMediaRevealStreamsInfo.GetNumberOfSubpictureStreams(out uisubs);
                for (UInt32 k = 0; k < uisubs; k++)
                {
                    IMediaRevealSubpictureStreamDescription pIMediaRevealSubpictureStreamDescription = null;
                    pIMediaRevealStreamsInfo.GetSubpictureStreamInfo(k, out pIMediaRevealSubpictureStreamDescription);

                    UInt32 subpicturelang;
                    pIMediaRevealSubpictureStreamDescription.GetMSLocateID(out subpicturelang);
                    
                    String langname = "";
                    try
                    {
                        // An unresolvable locale ID leaves an empty name, but the stream still
                        // gets a list entry and an ID.
                        CultureInfo ci = new CultureInfo((int)subpicturelang);
                        langname = ci.DisplayName;
                        

                    }
                    catch (Exception)
                    {
                    }

                    arraysubtitles.Add(langname);

                    UInt32 id = 0;
                    pIMediaRevealSubpictureStreamDescription.GetStreamID(out id);

                    arraysubid.Add((int)id);

                }

                // This is the row for the whole title. Its chapter rows are built from it further
                // below.
                VideoDVDListData.VideoDVDListItem newItem1 = new VideoDVDListData.VideoDVDListItem();


                String mediaId = folder;
                // The drive type decides where the disc name comes from, as the following comment
                // explains.
                DriveInfo drive = new DriveInfo(mediaId);
                string strMetaTitle = null;
                // On an optical drive the volume label names the disc. Elsewhere the name two
                // directory levels above the opened file is used, e.g. D:\MyFilm\VIDEO_TS\VIDEO_TS.IFO
                // gives "MyFilm". A path with no grandparent, such as D:\VIDEO_TS.IFO or D:\MyFilm.iso,
                // uses its parent's name.
                if (drive.DriveType == DriveType.CDRom)
                {
                    strMetaTitle = drive.VolumeLabel;
                }
                else
                {
                    DirectoryInfo di = new DirectoryInfo(mediaId);
                    strMetaTitle = di.Parent.Parent != null ? di.Parent.Parent.Name : di.Parent.Name;

                }
                // Row names count titles from 1 for display. iTitle keeps the zero-based index the
                // engine uses.
                newItem1.FileName = (strMetaTitle + " Title " + (i + 1));
                newItem1.MetaTitle = strMetaTitle;

                String entry = "";
                // Converted as in AnalyzeFile. A non-positive length leaves the text empty, but
                // the raw value is still stored.
                if (duration > 0)
                {
                    int iSeconds = (int)(duration / 10000000);
                    int iMinutes = iSeconds / 60;
                    iSeconds = iSeconds % 60;
                    int iHours = iMinutes / 60;
                    iMinutes = iMinutes % 60;

                    String sHours = String.Format("{0:D2}", iHours);
                    String sMinutes = String.Format("{0:D2}", iMinutes);
                    String sSeconds = String.Format("{0:D2}", iSeconds);

                    entry = sHours + " : " + sMinutes + " : " + sSeconds;


                }
                newItem1.lDuration = duration;
                newItem1.FileDuration = entry;
                newItem1.FileLink = folder;
                newItem1.iTitle = i;

                UInt32 uiChapters = 0;
                pIMediaRevealStreamsInfo.GetNumberOfChapters(out uiChapters);
                newItem1.iNumberOfChapters = (int)uiChapters;
                // An iChapter of -1 marks this as a title row. Chapter rows carry their zero-based
                // chapter index instead.
                newItem1.iChapter = -1;
                newItem1.IsSelected = true;
                newItem1.ColLanguages = arraylangs;
                newItem1.ColSubpictures = arraysubtitles;
                newItem1.iSelectedLanguage = iSelectedLanguage;
                newItem1.ColLanguageIDs = arraylangids;
                newItem1.ColSubpictureIDs = arraysubid;
                newItem1.FileScreensize = sScreenSize;
                newItem1.FileFramerate = sframerate;
                newItem1.lStartTime = 0;
                newItem1.lDuration = duration;
                // The title row gets "+" and stays visible. IsSelected is assigned twice, and the
                // later false is the value kept.
                newItem1.TitleNode = "+";
                newItem1.IsSelected = false;
                // A random token shared with every chapter row of this title, so they can be
                // matched to it.
                newItem1.StabID = Path.GetRandomFileName();

                try
                {
                    // Codecnamen lesen
                    pIMediaRevealVideoStreamDescription.GetDecoderFourCCName(out sVideoCodecName);
                }
                catch
                {
                }

                try
                {
                    // Codecbeschreibung lesen
                    pIMediaRevealVideoStreamDescription.GetDecoderFourCCDescription(out sVideoCodecDesc);
                }
                catch
                {
                }

               

                // The aspect ratios are read again directly before they are copied onto the row,
                // with the same positive-parts rule.
                try
                {
                    pIMediaRevealVideoStreamDescription.GetPictureAspectRatio(out this.iDRWidth, out this.iDRHeight);
                }
                catch
                {
                }


                if (this.iDRWidth > 0 && this.iDRHeight > 0)
                {
                    sDisplayRatio = this.iDRWidth.ToString() + ":" + this.iDRHeight.ToString();

                }
                else
                {
                    sDisplayRatio = "";
                    this.iDRWidth = 0;
                    this.iDRHeight = 0;
                }

                try
                {
                    pIMediaRevealVideoStreamDescription.GetPixelAspectRatio(out this.iPRWidth, out this.iPRHeight);
                }
                catch
                {
                }


                if (this.iPRWidth > 0 && this.iPRHeight > 0)
                {
                    sPixelRatio = this.iPRWidth.ToString() + ":" + this.iPRHeight.ToString();

                }
                else
                {
                    sPixelRatio = "";
                    this.iPRWidth = 0;
                    this.iPRHeight = 0;
                }

                // Copies the values gathered in the shared fields onto the row, which is then
                // appended to the list view's ItemsSource. That source must already be an
                // ObservableCollection<VideoDVDListItem>, or the cast yields null and Add throws.
                newItem1.VideoCodecName = this.sVideoCodecName;
                newItem1.VideoCodecDesc = this.sVideoCodecDesc;
                newItem1.AudioCodecName = this.sAudioCodecName;
                newItem1.AudioCodecDesc = this.sAudioCodecDesc;
                newItem1.DisplayRatio = this.sDisplayRatio;
                newItem1.DRWidth = (int)this.iDRWidth;
                newItem1.DRHeight = (int)this.iDRHeight;
                newItem1.PixelRatio = this.sPixelRatio;
                newItem1.PRWidth = (int)this.iPRWidth;
                newItem1.PRHeight = (int)this.iPRHeight;

                (ctrl1.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Add(newItem1);

                if (duration > TitleLength)
                {
                    TitleLength = duration;
                }


                UInt32 chapters;
                // One extra row per chapter, each added right after its title row.
                pIMediaRevealStreamsInfo.GetNumberOfChapters(out chapters);
                for (UInt32 j = 0; j < chapters; j++)
                {
                    MR_CHAPTER_DESCRIPTION MRChapterDescription;
                    MRChapterDescription = new MR_CHAPTER_DESCRIPTION();
                    // Each chapter's start time and duration come back in the same 100-nanosecond
                    // units as the title length.
                    pIMediaRevealStreamsInfo.GetChaptersInfo(j, out MRChapterDescription);

                    VideoDVDListData.VideoDVDListItem newItem = new VideoDVDListData.VideoDVDListItem();
                    // For example, the second chapter of the first title is named "<disc> Title 1
                    // - Chapter 2".
                    newItem.FileName = (strMetaTitle + " Title " + (i + 1) + " - " + "Chapter " + (j + 1));
                    newItem.FileLink = folder;
                    newItem.MetaTitle = strMetaTitle;

                    String entry1 = "";
                    // Formatted as for the title. A non-positive duration leaves the text empty.
                    if (MRChapterDescription.llDuration > 0)
                    {
                        int iSeconds = (int)(MRChapterDescription.llDuration / 10000000);
                        int iMinutes = iSeconds / 60;
                        iSeconds = iSeconds % 60;
                        int iHours = iMinutes / 60;
                        iMinutes = iMinutes % 60;

                        String sHours = String.Format("{0:D2}", iHours);
                        String sMinutes = String.Format("{0:D2}", iMinutes);
                        String sSeconds = String.Format("{0:D2}", iSeconds);

                        entry1 = sHours + " : " + sMinutes + " : " + sSeconds;
                    }
                    newItem.FileDuration = entry1;
                    // A chapter row reports no chapters of its own and keeps its zero-based
                    // chapter index.
                    newItem.iTitle = i;
                    newItem.iNumberOfChapters = 0;
                    newItem.iChapter = (int)j;
                    newItem.IsSelected = true;
                    // The language and subpicture lists are the same list objects as the title
                    // row's, not copies.
                    newItem.ColLanguages = arraylangs;
                    newItem.ColSubpictures = arraysubtitles;
                    newItem.iSelectedLanguage = iSelectedLanguage;
                    newItem.ColLanguageIDs = arraylangids;
                    newItem.ColSubpictureIDs = arraysubid;
                    newItem.FileScreensize = sScreenSize;
                    newItem.FileFramerate = sframerate;
                    // The engine's start time and duration are stored unconverted, so a consumer
                    // can seek within the title.
                    newItem.lStartTime = MRChapterDescription.llStartTime;
                    newItem.lDuration = MRChapterDescription.llDuration;
                    newItem.IsSelected = false;
                    // Chapter rows start collapsed, unlike the visible title row.
                    newItem.Visibility = Visibility.Collapsed;


                    // Codec and ratio values are copied from the title row, because every chapter
                    // shares the title's streams.
                    newItem.VideoCodecName = newItem1.VideoCodecName;
                    newItem.VideoCodecDesc = newItem1.VideoCodecDesc;
                    newItem.AudioCodecName = newItem1.AudioCodecName;
                    newItem.AudioCodecDesc = newItem1.AudioCodecDesc;
                    newItem.DisplayRatio = newItem1.DisplayRatio;
                    newItem.DRWidth = newItem1.DRWidth;
                    newItem.DRHeight = newItem1.DRHeight;
                    newItem.PixelRatio = newItem1.PixelRatio;
                    newItem.PRWidth = newItem1.PRWidth;
                    newItem.PRHeight = newItem1.PRHeight;
                    // The title's StabID ties every chapter row back to its title row.
                    newItem.StabID = newItem1.StabID;

                    (ctrl1.listViewVideoDVD.ItemsSource as ObservableCollection<VideoDVDListData.VideoDVDListItem>).Add(newItem);
                }

            }

        }

        #endregion
    }
}
