/*
 * Tests ResourceParser's typed reads from a resource set embedded in this test assembly, and the
 * watermark classes that draw licence and demo text into images. Bad or missing resources return
 * empty values and write warnings to Console.Error, which the test captures. Whether a watermark
 * drew text is judged by counting darker pixels in the returned bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class ResourceAndWatermarkTests
    {
        /// <summary>
        /// Plural and singular texts for grace and demo, in that order; both watermark classes
        /// receive the same array.
        /// </summary>
        private static readonly string[] s_texts = { "{0} minutes of grace", "{0} minute of grace", "{0} minutes of demo", "{0} minute of demo" };

        [Fact]
        public void ReadsTypedValuesAndWarnsAboutBadOnes()
        {
            // Reads the embedded resources named Values from this test assembly.
            ResourceParser parser = new ResourceParser(new ResourceManager("ElleLix.HistClient.Util.Tests.Values", typeof(ResourceAndWatermarkTests).Assembly));
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            // Warnings go to standard error, so it is swapped for a StringWriter; the finally
            // block restores it even if an assert fails.
            Console.SetError(log);
            try
            {
                Assert.Equal(42, parser.GetInt32("Columns"));
                Assert.Equal(new Size(120, 32), parser.GetSize("ButtonSize"));
                // Valid values must produce no warning at all.
                Assert.Equal("", log.ToString());

                // A bad value gives 0 or Size.Empty rather than throwing.
                Assert.Equal(0, parser.GetInt32("BadColumns"));
                Assert.Equal(Size.Empty, parser.GetSize("BadSize"));
                // A missing resource also gives Size.Empty; its warning below names it as a string
                // resource.
                Assert.Equal(Size.Empty, parser.GetSize("Missing"));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("[Warning] Invalid size resource: BadSize", log.ToString());
            Assert.Contains("[Warning] Invalid string resource: Missing", log.ToString());
            // Split gives one more piece than there are separators, so this counts exactly three
            // warnings, one for each bad read.
            Assert.Equal(3, log.ToString().Split(new[] { "[Warning]" }, StringSplitOptions.None).Length - 1);
        }

        // Counts the pixels that differ from the blank (white) placeholder.
        private static int DrawnPixels(Image image)
        {
            // Assumes the watermark returns a Bitmap; any other Image type would throw here.
            Bitmap bitmap = (Bitmap)image;
            int drawn = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.95f)
                        drawn++;
            return drawn;
        }

        [Fact]
        public void QueryWatermarksShowTheirText()
        {
            QueryWatermark watermark = new QueryWatermark(30, s_texts);

            Image noLicense = watermark.GetNoLicenseImage("No license");
            Image demo = watermark.CheckGetDemoModeImage();

            // The no-licence image is 400 by 32 pixels.
            Assert.Equal(new Size(400, 32), noLicense.Size);
            // More than 20 drawn pixels means some text was rendered.
            Assert.True(DrawnPixels(noLicense) > 20);
            Assert.True(DrawnPixels(demo) > 20);
            // The first demo check counts one elapsed minute.
            Assert.Equal(1, watermark.DemoModeElapsedMinutes);
            // Within the same minute nothing new is drawn.
            Assert.Null(watermark.CheckGetDemoModeImage());
        }

        [Fact]
        public void GracePeriodCountsDownOncePerMinute()
        {
            QueryWatermark watermark = new QueryWatermark(30, s_texts);
            // Two minutes of grace.
            watermark.GracePeriodMinutes = 2;

            Assert.False(watermark.CheckIfGracePeriodOver());
            Assert.True(DrawnPixels(watermark.CheckGetGraceModeImage()) > 20);
            // Within the same minute nothing new is drawn.
            Assert.Null(watermark.CheckGetGraceModeImage());
            // Moving the recorded time back one minute makes the next check report the period as
            // over.
            watermark.RecordDateTime = DateTime.Now.AddMinutes(-1);
            Assert.True(watermark.CheckIfGracePeriodOver());
        }

        [Fact]
        public void TrendWatermarksShowTheirText()
        {
            TrendWatermark watermark = new TrendWatermark(30, s_texts);

            // The grace image takes a background file name and a minute count and comes back 400
            // by 300.
            Image grace = watermark.ShowGraceImage("background.png", 5);
            Image demo = watermark.ShowDemoImage(0);

            Assert.Equal(new Size(400, 300), grace.Size);
            Assert.True(DrawnPixels(grace) > 20);
            Assert.True(DrawnPixels(demo) > 20);
        }
    }
}
