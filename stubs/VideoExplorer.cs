// Stand-in for VideoExplorer, the video frame grabber (a decoder that can't be had here).
// A plain stand-in: it makes no picture, so the callers show the no-preview image.
using System.Windows.Media.Imaging;

namespace VideoExplorer
{
    public class VideoThumbnail
    {
        public void GetThumbnailBitmap(string file, int title, double position, out BitmapSource bmp)
        {
            bmp = null;
        }
    }
}
