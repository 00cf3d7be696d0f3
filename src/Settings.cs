/*
 * Holds the creator and decoder options for the whole process in static properties.
 * MainWindow.ReadConfig fills them from the app config before any page is built, the decoder view
 * model copies start values from them and writes changes back, and WriteConfig saves them on
 * close.
 */
using QRAndBarcode.Extensions;
using System.Text;

namespace QRAndBarcode
{
    public static partial class Settings
    {
        #region Creator

        public static int CreatorSelectedActionIndex { get; set; }
        public static int CreatorSelectedBarcodeFormatIndex { get; set; }

        public static bool CreatorTransparentImage { get; set; }
        public static bool CreatorBarcodeWithText { get; set; }
        #endregion

        #region Decoder

        public static int DecoderSelectedActionIndex { get; set; }
        public static string DecoderEndOfLineCharacter { get; set; }
        public static bool DecoderTopMost { get; set; }
        public static bool DecoderOnlyBarcode { get; set; }
        public static bool DecoderTryHarder { get; set; }
        public static bool DecoderRotateX { get; set; }
        public static int DecoderFrameRate { get; set; }
        public static int DecoderDelay { get; set; }

        #endregion
    }
}
