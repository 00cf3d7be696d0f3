/*
 * Hosts the decoder page with a DecoderPageViewModel as its DataContext. Start plays the view
 * model, UpdateDeviceList asks it to refresh its devices, and Dispose releases it. Two settings
 * boxes are checked whenever keyboard focus changes and reset to their minimum unless they hold a
 * whole number in range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QrAndBarCode.Decoder;

namespace QRAndBarcode.UserControls
{
    public partial class DecoderPageView : UserControl, IDisposable
    {
        private DecoderPageViewModel _decoderPageViewModel;

        /// <summary>
        /// The Main Window
        /// </summary>
        private Window _mainWindow;

        public DecoderPageView(Window w)
        {
            InitializeComponent();

            _mainWindow = w;
            _decoderPageViewModel = new DecoderPageViewModel(_mainWindow, wfd);
            DataContext = _decoderPageViewModel;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        internal void UpdateDeviceList()
        {
            if (_decoderPageViewModel != null) {
                _decoderPageViewModel.UpdateDevices();
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.GetType().GetProperty("ChangeSceenTo").SetValue(_mainWindow, (int)Pages.WelcomePage);
        }

        private void decoderRate_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the rate within 0 to 15. For example, 20 left in the box is set back to 0 on
            // the next focus change, whether focus is gained or lost.
            TextBoxFixer(sender as TextBox, 0, 15);
        }

        private void decoderTimeout_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the timeout within 300 to 10000. Text such as 150 falls below the minimum and
            // becomes 300.
            TextBoxFixer(sender as TextBox, 300, 10000);
        }

        /// <summary>
        /// Disposes of the resources.
        /// </summary>
        /// <param name="disp"></param>
        private void Dispose(bool disp)
        {
            _decoderPageViewModel.Dispose();

            // GC.SuppressFinalize tells the runtime not to run a finalizer for this view once its
            // view model has been disposed.
            GC.SuppressFinalize(this);
        }

        private void Fix_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            /* Character number validation - Start */
            // Each typed chunk must parse as an integer, so letters are blocked; pasted text does
            // not pass through this check.
            if (!int.TryParse(e.Text, out _)) {
                e.Handled = true;
            }

            /* Character number validation - End */
        }

        private void start_Click(object sender, RoutedEventArgs e)
        {
            _decoderPageViewModel.Play();
        }

        private void TextBoxFixer(TextBox tb, int min, int max)
        {
            // Any failure, empty text included, resets to min rather than clamping. An over-large
            // value therefore drops to the minimum, not to the maximum.
            if (!int.TryParse(tb.Text, out int result) || result > max || result < min) {
                tb.Text = min.ToString();
            }
        }
    }
}
