/*
 * Wraps the Windows Forms common dialogs (folder, open file, save file, font, color, print, print
 * preview and page setup) and message boxes behind static methods that return a DialogResult and
 * pass the user's choice back through ref or out parameters. Each Choose method checks UseSandBox.
 * One branch calls the matching Do method directly. The other stores the inputs in named data
 * slots of a second AppDomain, creates a remote class there whose constructor runs the same Do
 * method, and reads the results back from the slots. Custom colors picked in the color dialog are
 * kept between sessions in a comma-separated file under the user folder.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.IO;
using System.Linq;

using ElleLix.Diagnostics;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Hides the type from COM. Demands the named "Execution" permission set from every caller on
    /// the stack before any member runs. Most methods repeat the same demand on themselves.
    /// </summary>
    [ComVisible(false)]
    [PermissionSet(SecurityAction.Demand, Name = "Execution")]
    public class aaSandBox
    {
        /// <summary>
        /// Its signature matches DoPrint, DoPrintPreview and DoPageSetup, so Print, PrintPreview
        /// and PageSetup can start any of them with BeginInvoke and collect the DialogResult with
        /// EndInvoke.
        /// </summary>
        private delegate DialogResult PrintDialogDelegate(PrintDocument printDocument);

        #region members

        /// <summary>
        /// These are keys of the AppDomain data slots through which aaSandBox and the remote dialog
        /// classes exchange inputs and results. Both sides read these same fields. Stored values
        /// are plain strings, ints, bools, string arrays and DialogResult values; a font travels as
        /// its FontConverter string and a color as its ARGB int.
        /// </summary>
        internal static readonly string DialogResultString = "aaDialogResultString";
        internal static readonly string SelectedFolderString = "aaSelectedFolderString";
        internal static readonly string FileNameString = "aaFileNameString";
        internal static readonly string FileNamesString = "aaFileNamesString";
        internal static readonly string FileFilterString = "aaFileFilterString";
        internal static readonly string FileFilterIndexString = "aaFileFilterIndexString";
        internal static readonly string FileMultiSelectString = "aaFileMultiSelectString";
        internal static readonly string FileInitialDirectoryString = "aaFileInitialDirectoryString";
        internal static readonly string FontString = "aaFontString";
        internal static readonly string ColorString = "aaColorString";
        /// <summary>
        /// Created once by the static constructor and reused by every sandboxed call. Slot values
        /// stay in the domain between calls until overwritten, so each Choose method writes every
        /// key its remote class reads before creating that class.
        /// </summary>
        private static AppDomain s_appDomain;

        static bool s_bUseSandBox = true;
        /// <summary>
        /// Supplies the search text, title, warning icon, product name and error texts used by
        /// ShowMessage and the error boxes.
        /// </summary>
        private static aaLocalizer s_localizer;
        #endregion


        #region constructors
        /// <summary>
        /// Runs once before the first use of any member, so even calls that take the direct branch
        /// cause the second AppDomain to be created. The localizer is loaded first. The
        /// unrestricted set is asserted only around CreateDomain and reverted right after.
        /// </summary>
        static aaSandBox()
        {
            s_localizer = aaLocalizer.GetLocalizer("ElleLix.HistClient.Util.Localization");

            PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);
            permissionSet.Assert();

            s_appDomain = AppDomain.CreateDomain("HistClient SandBox");
            CodeAccessPermission.RevertAssert();
        }
        #endregion


        #region properties
        /// <summary>
        /// The getter returns false whatever the setter stored, so every UseSandBox check in this
        /// class selects the in-process Do branch. The setter only records the value in
        /// s_bUseSandBox.
        /// </summary>
        public static bool UseSandBox
        {
            [PermissionSet(SecurityAction.Demand, Name = "Execution")]
            get
            {
                return false;
            }

            [PermissionSet(SecurityAction.Demand, Name = "Execution")]
            set
            {
                s_bUseSandBox = value;
            }
        }
        #endregion


        #region methods
        /// <summary>
        /// Shows a native message box through WindowsFunction, after calling
        /// aaSplashScreen.CloseForm and trimming caption and text with BufferCheck. A null owner
        /// becomes IntPtr.Zero, so the box then has no owner window.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult MessageBox(IWin32Window owner,
                                              string text, string caption,
                                              MessageBoxButtons buttons,
                                              MessageBoxIcon icon)
        {
            aaSplashScreen.CloseForm();

            caption = aaSandBox.BufferCheck(caption);
            text = aaSandBox.BufferCheck(text);

            // Buttons and icon are combined with a bitwise OR because their enum values occupy
            // separate bits. For example, OK (0) with Error (16) gives 16, and YesNo (4) with
            // Question (32) gives 36.
            return WindowsFunction.MessageBox(owner == null ? IntPtr.Zero : owner.Handle, text, caption, (int) buttons | (int) icon);
        }

        /// <summary>
        /// Caps a string at 1024 characters. A 1500-character string comes back as its first 1024
        /// characters plus "...", 1027 in all, and a warning is logged. Null, empty strings and
        /// strings of at most 1024 characters are returned unchanged.
        /// </summary>
        public static string BufferCheck(string s)
        {
            if (!string.IsNullOrEmpty(s) && s.Length > 1024)
            {
                s = s.Substring(0, 1024) + "...";
                Logger.LogWarning("Buffer overflow, input caption is greater that assigned size.");
            }
            return s;
        }
        /// <summary>
        /// Builds and shows a modal warning form: a white label holding the warning icon and a link
        /// label with the text, plus an OK button, all positioned from the text length. text must
        /// not be null, since AddLinkLabel calls IndexOf on it. The using blocks dispose the form,
        /// picture box, button and label once ShowDialog has returned.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public  static DialogResult ShowMessage(string text)
        {
            using (Form showForm = new Form())
            {
                // The search text marks the part of the message that becomes a clickable link. The
                // icon is fetched from the localizer's resource manager and cast to Bitmap.
                string searchText = s_localizer.GetString("SearchText");
                Bitmap icon = (Bitmap) s_localizer.ResourceManager.GetObject("warning-icon");
                using (PictureBox pictureBox = new PictureBox())
                {
                    pictureBox.Image = icon;
                    showForm.ShowInTaskbar = false;
                    showForm.Text = s_localizer.GetString("Title");
                    // The picture box is a fixed 46 by 56 area at (3, 10), just left of the link
                    // label, which starts at x = 40.
                    pictureBox.Height = 56;
                    pictureBox.Width = 46;
                    pictureBox.Location = new Point(3, 10);
                    LinkLabel displayLinkLabel = AddLinkLabel(text, searchText);
                    using (Button buttonOk = new Button())
                    {
                        buttonOk.Text = "OK";
                        using (Label displayLabel = new Label())
                        {
                            displayLabel.Controls.Add(displayLinkLabel);
                            displayLabel.BackColor = Color.White;
                            // Sizes grow one pixel per character of text. For a 100-character
                            // text, the label is 400 by 70, the OK button sits at (250, 78), and
                            // the form's client area, set in SetControlsOnForm, is 365 by 105.
                            displayLabel.Size = new Size((text.Length + 300), 70);
                            displayLabel.Location = new Point(0, 1);
                            // The picture box and link label are children of the label, not of the
                            // form. Only the label and the OK button are added to the form itself.
                            displayLabel.Controls.Add(pictureBox);
                            // Clicking the button closes the modal form with DialogResult.OK,
                            // which becomes ShowMessage's return value.
                            buttonOk.DialogResult = DialogResult.OK;
                            buttonOk.Location = new Point(text.Length + 150, 78);
                            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                            return SetControlsOnForm(text, showForm, displayLinkLabel, buttonOk, displayLabel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The link covers the first occurrence of searchText in text. Setting LinkArea creates the
        /// entry that Links[0] refers to, and that entry's Description holds the address that is
        /// opened on click. A text without searchText gets no link.
        /// </summary>
        private static LinkLabel AddLinkLabel(string text, string searchText)
        {
            int linkStart = text.IndexOf(searchText);
            // Example: with a 6-character search text found at index 12, the link covers
            // characters 12 through 17. When IndexOf returns -1, the area is the empty range (0,
            // 0).
            LinkLabel displayLinkLabel = new LinkLabel() { LinkArea = (linkStart < 0) ? new LinkArea(0, 0) : new LinkArea(linkStart, searchText.Length) };
            displayLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(displayLinkLabel_LinkClicked);
            displayLinkLabel.Text = text;
            if (linkStart >= 0)
            {
                displayLinkLabel.Links[0].Description = "https://online.vendor.example/";
            }
            displayLinkLabel.Location = new Point(40, 10);
            // AutoSize lets the label widen to fit the whole text instead of clipping it.
            displayLinkLabel.AutoSize = true;
            return displayLinkLabel;
        }

        /// <summary>
        /// Applies the form layout and shows it modally. ShowDialog blocks until the form closes.
        /// It returns OK from the button, or Cancel when the form is closed from its title bar.
        /// </summary>
        private static DialogResult SetControlsOnForm(string text, Form showForm, LinkLabel displayLinkLabel, Button buttonOk, Label displayLabel)
        {
            // Adds Right to the link label's existing anchors, so the label keeps its distance
            // from its parent's right edge.
            displayLinkLabel.Anchor = displayLinkLabel.Anchor | AnchorStyles.Right;
            showForm.AutoScaleMode = AutoScaleMode.Font;
            showForm.ClientSize = new System.Drawing.Size((text.Length + 265), 105);
            showForm.Controls.AddRange(new Control[] { displayLabel, buttonOk });
            // A fixed dialog border without minimize and maximize boxes keeps the form at the size
            // computed from the text.
            showForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            showForm.StartPosition = FormStartPosition.CenterScreen;
            showForm.MinimizeBox = false;
            showForm.MaximizeBox = false;
            // Lets the Enter key trigger the OK button.
            showForm.AcceptButton = buttonOk;
            return showForm.ShowDialog();
        }

        /// <summary>
        /// Passes the clicked link's Description to Process.Start, which hands it to the shell to
        /// open.
        /// </summary>
        private static void displayLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Link.Description);
        }

        /// <summary>
        /// Shows a folder browser starting at folder and writes the chosen path back into folder.
        /// In the sandbox branch, the value passes through the SelectedFolderString slot. The
        /// aaRemoteFolderBrowserDialog constructor reads it inside s_appDomain, runs
        /// DoChooseFolder, and stores the folder and result for this method to read back.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseFolder(ref string folder)
        {
            DialogResult result;

            if (UseSandBox == true)
            {
                // The asserted set covers only path discovery and read access to the remote
                // class's assembly file, plus ControlAppDomain. RevertAssert in finally removes
                // the assertion even if the remote side throws.
                PermissionSet permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, typeof(aaRemoteFolderBrowserDialog).Assembly.Location));
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, typeof(aaRemoteFolderBrowserDialog).Assembly.Location));
                permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
                permissionSet.Assert();
                try
                {
                    // This slot must be set before CreateInstanceFrom, because the remote
                    // constructor reads it while the instance is being created.
                    s_appDomain.SetData(SelectedFolderString, folder);

                    // Ensures that the created assembly resides in the target domain. 
                    s_appDomain.CreateInstanceFrom(typeof(aaRemoteFolderBrowserDialog).Assembly.Location, typeof(aaRemoteFolderBrowserDialog).FullName);

                    // These casts rely on the remote constructor having written both slots. An
                    // unset DialogResultString slot yields null, and unboxing null to DialogResult
                    // throws.
                    folder = (string)s_appDomain.GetData(SelectedFolderString);
                    result = (DialogResult)s_appDomain.GetData(DialogResultString);
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
            }
            else
            {
                result = DoChooseFolder(ref folder);
            }
            return result;
        }
        

        /// <summary>
        /// Runs the folder browser in the current domain, without a new-folder button. folder is
        /// overwritten with SelectedPath whatever the result, so callers can tell a choice from a
        /// cancel only by the returned DialogResult.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        internal static DialogResult DoChooseFolder(ref string folder)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.ShowNewFolderButton = false;
                folderBrowserDialog.SelectedPath = folder;

                DialogResult dialogResult = folderBrowserDialog.ShowDialog();

                folder = folderBrowserDialog.SelectedPath;

                return dialogResult;
            }
        }

        /// <summary>
        /// Forwards to the six-argument overload with a null initial folder.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseOpenFileName(string filter,
                                                      int filterIndex,
                                                      bool bMultiSelect,
                                                      ref string fileName,
                                                      out string[] fileNames)
        {
            return aaSandBox.ChooseOpenFileName(filter, filterIndex, bMultiSelect, null, ref fileName, out fileNames);
        }

        /// <summary>
        /// Shows an open-file dialog and returns the chosen name and names. The sandbox branch
        /// fills all five input slots before asserting permissions. After the remote class's
        /// constructor has run, it reads FileNameString, FileNamesString and DialogResultString
        /// back.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseOpenFileName(string filter,
                                                      int filterIndex,
                                                      bool multiSelect,
                                                      string initialFolder,
                                                      ref string fileName,
                                                      out string[] fileNames)
        {
            DialogResult result;

            if (UseSandBox == true)
            {
                s_appDomain.SetData(FileFilterString, filter);
                s_appDomain.SetData(FileFilterIndexString, filterIndex);
                s_appDomain.SetData(FileMultiSelectString, multiSelect);
                s_appDomain.SetData(FileInitialDirectoryString, initialFolder);
                s_appDomain.SetData(FileNameString, fileName);

                PermissionSet permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, typeof(aaRemoteOpenFileDialog).Assembly.Location));
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, typeof(aaRemoteOpenFileDialog).Assembly.Location));
                permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
                permissionSet.Assert();
                try
                {
                    // Ensures that the created assembly resides in the target domain. 
                    s_appDomain.CreateInstanceFrom(typeof(aaRemoteOpenFileDialog).Assembly.Location, typeof(aaRemoteOpenFileDialog).FullName);

                    fileName = (string)s_appDomain.GetData(FileNameString);
                    // The remote side stores null here unless its dialog ended with OK, the same
                    // value the direct branch gives through its out parameter.
                    fileNames = (string[])s_appDomain.GetData(FileNamesString);
                    result = (DialogResult)s_appDomain.GetData(DialogResultString);
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
            }
            else
            {
                result = DoChooseOpenFileName(filter, filterIndex, multiSelect, initialFolder, ref fileName, out fileNames);
            }

            return result;
        }

        /// <summary>
        /// Returns DialogResult.Abort after any exception; the error is shown to the user and
        /// logged. fileName carries the initial name in; unless the result is OK, fileNames stays
        /// null and fileName comes back "".
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        internal static DialogResult DoChooseOpenFileName(string filter,
                                                          int filterIndex,
                                                          bool bMultiSelect,
                                                          string initialFolder,
                                                          ref string fileName,
                                                          out string[] fileNames)
        {
            fileNames = null;
            // The incoming name is copied before the ref parameter is reset, because the dialog's
            // FileName is set from this copy.
            string initialFileName = fileName;
            fileName = "";

            try
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    // Filter holds label|pattern pairs joined by "|". With "Text|*.txt|All|*.*", a
                    // filterIndex of 2 preselects the All entry.
                    openFileDialog.Filter = filter;

                    // FilterIndex is 1 based index.
                    openFileDialog.FilterIndex = filterIndex;

                    openFileDialog.Multiselect = bMultiSelect;
                    openFileDialog.InitialDirectory = initialFolder;
                    openFileDialog.FileName = initialFileName;
                    // With both checks on, the dialog itself rejects names of files or folders
                    // that do not exist before it can close with OK.
                    openFileDialog.CheckFileExists = true;
                    openFileDialog.CheckPathExists = true;

                    int xPosition;
                    int yPosition;
                    DialogResult dialogResult;

                    // When GetFormStartPosition returns 1, a DialogPosition instance is created
                    // just before ShowDialog and disposed right after it, so it exists only while
                    // the dialog is open. Any other return value shows the dialog without it. The
                    // save, color, print and page setup methods follow the same pattern.
                    if (WindowsFunction.GetFormStartPosition(out xPosition, out yPosition) == 1)
                    {
                        DialogPosition dialogPosition = new DialogPosition();
                        dialogResult = openFileDialog.ShowDialog();
                        dialogPosition.Dispose();
                    }
                    else
                    {
                        dialogResult = openFileDialog.ShowDialog();
                    }

                    if (dialogResult == DialogResult.OK)
                    {
                        fileName = openFileDialog.FileName;
                        // FileNames is an array of every selected file, with one element when
                        // multiselect is off; FileName is the first selection.
                        fileNames = openFileDialog.FileNames;
                    }

                    return dialogResult;
                }
            }
            catch (Exception e)
            {
                // The error box gets the short exception message through aaSandBox.MessageBox. The
                // log gets the full exception text, including the stack trace, in the same
                // localized format.
                aaSandBox.MessageBox(
                    null,
                    s_localizer.Format("aaUtilities_ErrOpenFile", e.Message),
                    s_localizer.GetString("aaNewProductName"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                Logger.LogError(s_localizer.Format("aaUtilities_ErrOpenFile", e.ToString()));
            }

            return DialogResult.Abort;
        }

        /// <summary>
        /// Save counterpart of ChooseOpenFileName. In the sandbox branch, it writes four input
        /// slots and reads back only the file name and the result.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseSaveFileName(string filter,
                                                      int filterIndex,
                                                      string initialDirectory,
                                                      ref string fileName)
        {
            DialogResult result;

            if (UseSandBox == true)
            {
                s_appDomain.SetData(FileFilterString, filter);
                s_appDomain.SetData(FileFilterIndexString, filterIndex);
                s_appDomain.SetData(FileInitialDirectoryString, initialDirectory);
                s_appDomain.SetData(FileNameString, fileName);

                PermissionSet permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, typeof(aaRemoteSaveFileDialog).Assembly.Location));
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, typeof(aaRemoteSaveFileDialog).Assembly.Location));
                permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
                permissionSet.Assert();
                try
                {
                    // Ensures that the created assembly resides in the target domain. 
                    s_appDomain.CreateInstanceFrom(typeof(aaRemoteSaveFileDialog).Assembly.Location, typeof(aaRemoteSaveFileDialog).FullName);

                    fileName = (string)s_appDomain.GetData(FileNameString);
                    result = (DialogResult)s_appDomain.GetData(DialogResultString);
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
            }
            else
            {
                result = DoChooseSaveFileName(filter, filterIndex, initialDirectory, ref fileName);
            }
            return result;
        }

        /// <summary>
        /// Has no catch, so an exception from the dialog reaches the caller. fileName is
        /// overwritten with the dialog's FileName whatever the result.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        internal static DialogResult DoChooseSaveFileName(string filter,
                                                          int filterIndex,
                                                          string initialDirectory,
                                                          ref string fileName)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = filter;

                // FilterIndex is 1 based index.
                saveFileDialog.FilterIndex = filterIndex;

                saveFileDialog.InitialDirectory = initialDirectory;
                saveFileDialog.FileName = fileName;
                // Makes the dialog ask for confirmation when the chosen file already exists.
                saveFileDialog.OverwritePrompt = true;

                int xPosition;
                int yPosition;
                DialogResult dialogResult;

                if (WindowsFunction.GetFormStartPosition(out xPosition, out yPosition) == 1)
                {
                    DialogPosition dialogPosition = new DialogPosition();
                    dialogResult = saveFileDialog.ShowDialog();
                    dialogPosition.Dispose();
                }
                else
                {
                    dialogResult = saveFileDialog.ShowDialog();
                }

                fileName = saveFileDialog.FileName;

                return dialogResult;
            }
        }

        /// <summary>
        /// Shows a font dialog starting from font and writes the choice back. In the sandbox
        /// branch, the font goes out as its FontConverter string (a form like "Arial, 10pt") and a
        /// new Font is parsed from the returned string. font therefore ends up referring to a new
        /// object, not the one the dialog used.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseFont(ref Font font)
        {
            DialogResult result;

            if (UseSandBox == true)
            {
                FontConverter fontConverter = new FontConverter();

                s_appDomain.SetData(FontString, fontConverter.ConvertToString(font));

                PermissionSet permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, typeof(aaRemoteFontDialog).Assembly.Location));
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, typeof(aaRemoteFontDialog).Assembly.Location));
                permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
                permissionSet.Assert();
                try
                {
                    // Ensures that the created assembly resides in the target domain. 
                    s_appDomain.CreateInstanceFrom(typeof(aaRemoteFontDialog).Assembly.Location, typeof(aaRemoteFontDialog).FullName);

                    // The font rebuilt here belongs to the caller; the remote side disposes its
                    // own copy after converting it.
                    font = (Font)fontConverter.ConvertFromString((string)s_appDomain.GetData(FontString));
                    result = (DialogResult)s_appDomain.GetData(DialogResultString);
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
            }
            else
            {
                result = DoChooseFont(ref font);
            }
            return result;
        }

        /// <summary>
        /// Keeps reopening the font dialog until ShowDialog returns without throwing. Each
        /// exception is shown in an error box and logged, then the loop starts over, so the method
        /// only ever exits by returning a dialog result.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        internal static DialogResult DoChooseFont(ref Font font)
        {
            using (FontDialog fontDialog = new FontDialog())
            {
                fontDialog.Font = font;
                // FontMustExist makes the dialog reject typed font names that are not installed.
                fontDialog.FontMustExist = true;
                fontDialog.ScriptsOnly = true;

                while (true)
                {
                    try
                    {
                        DialogResult result = fontDialog.ShowDialog();

                        // font is assigned from the dialog for every result, not only OK, so
                        // callers check the returned value to tell a cancel.
                        font = fontDialog.Font;
                        return result;
                    }
                    catch (Exception e)
                    {
                        aaSandBox.MessageBox(null,
                                             s_localizer.GetString("aaUtilities_FontErr") + e.Message,
                                             s_localizer.GetString("aaNewProductName"),
                                             MessageBoxButtons.OK,
                                             MessageBoxIcon.Error);

                        Logger.LogError(s_localizer.GetString("aaUtilities_FontErr") + e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Shows the color dialog and writes the chosen color back into color. In the sandbox
        /// branch, the color crosses the domain boundary as a single ARGB int in ColorString.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult ChooseColor(ref Color color)
        {
            DialogResult result;

            if (UseSandBox == true)
            {
                // Example: opaque red becomes ToArgb() = -65536 (0xFFFF0000), and
                // Color.FromArgb(-65536) gives back A=255, R=255, G=0, B=0. The rebuilt value is
                // equal in ARGB but is no longer a named color.
                s_appDomain.SetData(ColorString, color.ToArgb());

                PermissionSet permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, typeof(aaRemoteColorDialog).Assembly.Location));
                permissionSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, typeof(aaRemoteColorDialog).Assembly.Location));
                permissionSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.ControlAppDomain));
                permissionSet.Assert();
                try
                {
                    // Ensures that the created assembly resides in the target domain. 
                    s_appDomain.CreateInstanceFrom(typeof(aaRemoteColorDialog).Assembly.Location, typeof(aaRemoteColorDialog).FullName);

                    color = Color.FromArgb((int)s_appDomain.GetData(ColorString));
                    result = (DialogResult)s_appDomain.GetData(DialogResultString);
                }
                finally
                {
                    CodeAccessPermission.RevertAssert();
                }
            }
            else
            {
                result = DoChooseColor(ref color);
            }
            return result;
        }

        /// <summary>
        /// Loads the saved custom colors before showing the dialog, and saves the dialog's custom
        /// colors only after OK. An empty restore result leaves the dialog's own default custom
        /// colors in place. color is written back whatever the result.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        internal static DialogResult DoChooseColor(ref Color color)
        {
            using (aaColorDialog colorDialog = new aaColorDialog())
            {
                int[] customColors = RestoreCustomColors();

                if (customColors.Length != 0)
                {
                    colorDialog.CustomColors = customColors;
                }

                colorDialog.Color = color;

                int xPosition;
                int yPosition;
                DialogResult dialogResult;

                if (WindowsFunction.GetFormStartPosition(out xPosition, out yPosition) == 1)
                {
                    DialogPosition dialogPosition = new DialogPosition();
                    dialogResult = colorDialog.ShowDialog();
                    dialogPosition.Dispose();
                }
                else
                {
                    dialogResult = colorDialog.ShowDialog();
                }

                color = colorDialog.Color;

                if (dialogResult == DialogResult.OK)
                {
                    customColors = colorDialog.CustomColors;

                    SaveCustomColors(customColors);
                }

                return dialogResult;
            }
        }

        /// <summary>
        /// Builds the path user folder, then company name, then product name, then colors.dat, from
        /// aaUtilities values. RestoreCustomColors and SaveCustomColors both use this one path.
        /// </summary>
        private static string GetCustomColorsFile()
        {
            return Path.Combine(
                Path.Combine(
                    Path.Combine(aaUtilities.GetUserFolderPath(), aaUtilities.GetCompanyName()),
                    aaUtilities.GetProductName()),
                "colors.dat");
        }

        /// <summary>
        /// Parses comma-separated decimal integers from the colors file; "255,65280" yields {255,
        /// 65280}. A missing file gives an empty array with no log entry. Any other failure gives
        /// an empty array and a log entry. One unparsable entry discards the whole list. An empty
        /// file also fails, because splitting "" gives one empty string, which Int32.Parse rejects.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        private static int[] RestoreCustomColors()
        {
            int[] customColors = new int[0];

            // Read from <user folder>/CompanyName/ProductName/colors.dat
            string colorsFile = GetCustomColorsFile();

            // Read access is asserted only for this one file, and the finally block reverts it
            // whether parsing succeeds or fails.
            FileIOPermission readFilePermission = new FileIOPermission(FileIOPermissionAccess.Read, colorsFile);
            readFilePermission.Assert();

            try
            {
                // FileShare.None makes the open fail if the file is already open elsewhere in a
                // conflicting way. The resulting IOException lands in the general catch, which
                // logs it and returns an empty array.
                using (FileStream stream = new FileStream(colorsFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    StreamReader reader = new StreamReader(stream);

                    string[] colors = reader.ReadToEnd().Split(new char[] { ',' });

                    // One slot per comma-separated part, so "1,2,3" gives a three-element array.
                    customColors = new int[colors.Length];

                    for (int i = 0; i < colors.Length; i++)
                    {
                        customColors[i] = Int32.Parse(colors[i]);
                    }

                    reader.Dispose();
                }
            }
            catch (FileNotFoundException)
            {
                customColors = new int[0];
            }
            catch (Exception ex)
            {
                Logger.LogError("RestoreCustomColors: " + ex.Message);

                customColors = new int[0];
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
            }
            return customColors;
        }

        /// <summary>
        /// Writes the colors as invariant-culture decimal integers joined by commas, the format
        /// RestoreCustomColors splits; {255, -1} becomes "255,-1". FileMode.Create replaces any
        /// earlier contents. Failures, such as a missing folder on the path, are logged and not
        /// rethrown, so the dialog result is unaffected.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        private static void SaveCustomColors(int[] customColors)
        {
            // Save to <user folder>/CompanyName/ProductName/colors.dat
            string colorsFile = GetCustomColorsFile();

            // Write access is asserted only for the colors file and reverted in finally.
            FileIOPermission writeFilePermission = new FileIOPermission(FileIOPermissionAccess.Write, colorsFile);
            writeFilePermission.Assert();

            try
            {
                string[] colors = new string[customColors.Length];

                for (int i = 0; i < customColors.Length; i++)
                {
                    colors[i] = customColors[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                using (FileStream stream = new FileStream(colorsFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    StreamWriter writer = new StreamWriter(stream);

                    writer.Write(string.Join(",", colors));

                    writer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("SaveCustomColors: " + ex.ToString());
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
            }
        }

        /// <summary>
        /// In the sandbox branch, DoPrint runs on a thread-pool thread through BeginInvoke, and the
        /// caller blocks on the wait handle until it finishes. EndInvoke then returns its
        /// DialogResult or rethrows whatever escaped. The other branch calls DoPrint on the calling
        /// thread.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult Print(PrintDocument printDocument)
        {
            if (UseSandBox == true)
            {
                PrintDialogDelegate printDialogDelegate = new PrintDialogDelegate(DoPrint);

                IAsyncResult asyncResult = printDialogDelegate.BeginInvoke(printDocument, null, null);

                asyncResult.AsyncWaitHandle.WaitOne();
                return printDialogDelegate.EndInvoke(asyncResult);
            }
            else
            {
                return DoPrint(printDocument);
            }
        }

        /// <summary>
        /// Shows the print dialog bound to printDocument, so the printer settings the user picks
        /// are stored in that document. It does not start printing itself. Any exception is shown
        /// through aaUtilities.ShowErrorMessage and turned into Abort.
        /// </summary>
        private static DialogResult DoPrint(PrintDocument printDocument)
        {
            try
            {
                using (PrintDialog printDialog = new PrintDialog())
                {
                    printDialog.Document = printDocument;

                    int xPosition;
                    int yPosition;
                    DialogResult dialogResult;

                    if (WindowsFunction.GetFormStartPosition(out xPosition, out yPosition) == 1)
                    {
                        DialogPosition dialogPosition = new DialogPosition();
                        dialogResult = printDialog.ShowDialog();
                        dialogPosition.Dispose();
                    }
                    else
                    {
                        dialogResult = printDialog.ShowDialog();
                    }

                    return dialogResult;
                }
            }
            catch (Exception err)
            {
                aaUtilities.ShowErrorMessage(err.Message, null);
            }

            return DialogResult.Abort;
        }


        /// <summary>
        /// Uses the same thread-pool and wait pattern as Print, running DoPrintPreview.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult PrintPreview(PrintDocument printDocument)
        {
            if (UseSandBox == true)
            {
                PrintDialogDelegate printDialogDelegate = new PrintDialogDelegate(DoPrintPreview);

                IAsyncResult asyncResult = printDialogDelegate.BeginInvoke(printDocument, null, null);

                asyncResult.AsyncWaitHandle.WaitOne();
                return printDialogDelegate.EndInvoke(asyncResult);
            }
            else
            {
                return DoPrintPreview(printDocument);
            }
        }

        /// <summary>
        /// The preview dialog renders the document's pages by running its print events, so document
        /// errors surface here. They are reported through ShowErrorMessage and returned as Abort.
        /// </summary>
        private static DialogResult DoPrintPreview(PrintDocument printDocument)
        {
            try
            {
                using (PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog())
                {
                    printPreviewDialog.Document = printDocument;

                    // Brings the printpreview form to front
                    printPreviewDialog.BringToFront();

                    // ShowDialog blocks until the preview window closes, and its result is
                    // returned as is.
                    return printPreviewDialog.ShowDialog();
                }
            }
            catch (Exception err)
            {
                aaUtilities.ShowErrorMessage(err.Message, null);
            }

            return DialogResult.Abort;
        }

        /// <summary>
        /// Uses the same thread-pool and wait pattern as Print, running DoPageSetup.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "Execution")]
        public static DialogResult PageSetup(PrintDocument printDocument)
        {
            if (UseSandBox == true)
            {
                PrintDialogDelegate printDialogDelegate = new PrintDialogDelegate(DoPageSetup);

                IAsyncResult asyncResult = printDialogDelegate.BeginInvoke(printDocument, null, null);

                asyncResult.AsyncWaitHandle.WaitOne();
                return printDialogDelegate.EndInvoke(asyncResult);
            }
            else
            {
                return DoPageSetup(printDocument);
            }
        }

        /// <summary>
        /// Lets the user edit the document's page settings and margins. Exceptions are reported
        /// through ShowErrorMessage and returned as Abort.
        /// </summary>
        private static DialogResult DoPageSetup(PrintDocument printDocument)
        {
            try
            {
                using (PageSetupDialog pageSetupDialog = new PageSetupDialog())
                {
                    // Lets the dialog display margins in millimetres and convert them when the
                    // system uses metric units.
                    pageSetupDialog.EnableMetric = true;
                    pageSetupDialog.Document = printDocument;

                    int xPosition;
                    int yPosition;
                    DialogResult dialogResult;

                    if (WindowsFunction.GetFormStartPosition(out xPosition, out yPosition) == 1)
                    {
                        DialogPosition dialogPosition = new DialogPosition();
                        dialogResult = pageSetupDialog.ShowDialog();
                        dialogPosition.Dispose();
                    }
                    else
                    {
                        dialogResult = pageSetupDialog.ShowDialog();
                    }

                    return dialogResult;
                }
            }
            catch (Exception err)
            {
                aaUtilities.ShowErrorMessage(err.Message, null);
            }

            return DialogResult.Abort;
        }

        #endregion
    }

    #region Currently not used, maybe needed in later release
    /// <summary>
    /// All the work happens in the constructor, which runs inside s_appDomain when ChooseFolder
    /// calls CreateInstanceFrom. It reads the folder slot, calls DoChooseFolder, and writes the
    /// folder and result back for ChooseFolder to read.
    /// </summary>
    internal class aaRemoteFolderBrowserDialog : MarshalByRefObject     
    {
        public aaRemoteFolderBrowserDialog()
        {
            string folder = (string)AppDomain.CurrentDomain.GetData(aaSandBox.SelectedFolderString);

            DialogResult result = aaSandBox.DoChooseFolder(ref folder);

            AppDomain.CurrentDomain.SetData(aaSandBox.SelectedFolderString, folder);
            AppDomain.CurrentDomain.SetData(aaSandBox.DialogResultString, result);
        }
    }

    /// <summary>
    /// Unboxes ColorString as an int, so ChooseColor must have stored the ARGB value first; an
    /// unset slot makes the cast throw. The chosen color goes back as an ARGB int next to the
    /// result.
    /// </summary>
    internal class aaRemoteColorDialog : MarshalByRefObject
    {
        public aaRemoteColorDialog()
        {
            Color color = Color.FromArgb((int)AppDomain.CurrentDomain.GetData(aaSandBox.ColorString));

            DialogResult result = aaSandBox.DoChooseColor(ref color);

            AppDomain.CurrentDomain.SetData(aaSandBox.ColorString, color.ToArgb());
            AppDomain.CurrentDomain.SetData(aaSandBox.DialogResultString, result);
        }
    }

    /// <summary>
    /// Rebuilds a Font from the string stored by ChooseFont, runs DoChooseFont, and stores the
    /// chosen font again as a string. Only that string leaves the domain.
    /// </summary>
    internal class aaRemoteFontDialog : MarshalByRefObject
    {
        public aaRemoteFontDialog()
        {
            FontConverter fontConverter = new FontConverter();
            Font font = (Font)fontConverter.ConvertFromString((string)AppDomain.CurrentDomain.GetData(aaSandBox.FontString));

            DialogResult result = aaSandBox.DoChooseFont(ref font);

            AppDomain.CurrentDomain.SetData(aaSandBox.FontString, fontConverter.ConvertToString(font));
            AppDomain.CurrentDomain.SetData(aaSandBox.DialogResultString, result);

            // Need to dispose of the font object following the ShowDialog.
            font.Dispose();
        }
    }

    /// <summary>
    /// Reads the four slots ChooseSaveFileName wrote; the filter index slot must hold an int. It
    /// then runs DoChooseSaveFileName and stores the file name and result.
    /// </summary>
    internal class aaRemoteSaveFileDialog : MarshalByRefObject
    {
        public aaRemoteSaveFileDialog()
        {
            string filter = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileFilterString);
            int filterIndex = (int)AppDomain.CurrentDomain.GetData(aaSandBox.FileFilterIndexString);
            string initialFolder = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileInitialDirectoryString);
            string fileName = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileNameString);

            DialogResult result = aaSandBox.DoChooseSaveFileName(filter, filterIndex, initialFolder, ref fileName);

            AppDomain.CurrentDomain.SetData(aaSandBox.FileNameString, fileName);
            AppDomain.CurrentDomain.SetData(aaSandBox.DialogResultString, result);
        }
    }

    /// <summary>
    /// Reads the five slots ChooseOpenFileName wrote, runs DoChooseOpenFileName, and stores the
    /// name, the names array (null unless OK) and the result.
    /// </summary>
    internal class aaRemoteOpenFileDialog : MarshalByRefObject
    {
        public aaRemoteOpenFileDialog()
        {
            string filter = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileFilterString);
            int filterIndex = (int)AppDomain.CurrentDomain.GetData(aaSandBox.FileFilterIndexString);
            bool multiSelect = (bool)AppDomain.CurrentDomain.GetData(aaSandBox.FileMultiSelectString);
            string initialFolder = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileInitialDirectoryString);
            string fileName = (string)AppDomain.CurrentDomain.GetData(aaSandBox.FileNameString);

            string[] fileNames = null;

            DialogResult result = aaSandBox.DoChooseOpenFileName(filter, filterIndex, multiSelect, initialFolder, ref fileName, out fileNames);

            AppDomain.CurrentDomain.SetData(aaSandBox.FileNameString, fileName);
            AppDomain.CurrentDomain.SetData(aaSandBox.FileNamesString, fileNames);
            AppDomain.CurrentDomain.SetData(aaSandBox.DialogResultString, result);
        }
    }
    #endregion           
}
