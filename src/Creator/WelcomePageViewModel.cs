/*
 * Supplies the welcome page with its three icon images. Each is read from an image embedded in the
 * Extensions assembly, passed through GenerateOverlayBitmap at 120 by 120 with no overlay image
 * and no result, and converted to a WPF BitmapImage for binding.
 */
using QRAndBarcode.Extensions;
using QrAndBarCode;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace QRAndBarcode.Creator
{
    public class WelcomePageViewModel : ViewModelBase
    {
        /// <summary>
        /// The Main Window
        /// </summary>
        private Window _mainWindow;

        /// <summary>
        /// Both indices are copied from Settings once, when the view model is built, so later
        /// changes to Settings do not reach these fields.
        /// </summary>
        private int _selectedColorIndex = Settings.SelectedColorIndex;
        private int _selectedThemeIndex = Settings.SelectedThemeIndex;

        public WelcomePageViewModel(Window w)
        {
            _mainWindow = w;
        }

        public BitmapImage CreatorPng {
            get {
                // Every read loads the assembly and decodes the resource again, so each get
                // returns a new image object.
                return new Bitmap((Assembly.Load(@"Extensions")).GetManifestResourceStream(@"QRAndBarcode.Extensions.Images.BarQrCreator.png"), true).GenerateOverlayBitmap(null, new System.Drawing.Size(120, 120), null, true, false).ToBitmapImage();
            }
        }

        public BitmapImage DecoderPng {
            get {
                return new Bitmap((Assembly.Load(@"Extensions")).GetManifestResourceStream(@"QRAndBarcode.Extensions.Images.BarQrDecoder.png"), true).GenerateOverlayBitmap(null, new System.Drawing.Size(120, 120), null, true, false).ToBitmapImage();
            }
        }

        public BitmapImage InfoPng {
            get {
                return new Bitmap((Assembly.Load(@"Extensions")).GetManifestResourceStream(@"QRAndBarcode.Extensions.Images.Info.png"), true).GenerateOverlayBitmap(null, new System.Drawing.Size(120, 120), null, true, false).ToBitmapImage();
            }
        }
    }
}
