/*
 * Hosts the creator page. The constructor builds a CreatorPageViewModel and binds it as the
 * DataContext, and button clicks are passed to it. Leaving the page, by Back or by Dispose, stops
 * the view model's thread.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using QRAndBarcode.Creator;
using QRAndBarcode.Extensions;

namespace QRAndBarcode.UserControls
{
    /// <summary>
    /// Interaction logic for CreatorPageView.xaml
    /// </summary>
    public partial class CreatorPageView : UserControl
    {
        private CreatorPageViewModel _creatorPageViewModel;

        /// <summary>
        /// The Main Window
        /// </summary>
        private Window _mainWindow;

        public CreatorPageView(Window w)
        {
            InitializeComponent();

            _mainWindow = w;
            _creatorPageViewModel = new CreatorPageViewModel(this, w);
            DataContext = _creatorPageViewModel;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _creatorPageViewModel.StopThread();
            // The thread is stopped before the switch, so it no longer runs once the welcome page
            // is shown. The window's ChangeSceenTo property is found by name at run time and set
            // to the page's number.
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.WelcomePage);
        }

        private void Action_Click(object sender, RoutedEventArgs e)
        {
            _creatorPageViewModel.ButtonClicked(sender);
        }

        internal void Dispose()
        {
            _creatorPageViewModel.StopThread();
        }
    }
}
