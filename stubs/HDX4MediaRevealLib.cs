// Stand-in for HDX4MediaRevealLib, the media analysis engine (a COM library that can't be had here).
// Declarations only: MediaReveal reaches the engine through its licensed class factory
// (CoGetClassObject with IClassFactory2.CreateInstanceLic), which finds no engine here, so no
// implementation is written and the program shows its own "not found" message.
using System.Runtime.InteropServices;

namespace HDX4MediaRevealLib
{
    public enum EMR_OPEN_MODE
    {
        EMR_OPEN_MODE_FILE = 0,
        EMR_OPEN_MODE_FOLDER = 1,
    }

    public enum EMR_OPEN_SPEED
    {
        EMR_OPEN_SPEED_NORMAL = 0,
    }

    public enum EMR_DRM_STATUS
    {
        EMR_DRM_STATUS_UNKNOWN = 0,
        EMR_DRM_STATUS_AAC_AUDIOFILE_WITH_ITUNES_DRM,
        EMR_DRM_STATUS_AAC_AUDIOFILE_WITHOUT_ITUNES_DRM,
        EMR_DRM_STATUS_MS_WMV_WMA_WITH_DRM_V9,
        EMR_DRM_STATUS_MS_WMV_WMA_WITHOUT_DRM_V9,
        EMR_DRM_STATUS_MS_WMV_WMA_WITH_DRM_V10,
        EMR_DRM_STATUS_MS_WMV_WMA_WITHOUT_DRM_V10,
        EMR_DRM_STATUS_ISO_MPEG4_WITH_DIVX_DRM,
        EMR_DRM_STATUS_ISO_MPEG4_WITHOUT_DIVX_DRM,
        EMR_DRM_STATUS_DVD_WITH_DRM,
        EMR_DRM_STATUS_DVD_WITHOUT_DRM,
        EMR_DRM_STATUS_DVD_WITH_DRM_REGION,
    }

    public enum EMR_TAG_NAME
    {
        EMR_TAG_AUTHOR = 0,
        EMR_TAG_TITLE,
        EMR_TAG_ALBUM,
        EMR_TAG_COMMENT,
        EMR_TAG_TRACK,
    }

    public enum EMR_DVD_AUDIO_FORMAT
    {
        EMR_DVD_AUDIO_FORMAT_AC3 = 0,
        EMR_DVD_AUDIO_FORMAT_DTS,
        EMR_DVD_AUDIO_FORMAT_LPCM,
        EMR_DVD_AUDIO_FORMAT_MPEG1,
        EMR_DVD_AUDIO_FORMAT_MPEG1_DRC,
        EMR_DVD_AUDIO_FORMAT_MPEG2,
        EMR_DVD_AUDIO_FORMAT_MPEG2_DRC,
        EMR_DVD_AUDIO_FORMAT_SDDS,
        EMR_DVD_AUDIO_FORMAT_UNKNOWN,
    }

    public struct MR_CHAPTER_DESCRIPTION
    {
        public long llStartTime;
        public long llDuration;
    }

    [ComImport, Guid("3CEEAE0A-9AA0-44B5-A84C-D514B52A5C6F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaReveal
    {
        void Open(string path, EMR_OPEN_MODE mode, EMR_OPEN_SPEED speed);
        void GetDRMStatus(out EMR_DRM_STATUS status);
        void GetDuration(out long duration);
        void GetAverageBitrate(out uint bitrate);
        void GetNumberOfTitles(out uint count);
        void GetTitleStreamsInfo(uint title, out IMediaRevealStreamsInfo streamsInfo);
        void GetCommnet(out IMediaRevealComment comment);
    }

    public interface IMediaRevealStreamsInfo
    {
        void GetVideoStreamInfo(uint index, out IMediaRevealVideoStreamDescription description);
        void GetAudioStreamsInfo(uint index, out IMediaRevealAudioStreamDescription description);
        void GetNumberOfAudioStreams(out uint count);
        void GetNumberOfSubpictureStreams(out uint count);
        void GetSubpictureStreamInfo(uint index, out IMediaRevealSubpictureStreamDescription description);
        void GetNumberOfChapters(out uint count);
        void GetChaptersInfo(uint index, out MR_CHAPTER_DESCRIPTION chapter);
    }

    public interface IMediaRevealVideoStreamDescription
    {
        void GetFarmeSize(out int width, out int height);
        void GetPictureAspectRatio(out uint x, out uint y);
        void GetPixelAspectRatio(out uint x, out uint y);
        void GetFramerate(out double framerate);
        void GetBitrate(out uint bitrate);
        void GetDecoderFourCCName(out string name);
        void GetDecoderFourCCDescription(out string description);
        void GetLength(out long length);
    }

    public interface IMediaRevealAudioStreamDescription
    {
        void GetBitrate(out uint bitrate);
        void GetNumberOfChannels(out uint channels);
        void GetSamplesPerSec(out uint samplesPerSec);
        void GetBitsPerSample(out uint bitsPerSample);
        void GetFormatName(out string name);
        void GetFormatDescription(out string description);
        void GetMSLocateID(out uint locateId);
        void GetAudioFormat(out EMR_DVD_AUDIO_FORMAT format);
        void GetStreamID(out uint id);
    }

    public interface IMediaRevealSubpictureStreamDescription
    {
        void GetMSLocateID(out uint locateId);
        void GetStreamID(out uint id);
    }

    public interface IMediaRevealComment
    {
        void GetCommentsCount(out uint count);
        void GetComment(uint index, out string name, out EMR_TAG_NAME tagName);
        string GetCommentByTagTypeName(EMR_TAG_NAME tagName);
    }

    [ComImport, Guid("9621C074-4933-4BFD-A7B8-3133119379E3")]
    public class CMediaRevealImplClass
    {
    }
}
