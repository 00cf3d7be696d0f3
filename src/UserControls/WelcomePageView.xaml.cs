/*
 * Shows the start page. Its view model supplies the icon images. Each of the three buttons
 * switches the main window to another page by setting the window's ChangeSceenTo property, found
 * by name at run time, to that page's number from Pages.
 */
using QRAndBarcode.Creator;
using System.Windows;
using System.Windows.Controls;

namespace QRAndBarcode.UserControls
{
    public partial class WelcomePageView : UserControl
    {
        /// <summary>
        /// The Main Window
        /// </summary>
        private Window _mainWindow;
        private WelcomePageViewModel _welcomePageViewModel;

        public WelcomePageView(Window w)
        {
            _mainWindow = w;
            InitializeComponent();
            _welcomePageViewModel = new WelcomePageViewModel(_mainWindow);
            DataContext = _welcomePageViewModel;
        }

        private void btnCreator_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.CreatorPage);
        }

        private void btnDecoder_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.DecoderPage);
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            // The about button leads to the donate page.
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.DonatePage);
        }

        internal void Dispose()
        {
        }
    }
}
