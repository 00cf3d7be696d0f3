/*
 * Names the application's four pages, from welcome through donate.
 */
namespace QRAndBarcode
{
    public enum Pages
    {
        WelcomePage,
        CreatorPage,
        DecoderPage,
        DonatePage
    }
}
