/*
 * Hosts the app's pages in one window. The constructor loads saved settings before the pages
 * exist; on Loaded the four pages are built and handed to PageViewModel, which shows the welcome
 * page. A hook on the window's messages refreshes the decoder page's camera list whenever a
 * device-change message arrives, and closing the window disposes each page and writes the settings
 * back on a separate thread.
 */
using QRAndBarcode.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using QRAndBarcode.UserControls;
using System.Windows.Controls;
using QRAndBarcode.Properties;

namespace QRAndBarcode;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    private List<UserControl> _pageList;
    public PageViewModel<UserControl> PageContent;

    /// <summary>
    /// The Windows message sent when hardware such as a camera is attached or removed.
    /// </summary>
    private const int WM_DEVICECHANGE = 0x0219;
    private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;

    public MainWindow()
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        // Settings are read before the pages, which read them as they are built.
        ReadConfig();
        InitializeComponent();
        
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        // The window handle exists only from this point, so the hook is added here rather than in
        // the constructor.
        var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
        source.AddHook(WndProc);
    }

    /// <summary>
    /// Returns zero and leaves handled false, so every message, device changes included, still
    /// reaches WPF's own handling.
    /// </summary>
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // A device change before the window has loaded finds no pages, and is ignored.
        if (msg.Equals(WM_DEVICECHANGE) && _pageList != null)
        {        
            (_pageList.Where(page => page is DecoderPageView).FirstOrDefault() as DecoderPageView).UpdateDeviceList();
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// Write-only; setting it goes through ScreenContent, so the old page fades out before the new
    /// one shows. An index outside the list throws.
    /// </summary>
    public int ChangeSceenTo { set { PageContent.ScreenContent = _pageList[value]; } }

    #region Event Handlers

    /// <summary>
    /// Pages are disposed first, then the values they have written into Settings are saved.
    /// </summary>
    private void CustomWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        _pageList.ForEach(page => 
        {
            if (page is WelcomePageView)
            {
                (page as WelcomePageView).Dispose();
            }

            if (page is CreatorPageView)
            {
                (page as CreatorPageView).Dispose();
            }

            if (page is DecoderPageView)
            {
                (page as DecoderPageView).Dispose();
            }

            if (page is DonatePageView)
            {
                (page as DonatePageView).Dispose();
            }
        });

        WriteConfig();
    }

    private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // The order must match the Pages enum, since ChangeSceenTo and PageViewModel look pages up
        // by its values.
        _pageList = new List<UserControl> { new WelcomePageView(this), new CreatorPageView(this), new DecoderPageView(this), new DonatePageView(this) };

        PageContent = new PageViewModel<UserControl>(this, _pageList);
        Body.DataContext = PageContent;
        // The first switch finds no current page, so PageViewModel shows the welcome page without
        // a fade-out.
        ChangeSceenTo = (int)Pages.WelcomePage;
    }

    #endregion

    #region Settings Handlers

    private void ReadConfig()
    {
            #region Creator

            // Each GetSetting call takes the value to use when the key is missing.
            Settings.CreatorSelectedActionIndex = AppConfig.GetSetting("CreatorSelectedActionIndex", 0);
            Settings.CreatorSelectedBarcodeFormatIndex = AppConfig.GetSetting("CreatorSelectedBarcodeFormatIndex", 0);

            Settings.CreatorTransparentImage = AppConfig.GetSetting("CreatorTransparentImage", false);
            Settings.CreatorBarcodeWithText = AppConfig.GetSetting("CreatorBarcodeWithText", true);

            #endregion

            #region Decoder

            Settings.DecoderSelectedActionIndex = AppConfig.GetSetting("DecoderSelectedActionIndex", 0);

            // The end-of-line key defaults to "None", the first of EndOfLineCharacters.
            Settings.DecoderEndOfLineCharacter = AppConfig.GetSetting("DecoderEndOfLineCharacter") ?? "None";

            Settings.DecoderTopMost = AppConfig.GetSetting("DecoderTopMost", true);
            Settings.DecoderOnlyBarcode = AppConfig.GetSetting("DecoderOnlyBarcode", false);
            Settings.DecoderTryHarder = AppConfig.GetSetting("DecoderTryHarder", false);
            Settings.DecoderRotateX = AppConfig.GetSetting("DecoderRotateX", false);

            // These fallbacks give a first run 5 decoded frames per second and a 1500 ms pause
            // after each read.
            Settings.DecoderFrameRate = AppConfig.GetSetting("DecoderFrameRate", 5);
            Settings.DecoderDelay = AppConfig.GetSetting("DecoderDelay", 1500);

            #endregion
    }

    private void WriteConfig()
    {
        // A new thread is a foreground thread by default, so the process waits for these writes to
        // finish before it exits even after the window has closed.
        new Thread(() => {
            #region Creator

            AppConfig.SetSetting("CreatorSelectedActionIndex", Settings.CreatorSelectedActionIndex);
            AppConfig.SetSetting("CreatorSelectedBarcodeFormatIndex", Settings.CreatorSelectedBarcodeFormatIndex);

            AppConfig.SetSetting("CreatorTransparentImage", Settings.CreatorTransparentImage);
            AppConfig.SetSetting("CreatorBarcodeWithText", Settings.CreatorBarcodeWithText);

            #endregion

            #region Decoder

            AppConfig.SetSetting("DecoderSelectedActionIndex", Settings.DecoderSelectedActionIndex);
            AppConfig.SetSetting("DecoderEndOfLineCharacter", Settings.DecoderEndOfLineCharacter);

            AppConfig.SetSetting("DecoderTopMost", Settings.DecoderTopMost);
            AppConfig.SetSetting("DecoderOnlyBarcode", Settings.DecoderOnlyBarcode);
            AppConfig.SetSetting("DecoderTryHarder", Settings.DecoderTryHarder);
            AppConfig.SetSetting("DecoderRotateX", Settings.DecoderRotateX);

            AppConfig.SetSetting("DecoderFrameRate", Settings.DecoderFrameRate);
            AppConfig.SetSetting("DecoderDelay", Settings.DecoderDelay);

            #endregion
        }).Start();
    }

    #endregion
}
