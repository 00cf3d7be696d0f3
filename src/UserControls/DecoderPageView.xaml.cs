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
    }
}
