// Stand-in for HDX4MediaConverter2, the conversion engine (a COM library that can't be had here).
// A plain stand-in: jobs are described and queued, EncRun reports start, progress for each queued
// job and stop from a worker thread, and EncStop ends a run. It encodes nothing and writes no file.
// MediaConverter and controlMiniPlayer use two families of member names; both are members here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;

namespace HDX4MediaConverter2
{
    public enum EBEProcessingStreamType
    {
        ebpstVideo = 0,
        epstPicture = ebpstVideo,
    }

    public enum EBEProcessingFilterType
    {
        ebpfUnknown = -1,
        ebpfVideoEnhancer = 0,
        ebpfVideo3DConvert = 1,
        ebpfVideoStabilisation = 2,
        ebpfVideoRotation = 3,
        epftPictureEnhancer = ebpfVideoEnhancer,
        epftPictureStabilisator = ebpfVideoStabilisation,
        epftPictureRotator = ebpfVideoRotation,
    }

    public enum EBEStreamIDType
    {
        ebsitByStreamIndex = 0,
        ebsitByStreamID = 1,
        eitIndex = ebsitByStreamIndex,
        eitHandle = ebsitByStreamID,
    }

    public enum EBEStreamEditingMode
    {
        ebsemEnable = 0,
        esemCopyFromInput = ebsemEnable,
    }

    public enum EBEPF3DMode
    {
    }

    public enum EBEPFStabilisationMode
    {
    }

    public enum EBEPFStabilisationStrength
    {
    }

    public enum EBEPFRotationMode
    {
        ebpfrmRotateLeft = 0,
        ebpfrmRotateRight = 1,
        ebpfrmRotate180 = 2,
        eprot90Degree = ebpfrmRotateLeft,
        eprot270Degree = ebpfrmRotateRight,
        eprot180Degree = ebpfrmRotate180,
    }

    public enum EBEPFRotationPlacingMode
    {
        ebpfrpmLeftTop = 0,
        eprotCenterCrop = 1,
    }

    public delegate void OnStartEventHandler();
    public delegate void OnStopEventHandler(int hrCode);
    public delegate void OnProgressEventHandler(int lJobsProgress, int lJobProgress, int lSegmentProgress, int lJobNumber,
        int lJobsCount, long llDestFileSize, long llFullDestSize, string bstrcDestFileName, string bstrSourceFileName,
        int bIsMediaFile, int bIsDVD, int lPassIndex, int lTotalPassNumber);
    public delegate void OnErrorEventHandler(int hrCode, string strDescription);

    public class CHDX4MediaConverterImpl
    {
        public event OnStartEventHandler OnStart;
        public event OnStopEventHandler OnStop;
        public event OnProgressEventHandler OnProgress;
        public event OnErrorEventHandler OnError;

        private readonly List<XElement> listJobs = new List<XElement>();
        private volatile bool bStopRequested;

        public void AddJob(CHDX4MediaConverterJobImpl job)
        {
            lock (listJobs)
                listJobs.Add(new XElement(job.xJob));
        }

        public void AddJobXML(string xml)
        {
            lock (listJobs)
                listJobs.Add(XElement.Parse(xml));
        }

        public void EncRun()
        {
            XElement[] aJobs;
            lock (listJobs)
            {
                aJobs = listJobs.ToArray();
                listJobs.Clear();
            }
            bStopRequested = false;
            new Thread(() => RunJobs(aJobs)) { IsBackground = true }.Start();
        }

        public void EncStop()
        {
            bStopRequested = true;
        }

        private void RunJobs(XElement[] aJobs)
        {
            OnStart?.Invoke();
            for (int iJob = 0; iJob < aJobs.Length && !bStopRequested; iJob++)
            {
                string sTarget = (string)aJobs[iJob].Attribute("Target");
                string sSource = (string)aJobs[iJob].Attribute("Source");
                int bIsDVD = aJobs[iJob].Attribute("Title") != null ? 1 : 0;
                for (int iProgress = 0; iProgress <= 1000 && !bStopRequested; iProgress += 100)
                {
                    int iJobsProgress = (iJob * 1000 + iProgress) / aJobs.Length;
                    OnProgress?.Invoke(iJobsProgress, iProgress, iProgress, iJob, aJobs.Length, 0, 0,
                        sTarget, sSource, 1 - bIsDVD, bIsDVD, 1, 1);
                }
            }
            OnStop?.Invoke(0);
        }
    }

    /// <summary>
    /// The job queued object to object.
    /// </summary>
    public class CHDX4MediaConverterJobImpl
    {
        internal readonly XElement xJob = new XElement("Job");

        public void SetProfile(string profile)
        {
            xJob.SetAttributeValue("Profile", profile);
        }

        public void CreateFileJob(string target, string source, double start, double stop)
        {
            xJob.SetAttributeValue("Target", target);
            xJob.SetAttributeValue("Source", source);
            xJob.SetAttributeValue("Start", start);
            xJob.SetAttributeValue("Stop", stop);
        }

        public void CreateDVDJob(string target, string dvdPath, int title, double start, double stop)
        {
            CreateFileJob(target, dvdPath, start, stop);
            xJob.SetAttributeValue("Title", title);
        }

        public void CreateAudioCDJob(string target, string source, int track, double start, double stop)
        {
            CreateFileJob(target, source, start, stop);
            xJob.SetAttributeValue("Track", track);
        }

        public void AddVideoStream(int index, int mode)
        {
            xJob.Add(new XElement("Video", new XAttribute("Index", index), new XAttribute("Mode", mode)));
        }

        public void AddAudioStream(int index, int mode)
        {
            xJob.Add(new XElement("Audio", new XAttribute("Index", index), new XAttribute("Mode", mode)));
        }

        public void AddSubpictureStream(int index, int mode)
        {
            xJob.Add(new XElement("Subpicture", new XAttribute("Index", index), new XAttribute("Mode", mode)));
        }
    }

    /// <summary>
    /// The job that is described as XML (Get) and queued through AddJobXML or opened by the player.
    /// </summary>
    public class CHDX4MediaConverterJob2Impl
    {
        private readonly XElement xJob = new XElement("Job");

        public void CreateFileJob(string source)
        {
            xJob.SetAttributeValue("Source", source);
        }

        public void CreateDVDJob(string dvdPath, int title)
        {
            xJob.SetAttributeValue("Source", dvdPath);
            xJob.SetAttributeValue("Title", title);
        }

        public void LoadProfile(string profile)
        {
            xJob.SetAttributeValue("Profile", profile);
        }

        public void SetTargetFileName(string target)
        {
            xJob.SetAttributeValue("Target", target);
        }

        public void SelectPart(double start, double stop)
        {
            xJob.SetAttributeValue("Start", start);
            xJob.SetAttributeValue("Stop", stop);
        }

        public void AddVideoStream(uint id, EBEStreamIDType idType, EBEStreamEditingMode mode, IHDX4MediaConverterProcessorJob processor)
        {
            xJob.Add(DescribeStream("Video", id, idType, mode, processor));
        }

        public void AddAudioStream(uint id, EBEStreamIDType idType, EBEStreamEditingMode mode, IHDX4MediaConverterProcessorJob processor)
        {
            xJob.Add(DescribeStream("Audio", id, idType, mode, processor));
        }

        public void AddSubpictureStream(uint id, EBEStreamIDType idType, EBEStreamEditingMode mode, IHDX4MediaConverterProcessorJob processor)
        {
            xJob.Add(DescribeStream("Subpicture", id, idType, mode, processor));
        }

        public void Get(out string jobXml)
        {
            jobXml = xJob.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement DescribeStream(string name, uint id, EBEStreamIDType idType, EBEStreamEditingMode mode, IHDX4MediaConverterProcessorJob processor)
        {
            XElement xStream = new XElement(name, new XAttribute("Id", id), new XAttribute("IdType", idType), new XAttribute("Mode", mode));
            ProcessorJob proc = processor as ProcessorJob;
            if (proc != null)
                xStream.Add(proc.listFilters.Select(f => f.Describe()));
            return xStream;
        }
    }

    [ComImport, Guid("7F0AA41A-A2F5-44E4-B509-217093DF546A"), CoClass(typeof(HDX4MediaConverterProcessorManagerClass))]
    public interface HDX4MediaConverterProcessorManager
    {
        void CreateProcessor(EBEProcessingStreamType streamType, out IHDX4MediaConverterProcessorJob processor);
        void CreateFilter(EBEProcessingFilterType filterType, out IHDX4MediaConverterFilter filter);
    }

    public class HDX4MediaConverterProcessorManagerClass : HDX4MediaConverterProcessorManager
    {
        public void CreateProcessor(EBEProcessingStreamType streamType, out IHDX4MediaConverterProcessorJob processor)
        {
            processor = new ProcessorJob();
        }

        public void CreateFilter(EBEProcessingFilterType filterType, out IHDX4MediaConverterFilter filter)
        {
            filter = new Filter(filterType);
        }
    }

    public interface IHDX4MediaConverterProcessorJob
    {
        void AddFilter(IHDX4MediaConverterFilter filter);
    }

    public interface IHDX4MediaConverterFilter
    {
        void GetDescription(out string id, out string description, out EBEProcessingFilterType filterType);
        void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones zones);
    }

    public interface IHDX4MediaConverterFiltersSettingsZones
    {
        void AddZone(long start, long stop, out IHDX4MediaConverterFiltersSettings settings);
    }

    public interface IHDX4MediaConverterFiltersSettings
    {
        void GetID(out EBEProcessingFilterType filterType);
    }

    public interface IHDX4MCFVideoEnhancerSettings
    {
        void SetAutoColorBalance(bool bAuto);
        void SetEnhancementStrength(uint strength);
    }

    public interface IHDX4MCFVideo3DSettings
    {
        void Set3DMode(EBEPF3DMode mode);
        void SetFlip(bool bFlip);
        void SetBrightness(int brightness);
        void SetDepthEffect(int depth);
        void SetFrameOffset(int frames);
        void SetFeatureCount(int count);
    }

    public interface IHDX4MCFVideoStabilisationSettings
    {
        void SetSecondPass(bool bSecondPass);
        void SetStabMode(EBEPFStabilisationMode mode);
        void SetLopassStrength(EBEPFStabilisationStrength strength);
        void SetFeatureCount(int count);
        void SetDrawMotion(bool bDraw);
        void SetResize(bool bResize);
        void SetTempPath(string path);
        void SetPreview(bool bPreview);
    }

    public interface IHDX4MCFVideoRotarorSettings
    {
        void SetRotationMode(EBEPFRotationMode mode, EBEPFRotationPlacingMode placing);
    }

    internal class ProcessorJob : IHDX4MediaConverterProcessorJob
    {
        internal readonly List<Filter> listFilters = new List<Filter>();

        public void AddFilter(IHDX4MediaConverterFilter filter)
        {
            listFilters.Add((Filter)filter);
        }
    }

    internal class Filter : IHDX4MediaConverterFilter, IHDX4MediaConverterFiltersSettingsZones
    {
        private readonly EBEProcessingFilterType eType;
        private readonly List<ZoneSettings> listZones = new List<ZoneSettings>();

        internal Filter(EBEProcessingFilterType filterType)
        {
            eType = filterType;
        }

        public void GetDescription(out string id, out string description, out EBEProcessingFilterType filterType)
        {
            id = eType.ToString();
            description = eType.ToString();
            filterType = eType;
        }

        public void GetSettingsZones(out IHDX4MediaConverterFiltersSettingsZones zones)
        {
            zones = this;
        }

        public void AddZone(long start, long stop, out IHDX4MediaConverterFiltersSettings settings)
        {
            ZoneSettings zone = new ZoneSettings(eType, start, stop);
            listZones.Add(zone);
            settings = zone;
        }

        internal XElement Describe()
        {
            return new XElement("Filter", new XAttribute("Type", eType), listZones.Select(z => z.xZone));
        }
    }

    /// <summary>
    /// The settings of one zone; it serves every filter's settings interface.
    /// </summary>
    internal class ZoneSettings : IHDX4MediaConverterFiltersSettings, IHDX4MCFVideoEnhancerSettings, IHDX4MCFVideo3DSettings,
        IHDX4MCFVideoStabilisationSettings, IHDX4MCFVideoRotarorSettings
    {
        private readonly EBEProcessingFilterType eType;
        internal readonly XElement xZone;

        internal ZoneSettings(EBEProcessingFilterType filterType, long start, long stop)
        {
            eType = filterType;
            xZone = new XElement("Zone", new XAttribute("Start", start), new XAttribute("Stop", stop));
        }

        public void GetID(out EBEProcessingFilterType filterType) { filterType = eType; }
        public void SetAutoColorBalance(bool bAuto) { xZone.SetAttributeValue("AutoColorBalance", bAuto); }
        public void SetEnhancementStrength(uint strength) { xZone.SetAttributeValue("EnhancementStrength", strength); }
        public void Set3DMode(EBEPF3DMode mode) { xZone.SetAttributeValue("Mode3D", (int)mode); }
        public void SetFlip(bool bFlip) { xZone.SetAttributeValue("Flip", bFlip); }
        public void SetBrightness(int brightness) { xZone.SetAttributeValue("Brightness", brightness); }
        public void SetDepthEffect(int depth) { xZone.SetAttributeValue("DepthEffect", depth); }
        public void SetFrameOffset(int frames) { xZone.SetAttributeValue("FrameOffset", frames); }
        public void SetFeatureCount(int count) { xZone.SetAttributeValue("FeatureCount", count); }
        public void SetSecondPass(bool bSecondPass) { xZone.SetAttributeValue("SecondPass", bSecondPass); }
        public void SetStabMode(EBEPFStabilisationMode mode) { xZone.SetAttributeValue("StabMode", (int)mode); }
        public void SetLopassStrength(EBEPFStabilisationStrength strength) { xZone.SetAttributeValue("LopassStrength", (int)strength); }
        public void SetDrawMotion(bool bDraw) { xZone.SetAttributeValue("DrawMotion", bDraw); }
        public void SetResize(bool bResize) { xZone.SetAttributeValue("Resize", bResize); }
        public void SetTempPath(string path) { xZone.SetAttributeValue("TempPath", path); }
        public void SetPreview(bool bPreview) { xZone.SetAttributeValue("Preview", bPreview); }
        public void SetRotationMode(EBEPFRotationMode mode, EBEPFRotationPlacingMode placing)
        {
            xZone.SetAttributeValue("Rotation", mode);
            xZone.SetAttributeValue("Placing", placing);
        }
    }
}
