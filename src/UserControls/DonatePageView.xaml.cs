/*
 * Code-behind for the donate and about page. Buttons and hyperlinks open fixed web pages, or the
 * link's own address, through Process.Start. Back returns the main window to the welcome page
 * through its ChangeSceenTo property.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace QRAndBarcode.UserControls
{
    public partial class DonatePageView : UserControl
    {
        /// <summary>
        /// The Main Window
        /// </summary>
        private Window _mainWindow;

        public DonatePageView(Window w)
        {
            _mainWindow = w;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The address is parsed by Uri and passed on in its absolute form. Marking the event
            // handled stops it routing further.
            Process.Start(new ProcessStartInfo(new Uri("http://author.example/main/pages/donate/").AbsoluteUri));
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The address comes from the hyperlink itself, so each link in the markup opens its
            // own target.
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_home(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(new Uri("http://author.example/main/pages/windows/qrandbarcodewizard/").AbsoluteUri));
            e.Handled = true;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.WelcomePage);
        }

        internal void Dispose()
        {
        }
    }
}
