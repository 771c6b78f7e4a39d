using Ralbevel;
using System;
namespace VideoMizer2
{
    public delegate void MediaConverterStartEventHandler(object sender, MediaConverterStartEventArgs e);

    /// <summary>
    /// Gets raised on Start
    /// </summary>
    public class MediaConverterStartEventArgs : EventArgs
    {
        /// <summary>
        ///  The event args constructor
        /// </summary>
        public MediaConverterStartEventArgs()
            : base()
        {

        }
    }
    public delegate void MediaConverterStopEventHandler(object sender, MediaConverterStopEventArgs e);

    /// <summary>
    /// Gets raised on Stop
    /// </summary>
    public class MediaConverterStopEventArgs : EventArgs
    {
        /// <summary>
        /// Result code
        /// </summary>
        private int result_code;

        /// <summary>
        ///  The event args constructor
        /// </summary>
        public MediaConverterStopEventArgs(int resultcode)
            : base()
        {
            // Stored as given; this class gives the code no meaning.
            result_code = resultcode;
        }

        /// <summary>
        /// The result code
        /// </summary>
        public int ResultCode
        {
            get
            {
                return result_code;
            }
        }


    }
    public delegate void MediaConverterProgressEventHandler(object sender, MediaConverterProgressEventArgs e);

    /// <summary>
    /// Gets raised on progress
    /// </summary>
    public class MediaConverterProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress values
        /// </summary>
        private int mlJobsProgress;
        private int mlJobProgress;
        private int mlSegmentProgress;
        private int mlJobNumber;
        private int mlJobsCount;
        private long mllDestFileSize;
        private long mllFullDestSize;
        private string mbstrcDestFileName;
        private string mbstrSourceFileName;
        private int mbIsMediaFile;
        private int mbIsDVD;
        private int mlPassIndex;
        private int mlTotalPassNumber;
        /// <summary>
        ///  The event args constructor
        /// </summary>
        public MediaConverterProgressEventArgs(int lJobsProgress, int lJobProgress, int lSegmentProgress, int lJobNumber, int lJobsCount, long llDestFileSize, long llFullDestSize, string bstrcDestFileName, string bstrSourceFileName, int  bIsMediaFile, int bIsDVD, int lPassIndex, int lTotalPassNumber)
            : base()
        {
            // All thirteen arguments are positional and mostly int. Swapped arguments still
            // compile, so the raiser's call must keep this exact order.
            mlJobsProgress = lJobsProgress;
            mlJobProgress = lJobProgress;
            mlSegmentProgress = lSegmentProgress;
            mlJobNumber = lJobNumber;
            mlJobsCount = lJobsCount;
            mllDestFileSize = llDestFileSize;
            mllFullDestSize = llFullDestSize;
            mbstrcDestFileName = bstrcDestFileName;
            mbstrSourceFileName = bstrSourceFileName;
            mbIsMediaFile = bIsMediaFile;
            mbIsDVD = bIsDVD;
            mlPassIndex = lPassIndex;
            mlTotalPassNumber = lTotalPassNumber;

        }
        /// <summary>
        /// Overall progress of all jobs
        /// </summary>
        public int Progress
        {
            // The overall figure across all jobs; per-job and per-segment progress are stored but
            // not exposed.
            get
            {
                return mlJobsProgress;
            }
        }
        /// <summary>
        /// Destination file name
        /// </summary>
        public string OutputFile
        {
            get
            {
                return mbstrcDestFileName;
            }
        }
    }
    public delegate void MediaConverterErrorEventHandler(object sender, MediaConverterErrorEventArgs e);

    /// <summary>
    /// Gets raised on error
    /// </summary>
    public class MediaConverterErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Error code and text
        /// </summary>
        private int error_code;
        private string error_text;
        /// <summary>
        ///  The event args constructor
        /// </summary>
        public MediaConverterErrorEventArgs(int errorcode, string errortext)
            : base()
        {
            error_code = errorcode;
            error_text = errortext;
        }
        /// <summary>
        /// The error code
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return error_code;
            }
        }
        /// <summary>
        /// The error text
        /// </summary>
        public string ErrorText
        {
            get
            {
                return error_text;
            }
            // The same instance reaches every handler, so text set here is what later handlers
            // see.
            set
            {
                error_text = value;
            }
        }

    }
}
