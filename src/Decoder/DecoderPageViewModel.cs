/*
 * Drives a webcam barcode scanner: it places the camera's video player in the dock's Windows Forms
 * host, grabs frames on a timer, decodes them with a ZXing reader on worker threads and acts on
 * each hit. Two timers take turns: the decoder timer fires Decode, which stops it and restarts it
 * after a miss, while a hit goes to ResultHandler, which starts the delay timer, whose Delay
 * handler restarts the decoder timer. The volatile _playing flag, set by Play and cleared by Stop,
 * gates each restart. Option properties start from Settings and write each change back to it.
 */
using QRAndBarcode;
using QRAndBarcode.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZXing;
using System.Timers;
using QRAndBarcode.Extensions;
using System.Threading;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Windows.Media;

namespace QrAndBarCode.Decoder
{
    /// <summary>
    /// Settings must be loaded before this is constructed, since the field initializers copy their
    /// start values from it.
    /// </summary>
    public class DecoderPageViewModel : ViewModelBase, IDisposable
    {
        #region Definitions

        //Camera
        private AforgeWebCam _cameraControl;
        
        //Threads
        private Thread _decoderThread;
        /// <summary>
        /// Paces frame grabs; Play sets its interval from the frame rate, and Decode stops it on
        /// each tick so only one frame is decoded at a time.
        /// </summary>
        private System.Timers.Timer _decoderTimer;
        /// <summary>
        /// Fires once after each successful read; Delay stops it and restarts the decoder timer.
        /// </summary>
        private System.Timers.Timer _delayTimer;
        /// <summary>
        /// Set by Play and cleared by Stop; the decode threads restart the timers only while set.
        /// </summary>
        private volatile bool _playing;


        /// <summary>
        /// Starts hidden while _settingsVisibility defaults to Visible, so the settings show until
        /// Play swaps the two.
        /// </summary>
        private Visibility _cameraVisibility = Visibility.Hidden;
        private DockPanel _dock;
        /// <summary>
        /// Pause after a read, in milliseconds; Play reads it when it sets the delay timer, so a
        /// change applies from the next Play.
        /// </summary>
        private int _delayTime = Settings.DecoderDelay;

        //Settings
        private string _endOfLineCharacter = Settings.DecoderEndOfLineCharacter;
        /// <summary>
        /// Typing the text is the only action that uses an end-of-line key.
        /// </summary>
        private bool _endOfLineCharactersEnabled = Settings.DecoderSelectedActionIndex.Equals((int)DecoderActions.SendTextToActiveWindow);

        //Main Window
        private Window _mainWindow;
        /// <summary>
        /// Frames per second to decode; with 0, Play starts the camera but never the decoder timer,
        /// so nothing is read.
        /// </summary>
        private int _frameRate = Settings.DecoderFrameRate;

        /// <summary>
        /// Like _tryHarder, copied into the reader's options at the start of each decode pass, so a
        /// change applies from the next frame.
        /// </summary>
        private bool _onlyBarCode = Settings.DecoderOnlyBarcode;

        /// <summary>
        /// Passed to the camera only when Play starts it.
        /// </summary>
        private bool _rotateX = Settings.DecoderRotateX;

        //Reader
        private IBarcodeReader _reader;
        private int _selectedActionIndex = Settings.DecoderSelectedActionIndex;
        private int _selectedDeviceIndex;
        private int _selectedResolutionIndex;
        private Visibility _settingsVisibility;
        private bool _topMost = Settings.DecoderTopMost;
        private bool _tryHarder = Settings.DecoderTryHarder;

        #endregion

        #region Constructor

        public DecoderPageViewModel(Window win, DockPanel dock)
        {
            _cameraControl = new AforgeWebCam();
            System.Windows.Forms.Application.EnableVisualStyles();

            // The dock's first child must be a WindowsFormsHost; the last step of the constructor
            // puts the camera's video player into it.
            _dock = dock;
            _mainWindow = win;

            _reader = new BarcodeReader();

            _mainWindow.Topmost = _topMost;

            _decoderTimer = new System.Timers.Timer();
            _delayTimer = new System.Timers.Timer();            

            // These timers have no synchronizing object, so Elapsed, and with it Decode and Delay,
            // runs on thread-pool threads rather than the UI thread.
            _cameraControl.VideoSourcePlayer.MouseClick += new System.Windows.Forms.MouseEventHandler(CameraControl_MouseClick);
            _decoderTimer.Elapsed += new ElapsedEventHandler(Decode);
            _delayTimer.Elapsed += new ElapsedEventHandler(Delay);

            (_dock.Children[0] as System.Windows.Forms.Integration.WindowsFormsHost).Child = _cameraControl.VideoSourcePlayer;
        }

        #endregion

        #region Properties

        public List<string> Actions
        {
            get
            {
                // Puts a space before each capital not preceded by an underscore, so
                // "CopyTextToClipboard" becomes " Copy Text To Clipboard" with a leading space. A
                // list index matches the action's enum value only while the values run from 0
                // without gaps.
                return Enum.GetNames(typeof(DecoderActions)).Select(x => Regex.Replace(x, @"(?<!_)([A-Z])", @" $1")).ToList();
            }
        }

        public Visibility CameraVisibility
        {
            get
            {
                return _cameraVisibility;
            }

            set
            {
                _cameraVisibility = value;
                RaisePropertyChanged("CameraVisibility");
            }
        }

        public object DecoderTimerEventProcessor { get; private set; }

        public int DelayTime
        {
            get
            {
                return _delayTime;
            }

            set
            {
                _delayTime = value;
                // Only Settings and the field change here; the running delay timer keeps its
                // interval until the next Play.
                Settings.DecoderDelay = value;
                RaisePropertyChanged("DelayTime");
            }
        }

        public List<string> Devices
        {
            get
            {
                return _cameraControl.Devices;
            }
        }

        public string EndOfLineCharacter
        {
            get
            {
                return _endOfLineCharacter;
            }

            set
            {
                _endOfLineCharacter = value;
                Settings.DecoderEndOfLineCharacter = value;
                RaisePropertyChanged("EndOfLineCharacter");
            }
        }

        public List<string> EndOfLineCharacters
        {
            get
            {
                return Enum.GetNames(typeof(EndOfLineCharacters)).ToList();
            }
        }

        public bool EndOfLineCharactersEnabled
        {
            get
            {
                return _endOfLineCharactersEnabled;
            }

            set
            {
                _endOfLineCharactersEnabled = value;
                RaisePropertyChanged("EndOfLineCharactersEnabled");
            }
        }

        public int FrameRate
        {
            get
            {
                return _frameRate;
            }

            set
            {
                _frameRate = value;
                Settings.DecoderFrameRate = value;
                RaisePropertyChanged("FrameRate");
            }
        }

        public bool OnlyBarCode
        {
            get
            {
                return _onlyBarCode;
            }

            set
            {
                _onlyBarCode = value;
                
                Settings.DecoderOnlyBarcode = value;

                RaisePropertyChanged("OnlyBarCode");
            }
        }

        public bool RotateX
        {
            get
            {
                return _rotateX;
            }

            set
            {
                _rotateX = value;
                Settings.DecoderRotateX = value;
                RaisePropertyChanged("RotateX");
            }
        }

        public List<System.Drawing.Size> Resolutions
        {
            get
            {
                return _cameraControl.Resolutions;
            }
        }

        public int SelectedActionIndex
        {
            get
            {
                return _selectedActionIndex;
            }

            set
            {
                _selectedActionIndex = value;
                Settings.DecoderSelectedActionIndex = value;
                // Keep this in step with the action checks in ResultHandler.
                if (value.Equals((int)DecoderActions.SendTextToActiveWindow))
                {
                    EndOfLineCharactersEnabled = true;
                }
                else
                {
                    EndOfLineCharactersEnabled = false;
                }
                RaisePropertyChanged("SelectedActionIndex");
            }
        }

        public int SelectedDeviceIndex
        {
            get
            {
                return _selectedDeviceIndex;
            }

            set
            {
                _selectedDeviceIndex = value;
                // A negative index skips InitCamera but still raises the notices and resets the
                // resolution.
                if (value >= 0)
                {
                    _cameraControl.InitCamera(value);
                }
                RaisePropertyChanged("SelectedDeviceIndex");
                // The resolution list belongs to the device just initialised, so the view rereads
                // it and the choice goes back to the first entry.
                RaisePropertyChanged("Resolutions");
                SelectedResolutionIndex = 0;
            }
        }

        public int SelectedResolutionIndex
        {
            get
            {
                return _selectedResolutionIndex;
            }

            set
            {
                _selectedResolutionIndex = value;
                RaisePropertyChanged("SelectedResolutionIndex");
            }
        }

        public Visibility SettingsVisibility
        {
            get
            {
                return _settingsVisibility;
            }

            set
            {
                _settingsVisibility = value;
                RaisePropertyChanged("SettingsVisibility");
            }
        }

        public bool StartButtonEnabled
        {
            get
            {
                return Devices.Count > 0;
            }
        }

        public bool TopMost
        {
            get
            {
                return _topMost;
            }

            set
            {
                _topMost = value;
                Settings.DecoderTopMost = value;
                _mainWindow.Topmost = value;
                RaisePropertyChanged("TopMost");
            }
        }

        public bool TryHarder
        {
            get
            {
                return _tryHarder;
            }

            set
            {
                _tryHarder = value;
                Settings.DecoderTryHarder = value;
                RaisePropertyChanged("TryHarder");
            }
        }

        #endregion

        #region Methods

        #region Helpers

        public void DisplayPropertyPage()
        {
            _cameraControl.DisplayPropertyPage();
        }

        /// <summary>
        /// Device, resolution, frame rate and rotation are read here, so changing them while
        /// playing takes effect only on the next Play.
        /// </summary>
        public void Play()
        {
            _playing = true;
            SettingsVisibility = Visibility.Hidden;
            CameraVisibility = Visibility.Visible;

            _cameraControl.Start(_selectedDeviceIndex, _selectedResolutionIndex, _frameRate, _rotateX);

            if (!_frameRate.Equals(0))
            {
                // Integer division: 5 fps gives 200 ms, 3 fps gives 333 ms.
                _decoderTimer.Interval = 1000 / _frameRate;
                _decoderTimer.AutoReset = true;

                // The pause after a successful read, so one code held in front of the camera is
                // not acted on many times. The timer takes no zero, so a zero delay waits 1 ms.
                _delayTimer.Interval = Math.Max(1, _delayTime);
                _delayTimer.AutoReset = true;

                // Only the decoder timer starts; the delay timer waits for the first hit.
                _decoderTimer.Start();
            }
        }

        public void Stop()
        {
            // Cleared first so a decode or result thread still running sees it and starts no timer
            // after the stops below.
            _playing = false;
            if (_decoderThread != null && _decoderThread.IsAlive)
            {
                // Only the latest decode thread is held; a result thread already started runs its
                // action to the end, and the cleared flag keeps it from starting the delay timer.
                _decoderThread.Abort();
            }

            _decoderTimer.Stop();
            _delayTimer.Stop();
            _cameraControl.Stop();
        }

        /// <summary>
        /// Raises change notices for the camera lists, selects the first device and reports whether
        /// any camera exists, showing a message box when none does. PageViewModel calls it each
        /// time the decoder page is shown.
        /// </summary>
        public bool UpdateDevices()
        {
            RaisePropertyChanged("Devices");
            RaisePropertyChanged("Resolutions");
            RaisePropertyChanged("StartButtonEnabled");

            if (Devices.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("Sorry camera not found!");
            }

            SelectedDeviceIndex = 0;
            SelectedResolutionIndex = 0;

            if (Devices.Count == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A left click on the video opens the camera's property page; any other button stops
        /// scanning and swaps back to the settings.
        /// </summary>
        private void CameraControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left))
            {
                DisplayPropertyPage();
            }
            else
            {
                Stop();
                SettingsVisibility = Visibility.Visible;
                CameraVisibility = Visibility.Hidden;
            }
        }

        private void Decode(object sender, ElapsedEventArgs e)
        {
            // Stopped at once because AutoReset would fire again while this frame is being
            // decoded; it restarts after a miss below or after the delay that follows a hit.
            _decoderTimer.Stop();

            _cameraControl.DecodedResult = null;
            Bitmap bmp = null;
            
            try
            {
                // The frame is cloned so the camera can keep writing its own bitmap during
                // decoding; a missing frame gives null and a miss. The camera releases a frame
                // it replaces under the same lock.
                var frame = _cameraControl.Frame;
                lock (frame)
                    bmp = (Bitmap)frame.Clone();
            }
            catch (Exception)
            {
                bmp = null;
            }            

            Result result = null;
 
             // Decoding runs in its own thread, held in _decoderThread so Stop can abort it; the
             // lambda writes the captured result.
             _decoderThread = new Thread(() =>
             {                 
                if (bmp != null)
                {
                    _reader.Options.PureBarcode = _onlyBarCode;
                    _reader.Options.TryHarder = _tryHarder;
                    
                    try
                    {
                        // Any exception from the reader is swallowed and leaves result null, so it
                        // counts as a miss.
                        result = _reader.Decode(bmp);
                    }
                    catch (Exception)
                    {
                           
                    }
                }

                if (result != null)
                {
                    _cameraControl.DecodedResult = result;
                    // ResultHandler takes over bmp and disposes it after its action.
                    ResultHandler(result, bmp);
                }
                else
                {
                    // A miss frees the clone here and asks for the next frame at once, with no
                    // delay.
                    bmp?.Dispose();
                    if (_playing)
                        _decoderTimer.Start();
                }
             });

            _decoderThread.Start();
        }

        private void Delay(object sender, ElapsedEventArgs e)
        {
            // The delay timer auto-resets, so it is stopped to fire once per hit.
            _delayTimer.Stop();
            if (_playing)
                _decoderTimer.Start();
        }

        private static string EscapeSendKeys(string text)
        {
            // Braces each SendKeys special character so it is typed literally: "a+b" becomes
            // "a{+}b" and "(x)" becomes "{(}x{)}". Null text becomes an empty string.
            return Regex.Replace(text ?? string.Empty, @"[+^%~(){}\[\]]", "{$0}");
        }

        private void ResultHandler(Result result, Bitmap bmp)
        {
            // The action, beep and delay start run on their own thread, so the decode thread ends
            // as soon as it hands over the hit.
            Thread ResultThread = new Thread(() =>
            {                
                if (_selectedActionIndex.Equals((int)DecoderActions.SendTextToActiveWindow))
                {
                    // After the escaped text, an end-of-line name other than None is sent as a key
                    // in braces, so a stored Enter becomes {ENTER}.
                    System.Windows.Forms.SendKeys.SendWait(EscapeSendKeys(result.Text) + (_endOfLineCharacter.Equals("None") ? "" : "{" + _endOfLineCharacter.ToUpper() + "}"));
                }
                else if (_selectedActionIndex.Equals((int)DecoderActions.CopyTextToClipboard))
                {
                    Clipboard.SetText(result.Text);
                }
                else if (_selectedActionIndex.Equals((int)DecoderActions.CopyImageToClipboard))
                {
                    Clipboard.SetImage(bmp.ConvertBitmap(false));
                }
                else if (_selectedActionIndex.Equals((int)DecoderActions.SendImageToActiveWindow))
                {
                    // The image goes on the clipboard and is then pasted into the active window
                    // with Ctrl+V.
                    Clipboard.SetImage(bmp.ConvertBitmap(false));
                    System.Windows.Forms.SendKeys.SendWait("^v");
                }

                // Disposed after every action, including the text-only ones.
                bmp.Dispose();
                AudioExt.PlayAudio("QRAndBarcode.Extensions.Audio.beep.wav");
                // Decoding resumes only after the beep and the delay, and only once the action has
                // finished, while the camera plays.
                if (_playing)
                    _delayTimer.Start();
            });

            // The clipboard calls need a single-threaded apartment, so the thread is set to STA
            // before it starts.
            ResultThread.SetApartmentState(ApartmentState.STA);
            ResultThread.Start();
        }

        #endregion

        #region Disposer

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disp)
        {        
            // Stop clears the flag and stops both timers first, so no worker thread restarts a
            // timer disposed below.
            Stop();

            _cameraControl.Dispose();

            _delayTimer.Dispose();
            _decoderTimer.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion
    }
}
