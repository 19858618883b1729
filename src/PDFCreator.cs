/*
 * Turns images, CAD drawings and word-processing documents into PDF files with iTextSharp,
 * ImageMagick and Aspose. It also holds the job records, settings snapshots, shared static
 * settings, constants and helpers around those conversions. Each converter derives from
 * BaseConverter, gets a ConversionSettings at construction, and does its work in ConvertFile for
 * one ConversionJob, reading the job's InputPath and writing its OutputPath. AppSettings is
 * process-wide static state: converters read page size, margin, metadata and password options from
 * it directly, while ConversionSettings copies a subset once when built. AppUtilities prepares
 * jobs by checking file headers, reading page count and encryption (InspectPdf) and rewriting
 * readable PDFs (RepairPdf), updating each job's IsEncrypted flag and page range.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;

#endregion

/// <summary>
/// Places one image file on a single PDF page, scaled to fit inside the margins and centred both
/// ways. Page size and margin are read from AppSettings once in the constructor, so later changes
/// there only reach new instances; the setters override them per instance.
/// </summary>
internal class ImagePdfConverter : BaseConverter
{
    protected static int ProcessCount = 0;

    /// <summary>
    /// Static, so every instance of this class hands the same lock object to the base class through
    /// GetSyncRoot; each converter class declares its own.
    /// </summary>
    protected static object SyncRoot = new object();

    private float margin;

    private PDFtoTxt.Orientation orientation;

    private Rectangle pageSize;

    /// <summary>
    /// Runs after the base constructor; orientation always starts as Auto here, whatever
    /// AppSettings' orientation index holds.
    /// </summary>
    public ImagePdfConverter(ConversionSettings settings) : base(settings)
    {
        ApplyPageSizeSetting();
        ApplyMarginSetting();
        ApplyOrientationSetting();
    }

    public float GetMargin()
    {
        return margin;
    }

    public void SetMargin(float value)
    {
        margin = value;
    }

    public PDFtoTxt.Orientation GetOrientation()
    {
        return orientation;
    }

    public void SetOrientation(PDFtoTxt.Orientation value)
    {
        orientation = value;
    }

    public Rectangle GetPageSize()
    {
        return pageSize;
    }

    public void SetPageSize(Rectangle value)
    {
        pageSize = value;
    }

    /// <summary>
    /// Index 0 to 6 maps to A0 through A6. Any other index leaves pageSize unchanged, which for a
    /// new instance means GetPageSize returns null.
    /// </summary>
    private void ApplyPageSizeSetting()
    {
        switch (AppSettings.GetPageSizeIndex())
        {
            case 0:
                SetPageSize(PageSize.A0);
                break;
            case 1:
                SetPageSize(PageSize.A1);
                break;
            case 2:
                SetPageSize(PageSize.A2);
                break;
            case 3:
                SetPageSize(PageSize.A3);
                break;
            case 4:
                SetPageSize(PageSize.A4);
                break;
            case 5:
                SetPageSize(PageSize.A5);
                break;
            case 6:
                SetPageSize(PageSize.A6);
                break;
        }
    }

    private void ApplyMarginSetting()
    {
        SetMargin(AppSettings.GetDefaultMargin());
    }

    private void ApplyOrientationSetting()
    {
        SetOrientation(PDFtoTxt.Orientation.Auto);
    }

    protected override object GetSyncRoot()
    {
        return SyncRoot;
    }

    /// <summary>
    /// Order matters: margins are set before Open, the writer is bound to the output stream before
    /// Open, the page size is chosen from the decoded image, and NewPage follows so that size takes
    /// effect before content is added. Exceptions are not caught here; they reach the caller and
    /// skip the GC.Collect at the end.
    /// </summary>
    protected override void ConvertFile(ConversionJob job)
    {
        Document document = new Document();
        document.SetMargins(GetMargin(), GetMargin(), GetMargin(), GetMargin());
        // FileMode.Create truncates an existing output file, and FileShare.None keeps other
        // handles off it until the PDF is written.
        using (FileStream output = new FileStream(job.OutputPath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            PdfWriter.GetInstance(document, output);
            document.Open();
            // FileShare.ReadWrite lets the image be read even while another process has it open
            // for writing.
            using (FileStream input = new FileStream(job.InputPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Image image = Image.GetInstance(input);
                switch (GetOrientation())
                {
                    case PDFtoTxt.Orientation.Auto:
                        // A wider-than-tall image, for example 1600×1200, gets the rotated page,
                        // so A4 595×842 becomes 842×595; square or taller images keep the portrait
                        // size.
                        document.SetPageSize(image.Width > image.Height ? GetPageSize().Rotate() : GetPageSize());
                        break;
                    case PDFtoTxt.Orientation.Portrait:
                        document.SetPageSize(GetPageSize());
                        break;
                    case PDFtoTxt.Orientation.Landscape:
                        document.SetPageSize(GetPageSize().Rotate());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // SetPageSize only applies to pages started after it, so a new page is begun
                // before the image is added.
                document.NewPage();
                // Fits within the content area minus one extra point, keeping aspect ratio. On
                // landscape A4 with margin 36: 842−73=769 wide, 595−73=522 high; a 1600×1200 image
                // is height-bound and becomes about 696×522.
                image.ScaleToFit(document.PageSize.Width - (document.RightMargin + document.LeftMargin + 1f), document.PageSize.Height - (document.BottomMargin + document.TopMargin + 1f));
                image.Alignment = Element.ALIGN_CENTER;
                // A single full-width column gives a cell that can align its content vertically,
                // which an image added straight to the document cannot.
                PdfPTable table = new PdfPTable(1) { WidthPercentage = 100f };
                // MinimumHeight equals the whole content height, so ALIGN_MIDDLE centres the image
                // vertically; the point taken off in ScaleToFit keeps the image shorter than the
                // cell.
                PdfPCell cell = new PdfPCell
                {
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    MinimumHeight = document.PageSize.Height - (document.BottomMargin + document.TopMargin),
                    Border = Rectangle.NO_BORDER,
                    BorderWidth = 0f,
                    Padding = 0f,
                    Indent = 0f
                };
                cell.AddElement(image);
                table.AddCell(cell);
                document.Add(table);
            }
            // Close flushes the PDF through the writer and must run before the using block
            // disposes the output stream.
            document.Close();
        }
        // Runs only when the conversion above completed without throwing.
        GC.Collect();
    }
}

/// <summary>
/// Decodes the input with ImageMagick and writes it as an image at the job's OutputPath, then wraps
/// that image on one PDF page the same way ImagePdfConverter does. The page size comes from the
/// fixed rectangle below, not from AppSettings, and the margin is 0 until SetMargin is called.
/// </summary>
internal class MagickImageToPdfConverter : BaseConverter
{
    protected static int ProcessCount = 0;

    protected static object SyncRoot = new object();

    private float margin;

    private PDFtoTxt.Orientation orientation;

    /// <summary>
    /// Page rectangle in points used for every output; Auto orientation rotates it for wide images.
    /// </summary>
    private Rectangle pageSize = new Rectangle(103f, 211f);

    public MagickImageToPdfConverter(ConversionSettings settings) : base(settings)
    {
        ApplyOrientationSetting();
    }

    // Under Mono on Linux the native Magick library carries its own glib, cairo and fontconfig, whose names clash with
    // those that libgdiplus has loaded for Windows Forms: loaded first with deep binding (RTLD_NOW | RTLD_DEEPBIND), it keeps to its own.
    static MagickImageToPdfConverter()
    {
        if (Environment.OSVersion.Platform == PlatformID.Unix)
        {
            // Every architecture other than Arm64 gets the x64 library name.
            string architecture = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64";
            // The library is looked up in the directory of the ImageMagick assembly, for example
            // …/libMagick.Native-Q8-x64.dll.so; the handle dlopen returns is not kept.
            dlopen(Path.Combine(Path.GetDirectoryName(typeof(ImageMagick.MagickImage).Assembly.Location), "libMagick.Native-Q8-" + architecture + ".dll.so"), 2 | 8);
        }
    }

    /// <summary>
    /// Bound to libdl.so.2, which exists only on Linux, so it is called only inside the Unix branch
    /// above.
    /// </summary>
    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string fileName, int flags);

    public float GetMargin()
    {
        return margin;
    }

    public void SetMargin(float value)
    {
        margin = value;
    }

    public PDFtoTxt.Orientation GetOrientation()
    {
        return orientation;
    }

    public void SetOrientation(PDFtoTxt.Orientation value)
    {
        orientation = value;
    }

    private void ApplyOrientationSetting()
    {
        SetOrientation(PDFtoTxt.Orientation.Auto);
    }

    protected override object GetSyncRoot()
    {
        return SyncRoot;
    }

    /// <summary>
    /// ImageMagick picks the written format from OutputPath's extension. An exception from either
    /// step is shown in a message box and swallowed, so the caller sees no failure and the job's
    /// status is not changed here; GC.Collect runs after either outcome.
    /// </summary>
    protected override void ConvertFile(ConversionJob job)
    {
        try
        {
            using (ImageMagick.MagickImage image = new ImageMagick.MagickImage(job.InputPath))
            {
                image.Write(job.OutputPath);
            }
            ConvertImageToPdf(job.OutputPath);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        GC.Collect();
    }

    /// <summary>
    /// Reads back the file ImageMagick just wrote and writes the PDF beside it with the extension
    /// replaced, for example out/scan.png gives out/scan.pdf.
    /// </summary>
    private void ConvertImageToPdf(string imagePath)
    {
        string pdfPath = Path.ChangeExtension(imagePath, "pdf");
        Document document = new Document();
        document.SetMargins(GetMargin(), GetMargin(), GetMargin(), GetMargin());
        using (FileStream output = new FileStream(pdfPath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            PdfWriter.GetInstance(document, output);
            document.Open();
            using (FileStream input = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Image image = Image.GetInstance(input);
                switch (GetOrientation())
                {
                    case PDFtoTxt.Orientation.Auto:
                        // Width greater than height picks the rotated rectangle; equal or taller
                        // keeps it upright.
                        document.SetPageSize(image.Width > image.Height ? pageSize.Rotate() : pageSize);
                        break;
                    case PDFtoTxt.Orientation.Portrait:
                        document.SetPageSize(pageSize);
                        break;
                    case PDFtoTxt.Orientation.Landscape:
                        document.SetPageSize(pageSize.Rotate());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                document.NewPage();
                // With zero margins on the fixed page the fit box is 103−1=102 by 211−1=210
                // points.
                image.ScaleToFit(document.PageSize.Width - (document.RightMargin + document.LeftMargin + 1f), document.PageSize.Height - (document.BottomMargin + document.TopMargin + 1f));
                image.Alignment = Element.ALIGN_CENTER;
                PdfPTable table = new PdfPTable(1) { WidthPercentage = 100f };
                PdfPCell cell = new PdfPCell
                {
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    MinimumHeight = document.PageSize.Height - (document.BottomMargin + document.TopMargin),
                    Border = Rectangle.NO_BORDER,
                    BorderWidth = 0f,
                    Padding = 0f,
                    Indent = 0f
                };
                cell.AddElement(image);
                table.AddCell(cell);
                document.Add(table);
            }
            document.Close();
        }
    }
}

/// <summary>
/// Renders a CAD drawing to PDF with Aspose.CAD, then optionally stamps metadata and encrypts the
/// result in place, marks the job complete and removes the source when the job does not keep it.
/// </summary>
internal class CadToPdfConverter : BaseConverter
{
    protected static int ProcessCount = 0;

    protected static object SyncRoot = new object();

    public CadToPdfConverter(ConversionSettings settings) : base(settings)
    {
    }

    protected override object GetSyncRoot()
    {
        return SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        // Title passed to the metadata stamp, for example plan.dwg gives plan.pdf.
        string title = Path.GetFileNameWithoutExtension(job.InputPath) + ".pdf";
        try
        {
            PdfEncryptor encryptor = new PdfEncryptor();
            using (Aspose.CAD.Image drawing = Aspose.CAD.Image.Load(job.InputPath))
            {
                Aspose.CAD.ImageOptions.PdfOptions pdfOptions = new Aspose.CAD.ImageOptions.PdfOptions();
                // The rasterization options are attached to pdfOptions before Save, so the white
                // background and centring apply to the saved file.
                Aspose.CAD.ImageOptions.CadRasterizationOptions rasterization = new Aspose.CAD.ImageOptions.CadRasterizationOptions();
                pdfOptions.VectorRasterizationOptions = rasterization;
                rasterization.BackgroundColor = Aspose.CAD.Color.White;
                rasterization.CenterDrawing = true;
                rasterization.UnitType = (Aspose.CAD.ImageOptions.UnitType)2;
                drawing.Save(job.OutputPath, pdfOptions);
            }
            // Stamping runs before encryption, so it works on the unprotected output.
            if (AppSettings.StampDocumentProperties)
            {
                PdfUtilities.StampMetadata(job.OutputPath, title);
            }
            // Either password flag triggers encryption, which writes over OutputPath.
            if (AppSettings.HasOwnerPassword || AppSettings.HasUserPassword)
            {
                encryptor.Encrypt(AppSettings.UserPassword, AppSettings.OwnerPassword, job.OutputPath, job.OutputPath);
            }
            // Reached only when saving, stamping and encrypting all succeeded; an exception skips
            // the status change, the count and the source deletion.
            job.Status = ItemStatus.Completed;
            // Interlocked keeps the increment atomic when several conversions run on different
            // threads.
            Interlocked.Increment(ref batch.CompletedCount);
            // Deletion comes last, so the source goes only after the finished output exists.
            if (!job.KeepSource)
            {
                File.Delete(job.InputPath);
            }
        }
        catch (Exception ex)
        {
            // Failures are shown and swallowed; the job keeps its earlier status.
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        GC.Collect();
    }
}

/// <summary>
/// Saves a document to PDF with Aspose.Words, then runs the same stamping, encryption, completion
/// and source-removal steps as the CAD converter.
/// </summary>
internal class WordToPdfConverter : BaseConverter
{
    protected static int ProcessCount = 0;

    protected static object SyncRoot = new object();

    public WordToPdfConverter(ConversionSettings settings) : base(settings)
    {
    }

    protected override object GetSyncRoot()
    {
        return SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        string title = Path.GetFileNameWithoutExtension(job.InputPath) + ".pdf";
        try
        {
            PdfEncryptor encryptor = new PdfEncryptor();
            Aspose.Words.Document document = new Aspose.Words.Document(job.InputPath);
            // SaveFormat.Pdf is given explicitly, so the output format does not depend on
            // OutputPath's extension.
            document.Save(job.OutputPath, Aspose.Words.SaveFormat.Pdf);
            if (AppSettings.StampDocumentProperties)
            {
                PdfUtilities.StampMetadata(job.OutputPath, title);
            }
            if (AppSettings.HasOwnerPassword || AppSettings.HasUserPassword)
            {
                encryptor.Encrypt(AppSettings.UserPassword, AppSettings.OwnerPassword, job.OutputPath, job.OutputPath);
            }
            job.Status = ItemStatus.Completed;
            Interlocked.Increment(ref batch.CompletedCount);
            if (!job.KeepSource)
            {
                File.Delete(job.InputPath);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        GC.Collect();
    }
}

/// <summary>
/// One file's state through a batch: where it comes from and goes, its page range, its size and its
/// encryption state.
/// </summary>
internal class ConversionJob
{
    internal int Index;

    internal string Name;

    internal string SourcePath;

    internal bool KeepSource;

    /// <summary>
    /// Pages are counted from 1; RangeEnd 0 means not yet set and is resolved by SetPageCount.
    /// </summary>
    internal int RangeStart;

    internal int RangeEnd;

    private int pageCount;

    /// <summary>
    /// Whole megabytes, truncated; see InspectPdf.
    /// </summary>
    internal long FileSizeMb;

    internal string OutputFolder;

    /// <summary>
    /// Starts true and is cleared only after a PDF has been opened successfully, so it also means
    /// "not yet verified".
    /// </summary>
    internal bool IsEncrypted;

    internal ItemStatus Status;

    internal string OutputPath;

    internal string InputPath;

    internal string Password;

    public ConversionJob()
    {
    }

    /// <summary>
    /// Defaults: keep the source, start at page 1, treat as encrypted until inspected, pending, and
    /// read from the source path itself.
    /// </summary>
    public ConversionJob(string name, string sourcePath)
    {
        Name = name;
        SourcePath = sourcePath;
        KeepSource = true;
        RangeStart = 1;
        IsEncrypted = true;
        Status = ItemStatus.Pending;
        InputPath = sourcePath;
    }

    /// <summary>
    /// Clamps the range end to the document. With RangeEnd 50 and 12 pages it becomes 12; with
    /// RangeEnd 0 it becomes 12; RangeEnd 8 stays 8.
    /// </summary>
    internal void SetPageCount(int value)
    {
        pageCount = value;
        if (RangeEnd == 0 || RangeEnd > pageCount)
        {
            RangeEnd = pageCount;
        }
    }

    internal int GetPageCount()
    {
        return pageCount;
    }
}

/// <summary>
/// Per-batch snapshot of options copied from AppSettings when built, plus the collections of jobs,
/// sizes and selected indices for that batch.
/// </summary>
internal class ConversionSettings
{
    internal PDFtoTxt.MainWindow OwnerWindow;

    internal int JobCount;

    internal int CompletedCount;

    internal bool IsLicensed;

    internal bool UseParallelProcessing;

    internal string FilterName;

    internal bool AddBookmarks;

    internal bool PreferTextMode;

    internal bool AutoOpenOutput;

    internal bool IncludeImages;

    internal bool EnableEncryption;

    internal bool SplitByBookmark;

    internal bool ReplaceExisting;

    internal bool CheckForUpdates;

    internal string OutputDirectory;

    internal int OutputFormatIndex;

    internal string Password;

    internal List<long> FileSizes;

    internal ConversionFormat Format;

    internal IDictionary<int, ConversionJob> Jobs;

    internal List<int> SelectedIndices;

    public ConversionSettings(PDFtoTxt.MainWindow ownerWindow)
    {
        OwnerWindow = ownerWindow;
        // Registration is checked once here, not on each conversion.
        IsLicensed = LicenseValidator.IsRegistered(ProductSettings.RegistrationFilePath);
        UseParallelProcessing = AppSettings.UseParallelProcessing;
        FilterName = AppSettings.OutputPattern;
        AddBookmarks = AppSettings.KeepOriginalFiles;
        PreferTextMode = AppSettings.PreferTextMode;
        AutoOpenOutput = AppSettings.AutoOpenOutput;
        IncludeImages = AppSettings.IncludeImages;
        EnableEncryption = AppSettings.EnableEncryption;
        SplitByBookmark = AppSettings.SplitByBookmark;
        ReplaceExisting = AppSettings.ReplaceExisting;
        CheckForUpdates = AppSettings.CheckForUpdates;
        OutputDirectory = AppSettings.OutputFolder;
        OutputFormatIndex = AppSettings.OutputFormatIndex;
    }

    /// <summary>
    /// Clears the three collections in place, so FileSizes, Jobs and SelectedIndices must already
    /// be assigned; counts, flags and the format index are left as they are.
    /// </summary>
    public void Reset()
    {
        OwnerWindow = null;
        OutputDirectory = null;
        FileSizes.Clear();
        FilterName = null;
        Jobs.Clear();
        SelectedIndices.Clear();
    }
}

/// <summary>
/// Process-wide static settings read directly by converters and copied by ConversionSettings;
/// nothing here synchronises access between threads.
/// </summary>
internal class AppSettings
{
    internal static bool IsFirstRun;

    internal static bool KeepOriginalFiles;

    internal static bool ShowCompletionMessage;

    internal static bool PreferTextMode;

    internal static bool AutoOpenOutput;

    private static List<string> fileList;

    internal static bool IncludeImages;

    internal static bool EnableEncryption;

    internal static bool SplitByBookmark;

    internal static bool ReplaceExisting;

    internal static string OutputFolder;

    internal static int OutputFormatIndex;

    internal static int MaxThreads;

    internal static int ImageQuality;

    internal static bool CheckForUpdates;

    internal static bool UseParallelProcessing;

    internal static string OutputPattern;

    internal static int RetryCount;

    internal static bool IsLimitExceeded;

    internal static int WorkerCount;

    internal static bool StampDocumentProperties;

    internal static string DocumentTitle;

    internal static string DocumentSubject;

    internal static string DocumentAuthor;

    internal static string DocumentKeywords;

    /// <summary>
    /// ImagePdfConverter understands 0 to 6 (A0 to A6).
    /// </summary>
    private static int pageSizeIndex;

    private static float defaultMargin;

    private static int orientationIndex;

    internal static bool AllowDegradedPrinting;

    internal static bool AllowPrinting;

    internal static bool AllowCopy;

    internal static bool AllowScreenReaders;

    internal static bool AllowAssembly;

    internal static bool AllowModifyContents;

    internal static bool AllowModifyAnnotations;

    internal static bool AllowFillIn;

    /// <summary>
    /// Either flag makes the CAD and Word converters encrypt their output with UserPassword and
    /// OwnerPassword.
    /// </summary>
    internal static bool HasUserPassword;

    internal static bool HasOwnerPassword;

    internal static string UserPassword;

    internal static string OwnerPassword;

    internal static List<string> GetFileList()
    {
        return fileList;
    }

    internal static void SetFileList(List<string> value)
    {
        fileList = value;
    }

    internal static int GetPageSizeIndex()
    {
        return pageSizeIndex;
    }

    internal static void SetPageSizeIndex(int value)
    {
        pageSizeIndex = value;
    }

    internal static float GetDefaultMargin()
    {
        return defaultMargin;
    }

    internal static void SetDefaultMargin(float value)
    {
        defaultMargin = value;
    }

    internal static int GetOrientationIndex()
    {
        return orientationIndex;
    }

    internal static void SetOrientationIndex(int value)
    {
        orientationIndex = value;
    }
}

/// <summary>
/// Image format names as string constants.
/// </summary>
internal class ImageFormats
{
    internal const string Jpeg = "JPEG";

    internal const string Png = "PNG";

    internal const string Tiff = "TIFF";

    internal const string Emf = "EMFF";
}

/// <summary>
/// Culture names for the interface languages.
/// </summary>
internal class Languages
{
    internal const string English = "en";

    internal const string ChineseSimplified = "zh-CHS";

    internal const string French = "fr-FR";

    internal const string German = "de-DE";

    internal const string Russian = "ru-RU";

    internal const string Italian = "it-IT";

    internal const string Spanish = "es-ES";
}

/// <summary>
/// Extensions include the leading dot, the same form Path.GetExtension returns.
/// </summary>
internal class FileExtensions
{
    internal const string Pdf = ".pdf";

    internal const string Txt = ".txt";

    internal const string Xls = ".xls";

    internal const string Epub = ".epub";

    internal const string Html = ".html";

    internal const string Xml = ".xml";

    internal const string Docx = ".docx";

    internal const string Doc = ".doc";

    internal const string Emf = ".emf";

    internal const string Tif = ".tif";

    internal const string Png = ".png";

    internal const string Jpg = ".jpg";
}

/// <summary>
/// Web pages opened through explorer by AppUtilities; several entries share the same target.
/// </summary>
internal class WebLinks
{
    internal const string AllPdfConverterPage = "http://www.converter-vendor.example/all-pdf-converter";

    internal const string PdfForteInfoPage = "http://www.converter-vendor.example/pdf-forte";

    internal const string HomePage = "http://www.converter-vendor.example";

    internal static readonly string HotTipsPage = "http://www.converter-vendor.example/hot-tips/";

    internal static readonly string HotTipsSection = "http://www.converter-vendor.example/hot-tips/";

    internal static readonly string ContactPage = "http://www.converter-vendor.example/contact-us/";

    internal static readonly string PdfForteDownload = "http://www.converter-vendor.example/pdf-forte";

    internal static readonly string FreeConverterPage = "https://free-converter.example/";
}

/// <summary>
/// Dialog texts; UnregisteredLimitNotice is the default message of the registration prompts.
/// </summary>
internal class Messages
{
    internal const string SelectFormatPrompt = "Please choose the format you want to convert to";

    internal const string EncryptedPdfWarning = "You have an encrypted PDF, please remove it or unlock it first.";

    internal const string UnregisteredLimitNotice = "You have not registered this product. Only one PDF file will be converted. Would you like to register our product for no limitation?";

    internal const string ExitConfirmation = "Are you sure to exit this application?";

    internal const string DecryptedNotice = "This file has been decrypted";
}

internal class SizeLimits
{
    /// <summary>
    /// 1024×1024, the divisor InspectPdf uses to turn byte lengths into megabytes.
    /// </summary>
    internal static readonly int BytesPerMegabyte = 1048576;

    internal static readonly int MemoryPerWorkerMb = 180;
}

/// <summary>
/// Dialog, threading, naming and page-range helpers, plus the PDF checks that prepare jobs before
/// conversion.
/// </summary>
internal class AppUtilities
{
    internal const string RegisterCaption = "Register";

    internal const string ExplorerProcess = "explorer.exe";

    internal const string ProgressFinishedMessage = "Progress has finished";

    internal const string MessageCaption = "message";

    internal static readonly string PathSeparator = "\\";

    internal static readonly string AllPagesKeyword = "All";

    internal static readonly string DefaultTempPath = "C:\\temp.pdf";

    internal static readonly string ConversionFailedText = "can not be converted";

    internal static readonly string RegisterInformationCaption = "Register Information";

    internal static readonly char RangeSeparator = '-';

    internal static readonly string OutputSuffix = "_out";

    internal static readonly string ImageSuffix = "_img";

    internal static readonly string PageSuffix = "-Page";

    /// <summary>
    /// A null message falls back to the default notice; choosing OK opens the URL through explorer,
    /// Cancel does nothing.
    /// </summary>
    internal static void ShowRegistrationPrompt(string message = Messages.UnregisteredLimitNotice, string url = WebLinks.PdfForteInfoPage, string caption = RegisterCaption, string processName = ExplorerProcess)
    {
        if (message == null)
        {
            message = Messages.UnregisteredLimitNotice;
        }
        if (MessageBox.Show(message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
        {
            Process.Start(ExplorerProcess, url);
        }
    }

    internal static void OpenPdfForteSite(string url = WebLinks.PdfForteInfoPage)
    {
        Process.Start(ExplorerProcess, url);
    }

    internal static void ShowProgressFinished(string message = ProgressFinishedMessage, string caption = MessageCaption)
    {
        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    /// <summary>
    /// Above ProductSettings.DefaultLevel the flag is set and the notice shown; at or below it the
    /// flag is cleared, so it reflects only the latest call.
    /// </summary>
    internal static void CheckTrialLimit(int count, string message = Messages.UnregisteredLimitNotice)
    {
        if (count > ProductSettings.DefaultLevel)
        {
            AppSettings.IsLimitExceeded = true;
            if (MessageBox.Show(message, RegisterCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                OpenPdfForteSite(WebLinks.PdfForteInfoPage);
            }
        }
        else
        {
            AppSettings.IsLimitExceeded = false;
        }
    }

    /// <summary>
    /// A background thread does not keep the process alive once all foreground threads have ended.
    /// </summary>
    internal static void StartBackgroundThread(ParameterizedThreadStart threadStart, object state)
    {
        new Thread(threadStart) { IsBackground = true }.Start(state);
    }

    /// <summary>
    /// Drops the extension and adds the suffix: report.pdf with _out gives report_out. A null or
    /// blank name uses the current UTC time string instead.
    /// </summary>
    internal static string BuildOutputName(string fileName, string suffix)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return DateTime.UtcNow.ToLongTimeString() + suffix;
        }
        return Path.GetFileNameWithoutExtension(fileName) + suffix;
    }

    internal static string AppendPathSeparator(string path, string fileName)
    {
        return path + PathSeparator;
    }

    /// <summary>
    /// "3-7" sets RangeStart 3 and RangeEnd 7. Text without the separator throws
    /// IndexOutOfRangeException, and non-numeric parts throw FormatException.
    /// </summary>
    internal static ConversionJob ParsePageRange(string range, ConversionJob job)
    {
        string[] parts = range.Split(new char[] { RangeSeparator });
        job.RangeStart = int.Parse(parts[0].Trim());
        job.RangeEnd = int.Parse(parts[1].Trim());
        return job;
    }

    /// <summary>
    /// (3, 7) gives "3-7"; an end of 0 or below gives null.
    /// </summary>
    internal static string FormatPageRange(int start, int end)
    {
        if (end > 0)
        {
            return start.ToString() + RangeSeparator.ToString() + end.ToString();
        }
        return null;
    }

    /// <summary>
    /// Sets Format from the index and returns the same object. Index 3 picks WordText or Word by
    /// AppSettings.PreferTextMode; an unknown index returns null and leaves Format as it was.
    /// </summary>
    internal static ConversionSettings ApplyOutputFormat(ConversionSettings settings)
    {
        switch (settings.OutputFormatIndex)
        {
            case 0:
                settings.Format = ConversionFormat.Pdf;
                break;
            case 1:
                settings.Format = ConversionFormat.Text;
                break;
            case 2:
                settings.Format = ConversionFormat.Excel;
                break;
            case 3:
                if (AppSettings.PreferTextMode)
                {
                    settings.Format = ConversionFormat.WordText;
                }
                else
                {
                    settings.Format = ConversionFormat.Word;
                }
                break;
            case 4:
                settings.Format = ConversionFormat.Epub;
                break;
            case 5:
                settings.Format = ConversionFormat.Html;
                break;
            case 6:
                settings.Format = ConversionFormat.Xml;
                break;
            default:
                return null;
        }
        return settings;
    }

    /// <summary>
    /// Compares the first bytes of the file against a fixed signature; any failure to open or read
    /// returns false.
    /// </summary>
    internal static bool IsPdfFile(string path)
    {
        byte[] signature = new byte[] { 37, 80, 68, 70 };
        byte[] header = null;
        FileStream stream = null;
        try
        {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            header = new byte[signature.Length];
            stream.Read(header, 0, header.Length);
        }
        catch
        {
            return false;
        }
        finally
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }
        // Compares element by element; a file shorter than the signature leaves zeros in the
        // unread slots, so it does not match.
        return StructuralComparisons.StructuralEqualityComparer.Equals(signature, header);
    }

    /// <summary>
    /// Only jobs still flagged IsEncrypted are opened, so a job already cleared is returned
    /// untouched.
    /// </summary>
    internal static ConversionJob InspectPdf(ConversionJob job)
    {
        if (!job.IsEncrypted)
        {
            return job;
        }
        PdfReader reader = null;
        try
        {
            reader = new PdfReader(job.SourcePath);
            job.SetPageCount(reader.NumberOfPages);
            job.IsEncrypted = reader.IsEncrypted();
            // Integer division truncates, for example 3,500,000 bytes gives 3.
            job.FileSizeMb = reader.FileLength / SizeLimits.BytesPerMegabyte;
        }
        catch (Exception)
        {
            // A file that cannot be opened, for example one needing a password, stays flagged.
            job.IsEncrypted = true;
        }
        finally
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }
        return job;
    }

    /// <summary>
    /// Copies every page of the source into a new file and, if that completes, overwrites the
    /// source with it and clears IsEncrypted. Any failure leaves the source untouched and the job
    /// flagged.
    /// </summary>
    internal static ConversionJob RepairPdf(ConversionJob job)
    {
        PdfReader reader = null;
        FileStream stream = null;
        byte[] password = null;
        PdfCopy copy = null;
        bool copied = false;
        Document document = null;
        // GetRandomFileName returns only a name, so the temporary file lands in the current
        // working directory.
        string tempPath = Path.GetRandomFileName();
        if (job.Password != null)
        {
            // ASCII encoding turns each non-ASCII character of the password into '?'.
            password = Encoding.ASCII.GetBytes(job.Password);
        }
        try
        {
            reader = new PdfReader(job.SourcePath, password);
            stream = new FileStream(tempPath, FileMode.Create);
            // The document takes page 1's size, but PdfCopy imports each page with its own size.
            document = new Document(reader.GetPageSize(1));
            copy = new PdfCopy(document, stream);
            // With CloseStream set, closing the document also closes the file stream.
            copy.CloseStream = true;
            copy.Open();
            document.Open();
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                copy.AddPage(copy.GetImportedPage(reader, page));
            }
            job.SetPageCount(reader.NumberOfPages);
            document.Close();
            // Set only after Close returned, so a failure while writing leaves the source alone.
            copied = true;
        }
        catch (Exception)
        {
            job.IsEncrypted = true;
        }
        finally
        {
            // Cleanup errors are swallowed, including Close on a document already closed in the
            // try block.
            try
            {
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
                if (copy != null)
                {
                    copy.Dispose();
                    copy = null;
                }
                if (document != null)
                {
                    document.Close();
                    document.Dispose();
                    document = null;
                }
            }
            catch
            {
            }
        }
        // The source is overwritten only when the whole copy completed.
        if (copied)
        {
            try
            {
                File.Copy(tempPath, job.SourcePath, true);
                // The only place that clears the flag: after the rewritten file has replaced the
                // source.
                job.IsEncrypted = false;
            }
            catch (Exception)
            {
                job.IsEncrypted = true;
            }
        }
        return job;
    }
}
