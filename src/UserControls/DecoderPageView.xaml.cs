using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QRAndBarcode.ViewModels;
using System.Drawing;
using Size = System.Drawing.Size;
using System.Timers;
using QRAndBarcode.Extensions;
using QrAndBarCode.Decoder;

namespace QRAndBarcode.UserControls
{
    /// <summary>
    /// Interaction logic for DecoderPageView.xaml
    /// </summary>
    public partial class DecoderPageView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view model takes the window so it can set Topmost, and the dock panel so it can host
        /// the camera player.
        /// </summary>
        public DecoderPageView(Window win)
        {
            InitializeComponent();
            DataContext = new DecoderPageViewModel(win, this.MainDockPanel);
        }

        /// <summary>
        /// Called from the main window's Closing handler; it stops the camera and timers and
        /// releases them.
        /// </summary>
        public void Dispose()
        {
            ((DecoderPageViewModel)DataContext).Dispose();
        }

        /// <summary>
        /// Called when Windows reports a device change, so the camera list and Start button state
        /// refresh.
        /// </summary>
        public void UpdateDeviceList()
        {
            (DataContext as QrAndBarCode.Decoder.DecoderPageViewModel).UpdateDevices();
        }
    }
}
