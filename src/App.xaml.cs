/*
 * Switches WPF rendering to software-only at startup when the render tier, the high word of
 * RenderCapability.Tier, is below 2 (full hardware acceleration).
 */
using System.Windows;

namespace QRAndBarcode;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        if (System.Windows.Media.RenderCapability.Tier >> 16 < 2)
        {
            System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }
    }

}
