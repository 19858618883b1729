/*
 * Collects source files, an output folder and PDF options in a two-column form. Convert copies
 * every option into the static AppSettings, then builds a ConversionSettings holding one
 * ConversionJob per file and passes it to BaseConverter.CreateConverter(...).RunBatch(). Remove
 * security is handled inside the window instead, with one report box at the end. PrepareConversion
 * disables the whole form, and ResetUI re-enables it through BeginInvoke, so ResetUI can be called
 * from a worker thread once the window handle exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PDFtoTxt
{
    internal class MainWindow : Form
    {
        /// <summary>
        /// AddRow always adds a label and then a control, so with two columns each call fills
        /// exactly one row. Adding a lone control would shift every later label into the wrong
        /// column.
        /// </summary>
        private readonly TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };

        /// <summary>
        /// Convert casts SelectedIndex straight to ConversionFormat, so the items must stay in the
        /// enum's order. Nothing is preselected, so the index starts at -1 until the user picks a
        /// format.
        /// </summary>
        internal readonly ComboBox formatBox = List("Image to PDF", "Combine images into one PDF", "Word to PDF", "Excel to PDF", "PowerPoint to PDF", "Word conversion", "Image to PDF through ImageMagick", "CAD to PDF", "Remove security");

        /// <summary>
        /// Items are full paths, and Convert casts each one to string.
        /// </summary>
        internal readonly ListBox fileList = new ListBox { Width = 420, Height = 100 };

        /// <summary>
        /// Set from outside by the tests. Its text is used unchecked as the folder for every job's
        /// output path.
        /// </summary>
        internal readonly TextBox outputBox = new TextBox { Width = 340, Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) };

        /// <summary>
        /// Read only for Word conversion, where the chosen item becomes the output name's
        /// extension.
        /// </summary>
        private readonly ComboBox extensionBox = List(FileExtensions.Doc, FileExtensions.Docx, FileExtensions.Txt, FileExtensions.Html, FileExtensions.Epub, FileExtensions.Xml);

        /// <summary>
        /// The constructor selects index 4, A4, and ApplySettings stores the index itself rather
        /// than the text.
        /// </summary>
        private readonly ComboBox pageSizeBox = List("A0", "A1", "A2", "A3", "A4", "A5", "A6");

        /// <summary>
        /// The range is 0 to 200, and the value goes to SetDefaultMargin as a float.
        /// </summary>
        private readonly NumericUpDown marginBox = new NumericUpDown { Maximum = 200 };

        /// <summary>
        /// Stored inverted, as KeepOriginalFiles.
        /// </summary>
        private readonly CheckBox deleteSourceCheck = Check("Delete the source files after conversion");

        private readonly CheckBox userPasswordCheck = Check("User password");

        /// <summary>
        /// Also used as the password for Remove security, whether or not userPasswordCheck is
        /// ticked.
        /// </summary>
        private readonly TextBox userPasswordBox = new TextBox { Width = 200, UseSystemPasswordChar = true };

        private readonly CheckBox ownerPasswordCheck = Check("Owner password");

        private readonly TextBox ownerPasswordBox = new TextBox { Width = 200, UseSystemPasswordChar = true };

        /// <summary>
        /// Each permission box maps to one AppSettings.Allow flag in ApplySettings.
        /// </summary>
        private readonly CheckBox printingCheck = Check("Printing");

        private readonly CheckBox degradedPrintingCheck = Check("Degraded printing");

        private readonly CheckBox copyCheck = Check("Copy");

        private readonly CheckBox screenReadersCheck = Check("Screen readers");

        private readonly CheckBox assemblyCheck = Check("Assembly");

        private readonly CheckBox modifyContentsCheck = Check("Modify contents");

        private readonly CheckBox modifyAnnotationsCheck = Check("Modify annotations");

        private readonly CheckBox fillInCheck = Check("Fill in");

        /// <summary>
        /// Sets only StampDocumentProperties. The four text boxes below are copied whatever this
        /// box says.
        /// </summary>
        private readonly CheckBox propertiesCheck = Check("Set document properties");

        private readonly TextBox titleBox = new TextBox { Width = 340 };

        private readonly TextBox subjectBox = new TextBox { Width = 340 };

        private readonly TextBox keywordsBox = new TextBox { Width = 340 };

        private readonly TextBox authorBox = new TextBox { Width = 340 };

        /// <summary>
        /// Exposed so tests can call PerformClick.
        /// </summary>
        internal readonly Button convertButton = new Button { Text = "Convert", AutoSize = true };

        public MainWindow()
        {
            // The caption shows whether the registration file is accepted.
            Text = LicenseValidator.IsRegistered(ProductSettings.RegistrationFilePath) ? ProductSettings.RegisteredTip : ProductSettings.UnregisteredTip;
            Width = 640;
            Height = 720;
            extensionBox.SelectedIndex = 0;
            pageSizeBox.SelectedIndex = 4;
            Button addButton = new Button { Text = "Add", AutoSize = true };
            Button clearButton = new Button { Text = "Clear", AutoSize = true };
            Button browseButton = new Button { Text = "Browse", AutoSize = true };
            Button registerButton = new Button { Text = AppUtilities.RegisterCaption, AutoSize = true };
            addButton.Click += AddFiles;
            clearButton.Click += delegate { fileList.Items.Clear(); };
            browseButton.Click += BrowseOutput;
            registerButton.Click += delegate { AppUtilities.ShowRegistrationPrompt(); };
            convertButton.Click += Convert;
            // Rows appear in the order of these calls. Empty labels keep the label/control pairing
            // intact.
            AddRow("Format", formatBox);
            AddRow("Files", fileList);
            AddRow("", Row(addButton, clearButton));
            AddRow("Output folder", Row(outputBox, browseButton));
            AddRow("Save Word as", extensionBox);
            AddRow("Page size", pageSizeBox);
            AddRow("Margin", marginBox);
            AddRow("", deleteSourceCheck);
            AddRow("", Row(userPasswordCheck, userPasswordBox));
            AddRow("", Row(ownerPasswordCheck, ownerPasswordBox));
            AddRow("Permissions", Row(printingCheck, degradedPrintingCheck, copyCheck, screenReadersCheck));
            AddRow("", Row(assemblyCheck, modifyContentsCheck, modifyAnnotationsCheck, fillInCheck));
            AddRow("", propertiesCheck);
            AddRow("Title", titleBox);
            AddRow("Subject", subjectBox);
            AddRow("Keywords", keywordsBox);
            AddRow("Author", authorBox);
            AddRow("", Row(registerButton, convertButton));
            Controls.Add(layout);
        }

        /// <summary>
        /// Disabling the layout disables every child control, which blocks a second Convert click
        /// while a batch runs.
        /// </summary>
        internal void PrepareConversion()
        {
            layout.Enabled = false;
        }

        internal void ResetUI()
        {
            // BeginInvoke moves the work to the UI thread. It throws if the window handle has not
            // been created yet.
            BeginInvoke(new MethodInvoker(delegate
            {
                layout.Enabled = true;
                AppUtilities.ShowProgressFinished();
            }));
        }

        /// <summary>
        /// Pressing Convert leads either to a batch run or to an inline Remove security pass.
        /// </summary>
        private void Convert(object sender, EventArgs e)
        {
            if (formatBox.SelectedIndex < 0)
            {
                MessageBox.Show(Messages.SelectFormatPrompt, AppUtilities.MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // AppSettings is updated before any early return, so every path below starts with the
            // window's current options.
            ApplySettings();
            ConversionSettings settings = new ConversionSettings(this);
            settings.Format = (ConversionFormat)formatBox.SelectedIndex;
            settings.Jobs = new Dictionary<int, ConversionJob>();
            settings.SelectedIndices = new List<int>();
            settings.FileSizes = new List<long>();
            List<string> files = fileList.Items.Cast<string>().ToList();
            // The full list goes to AppSettings, but only the first file becomes a job. Three
            // selected images give one job, for the first image, while all three stay in the
            // stored list.
            if (settings.Format == ConversionFormat.CombineImages)
            {
                AppSettings.SetFileList(files);
                files = files.Take(1).ToList();
            }
            // When unlicensed and the limit is exceeded, only the first file is kept. An empty
            // list stays empty, and Combine already has at most one file.
            if (!settings.IsLicensed)
            {
                AppUtilities.CheckTrialLimit(files.Count);
                if (AppSettings.IsLimitExceeded)
                {
                    files = files.Take(1).ToList();
                }
            }
            // This runs on the UI thread and returns before any job exists, so the output folder
            // is ignored.
            if (settings.Format == ConversionFormat.RemoveSecurity)
            {
                RemoveSecurity(files);
                return;
            }
            // Word conversion uses the chosen extension, the ImageMagick route writes PNG, and
            // every other format writes PDF.
            string extension = settings.Format == ConversionFormat.WordConversion ? (string)extensionBox.SelectedItem
                : settings.Format == ConversionFormat.MagickImageToPdf ? FileExtensions.Png : FileExtensions.Pdf;
            // Job keys and selected indices are both the file's position, 0 to n-1.
            for (int i = 0; i < files.Count; i++)
            {
                ConversionJob job = new ConversionJob(Path.GetFileName(files[i]), files[i]);
                job.OutputFolder = outputBox.Text;
                job.OutputPath = Path.Combine(outputBox.Text, AppUtilities.BuildOutputName(files[i], extension));
                job.KeepSource = AppSettings.KeepOriginalFiles;
                settings.Jobs.Add(i, job);
                settings.SelectedIndices.Add(i);
                // Integer division gives whole megabytes, so any file under one megabyte counts as
                // 0. This throws if the file has vanished since it was added.
                settings.FileSizes.Add(new FileInfo(files[i]).Length / SizeLimits.BytesPerMegabyte);
            }
            BaseConverter.CreateConverter(settings).RunBatch();
        }

        /// <summary>
        /// Each file starts out reported as failed and keeps that result unless it is a PDF. An
        /// unencrypted PDF is reported as decrypted without being changed. An encrypted one is
        /// retried with the password box text, and its IsEncrypted flag after RepairPdf picks the
        /// message, so a wrong password still reports it as locked.
        /// </summary>
        private void RemoveSecurity(List<string> files)
        {
            StringBuilder report = new StringBuilder();
            foreach (string file in files)
            {
                string result = AppUtilities.ConversionFailedText;
                if (AppUtilities.IsPdfFile(file))
                {
                    ConversionJob job = AppUtilities.InspectPdf(new ConversionJob(Path.GetFileName(file), file));
                    if (job.IsEncrypted)
                    {
                        job.Password = userPasswordBox.Text;
                        AppUtilities.RepairPdf(job);
                    }
                    result = job.IsEncrypted ? StatusMessages.LockedMessage : Messages.DecryptedNotice;
                }
                report.AppendLine(Path.GetFileName(file) + ": " + result);
            }
            // One message box lists every file's result.
            MessageBox.Show(report.ToString(), AppUtilities.MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// The values are static, so they last until the next click and are shared with any code
        /// that reads AppSettings.
        /// </summary>
        private void ApplySettings()
        {
            AppSettings.SetPageSizeIndex(pageSizeBox.SelectedIndex);
            AppSettings.SetDefaultMargin((float)marginBox.Value);
            AppSettings.KeepOriginalFiles = !deleteSourceCheck.Checked;
            AppSettings.HasUserPassword = userPasswordCheck.Checked;
            AppSettings.UserPassword = userPasswordBox.Text;
            AppSettings.HasOwnerPassword = ownerPasswordCheck.Checked;
            AppSettings.OwnerPassword = ownerPasswordBox.Text;
            AppSettings.AllowDegradedPrinting = degradedPrintingCheck.Checked;
            AppSettings.AllowPrinting = printingCheck.Checked;
            AppSettings.AllowCopy = copyCheck.Checked;
            AppSettings.AllowScreenReaders = screenReadersCheck.Checked;
            AppSettings.AllowAssembly = assemblyCheck.Checked;
            AppSettings.AllowModifyContents = modifyContentsCheck.Checked;
            AppSettings.AllowModifyAnnotations = modifyAnnotationsCheck.Checked;
            AppSettings.AllowFillIn = fillInCheck.Checked;
            AppSettings.StampDocumentProperties = propertiesCheck.Checked;
            AppSettings.DocumentTitle = titleBox.Text;
            AppSettings.DocumentSubject = subjectBox.Text;
            AppSettings.DocumentKeywords = keywordsBox.Text;
            AppSettings.DocumentAuthor = authorBox.Text;
        }

        /// <summary>
        /// File names are appended without a duplicate check, so the same file added twice becomes
        /// two jobs with the same output path.
        /// </summary>
        private void AddFiles(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    fileList.Items.AddRange(dialog.FileNames);
                }
            }
        }

        private void BrowseOutput(object sender, EventArgs e)
        {
            // The browser opens at the current output folder.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = outputBox.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    outputBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void AddRow(string label, Control control)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        /// <summary>
        /// Puts several controls into one layout cell.
        /// </summary>
        private static FlowLayoutPanel Row(params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true };
            row.Controls.AddRange(controls);
            return row;
        }

        private static ComboBox List(params string[] items)
        {
            // DropDownList forbids typed text, so SelectedItem is always one of the given items.
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
            box.Items.AddRange(items);
            return box;
        }

        private static CheckBox Check(string text)
        {
            return new CheckBox { Text = text, AutoSize = true };
        }
    }
}
