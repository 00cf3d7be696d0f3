using System;
using System.Drawing;
using QRAndBarcode.Extensions;
using Xunit;

namespace QRAndBarcode.Tests
{
    public class ImageExtTests
    {
        [Fact]
        public void ScalesTurnsAndLaysTheOverlayOnTop()
        {
            using (var image = new Bitmap(10, 10))
            using (var overlay = new Bitmap(10, 10))
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Red, 0, 0, 5, 5);
                }
                using (var g = Graphics.FromImage(overlay))
                {
                    g.FillRectangle(Brushes.Blue, 5, 0, 5, 5);
                }

                using (var upright = image.GenerateOverlayBitmap(overlay, new Size(20, 20), null, false, false))
                using (var turned = image.GenerateOverlayBitmap(overlay, new Size(20, 20), null, false, true))
                {
                    Assert.Equal(new Size(20, 20), upright.Size);
                    Assert.Equal(Color.Red.ToArgb(), upright.GetPixel(3, 3).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(16, 16).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), turned.GetPixel(3, 3).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), upright.GetPixel(16, 3).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), turned.GetPixel(16, 3).ToArgb());
                }
            }
        }
    }

    public class AppConfigTests
    {
        [Fact]
        public void ReadsBackWhatIsSetAndTheDefaultOtherwise()
        {
            var key = "Test" + Guid.NewGuid().ToString("N");

            Assert.Equal(7, AppConfig.GetSetting(key, 7));
            Assert.True(AppConfig.GetSetting(key, true));
            Assert.Null(AppConfig.GetSetting(key));

            AppConfig.SetSetting(key + "Int", 42);
            AppConfig.SetSetting(key + "Bool", false);
            AppConfig.SetSetting(key + "Text", "Enter");

            Assert.Equal(42, AppConfig.GetSetting(key + "Int", 0));
            Assert.False(AppConfig.GetSetting(key + "Bool", true));
            Assert.Equal("Enter", AppConfig.GetSetting(key + "Text"));
        }
    }
}
