/*
 * Renders an aaThemedToolBar with six buttons in different states and checks sampled pixels
 * against the expected colours. The constructor builds a fresh form and toolbar for each test and
 * shows them, and Dispose disposes the form and clears the profile variable. Solid red normal
 * images and solid blue disabled images make it plain which image list a button drew from. Colour
 * comparisons allow 16 per channel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElleLix.CommonUI.ThemeColor;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class ToolBarTests : IDisposable
    {
        /// <summary>
        /// A fixed on-screen position lets PointToScreen and the cursor move land on the intended
        /// button.
        /// </summary>
        private readonly Form m_form = new Form { ClientSize = new Size(400, 60), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
        private readonly aaThemedToolBar m_toolBar = new aaThemedToolBar { Appearance = ToolBarAppearance.Flat };

        public ToolBarTests()
        {
            // Normal images are solid red squares; disabled ones are solid blue.
            m_toolBar.ImageList = ImageListOf(Color.Red, 16);
            m_toolBar.DisabledImageList = ImageListOf(Color.Blue, 16);
            // Buttons in order: 0 plain (hovered in the test), 1 pushed toggle, 2 separator, 3
            // drop-down, 4 disabled, 5 without an image.
            m_toolBar.Buttons.Add(new ToolBarButton { ImageIndex = 0 });
            m_toolBar.Buttons.Add(new ToolBarButton { ImageIndex = 0, Style = ToolBarButtonStyle.ToggleButton, Pushed = true });
            m_toolBar.Buttons.Add(new ToolBarButton { Style = ToolBarButtonStyle.Separator });
            m_toolBar.Buttons.Add(new ToolBarButton { ImageIndex = 0, Style = ToolBarButtonStyle.DropDownButton });
            m_toolBar.Buttons.Add(new ToolBarButton { ImageIndex = 0, Enabled = false });
            m_toolBar.Buttons.Add(new ToolBarButton { ImageIndex = -1 });
            m_form.Controls.Add(m_toolBar);
            m_form.Show();
            // Pumps messages so button rectangles are laid out before a test reads them.
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_form.Dispose();
            Environment.SetEnvironmentVariable("HISTCLIENT_PROFILE", null);
        }

        private static ImageList ImageListOf(Color color, int size)
        {
            Bitmap image = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(color);
            }
            ImageList list = new ImageList { ImageSize = new Size(size, size) };
            // One solid square, image index 0.
            list.Images.Add(image);
            return list;
        }

        private Bitmap Paint()
        {
            Bitmap bitmap = new Bitmap(m_toolBar.Width, m_toolBar.Height);
            m_toolBar.DrawToBitmap(bitmap, new Rectangle(0, 0, m_toolBar.Width, m_toolBar.Height));
            return bitmap;
        }

        // A pixel of the button's first gradient row, inside its border and clear of the image.
        private static Color Corner(Bitmap bitmap, ToolBarButton button)
        {
            return bitmap.GetPixel(button.Rectangle.Left + 2, button.Rectangle.Top + 2);
        }

        private static Color Centre(Bitmap bitmap, Rectangle rectangle)
        {
            // The midpoint plus one pixel down; for a rectangle from (0,0) to (24,22) this samples
            // (12,12).
            return bitmap.GetPixel((rectangle.Left + rectangle.Right) / 2, (rectangle.Top + rectangle.Bottom) / 2 + 1);
        }

        private static bool Near(Color expected, Color actual)
        {
            // A wider tolerance than the theme tests.
            return Math.Abs(expected.R - actual.R) <= 16 && Math.Abs(expected.G - actual.G) <= 16 && Math.Abs(expected.B - actual.B) <= 16;
        }

        [Fact]
        public void PaintsEachButtonInItsState()
        {
            // The pushed toggle button should use this green highlight.
            StandIns.SetProfile("ToolbarButtonHighlightColor=0 128 0");
            ToolBarButton hovered = m_toolBar.Buttons[0];
            // Puts the cursor 5 pixels inside button 0.
            Cursor.Position = m_toolBar.PointToScreen(new Point(hovered.Rectangle.Left + 5, hovered.Rectangle.Top + 5));
            // Pumps messages for about 200 ms so the mouse movement reaches the toolbar as hover
            // state.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }

            using (Bitmap bitmap = Paint())
            {
                // The hovered button starts with the selected gradient.
                Assert.True(Near(aaThemeUtilities.GetColor(EUserInterfacePart.ButtonSelectedGradientBegin), Corner(bitmap, hovered)));
                // The pushed button starts with the profile's highlight colour.
                Assert.True(Near(Color.FromArgb(0, 128, 0), Corner(bitmap, m_toolBar.Buttons[1])));
                // Its image is still drawn at the centre.
                Assert.Equal(Color.Red.ToArgb(), Centre(bitmap, m_toolBar.Buttons[1].Rectangle).ToArgb());
                // The drop-down arrow (the blank placeholder) stands at three quarters of the button.
                Rectangle dropDown = m_toolBar.Buttons[3].Rectangle;
                // The centre of the right half is three quarters across; a 36-pixel-wide button is
                // sampled 27 pixels in.
                Assert.Equal(Color.White.ToArgb(), Centre(bitmap, new Rectangle(dropDown.Left + dropDown.Width / 2, dropDown.Top, dropDown.Width / 2, dropDown.Height)).ToArgb());
                // The disabled button draws from the disabled (blue) list.
                Assert.Equal(Color.Blue.ToArgb(), Centre(bitmap, m_toolBar.Buttons[4].Rectangle).ToArgb());
                Rectangle noImage = m_toolBar.Buttons[5].Rectangle;
                int hatched = 0;
                for (int x = noImage.Left; x < noImage.Right; x++)
                {
                    // A button without an image shows fuchsia at row 10; more than three such
                    // pixels across the row are required.
                    if (bitmap.GetPixel(x, noImage.Top + 10).ToArgb() == Color.Fuchsia.ToArgb())
                    {
                        hatched++;
                    }
                }
                Assert.True(hatched > 3);
            }
        }

        [Fact]
        public void SizedToButtonsTheCustomColourStopsPastTheLastButton()
        {
            // The custom colour applies only when it is enabled.
            m_toolBar.EnableCustomBackgroundColor = true;
            m_toolBar.ToolBarCustomBackgroundColor = Color.Orange;
            m_toolBar.SizeToButtons = true;

            using (Bitmap bitmap = Paint())
            {
                // The coloured area ends 6 pixels past the last button's right edge; the sample is
                // 2 pixels short of that end.
                int end = m_toolBar.Buttons[5].Rectangle.Right + 6;
                Assert.Equal(Color.Orange.ToArgb(), bitmap.GetPixel(end - 2, 40).ToArgb());
                // Beyond it the last column shows the theme's menu-strip gradient end.
                Assert.True(Near(aaThemeUtilities.GetColor(EUserInterfacePart.OpaqueMenuStripGradientEnd), bitmap.GetPixel(m_toolBar.Width - 1, 40)));
            }
        }
    }
}
