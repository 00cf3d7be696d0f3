/*
 * Switches the page shown in the main window with a fade. Setting ScreenContent holds the target
 * in _tempContent and fades out the current page; when the fade-out ends the target becomes
 * current, the ScreenContent change is raised and the page fades in. As the fade-in starts,
 * ChangeMainState sets the window's topmost state, size and icon for the page now current. The
 * very first switch, with no current page, skips the fade-out.
 */
using QrAndBarCode;
using QrAndBarCode.Decoder;
using QRAndBarcode.Extensions;
using QRAndBarcode.UserControls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace QRAndBarcode
{
    public class PageViewModel<ContentType> : ViewModelBase
    {
        private Window _mainWindow;
        private ContentType _pageContent;
        /// <summary>
        /// The page being switched to, held until the fade-out ends.
        /// </summary>
        private ContentType _tempContent;

        private List<UserControl> _pageList;

        public PageViewModel(Window mainWindow, List<UserControl> pageList)
        {
            _mainWindow = mainWindow;
            _pageList = pageList;
        }

        public ContentType ScreenContent
        {
            get
            {
                return _pageContent;
            }

            set
            {
                _tempContent = value;
                Animate(_pageContent, _tempContent, false);
            }
        }

        private void Animate(ContentType screenContent, ContentType val, bool fadeIn)
        {
            if (screenContent != null)
            {
                // Every page must contain a Grid named TheObject; its opacity is what fades.
                var parent = (screenContent as UserControl).FindName("TheObject") as Grid;
                var anim = new DoubleAnimation();
                anim.From = fadeIn ? 0 : 1;
                anim.To = fadeIn ? 1 : 0;
                // With a DoubleAnimation's default one-second duration, this makes each fade take
                // about 0.25 s.
                anim.SpeedRatio = 4;

                if (fadeIn)
                {
                    // Window state follows the page that is now current, applied as its fade-in
                    // starts.
                    ChangeMainState(screenContent);
                }
                else
                {
                    anim.Completed += AnimationEnded;
                }

                parent.BeginAnimation(Grid.OpacityProperty, anim);                
            }
            else
            {
                // No page to fade out, so the target becomes current at once and fades in.
                _pageContent = _tempContent;
                RaisePropertyChanged("ScreenContent");
                Animate(_pageContent, _tempContent, true);

            }
        }

        void AnimationEnded(object sender, EventArgs e)
        {
            _pageContent = _tempContent;
            RaisePropertyChanged("ScreenContent");
            Animate(_tempContent, _pageContent, true);
        }

        private void ChangeMainState(ContentType content)
        {
            // Cases compare against the Pages enum values; a page not in the list gives -1 and
            // changes nothing.
            switch (_pageList.IndexOf(_pageContent as UserControl))
            {
                case (int)Pages.WelcomePage:
                    ChangeMainState(content, "Welcome", "QR and Barcode Wizard", "QRAndBarcode.Extensions.Images.BarQrWizard", 640, 320);
                    break;
                case (int)Pages.CreatorPage:
                    ChangeMainState(content, "Creator", "Ready", "QRAndBarcode.Extensions.Images.BarQrCreator");
                    break;
                case (int)Pages.DecoderPage:
                    ChangeMainState(content, "Decoder", "Ready", "QRAndBarcode.Extensions.Images.BarQrDecoder",384,308);
                    break;
                case (int)Pages.DonatePage:
                    ChangeMainState(content, "Donate", "Thank you", "QRAndBarcode.Extensions.Images.Info");
                    break;
                default:
                    break;
            }
        }

        private void ChangeMainState(ContentType content, string headerText, string stateText, string img, int w = 800, int h = 400)
        {
            bool isDecoderActive = false;

            if (content is DecoderPageView)
            {                
                isDecoderActive = true;
                // The decoder page brings back its own TopMost choice and refreshes the camera
                // list each time it is shown; other pages never stay on top.
                _mainWindow.Topmost = ((DecoderPageViewModel)(content as DecoderPageView).DataContext).TopMost;
                ((DecoderPageViewModel)(content as DecoderPageView).DataContext).UpdateDevices();
            }
            else
            {
                _mainWindow.Topmost = false;
            }


            // The window keeps a larger current size except on the decoder page: at 900 px wide,
            // switching to the creator (800) keeps 900, while the decoder forces 384.
            _mainWindow.Width = _mainWindow.ActualWidth > w && !isDecoderActive ? _mainWindow.ActualWidth : w;
            _mainWindow.Height = _mainWindow.ActualHeight > h && !isDecoderActive ? _mainWindow.ActualHeight : h;


            // Loads img plus ".png" from the Extensions assembly; both bitmaps are disposed once
            // the 32x32 icon has been converted.
            using (var bmp = new System.Drawing.Bitmap(System.Reflection.Assembly.Load("Extensions").GetManifestResourceStream(img + ".png"), true))
            using (var icon = bmp.GenerateOverlayBitmap(null, new System.Drawing.Size(32, 32), null, true, false))
            {
                _mainWindow.Icon = icon.ToBitmapImage();
            }
        }
    }
}
