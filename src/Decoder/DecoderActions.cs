/*
 * Lists the decoder's actions and its end-of-line choices; each enum begins with None.
 */
namespace QrAndBarCode.Decoder
{
    public enum DecoderActions
    {
        None,
        CopyTextToClipboard,
        CopyImageToClipboard,
        SendImageToActiveWindow,
        SendTextToActiveWindow
    }

    public enum EndOfLineCharacters
    {
        None,
        Tab,
        Enter,
        Up,
        Down,
        Left,
        Right
    }
}
