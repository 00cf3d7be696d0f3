// Stand-in for the AForge.NET video library (not served by the package registry): only what
// QRAndBarcode calls. See README.
using System;
using System.Drawing;

namespace AForge.Video
{
    /// <summary>
    /// A source of video frames.
    /// </summary>
    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    /// <summary>
    /// Carries one frame; the source disposes it once the handlers have returned.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }
}
