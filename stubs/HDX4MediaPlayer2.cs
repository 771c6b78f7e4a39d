// Stand-in for HDX4MediaPlayer2, the video player (a renderer, a COM library that can't be had here).
// A plain stand-in: Open keeps the link, duration and position are 0 until set, Play raises start,
// Pause raises pause, and a snapshot reports no picture. It decodes, draws and plays nothing.
namespace HDX4MediaPlayer2
{
    public delegate void OnStartEventHandler();
    public delegate void OnPauseEventHandler();

    public class HDX4MediaPlayer2Impl
    {
        public event OnStartEventHandler OnStart;
        public event OnPauseEventHandler OnPause;

        private string sLink;
        private int hVideoWindow;
        private double dVolume;
        private double dPosition;

        public void SetVideoWindow(int hWnd)
        {
            hVideoWindow = hWnd;
        }

        public void Open(string link)
        {
            sLink = link;
            dPosition = 0;
        }

        public void Close()
        {
            sLink = null;
            dPosition = 0;
        }

        public void Play()
        {
            OnStart?.Invoke();
        }

        public void Pause()
        {
            OnPause?.Invoke();
        }

        public void Stop()
        {
            dPosition = 0;
        }

        public void GetPlayDuration(out double duration)
        {
            duration = 0;
        }

        public void GetPlayPosition(out double position)
        {
            position = dPosition;
        }

        public void SetPlayPosition(double position)
        {
            dPosition = position;
        }

        public void GetSnapshotInfo(out int size, out int samplesX, out int samplesY, out int pitch, out int bytesPerSample, out int colorDepth)
        {
            size = 0;
            samplesX = 0;
            samplesY = 0;
            pitch = 0;
            bytesPerSample = 0;
            colorDepth = 0;
        }

        public void GetSnapshot(int buffer, int width, int height, int stride)
        {
        }

        public void SetWindowSize(int width, int height)
        {
        }

        public void SetVolume(double volume)
        {
            dVolume = volume;
        }

        public void SelectAudioStream(int index)
        {
        }

        public void SelectSubpictureStream(int index)
        {
        }
    }
}
