/*
 * Holds the data of one video file and the settings chosen for it as get/set properties over
 * private fields, with no check on any value and no property derived from another. Of the 52
 * properties, 28 notify and 24 don't, and the split runs through related groups, so one value in a
 * group can refresh a binding while its neighbours can't. A notifying setter raises its event even
 * when the new value equals the old one.
 */
using System;
using System.ComponentModel;

namespace VideoFileListData
{
    /// <summary>
    /// One entry in the video file list and the thumbnail box. Properties that call
    /// OnPropertyChanged refresh WPF bindings when set; the others are plain stored values.
    /// </summary>
    public class VideoFileListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Field-like event raised by OnPropertyChanged; it is null until a listener such as a WPF
        /// binding subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing fields, one for each property below. The constructor sets none, so strings and
        /// the bitmap start null, numbers at 0, flags false and the three DateTime values at
        /// DateTime.MinValue.
        /// </summary>
        private string filename;
        private string filelink;
        private string fileformat;
        private string fileduration;
        private string filebitrate;
        private string filescreensize;
        private string fileframerate;
        private string filechannels;
        private string filesamplerate;
        private string videorate;
        private string audiorate;
        private Int64 lduration;
        private string videocodecname;
        private string videocodecdesc;
        private string audiocodecname;
        private string audiocodecdesc;
        private string displayratio;
        private int drwidth;
        private int drheight;
        private string pixelratio;
        private int prwidth;
        private int prheight;
        private string stabid;
        private bool issingleselect;
        private string filesize;
        private string filedatelastchanged;
        private DateTime createtime;
        private DateTime writetime;
        private DateTime accesstime;
        private string cutstring;
        private double dcutstartposition;
        private double dcutstopposition;
        private bool isselected;
        private bool useoptimize;
        private bool autooptimize;
        private int optimizevalue;
        private bool autocolor;
        private bool hdr;
        private string optimizestring;
        private bool usestabilize;
        private bool autostabilize;
        private int stabilizemode;
        private int stabilizestrength;
        private int featurecount;
        private bool drawmotion;
        private bool bresize;
        private string stabilizestring;
        private bool userotate;
        private int angle;
        private string anglestring;
        private System.Windows.Media.Imaging.BitmapSource bmpsource;
        private string coverlink;

        /// <summary>
        /// Creates an item with every field at its default; callers fill it through the setters
        /// afterwards.
        /// </summary>
        public VideoFileListItem() { }

        /// <summary>
        /// Returns the FileName value, so a list that shows the item as plain text shows the file
        /// name; the result is null until FileName has been set.
        /// </summary>
        public override string ToString()
        {
            return this.filename;
        }

        /// <summary>
        /// Pattern of every notifying setter: store, then raise PropertyChanged with the property's
        /// name as a literal. The literal must match the name exactly, since a binding listens for
        /// that name; renaming the property without it leaves bound views stale.
        /// </summary>
        public string FileName
        {
            get { return filename; }
            set
            {
                filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public string FileLink
        {
            get { return filelink; }
            set
            {
                filelink = value;
                OnPropertyChanged("FileLink");
            }
        }

        public string FileFormat
        {
            get { return fileformat; }
            set
            {
                fileformat = value;
                OnPropertyChanged("FileFormat");
            }
        }

        /// <summary>
        /// A display string; setting it leaves lDuration, the numeric duration further on,
        /// untouched.
        /// </summary>
        public string FileDuration
        {
            get { return fileduration; }
            set
            {
                fileduration = value;
                OnPropertyChanged("FileDuration");
            }
        }

        /// <summary>
        /// FileBitrate, FileScreensize and FileFramerate, like VideoRate and AudioRate further on,
        /// raise no event, so a view bound to them reads them only when the binding itself updates.
        /// </summary>
        public string FileBitrate
        {
            get { return filebitrate; }
            set
            {
                filebitrate = value;
            }
        }

        public string FileScreensize
        {
            get { return filescreensize; }
            set
            {
                filescreensize = value;
            }
        }

        public string FileFramerate
        {
            get { return fileframerate; }
            set
            {
                fileframerate = value;
            }
        }

        public string FileChannels
        {
            get { return filechannels; }
            set
            {
                filechannels = value;
                OnPropertyChanged("FileChannels");
            }
        }

        public string FileSamplerate
        {
            get { return filesamplerate; }
            set
            {
                filesamplerate = value;
                OnPropertyChanged("FileSamplerate");
            }
        }

        public string VideoRate
        {
            get { return videorate; }
            set
            {
                videorate = value;
            }
        }

        public string AudioRate
        {
            get { return audiorate; }
            set
            {
                audiorate = value;
            }
        }

        /// <summary>
        /// Raises no event, so a view bound to lDuration isn't told of changes; any Int64,
        /// including a negative one, is stored as given.
        /// </summary>
        public Int64 lDuration
        {
            get { return lduration; }
            set
            {
                lduration = value;
            }
        }

        public string VideoCodecName
        {
            get { return videocodecname; }
            set
            {
                videocodecname = value;
                OnPropertyChanged("VideoCodecName");
            }
        }

        public string VideoCodecDesc
        {
            get { return videocodecdesc; }
            set
            {
                videocodecdesc = value;
                OnPropertyChanged("VideoCodecDesc");
            }
        }

        public string AudioCodecName
        {
            get { return audiocodecname; }
            set
            {
                audiocodecname = value;
                OnPropertyChanged("AudioCodecName");
            }
        }

        public string AudioCodecDesc
        {
            get { return audiocodecdesc; }
            set
            {
                audiocodecdesc = value;
                OnPropertyChanged("AudioCodecDesc");
            }
        }

        /// <summary>
        /// DisplayRatio is stored apart from DRWidth and DRHeight: setting the string doesn't split
        /// it into the two numbers, and setting the numbers doesn't rebuild it. PixelRatio, PRWidth
        /// and PRHeight further on work the same way.
        /// </summary>
        public string DisplayRatio
        {
            get { return displayratio; }
            set
            {
                displayratio = value;
                OnPropertyChanged("DisplayRatio");
            }
        }

        public int DRWidth
        {
            get { return drwidth; }
            set
            {
                drwidth = value;
                OnPropertyChanged("DRWidth");
            }
        }

        public int DRHeight
        {
            get { return drheight; }
            set
            {
                drheight = value;
                OnPropertyChanged("DRHeight");
            }
        }

        public string PixelRatio
        {
            get { return pixelratio; }
            set
            {
                pixelratio = value;
                OnPropertyChanged("PixelRatio");
            }
        }

        public int PRWidth
        {
            get { return prwidth; }
            set
            {
                prwidth = value;
                OnPropertyChanged("PRWidth");
            }
        }

        public int PRHeight
        {
            get { return prheight; }
            set
            {
                prheight = value;
                OnPropertyChanged("PRHeight");
            }
        }

        public string StabID
        {
            get { return stabid; }
            set
            {
                stabid = value;
                OnPropertyChanged("StabID");
            }
        }

        /// <summary>
        /// Stored without an event and unrelated to IsSelected further on: setting one leaves the
        /// other unchanged, so both can be true at once.
        /// </summary>
        public bool IsSingleSelect
        {
            get { return issingleselect; }
            set
            {
                issingleselect = value;
            }
        }

        /// <summary>
        /// FileSize and FileDateLastChanged are display strings; neither is derived from
        /// CreateTime, WriteTime or AccessTime below, which raise no event.
        /// </summary>
        public string FileSize
        {
            get { return filesize; }
            set
            {
                filesize = value;
                OnPropertyChanged("FileSize");
            }
        }

        public string FileDateLastChanged
        {
            get { return filedatelastchanged; }
            set
            {
                filedatelastchanged = value;
                OnPropertyChanged("FileDateLastChanged");
            }
        }

        public DateTime CreateTime
        {
            get { return createtime; }
            set
            {
                createtime = value;
            }
        }

        public DateTime WriteTime
        {
            get { return writetime; }
            set
            {
                writetime = value;
            }
        }

        public DateTime AccessTime
        {
            get { return accesstime; }
            set
            {
                accesstime = value;
            }
        }

        /// <summary>
        /// CutString notifies, but the two cut positions below don't and aren't read by it; after
        /// moving a position the caller must set CutString too for a bound view to show the new
        /// cut.
        /// </summary>
        public string CutString
        {
            get { return cutstring; }
            set
            {
                cutstring = value;
                OnPropertyChanged("CutString");
            }
        }

        /// <summary>
        /// Any double is stored, with no check that it lies inside the file or below
        /// dCutStopPosition; a start of 30 with a stop of 10 is kept as given.
        /// </summary>
        public double dCutStartPosition
        {
            get { return dcutstartposition; }
            set
            {
                dcutstartposition = value;
            }
        }

        public double dCutStopPosition
        {
            get { return dcutstopposition; }
            set
            {
                dcutstopposition = value;
            }
        }

        /// <summary>
        /// Notifies, so a check box or selection bound to it follows a change made from code.
        /// </summary>
        public bool IsSelected
        {
            get { return isselected; }
            set
            {
                isselected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// UseOptimize, AutoOptimize, OptimizeValue, AutoColor and HDR raise no event, and
        /// OptimizeValue accepts any int with no range check; OptimizeString below notifies but is
        /// never built from them.
        /// </summary>
        public bool UseOptimize
        {
            get { return useoptimize; }
            set
            {
                useoptimize = value;
            }
        }

        public bool AutoOptimize
        {
            get { return autooptimize; }
            set
            {
                autooptimize = value;
            }
        }

        public int OptimizeValue
        {
            get { return optimizevalue; }
            set
            {
                optimizevalue = value;
            }
        }

        public bool AutoColor
        {
            get { return autocolor; }
            set
            {
                autocolor = value;
            }
        }

        public bool HDR
        {
            get { return hdr; }
            set
            {
                hdr = value;
            }
        }

        public string OptimizeString
        {
            get { return optimizestring; }
            set
            {
                optimizestring = value;
                OnPropertyChanged("OptimizeString");
            }
        }

        /// <summary>
        /// In the stabilisation group only bResize and StabilizeString notify; UseStabilize,
        /// AutoStabilize, StabilizeMode, StabilizeStrength, FeatureCount and DrawMotion are stored
        /// silently, and the three ints take any value.
        /// </summary>
        public bool UseStabilize
        {
            get { return usestabilize; }
            set
            {
                usestabilize = value;
            }
        }

        public bool AutoStabilize
        {
            get { return autostabilize; }
            set
            {
                autostabilize = value;
            }
        }

        public int StabilizeMode
        {
            get { return stabilizemode; }
            set
            {
                stabilizemode = value;
            }
        }

        public int StabilizeStrength
        {
            get { return stabilizestrength; }
            set
            {
                stabilizestrength = value;
            }
        }

        public int FeatureCount
        {
            get { return featurecount; }
            set
            {
                featurecount = value;
            }
        }

        public bool DrawMotion
        {
            get { return drawmotion; }
            set
            {
                drawmotion = value;
            }
        }

        /// <summary>
        /// The only stabilisation setting that notifies; its event name keeps the lower-case b so
        /// that it matches the property.
        /// </summary>
        public bool bResize
        {
            get { return bresize; }
            set
            {
                bresize = value;
                OnPropertyChanged("bResize");
            }
        }

        public string StabilizeString
        {
            get { return stabilizestring; }
            set
            {
                stabilizestring = value;
                OnPropertyChanged("StabilizeString");
            }
        }

        /// <summary>
        /// UseRotate raises no event, while Angle and AngleString do; Angle takes any int, 0 or 450
        /// alike, and AngleString is not derived from it.
        /// </summary>
        public bool UseRotate
        {
            get { return userotate; }
            set
            {
                userotate = value;
            }
        }

        public int Angle
        {
            get { return angle; }
            set
            {
                angle = value;
                OnPropertyChanged("Angle");
            }
        }

        public string AngleString
        {
            get { return anglestring; }
            set
            {
                anglestring = value;
                OnPropertyChanged("AngleString");
            }
        }

        /// <summary>
        /// Holds the bitmap by reference and notifies on each set, so a bound image control
        /// switches to the new picture.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource BmpSource
        {
            get { return bmpsource; }
            set
            {
                bmpsource = value;
                OnPropertyChanged("BmpSource");
            }
        }

        /// <summary>
        /// Stored as given, with no check that the link points to an existing file.
        /// </summary>
        public string CoverLink
        {
            get { return coverlink; }
            set
            {
                coverlink = value;
                OnPropertyChanged("CoverLink");
            }
        }

        /// <summary>
        /// Builds a PropertyChangedEventArgs for the given name and raises PropertyChanged with
        /// this item as sender; with no subscriber the null check skips the call, so setting a
        /// property on an unbound item is only a store. Being protected, it lets a derived class
        /// raise events for its own properties.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
