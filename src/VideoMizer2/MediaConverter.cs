/*
 * Builds conversion jobs for a COM batch encoder and relays the encoder's events to the rest of
 * the application. A MediaConverter creates one encoder object when constructed and subscribes to
 * its start, stop, progress and error callbacks. Each Add method works out an output path that
 * does not clash with an existing file, chooses a trim range and queues one job. A job is queued
 * either as a plain job object or, when filters are needed, as a filter-chain job serialized to
 * XML. Callers queue jobs first and then call Run; Abort asks the encoder to stop, and the private
 * handlers turn each callback into a public event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.IO;

namespace VideoMizer2
{
    /// <summary>
    /// Wraps a single encoder instance. All jobs added through this object go into that one queue,
    /// and a single Run processes all of them. The public flags and events are the only state that
    /// outside code sees.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// P/Invoke declaration for the COM call that fetches a class factory for a CLSID. Because
        /// PreserveSig is false, a failing HRESULT is turned into a .NET exception instead of being
        /// returned. The result is marshalled as an interface pointer and arrives as an object,
        /// which the caller then casts to the factory interface it requested by riid.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, CLSCTX dwClsContext, IntPtr pServerInfo, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// Flags enum for COM class contexts, passed as dwClsContext to CoGetClassObject. The
        /// members can be OR-ed together because of [Flags].
        /// </summary>
        [Flags]
        enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = (0x1),
            CLSCTX_INPROC_HANDLER = (0x2),
            CLSCTX_LOCAL_SERVER = (0x4),
            CLSCTX_INPROC_SERVER16 = (0x8),
            CLSCTX_REMOTE_SERVER = (0x10),
            CLSCTX_INPROC_HANDLER16 = (0x20),
            CLSCTX_RESERVED1 = (0x40),
            CLSCTX_RESERVED2 = (0x80),
            CLSCTX_RESERVED3 = (0x100),
            CLSCTX_RESERVED4 = (0x200),
            CLSCTX_NO_CODE_DOWNLOAD = (0x400),
            CLSCTX_RESERVED5 = (0x800),
            CLSCTX_NO_CUSTOM_MARSHAL = (0x1000),
            CLSCTX_ENABLE_CODE_DOWNLOAD = (0x2000),
            CLSCTX_NO_FAILURE_LOG = (0x4000),
            CLSCTX_DISABLE_AAA = (0x8000),
            CLSCTX_ENABLE_AAA = (0x10000),
            CLSCTX_FROM_DEFAULT_CONTEXT = (0x20000),
            /// <summary>
            /// The composite members are bitwise ORs of the single-bit members above them. For
            /// example, CLSCTX_INPROC is 0x1 | 0x2 = 0x3.
            /// </summary>
            CLSCTX_INPROC = (CLSCTX.CLSCTX_INPROC_SERVER | CLSCTX.CLSCTX_INPROC_HANDLER),
            CLSCTX_SERVER = (CLSCTX.CLSCTX_INPROC_SERVER | CLSCTX.CLSCTX_LOCAL_SERVER | CLSCTX.CLSCTX_REMOTE_SERVER),
            /// <summary>
            /// CLSCTX_ALL combines the two in-process bits with the local and remote server bits:
            /// 0x1 | 0x2 | 0x4 | 0x10 = 0x17.
            /// </summary>
            CLSCTX_ALL = (CLSCTX.CLSCTX_INPROC_SERVER | CLSCTX.CLSCTX_INPROC_HANDLER | CLSCTX.CLSCTX_LOCAL_SERVER | CLSCTX.CLSCTX_REMOTE_SERVER),
        }

        /// <summary>
        /// COM import of the licensed class-factory interface. With InterfaceIsIUnknown the methods
        /// map to vtable slots in the order they are declared, so the order here has to match the
        /// native layout exactly. Reordering or removing a method would make calls land in the
        /// wrong slot.
        /// </summary>
        [ComImport, Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IClassFactory2
        {
            /// <summary>
            /// CreateInstance and LockServer come first because IClassFactory2 extends
            /// IClassFactory, and a ComImport interface has to redeclare the base interface's
            /// methods ahead of its own.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            
            object CreateInstance([In, MarshalAs(UnmanagedType.Interface)] object unused, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);
            /// <summary>
            /// LockServer is declared without PreserveSig, so a failure HRESULT from the native
            /// call surfaces as an exception.
            /// </summary>
            void LockServer(int fLock);
            /// <summary>
            /// GetLicInfo hands back a raw pointer; nothing marshals a structure out of it in this
            /// declaration.
            /// </summary>
            IntPtr GetLicInfo();
            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)]int reserved);
            /// <summary>
            /// CreateInstanceLic passes the license key as a BSTR. It returns the created object as
            /// an interface pointer for the iid that was asked for.
            /// </summary>
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic([In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved, [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
        }

        // Event handlers

        public event MediaConverterStartEventHandler OnMediaConverterStart;
        /// <summary>
        /// The four public events are raised only from the matching private OnBatchEncoder handlers
        /// at the bottom of the class. Subscribers are called on whatever thread the encoder uses
        /// to deliver its callbacks.
        /// </summary>
        public event MediaConverterStopEventHandler OnMediaConverterStop;
        public event MediaConverterProgressEventHandler OnMediaConverterProgress;
        public event MediaConverterErrorEventHandler OnMediaConverterError;

        // COM vars
        private HDX4MediaConverter2.CHDX4MediaConverterImpl oBatchEncoder;

        // General processing vars
        public bool bAbortConvert;
        /// <summary>
        /// Set to true inside OnBatchEncoderError, before the error event is raised, so an error
        /// handler can already read it. Run clears it again, which means it only covers the current
        /// run.
        /// </summary>
        public bool bErrorConvert;

        /// <summary>
        /// Taken from the application's main window in the constructor. The stabilization branches
        /// read its g_sAppTitle to build the log folder path, so it must not be null by the time a
        /// stabilized job is added.
        /// </summary>
        private MainWindow mainWindow;
        public string sCurrentInputFile;
        public int iCurrentConvertIndex;

        // COM object construction
        public MediaConverter()
        {
            // The as-cast yields null if the current main window is not a MainWindow, or if no
            // main window exists yet. So this object has to be constructed after the application's
            // MainWindow has been created and assigned.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            // The encoder is created and wired up at construction time. Every Add, Run and Abort
            // call after that uses this same instance.
            InitializeBatchEncoder();
        }

        // Initialize the media converter COM object
        public void InitializeBatchEncoder()
        {
            // Replaces any earlier encoder instance. Calling this method again starts a fresh
            // queue, and the new object carries its own event subscriptions.
            oBatchEncoder = new HDX4MediaConverter2.CHDX4MediaConverterImpl();
            // All four encoder callbacks are routed to the private handlers. Those handlers are
            // what raise the public events, so removing a subscription here silences the matching
            // public event.
            oBatchEncoder.OnStart += new HDX4MediaConverter2.OnStartEventHandler(OnBatchEncoderStart);
            oBatchEncoder.OnStop += new HDX4MediaConverter2.OnStopEventHandler(OnBatchEncoderStop);
            oBatchEncoder.OnProgress += new HDX4MediaConverter2.OnProgressEventHandler(OnBatchEncoderProgress);
            oBatchEncoder.OnError += new HDX4MediaConverter2.OnErrorEventHandler(OnBatchEncoderError);
        }

        /// <summary>
        /// Queues one conversion job for a media file. It takes the simple job path when no filter
        /// is requested. Otherwise it builds a filter chain: enhancer plus 3D converter, or
        /// enhancer plus optional stabilization and rotation. The cut points and stabilization-pass
        /// number decide which streams and settings end up in the job.
        /// </summary>
        public void AddVideoFile(bool bOverwrite, string inputfile, string filename, string outputpath, string fileextension, string profilestring, double cutstart, double cutstop,
            bool bEnhance, int iEnhanceLevel, bool bAutoColor, int iAngle,
            bool bStab, int iStabMode, int iStabStrength, int iStabFeatureCount, int iStabPass, bool bStabDrawMotion, bool bChangeResolution, string sTempLogPath,
            bool b2Dto3D, int i3DMode, bool b3DFlip, int i3DBrightness, int i3DDepth, int i3DFrames, bool b3DNoFlow)
        {
            // outputpath is joined by plain string concatenation, so it has to end with a path
            // separator. For example, "C:\Out\" + "clip" + "." + "mp4" gives "C:\Out\clip.mp4".
            string wholeoutputfile = outputpath + filename + "." + fileextension;
            FileInfo fileinfofilename = new FileInfo(wholeoutputfile);
            if (!bOverwrite)
            {
                // When overwriting is off, the method probes numbered names until it finds one
                // that does not exist. If clip.mp4 exists it tries "clip 1.mp4", then "clip
                // 2.mp4", and so on. The check happens at queue time only, so two jobs queued with
                // the same name before either has run can both receive the same free name.
                int newFileExt = 0;
                while (fileinfofilename.Exists)
                {
                    newFileExt++;
                    wholeoutputfile = outputpath + filename + " " + newFileExt.ToString() + "." + fileextension;
                    fileinfofilename = new FileInfo(wholeoutputfile);
                }
            }
            // Start 0 and stop -1 are the values passed when no valid cut is given. The -1 stop is
            // also what the audio methods pass for a full-length job.
            double start = 0;
            double stop = -1;
            // A cut is applied only when cutstop is positive and strictly greater than cutstart.
            // For example, 5 and 20 give start 5 and stop 20. A pair of 10 and 10, or a cutstop of
            // 0, leaves the 0 to -1 default unchanged.
            if (cutstop > 0 && cutstop - cutstart > 0)
            {
                start = cutstart;
                stop = cutstop;
            }


            // The plain job object is used only when all four options are off. Turning on just a
            // rotation, for example iAngle 90, is enough to send the file through the filter-chain
            // path in the else block.
            if (bEnhance == false && bStab == false && iAngle == 0 && b2Dto3D == false)
            {
                // Simple dirty 2D to 2D convert without filters
                // Create the job
                HDX4MediaConverter2.CHDX4MediaConverterJobImpl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJobImpl();
                // Set the profile to use
                oBatchJob.SetProfile(profilestring);
                // Set the encoder file name and the source file
                oBatchJob.CreateFileJob(wholeoutputfile, inputfile, start, stop);
                // Add a video stream
                oBatchJob.AddVideoStream(0, 0);
                // Add an audio stream
                oBatchJob.AddAudioStream(0, 0);
                // Add the job to the encoder

                try
                {
                    // Errors from AddJob are reported through the error event.
                    oBatchEncoder.AddJob(oBatchJob);
                }
                catch (Exception e)
                {
                    // Failures from AddJob are passed to the same handler that encoder errors use.
                    // That sets bErrorConvert and raises the error event with code 0 instead of
                    // throwing to the caller.
                    OnBatchEncoderError(0, e.Message);
                }
            }
            else
            {
                // In the 3D branch, bEnhance, bStab, iAngle and iStabPass are not read. The
                // enhancer is added at zero strength with auto color off, and the only configured
                // effect is the 3D conversion.
                if (b2Dto3D)
                {
                    // The filter-chain job type takes its source, profile, target name and trim
                    // range through separate calls, unlike the simple job's single CreateFileJob
                    // call.
                    HDX4MediaConverter2.CHDX4MediaConverterJob2Impl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();
                    oBatchJob.CreateFileJob(inputfile);
                    oBatchJob.LoadProfile(profilestring);
                    oBatchJob.SetTargetFileName(wholeoutputfile);
                    oBatchJob.SelectPart(start, stop);       
                              
                    // The processor manager creates both the video processor and the filters.
                    // Filters take effect only once AddFilter places them on a processor and that
                    // processor is attached to a stream.
                    HDX4MediaConverter2.HDX4MediaConverterProcessorManager processingManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManager();
                    // Enhance part
                    HDX4MediaConverter2.IHDX4MediaConverterProcessorJob vprocEnhance = null;
                    // One video processor carries the whole filter chain for this job. Filters are
                    // appended to it in the order that AddFilter is called.
                    processingManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.ebpstVideo, out vprocEnhance);

                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrEnhance = null;
                    // Each filter is configured through the same sequence of calls. First the
                    // filter is created, then its settings zones are fetched, then AddZone returns
                    // a settings object, and finally that object is cast to the filter-specific
                    // settings interface.
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoEnhancer, out vfltrEnhance);

                    string sFilterID = null;
                    string sFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType eFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltrEnhance.GetDescription(out sFilterID, out sFilterDescription, out eFilterType);
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones = null;
                    // The settings-zones object for this filter is obtained here; its AddZone call
                    // is what produces the configurable settings object.
                    vfltrEnhance.GetSettingsZones(out vSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull = null;
                    // AddZone is called with both arguments zero. The settings object it returns
                    // is the one that the following cast configures.
                    vSettingsZones.AddZone(0L, 0L, out vSettingsFull);
                    HDX4MediaConverter2.EBEProcessingFilterType outFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vSettingsFull.GetID(out outFilterType);
                    // Casting a COM object to another interface performs a QueryInterface. If the
                    // settings object does not support the enhancer settings interface, the cast
                    // throws InvalidCastException.
                    HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings vEnhanceSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)vSettingsFull;

                    // The enhancer is set to do nothing here: auto color off and strength 0. It
                    // still goes into the chain, ahead of the 3D filter.
                    vEnhanceSettings.SetAutoColorBalance(false);
                    vEnhanceSettings.SetEnhancementStrength(0); 

                    // The enhancer is added first, so it comes before the 3D converter in the
                    // processor's filter order.
                    vprocEnhance.AddFilter(vfltrEnhance);


                    // 3D part
                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltr3DConvert = null;
                    // The 3D filter goes through the same create, zones, AddZone and cast sequence
                    // as the enhancer, and is then configured from the i3D parameters.
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideo3DConvert, out vfltr3DConvert);

                    string s3DFilterID = null;
                    string s3DFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType e3DFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltr3DConvert.GetDescription(out s3DFilterID, out s3DFilterDescription, out e3DFilterType);

                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones v3DSettingsZones = null;
                    vfltr3DConvert.GetSettingsZones(out v3DSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file

                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings v3DSettingsFull = null;
                    v3DSettingsZones.AddZone(0L, 0L, out v3DSettingsFull);

                    HDX4MediaConverter2.EBEProcessingFilterType out3DFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    v3DSettingsFull.GetID(out out3DFilterType);
                    HDX4MediaConverter2.IHDX4MCFVideo3DSettings v3DSettings = (HDX4MediaConverter2.IHDX4MCFVideo3DSettings)v3DSettingsFull;

                    // i3DMode is cast straight to the library's 3D-mode enum. The caller has to
                    // pass an integer that matches one of that enum's values.
                    v3DSettings.Set3DMode((HDX4MediaConverter2.EBEPF3DMode)i3DMode);
                    v3DSettings.SetFlip(b3DFlip);
                    v3DSettings.SetBrightness(i3DBrightness);
                    v3DSettings.SetDepthEffect(i3DDepth);
                    v3DSettings.SetFrameOffset(i3DFrames);

                    // The feature count starts at 64, and any of the three conditions below lowers
                    // it to 0. For example, i3DDepth 12, i3DFrames 2, or b3DNoFlow true each give
                    // 0. Depth 5 with 1 frame and flow enabled keeps 64.
                    v3DSettings.SetFeatureCount(64);
                    if (b3DNoFlow)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }
                    // A frame offset greater than 1 also sets the feature count to 0, whatever
                    // b3DNoFlow says.
                    if (i3DFrames > 1)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }
                    // A depth outside the range -10 to 10 inclusive sets the feature count to 0.
                    // The boundary values -10 and 10 keep 64.
                    if (i3DDepth < -10 || i3DDepth > 10)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }
                    
                    // The 3D converter goes onto the same processor as the enhancer, after it.
                    vprocEnhance.AddFilter(vfltr3DConvert);


                    // Video stream 0, chosen by stream index, is attached to the processor that
                    // carries the filter chain. This is where the filters become part of the job.
                    oBatchJob.AddVideoStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, vprocEnhance);
                    // In this file 3D branch, audio stream 0 is always added with no processor, so
                    // audio is copied through without filters.
                    oBatchJob.AddAudioStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);

                    string strJob; // xml
                    // Get serializes the fully built job to an XML string. Every setting has to be
                    // in place before this call, because later changes to oBatchJob would not
                    // reach the queued XML.
                    oBatchJob.Get(out strJob);
                    // AddJobXML sits outside any try block. An exception it throws reaches the
                    // caller of AddVideoFile instead of going through the error event.
                    oBatchEncoder.AddJobXML(strJob);
                }
                else
                {
                    // Video filter settings for enhancer
                    HDX4MediaConverter2.CHDX4MediaConverterJob2Impl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();
                    // This branch handles enhancement, stabilization and rotation in any
                    // combination. Each option adds or configures a filter on a single video
                    // processor, in the order enhancer, stabilizer, rotator.
                    oBatchJob.CreateFileJob(inputfile);
                    oBatchJob.LoadProfile(profilestring);
                    oBatchJob.SetTargetFileName(wholeoutputfile);
                    oBatchJob.SelectPart(start, stop);

                    // Set the seetings for the filters and add it to the batchjob
                    HDX4MediaConverter2.HDX4MediaConverterProcessorManager processingManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManager();
                    HDX4MediaConverter2.IHDX4MediaConverterProcessorJob vproc = null;
                    processingManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.ebpstVideo, out vproc);

                    // Add video enhancer filter (can't use supertexture)
                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrEnhance = null;
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoEnhancer, out vfltrEnhance);

                    string sFilterID = null;
                    string sFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType eFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltrEnhance.GetDescription(out sFilterID, out sFilterDescription, out eFilterType);
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones = null;
                    vfltrEnhance.GetSettingsZones(out vSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull = null;
                    vSettingsZones.AddZone(0L, 0L, out vSettingsFull);
                    HDX4MediaConverter2.EBEProcessingFilterType outFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vSettingsFull.GetID(out outFilterType);
                    HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings vEnhanceSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)vSettingsFull;


                    // Settings for video enhancement
                    if (bEnhance && iStabPass != 1)
                    {
                        // The enhancer settings are applied only when enhancement is on and this
                        // is not stabilization pass 1. In every other case the enhancer stays in
                        // the chain at strength 0 with auto color off.
                        vEnhanceSettings.SetAutoColorBalance(bAutoColor);
                        vEnhanceSettings.SetEnhancementStrength((uint)iEnhanceLevel);
                    }
                    else
                    {
                        vEnhanceSettings.SetAutoColorBalance(false);
                        vEnhanceSettings.SetEnhancementStrength(0);
                    }
                    // The enhancer is always added in this branch, even when it is neutral. That
                    // keeps it first in the chain ahead of the optional filters.
                    vproc.AddFilter(vfltrEnhance);

                    // Stabilization filter added
                    if (bStab)
                    {
                        // Video stabilization filter:
                        HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrStabilisation = null;
                        // The stabilization filter is added only when bStab is true. It comes
                        // after the enhancer.
                        processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoStabilisation, out vfltrStabilisation);

                        string sFilterID2 = null;
                        string sFilterDescription2 = null;
                        HDX4MediaConverter2.EBEProcessingFilterType eFilterType2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vfltrStabilisation.GetDescription(out sFilterID2, out sFilterDescription2, out eFilterType2);
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones2 = null;
                        vfltrStabilisation.GetSettingsZones(out vSettingsZones2);    // This is GetSettingZones because the two functions have different names in the .idl file
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull2 = null;
                        vSettingsZones2.AddZone(0L, 0L, out vSettingsFull2);
                        HDX4MediaConverter2.EBEProcessingFilterType outFilterType2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vSettingsFull2.GetID(out outFilterType2);
                        HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings vStabSettings = (HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings)vSettingsFull2;

                        // Settings for video stabilization
                        // (1 = first pass only, 2 = second pass only)

                        if (iStabPass == 1)
                        {
                            // Pass 1 turns the second pass off. In that pass, rotation and audio
                            // are also left out further down.
                            vStabSettings.SetSecondPass(false);
                        }
                        // Pass 2 turns the second pass on. For any iStabPass value other than 1 or
                        // 2, SetSecondPass is not called at all.
                        if (iStabPass == 2)
                        {
                            vStabSettings.SetSecondPass(true);
                        }
                        
                        // iStabMode and iStabStrength are cast straight to the library's enums, so
                        // they must be valid values of those enums. iStabFeatureCount is passed
                        // through unchanged.
                        vStabSettings.SetStabMode((HDX4MediaConverter2.EBEPFStabilisationMode)iStabMode);
                        vStabSettings.SetLopassStrength((HDX4MediaConverter2.EBEPFStabilisationStrength)iStabStrength);
                        vStabSettings.SetFeatureCount(iStabFeatureCount);
                        vStabSettings.SetDrawMotion(bStabDrawMotion);
                        vStabSettings.SetResize(bChangeResolution);

                        // The temp path starts at the roaming application data folder. A fixed
                        // vendor folder, the main window's app title and Logs are appended below
                        // it.
                        string sTempMData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        // This reads mainWindow.g_sAppTitle, so it depends on the constructor
                        // having found the MainWindow.
                        sTempMData = sTempMData + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Logs";
                        // A non-null sTempLogPath adds one more subfolder. An empty string is
                        // still appended, leaving a trailing backslash.
                        if (sTempLogPath != null)
                        {
                            sTempMData = sTempMData + "\\" + sTempLogPath;
                        }

                        // The folder is created if it is missing. Any failure during the check or
                        // the create is swallowed, and the path is passed to the filter either
                        // way.
                        DirectoryInfo dirInfo = new DirectoryInfo(sTempMData);
                        try
                        {
                            if (!dirInfo.Exists)
                            {
                                dirInfo.Create();
                            }
                        }
                        catch
                        {

                        }

                        // The stabilizer is given this folder as its working path, whether or not
                        // creating it succeeded.
                        vStabSettings.SetTempPath(sTempMData);

                        // The stabilizer is appended after the enhancer, so it comes second in the
                        // chain.
                        vproc.AddFilter(vfltrStabilisation);
                    }

                    // Rotation is added only for a nonzero angle and only outside stabilization
                    // pass 1. When iStabPass is 1, the chain is just the neutral enhancer and the
                    // stabilizer.
                    if (iAngle != 0 && iStabPass != 1)
                    {
                        // Rotate/Flip filter 
                        HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrFlip = null;
                        processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoRotation, out vfltrFlip);

                        string sFilterID4 = null;
                        string sFilterDescription4 = null;
                        HDX4MediaConverter2.EBEProcessingFilterType eFilterType4 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vfltrFlip.GetDescription(out sFilterID4, out sFilterDescription4, out eFilterType4);
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones4 = null;
                        vfltrFlip.GetSettingsZones(out vSettingsZones4);    // This is GetSettingZones because the two functions have different names in the .idl file
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull4 = null;
                        vSettingsZones4.AddZone(0L, 0L, out vSettingsFull4);
                        HDX4MediaConverter2.EBEProcessingFilterType outFilterType4 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vSettingsFull4.GetID(out outFilterType4);
                        HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings vRotateSettings = (HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings)vSettingsFull4;

                        // Settings for rotate & flip
                        if (iAngle == 90 || iAngle == -270)
                        {
                            // 90 left
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotateLeft, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }
                        // -90 and 270 both rotate right, and 90 and -270 rotate left, so opposite
                        // signs of the same turn point the other way. Any other nonzero angle,
                        // such as 45, still adds the filter but sets no mode, so the filter keeps
                        // its starting settings.
                        if (iAngle == -90 || iAngle == 270)
                        {
                            // 90 right
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotateRight, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }
                        // Both 180 and -180 select the 180-degree mode. All three rotation modes
                        // use the same left-top placing mode.
                        if (iAngle == -180 || iAngle == 180)
                        {
                            // 180 right
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotate180, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }

                        // The rotator is appended last, after the enhancer and the optional
                        // stabilizer.
                        vproc.AddFilter(vfltrFlip);
                    }

                    // Video stream 0, chosen by stream index, is attached to the processor that
                    // carries the whole chain.
                    oBatchJob.AddVideoStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, vproc);
                    // Audio is left out only for stabilization pass 1, so that pass produces a
                    // video-only output.
                    if (iStabPass != 1)
                    {
                        oBatchJob.AddAudioStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);
                    }

                    string strJob; // xml
                    oBatchJob.Get(out strJob);
                    // As in the 3D branch, the job is serialized with Get before it is queued.
                    // AddJobXML is not wrapped in a try block here either.
                    oBatchEncoder.AddJobXML(strJob);
                }


            }
        }

        /// <summary>
        /// Works like AddVideoFile, but the source is a DVD title. It also takes the title's own
        /// start and stop, plus optional audio-language and subpicture indexes. A negative index
        /// leaves that stream out.
        /// </summary>
        public void AddVideoDVD(bool bOverwrite, string inputpath, int title, string outputpath, double start, double stop, int langIndex, int subpicIndex, 
            string filename, string fileextension, string profilestring, double cutstart, double cutstop,
            bool bEnhance, int iEnhanceLevel, bool bAutoColor, int iAngle,
            bool bStab, int iStabMode, int iStabStrength, int iStabFeatureCount, int iStabPass, bool bStabDrawMotion, bool bChangeResolution, string sTempLogPath,
            bool b2Dto3D, int i3DMode, bool b3DFlip, int i3DBrightness, int i3DDepth, int i3DFrames, bool b3DNoFlow)
        {
            // The output name is chosen the same way as for files: plain concatenation onto
            // outputpath, then " 1", " 2" and so on while the name already exists, unless
            // overwriting is allowed.
            string wholeoutputfile = outputpath + filename + "." + fileextension;
            FileInfo fileinfofilename = new FileInfo(wholeoutputfile);
            if (!bOverwrite)
            {
                int newFileExt = 0;
                while (fileinfofilename.Exists)
                {
                    newFileExt++;
                    wholeoutputfile = outputpath + filename + " " + newFileExt.ToString() + "." + fileextension;
                    fileinfofilename = new FileInfo(wholeoutputfile);
                }
            }
            // The default range is the start and stop passed in, not 0 to -1. A valid cut replaces
            // both values.
            double start2 = start;
            double stop2 = stop;
            // As for files, a cut is applied only if cutstop is positive and greater than
            // cutstart. For example, start 0, stop 600 with a cut of 30 to 90 gives 30 to 90.
            if (cutstop > 0 && cutstop - cutstart > 0)
            {
                start2 = cutstart;
                stop2 = cutstop;
            }
            

            // The simple DVD job is used under the same rule as for files: enhancement,
            // stabilization, rotation and 3D must all be off.
            if (bEnhance == false && bStab == false && iAngle == 0 && b2Dto3D == false)
            {
                // Simple dirty 2D to 2D convert without filters
                // Create the Job  
                HDX4MediaConverter2.CHDX4MediaConverterJobImpl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJobImpl();
                // Set the profile to use
                oBatchJob.SetProfile(profilestring);
                // Set the encoder filename and the source file
                oBatchJob.CreateDVDJob(wholeoutputfile, inputpath, title, start2, stop2);
                // Add a video stream
                oBatchJob.AddVideoStream(0, 0);
                // Add an audio stream
                if (langIndex >= 0)
                {
                    // In the simple job, the audio and subpicture streams are added by index only
                    // when the index is 0 or greater. Passing -1 leaves that stream out of the
                    // output.
                    oBatchJob.AddAudioStream(langIndex, 0);
                }
                // Add a subpicutre stream
                if (subpicIndex >= 0)
                {
                    // A subpicture stream is added only for a non-negative index. Leaving it out
                    // means the output carries no subpictures.
                    oBatchJob.AddSubpictureStream(subpicIndex, 0);
                }
                // Add the job to the encoder

                try
                {
                    // Failures are handled as in AddVideoFile: an exception from AddJob goes to
                    // the error handler with code 0.
                    oBatchEncoder.AddJob(oBatchJob);
                }
                catch (Exception e)
                {
                    OnBatchEncoderError(0, e.Message);
                }
            }
            else
            {
                // The DVD 3D branch builds the same neutral-enhancer and 3D chain as the file
                // version, with the same feature-count rules.
                if (b2Dto3D)
                {
                    // Video filter settings for enhancer
                    HDX4MediaConverter2.CHDX4MediaConverterJob2Impl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();
                    // The filter-chain DVD job takes only the path and title here. The output
                    // name, profile and trim range are set by the calls that follow.
                    oBatchJob.CreateDVDJob(inputpath, title);
                    oBatchJob.LoadProfile(profilestring);
                    oBatchJob.SetTargetFileName(wholeoutputfile);
                    oBatchJob.SelectPart(start2, stop2);

                    // Set the seetings for the filters and add it to the batchjob
                    HDX4MediaConverter2.HDX4MediaConverterProcessorManager processingManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManager();
                    // Enhance part
                    HDX4MediaConverter2.IHDX4MediaConverterProcessorJob vprocEnhance = null;
                    processingManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.ebpstVideo, out vprocEnhance);

                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrEnhance = null;
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoEnhancer, out vfltrEnhance);

                    string sFilterID = null;
                    string sFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType eFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltrEnhance.GetDescription(out sFilterID, out sFilterDescription, out eFilterType);
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones = null;
                    vfltrEnhance.GetSettingsZones(out vSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull = null;
                    vSettingsZones.AddZone(0L, 0L, out vSettingsFull);
                    HDX4MediaConverter2.EBEProcessingFilterType outFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vSettingsFull.GetID(out outFilterType);
                    HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings vEnhanceSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)vSettingsFull;

                    vEnhanceSettings.SetAutoColorBalance(false);
                    vEnhanceSettings.SetEnhancementStrength(0);

                    vprocEnhance.AddFilter(vfltrEnhance);


                    // 3D part
                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltr3DConvert = null;
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideo3DConvert, out vfltr3DConvert);

                    string s3DFilterID = null;
                    string s3DFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType e3DFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltr3DConvert.GetDescription(out s3DFilterID, out s3DFilterDescription, out e3DFilterType);

                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones v3DSettingsZones = null;
                    vfltr3DConvert.GetSettingsZones(out v3DSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file

                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings v3DSettingsFull = null;
                    v3DSettingsZones.AddZone(0L, 0L, out v3DSettingsFull);

                    HDX4MediaConverter2.EBEProcessingFilterType out3DFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    v3DSettingsFull.GetID(out out3DFilterType);
                    HDX4MediaConverter2.IHDX4MCFVideo3DSettings v3DSettings = (HDX4MediaConverter2.IHDX4MCFVideo3DSettings)v3DSettingsFull;

                    v3DSettings.Set3DMode((HDX4MediaConverter2.EBEPF3DMode)i3DMode);
                    v3DSettings.SetFlip(b3DFlip);
                    v3DSettings.SetBrightness(i3DBrightness);
                    v3DSettings.SetDepthEffect(i3DDepth);
                    v3DSettings.SetFrameOffset(i3DFrames);


                    v3DSettings.SetFeatureCount(64);
                    if (b3DNoFlow)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }
                    if(i3DFrames > 1)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }
                    if (i3DDepth < -10 || i3DDepth > 10)
                    {
                        v3DSettings.SetFeatureCount(0);
                    }

                    vprocEnhance.AddFilter(vfltr3DConvert);


                    // The video stream is chosen by index, 0, and carries the processor with the
                    // filter chain.
                    oBatchJob.AddVideoStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, vprocEnhance);

                    if (langIndex >= 0)
                    {
                        // In the filter-chain DVD jobs, audio and subpicture streams are chosen by
                        // stream ID, not by index. langIndex and subpicIndex are cast to uint only
                        // after the check that they are not negative.
                        oBatchJob.AddAudioStream((uint)langIndex, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamID, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);
                        
                    }

                    // The subpicture is added only for a non-negative index and has no processor
                    // attached.
                    if (subpicIndex >= 0)
                    {
                        oBatchJob.AddSubpictureStream((uint)subpicIndex, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamID, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);
                    }

                    string strJob; // xml
                    oBatchJob.Get(out strJob);
                    oBatchEncoder.AddJobXML(strJob);
                }
                else
                {               
                    // Video filter settings for enhancer
                    HDX4MediaConverter2.CHDX4MediaConverterJob2Impl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJob2Impl();
                    // This branch mirrors the file branch for enhancement, stabilization and
                    // rotation, but reads from a DVD title.
                    oBatchJob.CreateDVDJob(inputpath, title);
                    oBatchJob.LoadProfile(profilestring);
                    oBatchJob.SetTargetFileName(wholeoutputfile);
                    oBatchJob.SelectPart(start2, stop2);

                    // Set the seetings for the filters and add it to the batchjob
                    HDX4MediaConverter2.HDX4MediaConverterProcessorManager processingManager = new HDX4MediaConverter2.HDX4MediaConverterProcessorManager();
                    HDX4MediaConverter2.IHDX4MediaConverterProcessorJob vproc = null;
                    processingManager.CreateProcessor(HDX4MediaConverter2.EBEProcessingStreamType.ebpstVideo, out vproc);

                    // Add video enhancer filter (can't use supertexture)
                    HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrEnhance = null;
                    processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoEnhancer, out vfltrEnhance);

                    string sFilterID = null;
                    string sFilterDescription = null;
                    HDX4MediaConverter2.EBEProcessingFilterType eFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vfltrEnhance.GetDescription(out sFilterID, out sFilterDescription, out eFilterType);
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones = null;
                    vfltrEnhance.GetSettingsZones(out vSettingsZones);    // This is GetSettingZones because the two functions have different names in the .idl file
                    HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull = null;
                    vSettingsZones.AddZone(0L, 0L, out vSettingsFull);
                    HDX4MediaConverter2.EBEProcessingFilterType outFilterType = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                    vSettingsFull.GetID(out outFilterType);
                    HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings vEnhanceSettings = (HDX4MediaConverter2.IHDX4MCFVideoEnhancerSettings)vSettingsFull;

                    // The enhancer settings set here are then overwritten by the if/else just
                    // below. What counts is the outcome of that if/else.
                    vEnhanceSettings.SetAutoColorBalance(bAutoColor);
                    vEnhanceSettings.SetEnhancementStrength((uint)iEnhanceLevel);

                    // Same rule as for files: the requested enhancement applies only when bEnhance
                    // is true and this is not stabilization pass 1. Otherwise the enhancer is set
                    // to strength 0 with auto color off.
                    if (bEnhance && iStabPass != 1)
                    {
                        vEnhanceSettings.SetAutoColorBalance(bAutoColor);
                        vEnhanceSettings.SetEnhancementStrength((uint)iEnhanceLevel);
                    }
                    else
                    {
                        vEnhanceSettings.SetAutoColorBalance(false);
                        vEnhanceSettings.SetEnhancementStrength(0);
                    }
                    vproc.AddFilter(vfltrEnhance);

                    // Stabilization filter added
                    if (bStab)
                    {
                        // Video stabilization filter:
                        HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrStabilisation = null;
                        processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoStabilisation, out vfltrStabilisation);

                        string sFilterID2 = null;
                        string sFilterDescription2 = null;
                        HDX4MediaConverter2.EBEProcessingFilterType eFilterType2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vfltrStabilisation.GetDescription(out sFilterID2, out sFilterDescription2, out eFilterType2);
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones2 = null;
                        vfltrStabilisation.GetSettingsZones(out vSettingsZones2);    // This is GetSettingZones because the two functions have different names in the .idl file
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull2 = null;
                        vSettingsZones2.AddZone(0L, 0L, out vSettingsFull2);
                        HDX4MediaConverter2.EBEProcessingFilterType outFilterType2 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vSettingsFull2.GetID(out outFilterType2);
                        HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings vStabSettings = (HDX4MediaConverter2.IHDX4MCFVideoStabilisationSettings)vSettingsFull2;

                        // Settings for video stabilization
                        // (1 = first pass only, 2 = second pass only)

                        if (iStabPass == 1)
                        {
                            vStabSettings.SetSecondPass(false);
                        }
                        if (iStabPass == 2)
                        {
                            vStabSettings.SetSecondPass(true);
                        }
                        
                        vStabSettings.SetStabMode((HDX4MediaConverter2.EBEPFStabilisationMode)iStabMode);
                        vStabSettings.SetLopassStrength((HDX4MediaConverter2.EBEPFStabilisationStrength)iStabStrength);
                        vStabSettings.SetFeatureCount(iStabFeatureCount);
                        vStabSettings.SetDrawMotion(bStabDrawMotion);
                        vStabSettings.SetResize(bChangeResolution);

                        string sTempMData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        sTempMData = sTempMData + "\\Ralbevel Media\\" + mainWindow.g_sAppTitle + "\\Logs";
                        if (sTempLogPath != null)
                        {
                            sTempMData = sTempMData + "\\" + sTempLogPath;
                        }
                        DirectoryInfo dirInfo = new DirectoryInfo(sTempMData);
                        try
                        {
                            if (!dirInfo.Exists)
                            {
                                dirInfo.Create();
                            }
                        }
                        catch
                        {

                        }

                        vStabSettings.SetTempPath(sTempMData);

                        vproc.AddFilter(vfltrStabilisation);
                    }

                    // Rotation follows the same angle mapping as in AddVideoFile. It is likewise
                    // skipped for stabilization pass 1.
                    if (iAngle != 0 && iStabPass != 1)
                    {
                        // Rotate/Flip filter 
                        HDX4MediaConverter2.IHDX4MediaConverterFilter vfltrFlip = null;
                        processingManager.CreateFilter(HDX4MediaConverter2.EBEProcessingFilterType.ebpfVideoRotation, out vfltrFlip);

                        string sFilterID4 = null;
                        string sFilterDescription4 = null;
                        HDX4MediaConverter2.EBEProcessingFilterType eFilterType4 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vfltrFlip.GetDescription(out sFilterID4, out sFilterDescription4, out eFilterType4);
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettingsZones vSettingsZones4 = null;
                        vfltrFlip.GetSettingsZones(out vSettingsZones4);    // This is GetSettingZones because the two functions have different names in the .idl file
                        HDX4MediaConverter2.IHDX4MediaConverterFiltersSettings vSettingsFull4 = null;
                        vSettingsZones4.AddZone(0L, 0L, out vSettingsFull4);
                        HDX4MediaConverter2.EBEProcessingFilterType outFilterType4 = HDX4MediaConverter2.EBEProcessingFilterType.ebpfUnknown;

                        vSettingsFull4.GetID(out outFilterType4);
                        HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings vRotateSettings = (HDX4MediaConverter2.IHDX4MCFVideoRotarorSettings)vSettingsFull4;

                        // Settings for rotate & flip
                        if(iAngle == 90 || iAngle == -270)
                        {
                            // 90 left
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotateLeft, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }
                        if(iAngle == -90 || iAngle == 270)
                        {
                            // 90 right
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotateRight, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }
                        if(iAngle == -180 || iAngle == 180)
                        {
                            // 180 right
                            vRotateSettings.SetRotationMode(HDX4MediaConverter2.EBEPFRotationMode.ebpfrmRotate180, HDX4MediaConverter2.EBEPFRotationPlacingMode.ebpfrpmLeftTop);
                        }

                        vproc.AddFilter(vfltrFlip);
                    }

                    // The video stream carries the filter chain that was built above.
                    oBatchJob.AddVideoStream(0, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamIndex, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, vproc);
                    // Stabilization pass 1 leaves out both audio and subpicture, so that pass
                    // outputs video only.
                    if (iStabPass != 1)
                    {
                        // Outside pass 1, each optional stream is added by stream ID only when its
                        // index is not negative.
                        if (langIndex >= 0)
                        {
                            oBatchJob.AddAudioStream((uint)langIndex, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamID, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);
                        }

                        if (subpicIndex >= 0)
                        {
                            oBatchJob.AddSubpictureStream((uint)subpicIndex, HDX4MediaConverter2.EBEStreamIDType.ebsitByStreamID, HDX4MediaConverter2.EBEStreamEditingMode.ebsemEnable, null);
                        }
                    }

                    string strJob; // xml
                    oBatchJob.Get(out strJob);
                    oBatchEncoder.AddJobXML(strJob);
                }
            }
        }

        /// <summary>
        /// Queues an audio-only job. This method always avoids overwriting, because it has no
        /// overwrite flag. Sources ending in .cda are read as CD tracks. An m4r target extension
        /// limits the job to the 0 to 30 range.
        /// </summary>
        public void AddAudioFile(string inputfile, string filename, string outputpath, string fileextension, string profilestring, string metatitle, string metaartist, string metaalbum, string metacomment)
        {
            // The numbered-suffix probing always runs here. For example, with song.mp3 and song
            // 1.mp3 both present, the job writes "song 2.mp3".
            string wholeoutputfile = outputpath + filename + "." + fileextension;
            FileInfo fileinfofilename = new FileInfo(wholeoutputfile);
            int newFileExt = 0;
            while (fileinfofilename.Exists)
            {
                newFileExt++;
                wholeoutputfile = outputpath + filename + " " + newFileExt.ToString() + "." + fileextension;
                fileinfofilename = new FileInfo(wholeoutputfile);
            }
            
            HDX4MediaConverter2.CHDX4MediaConverterJobImpl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJobImpl();
            // Set the profile to use
            oBatchJob.SetProfile(profilestring);

            // FileInfo.Extension includes the leading dot, for example ".cda". Contains matches
            // any extension that has "cda" in it.
            FileInfo checkForAudioCD = new FileInfo(inputfile);
            if (checkForAudioCD.Extension.Contains("cda"))
            {
                // Set the encoder file name and the source file
                string trackNum = inputfile;
                // The track number is cut out of the path between the last "Track" and the last
                // dot. For example, "D:\Track03.cda" becomes "03.cda" and then "03".
                trackNum = trackNum.Remove(0, trackNum.LastIndexOf("Track") + 5);
                trackNum = trackNum.Remove(trackNum.LastIndexOf("."));
                // Convert.ToInt32 with base 10 turns "03" into 3. It throws if what remains is not
                // a decimal number, and that exception is not caught here.
                int iTrackNum = Convert.ToInt32(trackNum, 10);

                // fileextension is the target's extension, not the source's. Any extension
                // containing "m4r" caps the output at the 0 to 30 range.
                if (fileextension.Contains("m4r"))
                {
                    // The track index passed is one less than the number in the name, so Track03
                    // becomes 2. The last two arguments are start 0 and stop 30.
                    oBatchJob.CreateAudioCDJob(wholeoutputfile, inputfile, iTrackNum - 1, 0, 30);
                }
                else
                {
                    // Stop -1 is used for a whole-track job, the same value the file path uses
                    // when there is no limit.
                    oBatchJob.CreateAudioCDJob(wholeoutputfile, inputfile, iTrackNum - 1, 0, -1);
                }
            }
            else if (fileextension.Contains("m4r"))
            {
                // Set the encoder file name and the source file
                oBatchJob.CreateFileJob(wholeoutputfile, inputfile, 0, 30);
            }
            else
            {
                // Set the encoder file name and the source file
                oBatchJob.CreateFileJob(wholeoutputfile, inputfile, 0, -1);
            }
                        
            // Add an audio stream
            oBatchJob.AddAudioStream(0, 0);
            // Add the job to the encoder

            try
            {
                // Only audio stream 0 is added, so any video in the source is dropped. Errors from
                // AddJob go through the error handler.
                oBatchEncoder.AddJob(oBatchJob);
            }
            catch (Exception e)
            {
                OnBatchEncoderError(0, e.Message);
            }
        }        
        /// <summary>
        /// Queues an audio-only job from a DVD title. It always avoids overwriting. It uses the cut
        /// range when that is valid, and limits m4r output to 30 seconds counted from the chosen
        /// start.
        /// </summary>
        public void AddAudioDVD(string inputpath, int title, string outputpath, double start, double stop, int langIndex, int subpicIndex, string filename, string fileextension, string profilestring, double cutstart, double cutstop)
        {
            string wholeoutputfile = outputpath + filename + "." + fileextension;
            FileInfo fileinfofilename = new FileInfo(wholeoutputfile);
            // This probes for a free numbered name, just as AddAudioFile does.
            int newFileExt = 0;
            while (fileinfofilename.Exists)
            {
                newFileExt++;
                wholeoutputfile = outputpath + filename + " " + newFileExt.ToString() + "." + fileextension;
                fileinfofilename = new FileInfo(wholeoutputfile);
            }
            
            HDX4MediaConverter2.CHDX4MediaConverterJobImpl oBatchJob = new HDX4MediaConverter2.CHDX4MediaConverterJobImpl();

            // Set the profile to use

            oBatchJob.SetProfile(profilestring);
            // Set the encoder filename and the source file
            double start2 = start;
            double stop2 = stop;
            // The cut is chosen under the same rule as the video DVD method: positive cutstop
            // strictly greater than cutstart.
            if (cutstop > 0 && cutstop - cutstart > 0)
            {
                start2 = cutstart;
                stop2 = cutstop;
            }

            // For m4r output, the length is capped at 30 rather than forced to 30. For example, 10
            // to 100 becomes 10 to 40, while 10 to 25 stays as it is.
            if (fileextension.Contains("m4r"))
            {
                // A stop of -1 makes stop2 - start2 negative, so an open-ended range is not capped
                // by this check.
                if (stop2 - start2 > 30)
                {
                    stop2 = start2 + 30;
                }
            }

            // The trim range is fixed into the DVD job here. Any cap has to be applied before this
            // call.
            oBatchJob.CreateDVDJob(wholeoutputfile, inputpath, title, start2, stop2);
            // Add an audio stream
            if (langIndex >= 0)
            {
                // Audio is added by index only for a non-negative langIndex. If both indexes are
                // negative, the job has no stream at all.
                oBatchJob.AddAudioStream(langIndex, 0);
            }
            // Add a subpicture stream
            if (subpicIndex >= 0)
            {
                // A subpicture stream can be added to this audio-only job when subpicIndex is not
                // negative.
                oBatchJob.AddSubpictureStream(subpicIndex, 0);
            }

            // Add the job to the encoder

            try
            {
                oBatchEncoder.AddJob(oBatchJob);
            }
            catch (Exception e)
            {
                OnBatchEncoderError(0, e.Message);
            }
        }        
        /// <summary>
        /// Starts encoding every job queued so far. The public flags are cleared first, so they
        /// describe only this run.
        /// </summary>
        public void Run()
        {    
            // The flags are reset before EncRun. Any error or abort during the run sets them again
            // through Abort or OnBatchEncoderError.
            bAbortConvert = false;
            bErrorConvert = false;

            try
            {
                // Whether EncRun blocks until all jobs finish, or returns at once and reports
                // through events, depends on the COM encoder.
                oBatchEncoder.EncRun();
            }
            catch (Exception e)
            {
                // If EncRun throws, the error event is raised with code 0.
                OnBatchEncoderError(0, e.Message);
                // A stop event with code 0 follows the error, so listeners waiting for the run to
                // end are also released on this path.
                OnBatchEncoderStop(0);
            }
        }        
        /// <summary>
        /// Asks the encoder to stop. Any exception from the stop request is swallowed, so calling
        /// Abort never throws.
        /// </summary>
        public void Abort()
        {
            // bAbortConvert is set before EncStop. Any handler that runs while stopping can tell a
            // user abort apart from a normal end.
            bAbortConvert = true;
            try
            {
                // Failures from EncStop are ignored. The abort flag stays set either way.
                oBatchEncoder.EncStop();
            }
            catch
            {

            }           
        }

        
        // Event methods to fire the event

        private void OnBatchEncoderStart()
        {
            // Called for the encoder's start callback. It builds empty start arguments and raises
            // the public event only when there are subscribers.
            MediaConverterStartEventArgs e = new MediaConverterStartEventArgs();
            if (OnMediaConverterStart != null)
            {
                OnMediaConverterStart(this, e);
            }
        }
        /// <summary>
        /// Forwards the encoder's stop callback with its HRESULT code. Run also calls it directly
        /// with 0 when EncRun throws.
        /// </summary>
        private void OnBatchEncoderStop(int hrCode)
        {
            // The HRESULT code is passed on unchanged in the event arguments, so listeners can
            // tell a failing code apart from a successful one.
            MediaConverterStopEventArgs e = new MediaConverterStopEventArgs(hrCode);
            if (OnMediaConverterStop != null)
            {
                OnMediaConverterStop(this, e);
            }
        }        
        /// <summary>
        /// Relays every progress value from the encoder into one arguments object: overall, job and
        /// segment percentages, job number and count, destination sizes, file names, the
        /// source-type integers, and pass index and total.
        /// </summary>
        private void OnBatchEncoderProgress(int lJobsProgress, int lJobProgress, int lSegmentProgress, int lJobNumber,
            int lJobsCount, Int64 llDestFileSize, Int64 llFullDestSize,
            string bstrcDestFileName, string bstrSourceFileName,
            int bIsMediaFile, int bIsDVD, int lPassIndex, int lTotalPassNumber)
        {
            // The values are passed to the event arguments in the same order the encoder supplies
            // them, with no scaling or conversion in between.
            MediaConverterProgressEventArgs e = new MediaConverterProgressEventArgs(
                lJobsProgress, lJobProgress, lSegmentProgress, lJobNumber, lJobsCount, llDestFileSize, llFullDestSize,
                bstrcDestFileName, bstrSourceFileName, bIsMediaFile, bIsDVD, lPassIndex, lTotalPassNumber);
            if (OnMediaConverterProgress != null)
            {
                OnMediaConverterProgress(this, e);
            }
        }
        /// <summary>
        /// Central error path for encoder callbacks and for exceptions caught in the Add and Run
        /// methods. Those callers pass code 0, so a code of 0 here means a .NET exception rather
        /// than an encoder HRESULT.
        /// </summary>
        private void OnBatchEncoderError(int hrCode, string strDescription)
        {
            // The error flag is set before the event is raised, so a subscriber reading
            // bErrorConvert during the event already sees true.
            bErrorConvert = true;
            MediaConverterErrorEventArgs e = new MediaConverterErrorEventArgs(hrCode, strDescription);
            if (OnMediaConverterError != null)
            {
                OnMediaConverterError(this, e);
            }
        }
        
    } 
}
