using AForge.Controls;
using AForge.Video;
using AForge.Video.DirectShow;
using QRAndBarcode.Extensions;
using QrAndBarCode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ZXing;

namespace QRAndBarcode.ViewModels
{
    #region Using directives.

    /// <summary>
    /// This controls designed for AForge library. (capture devices)
    /// </summary>
    public class AforgeWebCam : ViewModelBase, IDisposable
    {
        #region Private properties

        /// <summary>
        /// Last decoded QR or barcode "Result" object.
        /// </summary>
        private Result _decodedResult;

        /// <summary>
        /// Last image from source.
        /// </summary>
        private Bitmap _frame;

        /// <summary>
        /// Overlay image on frame
        /// </summary>
        private Bitmap _overlayImage;

        /// <summary>
        /// AForge video player component.
        /// </summary>
        private VideoSourcePlayer _videoSourcePlayer;

        /// <summary>
        /// Frame capture rate.
        /// </summary>
        private int _frameRate;

        /// <summary>
        /// Rotate the captured image.
        /// </summary>
        private bool _rotateX;

        /// <summary>
        /// General device object.
        /// </summary>
        public VideoCaptureDevice FinalVideo;

        #endregion Private properties

        #region Private readonly variables

        /// <summary>
        /// List of devices.
        /// </summary>
        private FilterInfoCollection _videoCaptureDevices { get { return new FilterInfoCollection(FilterCategory.VideoInputDevice); } }

        #endregion Private readonly variables

        #region Public Properties

        /// <summary>
        /// Last decoded QR or barcode "Result" object.
        /// </summary>
        public Result DecodedResult { get { return _decodedResult; } set { this._decodedResult = value; } }

        /// <summary>
        /// List of devices.
        /// </summary>
        public List<string> Devices {
            get {
                List<string> devices = new List<string>();

                // The device list is re-enumerated on every access to _videoCaptureDevices, so a
                // device plugged in or removed mid-loop can change Count between reads.
                for (int i = 0; i < _videoCaptureDevices.Count; i++) {
                    devices.Add(_videoCaptureDevices[i].Name);
                }
                return devices;
            }
        }

        /// <summary>
        /// Last image from source.
        /// </summary>
        public Bitmap Frame {
            get { return _frame; }
        }

        /// <summary>
        /// List of resolutions
        /// </summary>
        public List<Size> Resolutions {
            get {
                List<Size> resolution = new List<Size>();

                // With no capture devices this returns an empty list instead of touching
                // FinalVideo, which would still be null.
                if (!_videoCaptureDevices.Count.Equals(0)) {
                    if (FinalVideo == null) {
                        // Opens the first device so its capabilities can be listed before Start
                        // has chosen one.
                        InitCamera(0);
                    }
                    for (int i = 0; i < FinalVideo.VideoCapabilities.Length; i++) {
                        resolution.Add(FinalVideo.VideoCapabilities[i].FrameSize);
                    }
                }
                return resolution;
            }
        }

        /// <summary>
        /// Returns the AForge video player used in this control.
        /// </summary>
        public VideoSourcePlayer VideoSourcePlayer { get { return _videoSourcePlayer; } }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// This controls designed for AForge library. (capture devices)
        /// </summary>
        public AforgeWebCam()
        {
            // Both images come from the "Extensions" assembly's embedded resources; a renamed
            // resource makes the stream null and the constructor throws.
            _overlayImage = new Bitmap((Assembly.Load(@"Extensions")).GetManifestResourceStream(@"QRAndBarcode.Extensions.Images.ViewFinder.png"), true);

            _videoSourcePlayer = new VideoSourcePlayer();
            _videoSourcePlayer.ForeColor = System.Drawing.Color.DimGray;
            _videoSourcePlayer.BorderColor = System.Drawing.SystemColors.WindowFrame;
            _videoSourcePlayer.Dock = DockStyle.Fill;
            _videoSourcePlayer.AutoSizeControl = false;
            _videoSourcePlayer.BackgroundImageLayout = ImageLayout.Stretch;
            _videoSourcePlayer.BackgroundImage = new Bitmap((Assembly.Load(@"Extensions")).GetManifestResourceStream(@"QRAndBarcode.Extensions.Images.Objective.png"), true);

            // Prepares device 0 up front so Resolutions and DisplayPropertyPage have a device
            // before Start is called.
            InitCamera(0);

            // The handler is hooked after the player is fully configured, so it only sees frames
            // from a set-up player.
            _videoSourcePlayer.NewFrame += VideoSourcePlayer_NewFrameHandler;
        }

        #endregion Constructor

        #region Public methods.

        /// <summary>
        /// Start playing.
        /// </summary>
        /// <param name="selectedDeviceIndex">Index of selected device.</param>
        /// <param name="resolutionIndex">Index of the selected resolution</param>
        /// <param name="frameRate">The timeout in milliseconds between decodings. (min:0, max: 15s)</param>
        /// <param name="rotateX">This property determines whether the camera image is rotated 180° (Some USB camera video source is like this)</param>
        public void Start(int selectedDeviceIndex, int resolutionIndex, int frameRate, bool rotateX)
        {
            _rotateX = rotateX;
            _frameRate = frameRate;

            // A new device object is made for every start, so the resolution index must match the
            // capabilities of this device, not of an earlier one.
            InitCamera(selectedDeviceIndex);
            // resolutionIndex must be within VideoCapabilities, or an index exception is thrown
            // before anything starts.
            FinalVideo.VideoResolution = FinalVideo.VideoCapabilities[resolutionIndex];

            // The source is assigned to the player before starting so the player receives the
            // first frames.
            _videoSourcePlayer.VideoSource = FinalVideo;
            FinalVideo.Start();

            _videoSourcePlayer.Start();
        }

        /// <summary>
        /// Stop playing.
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            // The player is stopped first so no frame handler runs while the device shuts down.
            VideoSourcePlayer.Stop();

            // SignalToStop then WaitForStop blocks until the capture thread has ended; Stop
            // afterwards is the forced stop. With no camera there is nothing to stop.
            if (FinalVideo != null) {
                FinalVideo.SignalToStop();
                FinalVideo.WaitForStop();
                FinalVideo.Stop();
            }
            return true;
        }

        /// <summary>
        /// Call the device property window (This is the properties window of the selected device)
        /// </summary>
        internal void DisplayPropertyPage()
        {
            FinalVideo.DisplayPropertyPage(VideoSourcePlayer.Handle);
        }

        #endregion Public methods.

        #region AForge event handler.

        /// <summary>
        /// On a new frame image capture.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="image">The image captured from devices.</param>
        private void VideoSourcePlayer_NewFrameHandler(object sender, ref Bitmap image)
        {
            // A rate of 0 without rotation leaves the frame untouched and skips the overlay work
            // entirely.
            if (!_frameRate.Equals(0) || _rotateX) {
                if (!_frameRate.Equals(0)) {
                    // A clone is kept for decoding because the image passed by ref is replaced by
                    // the overlaid copy below. The clone it replaces is released, under its lock
                    // so that no decoder is cloning it then.
                    var lastFrame = _frame;
                    _frame = ((Bitmap)image.Clone());
                    if (lastFrame != null)
                        lock (lastFrame)
                            lastFrame.Dispose();
                    image = ImageExt.GenerateOverlayBitmap(image, _overlayImage, image.Size, _decodedResult, false, _rotateX);
                } else {
                    // With rate 0 only the rotation is applied; no viewfinder and no decode marker
                    // are drawn.
                    image = ImageExt.GenerateOverlayBitmap(image, null, image.Size, null, false, _rotateX);
                }
                // Pumps the Windows Forms message queue so the UI keeps responding while frames
                // arrive.
                Application.DoEvents();
            }
        }

        #endregion AForge event handler.

        #region Init camera and other stuff.

        /// <summary>
        /// Init the video capture device.
        /// </summary>
        /// <param name="index">The selected indext.</param>
        public void InitCamera(int index)
        {
            // With no devices FinalVideo keeps its previous value, which may be null.
            if (!_videoCaptureDevices.Count.Equals(0)) {
                FinalVideo = new VideoCaptureDevice(_videoCaptureDevices[index].MonikerString);
            }
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the .
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the .
        /// </summary>
        /// <param name="disp"></param>
        private void Dispose(bool disp)
        {
            Stop();
            _overlayImage.Dispose();
            VideoSourcePlayer.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion Init camera and other stuff.
    }

    #endregion Using directives.
}
