// Stand-in for the AForge.NET DirectShow capture classes: the webcam is a device, so each image
// file in the folder named by AFORGE_CAMERAS is one camera. See README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>
        /// The category of video capture devices.
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string path)
        {
            Name = Path.GetFileName(path);
            MonikerString = path;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>
    /// The cameras of a category: for video input, the image files of the AFORGE_CAMERAS folder,
    /// none when the variable is unset.
    /// </summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        public FilterInfoCollection(Guid category) : base(Find(category))
        {
        }

        private static IList<FilterInfo> Find(Guid category)
        {
            var folder = Environment.GetEnvironmentVariable("AFORGE_CAMERAS");
            if (category != FilterCategory.VideoInputDevice || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new List<FilterInfo>();
            }
            return Directory.GetFiles(folder)
                .Where(file => ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => new FilterInfo(file))
                .ToList();
        }
    }

    public class VideoCapabilities
    {
        public VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; private set; }
    }

    /// <summary>
    /// A camera that shows its image file: once started, its thread sends the file, read afresh,
    /// about ten times a second.
    /// </summary>
    public class VideoCaptureDevice : IVideoSource
    {
        private readonly string _path;
        private Thread _thread;
        private volatile bool _stopping;

        public VideoCaptureDevice(string deviceMoniker)
        {
            _path = deviceMoniker;
            using (var image = ReadFrame())
            {
                VideoCapabilities = new[] { new VideoCapabilities(image.Size) };
            }
        }

        public event NewFrameEventHandler NewFrame;

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
            if (_thread != null && _thread.IsAlive)
            {
                return;
            }
            _stopping = false;
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        public void SignalToStop()
        {
            _stopping = true;
        }

        public void WaitForStop()
        {
            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }
        }

        public void Stop()
        {
            SignalToStop();
            WaitForStop();
        }

        public void DisplayPropertyPage(IntPtr parentWindow)
        {
            var size = VideoCapabilities[0].FrameSize;
            MessageBox.Show(string.Format("{0}{1}{2} x {3}", Path.GetFileName(_path), Environment.NewLine, size.Width, size.Height));
        }

        private Bitmap ReadFrame()
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(_path)))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        private void Run()
        {
            while (!_stopping)
            {
                Bitmap frame = null;
                try
                {
                    frame = ReadFrame();
                }
                catch (Exception e) when (e is IOException || e is ArgumentException)
                {
                    // The file is being replaced; the next tick reads it again.
                }
                if (frame != null)
                {
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    frame.Dispose();
                }
                Thread.Sleep(100);
            }
        }
    }
}
