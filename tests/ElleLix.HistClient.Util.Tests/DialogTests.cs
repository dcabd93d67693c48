/*
 * xUnit tests that show the aaSandBox dialogs and answer them through StandIns.Answer, whose
 * second delegate reads and presses controls on the form that appears. Each test then checks the
 * DialogResult and the values handed back through ref and out arguments. Two tests set a
 * FormStartPosition entry in the "mode x y" form that WindowsFunction.GetFormStartPosition parses,
 * here mode 1 at 40, 50. The colour test points XDG_CONFIG_HOME at a temp folder. Dispose, which
 * xUnit runs after each test, clears both environment variables so one test's settings do not
 * reach the next.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class DialogTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HISTCLIENT_PROFILE", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }

        private static void Click(Form form, string button)
        {
            StandIns.FindButton(form, button).PerformClick();
        }

        [Fact]
        public void MessageBoxClosesTheSplashAndAnswersTheButtonPressed()
        {
            aaSplashScreen splash = new aaSplashScreen();
            // Closing a modeless form disposes it, so IsDisposed below shows that the message box
            // closed the splash.
            splash.Show();
            string text = null;

            DialogResult result = StandIns.Answer(
                () => aaSandBox.MessageBox(null, new string('x', 1500), "Caption", MessageBoxButtons.YesNo, MessageBoxIcon.Question),
                form => { text = form.Text; Click(form, "No"); });

            Assert.Equal(DialogResult.No, result);
            Assert.Equal("Caption", text);
            Assert.True(splash.IsDisposed);
            // Text longer than 1024 characters is cut to its first 1024 with "..." appended, so
            // 1500 x's become 1024 x's plus "..."; "short" comes back unchanged.
            Assert.Equal(new string('x', 1024) + "...", aaSandBox.BufferCheck(new string('x', 1500)));
            Assert.Equal("short", aaSandBox.BufferCheck("short"));
        }

        [Fact]
        public void ShowMessageLinksTheSearchTextAndShowsTheIcon()
        {
            string text = "No licence was found. Ask online support for one.";
            LinkLabel link = null;
            Image icon = null;

            // The handler checks that the caption is "Warning" and collects the link label and the
            // picture box.
            DialogResult result = StandIns.Answer(() => aaSandBox.ShowMessage(text), form =>
            {
                link = StandIns.Find<LinkLabel>(form, l => true);
                icon = StandIns.Find<PictureBox>(form, p => true).Image;
                Assert.Equal("Warning", form.Text);
                // Enter presses the accept button.
                ((Button)form.AcceptButton).PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            // "online support" begins at index 26 of the message and is 14 characters long, so the
            // link covers exactly those characters.
            Assert.Equal(text.IndexOf("online support"), link.LinkArea.Start);
            Assert.Equal("online support".Length, link.LinkArea.Length);
            Assert.Equal("https://online.vendor.example/", link.Links[0].Description);
            Assert.IsType<Bitmap>(icon);

            // A text without the search text is shown without a link.
            result = StandIns.Answer(() => aaSandBox.ShowMessage("No licence was found."), form =>
            {
                link = StandIns.Find<LinkLabel>(form, l => true);
                ((Button)form.AcceptButton).PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Empty(link.Links);
        }

        [Fact]
        public void SaveDialogAtTheProfilePositionHandsBackTheNameTyped()
        {
            StandIns.SetProfile("FormStartPosition=1 40 50");
            string folder = StandIns.NewTempFolder();
            string name = "marks.csv";

            DialogResult result = StandIns.Answer(() => aaSandBox.ChooseSaveFileName("CSV files|*.csv", 1, folder, ref name), form =>
            {
                // The file name box is found by the name passed in through ref; typing another
                // name and pressing Save must hand back that name joined to the folder passed as
                // the initial directory.
                StandIns.Find<ComboBox>(form, box => box.Text == "marks.csv").Text = "other.csv";
                Click(form, "Save");
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(Path.Combine(folder, "other.csv"), name);
        }

        [Fact]
        public void OpenDialogRefusesAMissingFileAndTakesAnExistingOne()
        {
            string folder = StandIns.NewTempFolder();
            string existing = Path.Combine(folder, "marks.csv");
            File.WriteAllText(existing, "0:05;1");
            string name = "ignored.csv";
            string[] names = null;
            int messages = 0;
            // The first name typed is missing and the second exists; step picks the next one each
            // time the open dialog reaches the handler.
            string[] typed = { Path.Combine(folder, "missing.csv"), existing };
            int step = 0;

            DialogResult result = StandIns.Answer(() =>
            {
                string[] chosen;
                DialogResult answer = aaSandBox.ChooseOpenFileName("CSV files|*.csv", 1, false, ref name, out chosen);
                names = chosen;
                return answer;
            }, form =>
            {
                // Forms whose type is named MessageBoxForm are the box refusing the missing file;
                // it is answered with OK and counted, and the open dialog reaches the handler
                // again.
                if (form.GetType().Name == "MessageBoxForm")
                {
                    messages++;
                    Click(form, "OK");
                }
                else
                {
                    // Drop-down-list boxes cannot take typed text, so only an editable plain
                    // ComboBox is taken as the file name box.
                    StandIns.Find<ComboBox>(form, box => box.GetType() == typeof(ComboBox) && box.DropDownStyle != ComboBoxStyle.DropDownList).Text = typed[step++];
                    Click(form, "Open");
                }
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.True(messages > 0);
            // The initial "ignored.csv" is replaced by the existing file in both name and the
            // array handed back.
            Assert.Equal(existing, name);
            Assert.Equal(new[] { existing }, names);
        }

        [Fact]
        public void FolderDialogHandsBackTheFolder()
        {
            string folder = StandIns.NewTempFolder();
            string chosen = folder;

            DialogResult result = StandIns.Answer(() => aaSandBox.ChooseFolder(ref chosen), form => Click(form, "OK"));

            Assert.Equal(DialogResult.OK, result);
            // The trailing '/' is trimmed before comparing, because the folder may come back with
            // one.
            Assert.Equal(folder, chosen.TrimEnd('/'));
        }

        [Fact]
        public void ColourDialogKeepsTheCustomColoursUnderCompanyAndProduct()
        {
            string config = StandIns.NewTempFolder();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            // The colours file sits under the config folder, then the company folder, then the
            // product folder.
            string colors = Path.Combine(config, "ElleLix", "Historian Client", "colors.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(colors));
            Color color = Color.Red;

            Assert.Equal(DialogResult.OK, StandIns.Answer(() => aaSandBox.ChooseColor(ref color), form => Click(form, "OK")));
            Assert.Equal(Color.Red.ToArgb(), color.ToArgb());
            Assert.True(File.Exists(colors));

            // Sixteen values i*4096+i, e.g. 4097 for i 1 and 65552 for i 16; after OK the file
            // must hold the same text, so colours read from it are written back in the same
            // comma-separated form.
            string saved = string.Join(",", Enumerable.Range(1, 16).Select(i => (i * 4096 + i).ToString()));
            File.WriteAllText(colors, saved);
            Assert.Equal(DialogResult.OK, StandIns.Answer(() => aaSandBox.ChooseColor(ref color), form => Click(form, "OK")));
            Assert.Equal(saved, File.ReadAllText(colors));
        }

        [Fact]
        public void FontDialogHandsBackTheFont()
        {
            Font font = new Font(FontFamily.GenericSansSerif, 12f);

            DialogResult result = StandIns.Answer(() => aaSandBox.ChooseFont(ref font), form => Click(form, "OK"));

            Assert.Equal(DialogResult.OK, result);
            // Pressing OK without changes must hand back the 12-point size.
            Assert.Equal(12f, font.Size);
        }

        [Fact]
        public void PrintDialogAtTheProfilePositionReturnsTheAnswer()
        {
            StandIns.SetProfile("FormStartPosition=1 40 50");

            // Cancel must come back as the answer while the profile start position is set.
            DialogResult result = StandIns.Answer(() => aaSandBox.Print(new PrintDocument()), form => Click(form, "Cancel"));

            Assert.Equal(DialogResult.Cancel, result);
        }
    }
}
