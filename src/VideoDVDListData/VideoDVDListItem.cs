/*
 * Holds the state of one entry in a WPF-bound video or DVD list. This covers file and stream
 * details, DVD title, chapter, language and subpicture choices, metadata and cover image, cut
 * points, codec and aspect-ratio details, and the enhance, optimize, stabilize and rotate
 * settings. Each public property reads and writes exactly one private field, with no validation,
 * range check or conversion. Setters that call OnPropertyChanged pass their own property name, so
 * bound controls refresh at once; the rest change silently. Related values, such as a number and
 * its display text, are stored separately, so callers must set both to keep them consistent.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections;

namespace VideoDVDListData
{
    /// <summary>
    /// One entry in the video or DVD title list. Properties that call OnPropertyChanged refresh WPF
    /// bindings when set; the others are plain stored values that a bound view only picks up when
    /// it reads them again.
    /// </summary>
    public class VideoDVDListItem : INotifyPropertyChanged
    {
        
        /// <summary>
        /// Raised only through OnPropertyChanged. It stays null until a handler, such as a WPF
        /// binding, subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Backs FileName and is also what ToString returns, so it stays null until FileName is
        /// set.
        /// </summary>
        private string filename;
        private string filelink;
        private string fileduration;
        /// <summary>
        /// Backs lDuration, not FileDuration, which uses fileduration. The two are never converted
        /// into each other here.
        /// </summary>
        private Int64 lfileduration;
        private string bitrate;
        private string screensize;
        private string framerate;
        private string videorate;
        private string audiorate;
        /// <summary>
        /// Backs TitleNode; it holds plain text and is not parsed or checked here.
        /// </summary>
        private string node;
        private bool isselected;
        private bool isconverted;
        private string title;
        private string artist;
        private string album;
        private string comment;
        private string coverlink;
        /// <summary>
        /// Backs dCutStartPosition; together with cutStopPosition it starts at 0.0 until a caller
        /// sets it.
        /// </summary>
        private double cutStartPosition;
        private double cutStopPosition;
        /// <summary>
        /// The four lists start empty rather than null, so callers can add to them straight away.
        /// </summary>
        private ArrayList colLanguages = new ArrayList();
        /// <summary>
        /// Nothing here ties an index in colLanguages to the same index in colLanguageIDs. Callers
        /// that fill one list must fill the other in the same order if they read them as pairs.
        /// </summary>
        private ArrayList colLanguageIDs = new ArrayList();
        private ArrayList colSubpictures = new ArrayList();
        private ArrayList colSubpictureIDs = new ArrayList();
        /// <summary>
        /// Selection indexes, title, chapter and time values all start at 0 until a caller sets
        /// them.
        /// </summary>
        private int sellangindex;
        /// <summary>
        /// Used by iSelectedSubpicture with no range check against colSubpictures, so an index past
        /// the end of that list is stored as given.
        /// </summary>
        private int selsubpindex;
        private int ititle;
        private int inumberofchapters;
        private int ichapter;
        private Int64 lstarttime;
        private Int64 lduration;
        /// <summary>
        /// Not initialised, so it holds the Visibility enum's zero value, Visible, until the
        /// Visibility property is set.
        /// </summary>
        private System.Windows.Visibility visiblestate;
        /// <summary>
        /// Backs CutString. It starts null and is never built from the two cut positions.
        /// </summary>
        private string scut;

        /// <summary>
        /// The single-enhance fields start at false and 0, and only singleenhancevalue's property
        /// notifies when changed.
        /// </summary>
        private bool issingleselect;
        private int singleenhancevalue;
        private bool autocolorsingle;
        /// <summary>
        /// Enhancement, stabilize and rotate switches default to off, and their numeric settings to
        /// 0.
        /// </summary>
        private bool hdrsingle = false;
        private bool buseoptimize = false;
        private bool bautooptimize;
        private int ioptimizevalue = 0;
        private bool bautocolor;
        private bool bhdr = false;
        /// <summary>
        /// Starts null, so a control bound to OptimizeString shows nothing until a caller assigns a
        /// summary.
        /// </summary>
        private string soptimize;
        private bool busestabilize = false;
        private bool bautostabilize;
        /// <summary>
        /// No initialiser, so the stabilize mode starts at 0 like the other unset ints.
        /// </summary>
        private int istabilizemode;
        private int istabilizestrength = 0;
        private int ifeaturecount = 0;
        private bool bdrawmotion = false;
        private string sstabilize;
        private bool buserotate = false;
        private int angle = 0;
        private string sangle;

        /// <summary>
        /// Null until BmpSource is set, so an Image bound to it shows nothing until a caller
        /// supplies a bitmap.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource bmpsource;

        private string videocodecname;
        private string audiocodecname;
        private string videocodecdesc;
        private string audiocodecdesc;
        private string displayratio;
        /// <summary>
        /// The display-ratio numbers start at 0 and are independent of the displayratio text.
        /// </summary>
        private int drwidth;
        private int drheight;
        private string pixelratio;
        private int prwidth;
        private int prheight;
        private bool bresize;
        private string stabid;
        private bool bstabpreview;

        /// <summary>
        /// Leaves every field at its initialiser or default. No notification fires during
        /// construction, because no setter runs.
        /// </summary>
        public VideoDVDListItem() { }

        /// <summary>
        /// Returns the FileName text, or null before FileName is set. Any text-based display of the
        /// item without a template shows this value.
        /// </summary>
        public override string ToString()
        {
            return this.filename;
        }

        public System.Windows.Visibility Visibility
        {
            get { return visiblestate; }
            // The setter has no equality check, so assigning the current value again still raises
            // PropertyChanged. The same holds for every notifying setter below.
            set
            {
                visiblestate = value;
                OnPropertyChanged("Visibility");
            }
        }

        public string FileName
        {
            get { return filename; }
            // Notifies under "FileName", so a list cell bound to this property refreshes when the
            // name is replaced.
            set
            {
                filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public string FileLink
        {
            get { return filelink; }
            // Stores the link text as given; nothing here checks that it points to an existing
            // file.
            set
            {
                filelink = value;
                OnPropertyChanged("FileLink");
            }
        }

        public string FileDuration
        {
            get { return fileduration; }
            // FileDuration is display text; the numeric counterpart lives in lDuration and must be
            // set separately.
            set
            {
                fileduration = value;
                OnPropertyChanged("FileDuration");
            }
        }

        /// <summary>
        /// FileBitrate, VideoRate, AudioRate, lDuration, FileScreensize and FileFramerate raise no
        /// change notification, so set them before the item is bound or refresh the view
        /// afterwards.
        /// </summary>
        public string FileBitrate
        {
            get { return bitrate; }
            // Assigns only and raises no event, so a bound column keeps its old text until the
            // view re-reads the item.
            set
            {
                bitrate = value;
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
        /// Numeric duration, stored in lfileduration. FileDuration holds separate text, and nothing
        /// here keeps the two in step.
        /// </summary>
        public Int64 lDuration
        {
            get { return lfileduration; }
            // Silent setter: a change here reaches no binding, unlike lStartTime, which notifies.
            set
            {
                lfileduration = value;
            }
        }
        public string FileScreensize
        {
            get { return screensize; }
            set
            {
                screensize = value;
            }
        }

        public string FileFramerate
        {
            get { return framerate; }
            set
            {
                framerate = value;
            }
        }

        /// <summary>
        /// The cut points are plain doubles with no check that start comes before stop. CutString
        /// is separate bound text and is not derived from them.
        /// </summary>
        public double dCutStartPosition
        {
            get { return cutStartPosition; }
            // Stores any double, including negatives or values larger than dCutStopPosition,
            // because nothing is checked.
            set
            {
                cutStartPosition = value;
            }
        }
        public double dCutStopPosition
        {
            get { return cutStopPosition; }
            set
            {
                cutStopPosition = value;
            }
        }

        public string TitleNode
        {
            get { return node; }
            set
            {
                node = value;
                OnPropertyChanged("TitleNode");
            }
        }

        public int iTitle
        {
            get { return ititle; }
            // Any int is accepted; there is no check against the number of titles a disc actually
            // has.
            set
            {
                ititle = value;
                OnPropertyChanged("iTitle");
            }
        }

        public int iNumberOfChapters
        {
            get { return inumberofchapters; }
            set
            {
                inumberofchapters = value;
                OnPropertyChanged("iNumberOfChapters");
            }
        }

        public int iChapter
        {
            get { return ichapter; }
            // iChapter is not checked against iNumberOfChapters. For example, setting iChapter to
            // 12 while iNumberOfChapters is 5 stores 12 unchanged.
            set
            {
                ichapter = value;
                OnPropertyChanged("iChapter");
            }
        }

        public int iSelectedLanguage
        {
            get { return sellangindex; }
            // The index is not compared with ColLanguages.Count. A value of 0 on an empty list, or
            // a negative value, is stored as given.
            set
            {
                sellangindex = value;
                OnPropertyChanged("iSelectedLanguage");
            }
        }

        public int iSelectedSubpicture
        {
            get { return selsubpindex; }
            set
            {
                selsubpindex = value;
                OnPropertyChanged("iSelectedSubpicture");
            }
        }

        public Int64 lStartTime
        {
            get { return lstarttime; }
            // Notifies, unlike the silent lDuration, so views bound to the start time update but
            // those bound to the duration do not.
            set
            {
                lstarttime = value;
                OnPropertyChanged("lStartTime");
            }
        }

        public bool IsSelected
        {
            get { return isselected; }
            // Notifies, so a check box or selection bound two-way to IsSelected stays in step with
            // code that sets it.
            set
            {
                isselected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Raises no notification, so a bound view won't see this flag change.
        /// </summary>
        public bool IsConverted
        {
            get { return isconverted; }
            // Plain flag: code that reads it sees the new value at once, but a bound view does not
            // refresh.
            set
            {
                isconverted = value;
            }
        }

        public string MetaTitle
        {
            get { return title; }
            // The four metadata setters each notify under their own name. They only store text and
            // do not write any tag into the file.
            set
            {
                title = value;
                OnPropertyChanged("MetaTitle");
            }
        }
        public string MetaArtist
        {
            get { return artist; }
            set
            {
                artist = value;
                OnPropertyChanged("MetaArtist");
            }
        }
        public string MetaAlbum
        {
            get { return album; }
            set
            {
                album = value;
                OnPropertyChanged("MetaAlbum");
            }
        }

        public string MetaComment
        {
            get { return comment; }
            set
            {
                comment = value;
                OnPropertyChanged("MetaComment");
            }
        }

        public string CoverLink
        {
            get { return coverlink; }
            // Stores the link text only; setting it neither loads nor replaces BmpSource, which is
            // set on its own.
            set
            {
                coverlink = value;
                OnPropertyChanged("CoverLink");
            }
        }

        public System.Windows.Media.Imaging.BitmapSource BmpSource
        {
            get { return bmpsource; }
            // Keeps the reference as given, without freezing or copying it. WPF lets a
            // BitmapSource that is not frozen be used only on the thread that created it.
            set
            {
                bmpsource = value;
                OnPropertyChanged("BmpSource");
            }
        }

        /// <summary>
        /// These setters replace the whole list without a notification. A view bound to the old
        /// list keeps showing it.
        /// </summary>
        public ArrayList ColLanguages
        {
            // Returns the live list, so callers that add or remove entries change this item's data
            // directly, with no notification.
            get { return colLanguages; }
            set
            {
                colLanguages = value;
            }
        }
        public ArrayList ColSubpictures
        {
            get { return colSubpictures; }
            set 
            { 
                // Accepts null. Afterwards ColSubpictures returns null, and the empty-list start
                // no longer holds.
                colSubpictures = value;
            }
        }
        public ArrayList ColLanguageIDs
        {
            get { return colLanguageIDs; }
            set
            {
                colLanguageIDs = value;
            }
        }
        public ArrayList ColSubpictureIDs
        {
            get { return colSubpictureIDs; }
            set
            {
                colSubpictureIDs = value;
            }
        }

        public string VideoCodecName
        {
            get { return videocodecname; }
            // The codec name and description are stored separately, and setting one does not fill
            // in the other.
            set
            {
                videocodecname = value;
                OnPropertyChanged("VideoCodecName");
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

        public string VideoCodecDesc
        {
            get { return videocodecdesc; }
            set
            {
                videocodecdesc = value;
                OnPropertyChanged("VideoCodecDesc");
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
        /// The ratio text and its width and height numbers are set independently, and nothing here
        /// keeps them consistent. The same holds for PixelRatio, PRWidth and PRHeight.
        /// </summary>
        public string DisplayRatio
        {
            get { return displayratio; }
            // Notifies under "DisplayRatio". Setting DRWidth or DRHeight leaves this text as it
            // was.
            set
            {
                displayratio = value;
                OnPropertyChanged("DisplayRatio");
            }
        }

        public int DRWidth
        {
            get { return drwidth; }
            // Any int, including 0 or negatives, is stored. Nothing here divides by these values.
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
            // PixelRatio text, like DisplayRatio, is independent of PRWidth and PRHeight.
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
            // Stores the identifier text as given; nothing here checks its format or uniqueness.
            set
            {
                stabid = value;
                OnPropertyChanged("StabID");
            }
        }

        public bool bResize
        {
            get { return bresize; }
            // Notifies, so a control bound to the resize flag refreshes when it changes.
            set
            {
                bresize = value;
                OnPropertyChanged("bResize");
            }
        }

        public bool bStabPreview
        {
            get { return bstabpreview; }
            // Notifies under "bStabPreview", matching the property name exactly as bindings
            // require.
            set
            {
                bstabpreview = value;
                OnPropertyChanged("bStabPreview");
            }
        }

        public string CutString
        {
            get { return scut; }
            // Bound summary of the cut. Callers must reassign it after changing dCutStartPosition
            // or dCutStopPosition for the view to match.
            set
            {
                scut = value;
                OnPropertyChanged("CutString");
            }
        }

        /// <summary>
        /// Of the single-enhance settings, only SingleEnhanceValue raises a notification.
        /// </summary>
        public bool IsSingleSelect
        {
            get { return issingleselect; }
            set
            {
                issingleselect = value;
            }
        }
        public int SingleEnhanceValue
        {
            get { return singleenhancevalue; }
            // Notifies under "SingleEnhanceValue". There is no range clamp, so any int is kept.
            set 
            { 
                singleenhancevalue = value;
                OnPropertyChanged("SingleEnhanceValue");
            }
        }
        public bool AutoColorSingle
        {
            get { return autocolorsingle; }
            set
            {
                autocolorsingle = value;
            }
        }
        public bool HDRSingle
        {
            get { return hdrsingle; }
            set
            {
                hdrsingle = value;
            }
        }

        /// <summary>
        /// The optimize switches and value raise no notification; only OptimizeString does. A bound
        /// summary therefore changes only when OptimizeString is set again.
        /// </summary>
        public bool UseOptimize
        {
            get { return buseoptimize; }
            // Silent setter: turning optimize on or off does not change OptimizeString.
            set
            {
                buseoptimize = value;
            }
        }
        public bool AutoOptimize
        {
            get { return bautooptimize; }
            set
            {
                bautooptimize = value;
            }
        }
        public int OptimizeValue
        {
            get { return ioptimizevalue; }
            // No range clamp. For example, 250 or -5 is stored unchanged, and a bound slider only
            // reflects it if the view re-reads the item.
            set 
            { 
                ioptimizevalue = value;
            }
        }
        public bool AutoColor
        {
            get { return bautocolor; }
            set 
            { 
                bautocolor = value;
            }
        }
        public bool HDR
        {
            get { return bhdr; }
            set 
            { 
                bhdr = value;
            }
        }
        public string OptimizeString
        {
            get { return soptimize; }
            // This is the only optimize property that notifies, so callers update it last, after
            // the switches and value, to refresh a bound summary.
            set
            {
                soptimize = value;
                OnPropertyChanged("OptimizeString");
            }
        }

        /// <summary>
        /// As with optimize, only StabilizeString notifies. Mode, strength, feature count and
        /// motion drawing are read when needed and never pushed to bindings.
        /// </summary>
        public bool UseStabilize
        {
            get { return busestabilize; }
            set
            {
                busestabilize = value;
            }
        }
        public bool AutoStabilize
        {
            get { return bautostabilize; }
            set
            {
                bautostabilize = value;
            }
        }
        public int StabilizeMode
        {
            get { return istabilizemode; }
            // Any int is accepted as a mode; nothing here checks that it matches a known mode.
            set
            {
                istabilizemode = value;
            }
        }
        public int StabilizeStrength
        {
            get { return istabilizestrength; }
            set
            {
                istabilizestrength = value;
            }
        }
        public int FeatureCount
        {
            get { return ifeaturecount; }
            // Starts at 0 and accepts any int, including negatives.
            set
            {
                ifeaturecount = value;
            }
        }
        public bool DrawMotion
        {
            get { return bdrawmotion; }
            set
            {
                bdrawmotion = value;
            }
        }
        public string StabilizeString
        {
            get { return sstabilize; }
            // The only notifying stabilize property; it holds text and is not built from the mode
            // or strength.
            set
            {
                sstabilize = value;
                OnPropertyChanged("StabilizeString");
            }
        }

        public bool UseRotate
        {
            get { return buserotate; }
            // Silent setter; a rotate switch bound to it does not refresh when code changes it.
            set
            {
                buserotate = value;
            }
        }
        /// <summary>
        /// Angle and AngleString both notify but are independent, so setting Angle does not update
        /// the text.
        /// </summary>
        public int Angle
        {
            get { return angle; }
            set
            {
                // The angle is not normalised. For example, 450 stays 450 and is not reduced to
                // 90, and AngleString keeps its old text.
                angle = value;
                OnPropertyChanged("Angle");
            }
        }
        public string AngleString
        {
            get { return sangle; }
            set
            {
                sangle = value;
                OnPropertyChanged("AngleString");
            }
        }

        /// <summary>
        /// The name passed in must match the property name exactly, or WPF bindings ignore the
        /// change. The null check is needed because the event is null while nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            // The event is read once for the test and again for the call, so a handler removed
            // between the two reads is still invoked.
            if (PropertyChanged != null)
            {
                // Passes this item as the sender, so a shared handler can tell which list entry
                // changed.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


    }
}
