using System.Collections.ObjectModel;

namespace VideoFileListData
{
    /// <summary>
    /// The file list shared by the list view and the thumbnail box.
    /// </summary>
    public class VideoFileList : ObservableCollection<VideoFileListItem> { }
}
