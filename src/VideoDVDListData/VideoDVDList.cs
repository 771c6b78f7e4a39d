/*
 * An observable list of VideoDVDListItem objects that notifies bindings of changes.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace VideoDVDListData
{
    public class VideoDVDList : ObservableCollection<VideoDVDListItem> { }
}
