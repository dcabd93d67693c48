/*
 * Tests aaThemeUtilities colour lookup and drawing, the aaThemedPanel background, and the tab
 * owner-drawing switched on by aaTabControlExtender. A colour override comes from a profile file
 * written by StandIns.SetProfile; other colours are compared with the theme provider's own values.
 * Rendered controls are drawn to bitmaps and sampled at chosen pixels, with a tolerance of 6 per
 * channel for blending. Dispose clears the profile variable and switches theming off, since both
 * are process-wide.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElleLix.CommonUI.ThemeColor;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class ThemeTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HISTCLIENT_PROFILE", null);
            aaThemeUtilities.ThemeEnabled = false;
        }

        private static Color Theme(EUserInterfacePart part)
        {
            // The colour the theme provider gives directly, with no profile override; used as the
            // expected value.
            return aaThemeUtilities.ThemeColorProvider.GetColor(part);
        }

        // True when the colour is within a few steps of the expected one.
        private static bool Near(Color expected, Color actual)
        {
            // For example (100,100,100) and (106,95,100) are near; a difference of 7 in any
            // channel is not.
            return Math.Abs(expected.R - actual.R) <= 6 && Math.Abs(expected.G - actual.G) <= 6 && Math.Abs(expected.B - actual.B) <= 6;
        }

        private static Bitmap Paint(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            // Renders the control off-screen at its full size; the caller disposes the bitmap.
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        [Fact]
        public void TheProfileOverridesTheCheckedButtonColour()
        {
            // The override is three integers separated by spaces.
            StandIns.SetProfile("ToolbarButtonHighlightColor=10 20 30");

            Assert.Equal(Color.FromArgb(10, 20, 30), aaThemeUtilities.GetColor(EUserInterfacePart.ButtonCheckedGradientBegin));
            // Only the gradient's begin colour is overridden; its end still comes from the theme.
            Assert.Equal(Theme(EUserInterfacePart.ButtonCheckedGradientEnd), aaThemeUtilities.GetColor(EUserInterfacePart.ButtonCheckedGradientEnd));
        }

        /// <summary>
        /// Two cases with only two components and one with a component past the byte range.
        /// </summary>
        [Theory]
        [InlineData("1 2")]
        [InlineData("10 20")]
        [InlineData("10 20 300")]
        public void AnUnusableOverrideFallsBackToTheTheme(string value)
        {
            StandIns.SetProfile("ToolbarButtonHighlightColor=" + value);

            Color color = aaThemeUtilities.GetColor(EUserInterfacePart.ButtonCheckedGradientBegin);

            Assert.Equal(Theme(EUserInterfacePart.ButtonCheckedGradientBegin), color);
            // A failed parse must not leave a zeroed black colour.
            Assert.NotEqual(Color.FromArgb(0, 0, 0), color);
        }

        [Fact]
        public void FillsGradientsAndDrawsBordersInsideTheRectangle()
        {
            using (Bitmap bitmap = new Bitmap(20, 20))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Vertical gradient: red at the top row, blue at the bottom row.
                aaThemeUtilities.FillRectangle(g, new Rectangle(0, 0, 20, 20), Color.Red, Color.Blue, LinearGradientMode.Vertical);
                // A 10 by 10 border at (5,5) covers pixels 5 to 14; the checks at 14 and 15 show
                // it stays inside the rectangle.
                aaThemeUtilities.DrawRectangle(g, new Rectangle(5, 5, 10, 10), Color.Lime);
                // The zero-width fill and the one-pixel-wide border must not throw, and the checks
                // at column 0 show neither drew over the gradient.
                aaThemeUtilities.FillRectangle(g, new Rectangle(0, 0, 0, 20), Color.Black, Color.Black, LinearGradientMode.Vertical);
                aaThemeUtilities.DrawRectangle(g, new Rectangle(0, 0, 1, 20), Color.Black);

                Assert.True(bitmap.GetPixel(0, 0).R > 230 && bitmap.GetPixel(0, 0).B < 25);
                Assert.True(bitmap.GetPixel(0, 19).B > 230 && bitmap.GetPixel(0, 19).R < 25);
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(14, 14).ToArgb());
                Assert.NotEqual(Color.Lime.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
            }
        }

        [Fact]
        public void PanelSizedToChildrenShowsTheSideBarPastThem()
        {
            using (Form form = new Form { ClientSize = new Size(300, 60) })
            using (aaThemedPanel panel = new aaThemedPanel { Location = Point.Empty, Size = new Size(300, 60) })
            {
                // The child's right edge is at 60.
                panel.Controls.Add(new Label { Location = new Point(10, 10), Size = new Size(50, 20) });
                form.Controls.Add(panel);
                // Showing the form creates the handles the panel needs to paint.
                form.Show();

                using (Bitmap whole = Paint(panel))
                {
                    // Without SizeToChildren the whole width is the back colour.
                    Assert.True(Near(panel.BackColor, whole.GetPixel(150, 1)));
                }
                panel.SizeToChildren = true;
                using (Bitmap sized = Paint(panel))
                {
                    Assert.True(Near(panel.BackColor, sized.GetPixel(5, 1)));
                    // Past the child (right edge 60, plus 6) the horizontal side-bar gradient shows.
                    Assert.False(Near(panel.BackColor, sized.GetPixel(80, 1)));
                    // The far right edge shows the side-bar end colour of the theme.
                    Assert.True(Near(Theme(EUserInterfacePart.Ui_Panel_Framing_SideBar_BackEnd), sized.GetPixel(298, 30)));
                }
                panel.SizeToChildren = false;
                // SizeToChildren off again, and both gradient ends set to one colour.
                panel.BackColor = panel.BackEndColor = Color.FromArgb(120, 200, 120);
                using (Bitmap plain = Paint(panel))
                {
                    // A gradient of one colour is that colour.
                    Assert.True(Near(panel.BackColor, plain.GetPixel(150, 30)));
                }
            }
        }

        [Fact]
        public void ThemedTabsAreOwnerDrawnAndTheirPagesPainted()
        {
            // Theming must be on for owner drawing; Dispose turns it back off.
            aaThemeUtilities.ThemeEnabled = true;
            using (Form form = new Form { ClientSize = new Size(300, 200) })
            using (TabControl tabs = new TabControl { Location = Point.Empty, Size = new Size(300, 200) })
            using (aaTabControlExtender extender = new aaTabControlExtender())
            {
                TabPage page = new TabPage("First");
                tabs.TabPages.Add(page);
                tabs.TabPages.Add(new TabPage("Second"));
                form.Controls.Add(tabs);
                // With theming on, this switches the tab control to OwnerDrawFixed.
                extender.SetUserDrawnTabs(tabs, true);
                extender.SetUserPainted(page, true);
                form.Show();
                // Lets pending window messages run so the tabs are laid out before GetTabRect and
                // painting.
                Application.DoEvents();

                Assert.Equal(TabDrawMode.OwnerDrawFixed, tabs.DrawMode);
                using (Bitmap tabBitmap = Paint(tabs))
                using (Bitmap pageBitmap = Paint(page))
                {
                    Rectangle second = tabs.GetTabRect(1);
                    // A point just inside the unselected second tab shows the tab background.
                    Assert.True(Near(Theme(EUserInterfacePart.UIPART_TAB_BACKGROUND), tabBitmap.GetPixel(second.Left + 3, second.Top + 3)));
                    Assert.True(Near(Theme(EUserInterfacePart.UIPART_TAB_BACKGROUND), pageBitmap.GetPixel(10, 1)));
                    // The painted page runs from the tab background at its top row to the control
                    // background near its bottom.
                    Assert.True(Near(Theme(EUserInterfacePart.UIPART_CONTROL_BACKGROUND), pageBitmap.GetPixel(10, page.Height - 2)));
                }
            }
        }

        [Fact]
        public void WithoutTheThemeTabsKeepTheirOwnDrawing()
        {
            using (TabControl tabs = new TabControl())
            using (TabControl other = new TabControl())
            using (TabPage painted = new TabPage())
            using (TabPage plain = new TabPage())
            using (aaTabControlExtender extender = new aaTabControlExtender())
            {
                // With theming off, these calls store values but leave the tab control's drawing
                // mode alone.
                extender.SetUserDrawnTabs(tabs, true);
                extender.SetUserDrawnTabs(other, false);
                extender.SetUserPainted(painted, true);
                extender.SetUserPainted(plain, false);

                // Each control keeps its own value.
                Assert.True(extender.GetUserDrawnTabs(tabs));
                Assert.False(extender.GetUserDrawnTabs(other));
                Assert.True(extender.GetUserPainted(painted));
                Assert.False(extender.GetUserPainted(plain));
                // Normal, unlike the OwnerDrawFixed seen when theming is on.
                Assert.Equal(TabDrawMode.Normal, tabs.DrawMode);
            }
        }
    }
}
