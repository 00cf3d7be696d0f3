/*
 * Turns text into a barcode or QR image with ZXing and then, depending on the chosen action, only
 * previews it, copies it to the clipboard, or saves it as PNG. Each press of the bound button goes
 * through ButtonClicked. It either encodes the input field once or collects lines from a text file
 * or the clipboard and hands them to a worker thread, which encodes them one by one into a chosen
 * folder. Encode reads the shared fields for format, size, text and options, and ProcessAction
 * produces the output from its image. Failures gather in a shared error list that ReportErrors
 * shows in one message box and then clears. Option changes go to Settings as well as to the
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using QRAndBarcode.Extensions;
using QrAndBarCode;
using ZXing;
using ZXing.Common;

namespace QRAndBarcode.Creator
{
    public class CreatorPageViewModel : ViewModelBase
    {
        private BitmapImage _imgSource;
        private string _buttonText = "Start";
        private Window _mainWindow;
        private int _progressValue;
        /// <summary>
        /// Indices into AvailableActions and AvailableEncoders, restored from Settings and written
        /// back by their setters.
        /// </summary>
        private int _selectedActionIndex = Settings.CreatorSelectedActionIndex;
        private int _selectedBarcodeFormatIndex = Settings.CreatorSelectedBarcodeFormatIndex;
        /// <summary>
        /// Pixel size of the preview dock, kept current by RefreshSize; Encode uses it as the
        /// image's width and height.
        /// </summary>
        private System.Windows.Size _size;
        /// <summary>
        /// Worker thread of the latest batch; it stays null until the first batch, and while it is
        /// alive ButtonClicked turns the next press into a cancel.
        /// </summary>
        private Thread th;
        private string _textToEncode = "0123456789";
        private System.Windows.Controls.UserControl _uc;
        private bool _transparent = Settings.CreatorTransparentImage;
        private bool _withText = Settings.CreatorBarcodeWithText;
        /// <summary>
        /// Messages from failed encodes, each holding the input text and the exception message on
        /// separate lines; emptied each time ReportErrors shows them.
        /// </summary>
        private List<string> _errors = new List<string>();

        /// <summary>
        /// The user control must contain an element named previewDock that is a DockPanel;
        /// otherwise the cast yields null and subscribing to SizeChanged throws.
        /// </summary>
        public CreatorPageViewModel(System.Windows.Controls.UserControl uc, Window mainWindow)
        {
            _uc = uc;
            _mainWindow = mainWindow;
            (_uc.FindName("previewDock") as DockPanel).SizeChanged += RefreshSize;
        }

        public List<string> AvailableActions
        {
            get
            {
                // Puts a space before each capital that has no underscore before it. For example,
                // FromInputFieldToClipboard becomes " From Input Field To Clipboard", with a
                // leading space. The order matches the enum, so a list index equals the enum
                // value.
                return Enum
                        .GetNames(typeof(CreatorActions))
                        .Select(x => Regex.Replace(x, "(?<!_)([A-Z])", " $1"))
                        .ToList()
                        ;
            }
        }

        public List<string> AvailableEncoders
        {
            // Encode parses the name at SelectedBarcodeFormatIndex back into a BarcodeFormat, so
            // the index selects a format through this list's order.
            get { return Enum.GetNames(typeof(BarcodeFormat)).ToList(); }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }

        public BitmapImage ImgSource
        {
            get { return _imgSource; }
            set
            {
                _imgSource = value;
                RaisePropertyChanged("ImgSource");
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public int SelectedActionIndex
        {
            get { return _selectedActionIndex; }
            set
            {
                _selectedActionIndex = value;
                Settings.CreatorSelectedActionIndex = value;
                RaisePropertyChanged("SelectedActionIndex");
            }
        }

        public int SelectedBarcodeFormatIndex
        {
            get { return _selectedBarcodeFormatIndex; }
            set
            {
                _selectedBarcodeFormatIndex = value;
                Settings.CreatorSelectedBarcodeFormatIndex = value;
                RaisePropertyChanged("SelectedBarcodeFormatIndex");
            }
        }

        public System.Windows.Size Size
        {
            get { return _size; }
            set
            {
                _size = value;
                RaisePropertyChanged("Size");
            }
        }

        public string TextToEncode
        {
            get { return _textToEncode; }
            set
            {
                _textToEncode = value;
                RaisePropertyChanged("TextToEncode");
            }
        }

        public bool Transparent
        {
            get { return _transparent; }
            set
            {
                _transparent = value;
                Settings.CreatorTransparentImage = value;
                RaisePropertyChanged("Transparent");
            }
        }

        public bool WithText
        {
            get { return _withText; }
            set
            {
                _withText = value;
                Settings.CreatorBarcodeWithText = value;
                RaisePropertyChanged("WithText");
            }
        }

        /// <summary>
        /// Acts as Start or Cancel: while a batch thread is alive, a press stops it and shows the
        /// errors gathered so far, and nothing new starts.
        /// </summary>
        public void ButtonClicked(object sender)
        {
            if (th != null)
            {
                if (th.IsAlive)
                {
                    StopThread();
                    ReportErrors();
                    return;
                }
            }
            // Progress resets before every action, so a single encode leaves the bar at zero.
            ProgressValue = 0;

            // None and the three input-field actions all encode once here, and ProcessAction tells
            // them apart afterwards. The two list actions report their own errors from the worker
            // thread when it finishes.
            switch (_selectedActionIndex)
            {
                case (int)CreatorActions.None:
                    {
                        Encode();
                        ReportErrors();
                        break;
                    }
                case (int)CreatorActions.FromInputFieldToClipboard:
                    {
                        Encode();
                        ReportErrors();
                        break;
                    }
                case (int)CreatorActions.FromInputFieldToFile:
                    {
                        Encode();
                        ReportErrors();
                        break;
                    }
                case (int)CreatorActions.FromTextFileLinesToFiles:
                    {
                        SaveImageFromTextList();
                        break;
                    }
                case (int)CreatorActions.FromClipboardTextLinesToFiles:
                    {
                        SaveImageFromClipboardList();
                        break;
                    }
                // An index outside the enum's values still encodes and previews, but ProcessAction
                // then produces no output for it.
                default:
                    {
                        Encode();
                        ReportErrors();
                        break;
                    }
            }
        }

        public void StopThread()
        {
            if (th != null)
            {
            if (th.IsAlive)
            {
                // Abort raises ThreadAbortException inside the worker and ends its loop part way
                // through the list.
                th.Abort();
                // Waits for the thread to end, so the caller reads its errors alone.
                th.Join();
            }
            }
            // An aborted worker never reaches its own reset of the button text, so the reset is
            // done here; it also runs when no thread was alive.
            ButtonText = "Start";
            ProgressValue = 0;
        }

        /// <summary>
        /// path is used only by the two list actions; the single-item actions ignore it, so the
        /// empty default suits them.
        /// </summary>
        private void Encode(string path = "")
        {
            // The preview is cleared first, so a failed encode leaves it empty rather than still
            // showing the previous image.
            ImgSource = null;
            var barcodeWriter = new BarcodeWriter();
            barcodeWriter.Format = (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), AvailableEncoders[_selectedBarcodeFormatIndex]);
            // PureBarcode hides the human-readable text when WithText is off. Margin 0 adds no
            // blank border, so the symbol fills the preview's pixel size.
            barcodeWriter.Options = new EncodingOptions
            {
                PureBarcode = !_withText,
                Height = Convert.ToInt32(_size.Height),
                Width = Convert.ToInt32(_size.Width),
                Margin = 0
            };

            try
            {
                // Text the format cannot encode, such as letters for a numeric-only format, and text
                // that is no valid file name fail here; the error is collected rather than shown
                // right away, and a batch goes on with its next line.
                using (var img = barcodeWriter.Write(_textToEncode))
                {
                    // ProcessAction runs before the preview is built, so its transparency also
                    // shows in the preview. A failed save or copy throws before the preview is
                    // set, which leaves it empty.
                    ProcessAction(img, path, _textToEncode);
                    ImgSource = img.ToBitmapImage();
                }
            }
            catch (Exception argError) when (!(argError is ThreadAbortException))
            {
                // The filter lets ThreadAbortException through, so a cancel is not listed as a
                // failed line.
                _errors.Add(string.Join(Environment.NewLine, _textToEncode, argError.Message));
            }
        }

        /// <summary>
        /// fileName is the encoded text itself, so each saved file is named after its content.
        /// </summary>
        private void ProcessAction(Bitmap bmp, string path, string fileName)
        {
            // MakeTransparent clears every white pixel, the background and any white inside the
            // symbol alike.
            if (_transparent)
                bmp.MakeTransparent(System.Drawing.Color.White);

            switch (_selectedActionIndex)
            {
                case (int)CreatorActions.None:
                    {
                        break;
                    }
                case (int)CreatorActions.FromInputFieldToClipboard:
                    {
                        System.Windows.Clipboard.SetImage(bmp.ToBitmapImage());
                        break;
                    }
                case (int)CreatorActions.FromInputFieldToFile:
                    {
                        // Opens a folder dialog on each encode; cancelling it saves nothing and
                        // records no error.
                        SaveImageAs(bmp, fileName, ImageFormat.Png);
                        break;
                    }
                case (int)CreatorActions.FromTextFileLinesToFiles:
                    {
                        FileInfo fi = new FileInfo(Path.Combine(path, fileName + ".png"));

                        // An existing read-only file is skipped without any error, and any other
                        // existing file is overwritten. For example, the line ABC in folder out
                        // writes out\ABC.png.
                        if (!fi.Exists || (fi.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                        {
                            bmp.Save(Path.Combine(path, fileName + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                        }
                        break;
                    }
                case (int)CreatorActions.FromClipboardTextLinesToFiles:
                    {
                        // Same rule as for a text file: duplicate lines map to the same file, so
                        // the last of them wins.
                        FileInfo fi = new FileInfo(Path.Combine(path, fileName + ".png"));

                        if (!fi.Exists || (fi.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                        {
                            bmp.Save(Path.Combine(path, fileName + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Starts the worker and returns at once; the button reads Cancel until the loop ends or
        /// StopThread runs.
        /// </summary>
        private void ProcessFromList(string[] lines, string path)
        {
            _mainWindow.Refresh();
            ButtonText = "Cancel";
            // i is captured by the delegate and counts the lines done, which drives the progress.
            int i = 0;
            th = new Thread(new ThreadStart(delegate
            {
                // An empty list gives no iterations, so the thread only resets the button and
                // reports errors.
                foreach (var t in lines)
                {
                    i = i+1;
                    // The float cast avoids integer division, which would give 0 until the last
                    // line. For example, 3 lines give 33, 67, then 100.
                    ProgressValue = Convert.ToInt32(i / (float)lines.Length * 100);
                    // Encode reads _textToEncode, so each line passes through this property, and
                    // the input field is left holding the last line.
                    TextToEncode = t;
                    Encode(path);
                    _uc.Refresh();
                    Thread.Sleep(5);
                    System.Windows.Forms.Application.DoEvents();
                }

                // Reached only when the loop finishes; for a cancelled batch, StopThread does the
                // reset and ButtonClicked shows the errors.
                ButtonText = "Start";
                ReportErrors();
            }));
            // th is assigned before Start, so a press during the batch finds the thread alive and
            // cancels it.
            th.Start();
        }

        private void RefreshSize(object sender, EventArgs e)
        {
            // Rounds the dock's actual size to whole pixels; for example, a width of 300.6 becomes
            // 301.
            Size = new System.Windows.Size(Convert.ToInt32((sender as DockPanel).ActualWidth), Convert.ToInt32((sender as DockPanel).ActualHeight));
        }
        
        private void ReportErrors()
        {
            if (_errors.Count != 0)
            {
                string errors = string.Empty;
                // Joining starts from an empty string, so the message begins with a newline; for
                // two errors it is newline, e1, newline, e2.
                _errors.ForEach((e) =>
                {
                    errors = string.Join(Environment.NewLine, errors, e);
                });
                System.Windows.Forms.MessageBox.Show(errors);
                // Clearing after the box is shown means each error is reported once, and a later
                // action starts with an empty list.
                _errors.Clear();
            }
        }

        private void SaveImageAs(Bitmap img, string fileName, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.Desktop
            };
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                img.Save(Path.Combine(folderBrowserDialog.SelectedPath, fileName + ".png"), imageFormat);
            }
        }

        private void SaveImageFromClipboardList()
        {
            // Only the platform newline splits lines, and blank lines are dropped.
            var lines = System.Windows.Clipboard.GetText().Split(new string[] { System.Environment.NewLine },
                                                                     StringSplitOptions.RemoveEmptyEntries);
            // A clipboard with no text, or only line breaks, gives no lines, so only the message
            // is shown and no thread starts.
            if (lines.Length > 0)
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
                {
                    RootFolder = Environment.SpecialFolder.Desktop
                };
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ProcessFromList(lines, folderBrowserDialog.SelectedPath);
                }
                else
                    System.Windows.Forms.MessageBox.Show("Dialog canceled!");
            }
            else
                System.Windows.Forms.MessageBox.Show("Clipboard does not containing text!");
        }

        /// <summary>
        /// Asks for the source file first and then the target folder; cancelling either shows a
        /// message and starts nothing.
        /// </summary>
        private void SaveImageFromTextList()
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = "Select text file";
            fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
            {
                Description = "Select target folder",
                RootFolder = Environment.SpecialFolder.Desktop
            };

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Unlike the clipboard path, blank lines are kept and each one is passed to
                    // Encode.
                    var lines = File.ReadAllLines(fileDialog.FileName);
                    ProcessFromList(lines, folderBrowserDialog.SelectedPath);
                }
                else
                    System.Windows.Forms.MessageBox.Show("Dialog canceled!");
            }
            else
                System.Windows.Forms.MessageBox.Show("Dialog canceled!");
        }
    }
}
