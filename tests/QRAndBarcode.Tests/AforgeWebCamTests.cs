using System;
using System.Drawing;
using System.IO;
using System.Threading;
using QRAndBarcode.ViewModels;
using Xunit;
using ZXing;

namespace QRAndBarcode.Tests
{
    /// <summary>
    /// The camera through the AForge stand-in: each image in AFORGE_CAMERAS is one camera.
    /// </summary>
    public class AforgeWebCamTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cameras-" + Guid.NewGuid().ToString("N"));

        public AforgeWebCamTests()
        {
            Directory.CreateDirectory(_folder);
            var writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE };
            writer.Options.Width = 200;
            writer.Options.Height = 200;
            using (var qr = writer.Write("camera text"))
            {
                qr.Save(Path.Combine(_folder, "desk.png"));
            }
            Environment.SetEnvironmentVariable("AFORGE_CAMERAS", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AFORGE_CAMERAS", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ReadsTheCodeTheCameraSees()
        {
            using (var camera = new AforgeWebCam())
            {
                Assert.Equal(new[] { "desk.png" }, camera.Devices);
                Assert.Equal(new[] { new Size(200, 200) }, camera.Resolutions);

                camera.Start(0, 0, 5, false);
                var first = WaitForFrame(camera);
                var frame = WaitForFrame(camera, first);
                camera.Stop();

                Assert.NotNull(frame);
                // The frame that a newer one replaced is released.
                Assert.Throws<ArgumentException>(() => first.Width);
                Assert.Equal("camera text", new BarcodeReader().Decode(camera.Frame).Text);
            }
        }

        [Fact]
        public void KeepsNoFrameAtRateZero()
        {
            using (var camera = new AforgeWebCam())
            {
                camera.Start(0, 0, 0, true);
                Assert.Null(WaitForFrame(camera));
            }
        }

        [Fact]
        public void DisposesWithNoCamera()
        {
            Environment.SetEnvironmentVariable("AFORGE_CAMERAS", null);
            var camera = new AforgeWebCam();
            Assert.Empty(camera.Devices);
            Assert.Empty(camera.Resolutions);
            camera.Dispose();
        }

        private static Bitmap WaitForFrame(AforgeWebCam camera, Bitmap previous = null)
        {
            for (int i = 0; i < 30 && camera.Frame == previous; i++)
            {
                Thread.Sleep(100);
            }
            return camera.Frame;
        }
    }
}
