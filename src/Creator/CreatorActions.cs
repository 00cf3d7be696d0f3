/*
 * Lists the creator actions; their declaration order fixes the indices the view model switches on.
 */
namespace QRAndBarcode.Creator
{
    public enum CreatorActions
    {
        None,
        FromInputFieldToClipboard,
        FromInputFieldToFile,
        FromTextFileLinesToFiles,
        FromClipboardTextLinesToFiles
    }
}
