/*
 * Runs each conversion format end to end through Run, which builds jobs the way Convert does, and
 * checks the output with iTextSharp's PdfReader or with pdftotext. xUnit makes a new instance per
 * test, so every test gets its own temp folder, and the constructor resets the static AppSettings
 * that other tests change. Parallel runs are off because those settings are shared static state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using iTextSharp.text.pdf;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job runs as the program joins it: ConversionSettings owned by a real MainWindow, BaseConverter.CreateConverter(settings).RunBatch().
public class ConverterTests : IDisposable
{
    /// <summary>
    /// Deleted with everything in it by Dispose.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public ConverterTests()
    {
        Directory.CreateDirectory(folder);
        ProductSettings.InitializeProduct();
        // Index 4 matches the window's default, A4. Passwords, printing and property stamping are
        // switched off again after tests that turn them on.
        AppSettings.SetPageSizeIndex(4);
        AppSettings.SetDefaultMargin(10f);
        AppSettings.StampDocumentProperties = false;
        AppSettings.HasUserPassword = false;
        AppSettings.HasOwnerPassword = false;
        AppSettings.AllowPrinting = false;
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ImageToPdfFitsAWideImageOnALandscapePage()
    {
        // A 400×200 image must land on A4 turned landscape, 842 by 595 points.
        ConversionJob job = Job(MakeImage(folder, "wide.png", 400, 200, ImageFormat.Png), "wide.pdf");
        Run(ConversionFormat.ImageToPdf, job);
        using (PdfReader reader = new PdfReader(job.OutputPath))
        {
            Assert.Equal(1, reader.NumberOfPages);
            Assert.Equal(842f, reader.GetPageSizeWithRotation(1).Width, 0);
            Assert.Equal(595f, reader.GetPageSizeWithRotation(1).Height, 0);
        }

        // A file that is no image makes the worker throw; the batch still ends and the window is handed back.
        string notes = Path.Combine(folder, "notes.png");
        File.WriteAllText(notes, "not an image");
        // The only check here is Run's own assertion that the batch finished.
        Run(ConversionFormat.ImageToPdf, Job(notes, "notes.pdf"));
    }

    [Fact]
    public void CombineImagesWritesOnePageAnImageIntoTheOutputFolder()
    {
        string first = MakeImage(folder, "first.png", 100, 300, ImageFormat.Png);
        // Combine reads its images from AppSettings and gets a job for the first one only, just as
        // Convert does. The result is named inside OutputFolder, so this job's OutputPath is never
        // used.
        AppSettings.SetFileList(new List<string> { first, MakeImage(folder, "second.jpg", 300, 100, ImageFormat.Jpeg) });
        ConversionJob job = Job(first, "unused.pdf");
        Run(ConversionFormat.CombineImages, job);
        using (PdfReader reader = new PdfReader(Path.Combine(job.OutputFolder, "CombinedImages-output.pdf")))
        {
            Assert.Equal(2, reader.NumberOfPages);
            // The 100×300 image gives a portrait page and the 300×100 image a landscape one.
            Assert.True(reader.GetPageSizeWithRotation(1).Height > reader.GetPageSizeWithRotation(1).Width);
            Assert.True(reader.GetPageSizeWithRotation(2).Width > reader.GetPageSizeWithRotation(2).Height);
        }
    }

    [Fact]
    public void WordToPdfKeepsTheText()
    {
        ConversionJob job = Job(Data("wordsample.docx"), "wordsample.pdf");
        Run(ConversionFormat.WordToPdf, job);
        Assert.Equal(ItemStatus.Completed, job.Status);
        Assert.Contains("Forte word sample", PdfText(job.OutputPath, null));
    }

    [Fact]
    public void ExcelToPdfKeepsTheCells()
    {
        ConversionJob job = Job(Data("sheetsample.xlsx"), "sheetsample.pdf");
        Run(ConversionFormat.ExcelToPdf, job);
        Assert.Contains("Forte", PdfText(job.OutputPath, null));
        Assert.Contains("sheet", PdfText(job.OutputPath, null));
    }

    [Fact]
    public void PowerPointToPdfKeepsTheSlideText()
    {
        ConversionJob job = Job(Data("slidesample.pptx"), "slidesample.pdf");
        Run(ConversionFormat.PowerPointToPdf, job);
        Assert.Contains("Forte slide sample", PdfText(job.OutputPath, null));
    }

    [Fact]
    public void WordConversionSavesTheChosenFormatAndDeletesTheSourceWhenAsked()
    {
        ConversionJob job = Job(Data("wordsample.docx"), "wordsample.txt");
        // With KeepSource false, the copied source must be gone after a successful conversion.
        job.KeepSource = false;
        Run(ConversionFormat.WordConversion, job);
        Assert.Contains("Forte word sample", File.ReadAllText(job.OutputPath));
        Assert.False(File.Exists(job.InputPath));
    }

    [Fact]
    public void MagickRouteWritesTheImageAndAPdfBesideIt()
    {
        // The output path takes the PNG, and the PDF is expected beside it under the same name.
        ConversionJob job = Job(MakeImage(folder, "picture.bmp", 300, 100, ImageFormat.Bmp), "picture.png");
        Run(ConversionFormat.MagickImageToPdf, job);
        Assert.True(File.Exists(job.OutputPath));
        using (PdfReader reader = new PdfReader(Path.ChangeExtension(job.OutputPath, "pdf")))
        {
            Assert.Equal(1, reader.NumberOfPages);
            Assert.Equal(211f, reader.GetPageSizeWithRotation(1).Width, 0);
        }
    }

    [Fact]
    public void CadToPdfDrawsTheDrawing()
    {
        ConversionJob job = Job(Data("plan.dxf"), "plan.pdf");
        Run(ConversionFormat.CadToPdf, job);
        Assert.Contains("FORTE PLAN", PdfText(job.OutputPath, null));
    }

    [Fact]
    public void PasswordsAndPermissionsLockTheOutput()
    {
        // Only printing is allowed, so the copy bit must stay clear in the output.
        AppSettings.HasUserPassword = true;
        AppSettings.UserPassword = "open";
        AppSettings.HasOwnerPassword = true;
        AppSettings.OwnerPassword = "owner";
        AppSettings.AllowPrinting = true;
        ConversionJob job = Job(Data("sheetsample.xlsx"), "sheetsample.pdf");
        Run(ConversionFormat.ExcelToPdf, job);
        // The user password is required just to open the file.
        Assert.Throws<BadPasswordException>(() => new PdfReader(job.OutputPath));
        // Opening with the owner password exposes the permission bits.
        using (PdfReader reader = new PdfReader(job.OutputPath, Encoding.ASCII.GetBytes("owner")))
        {
            Assert.True(reader.IsEncrypted());
            Assert.Equal(PdfWriter.AllowPrinting, reader.Permissions & PdfWriter.AllowPrinting);
            Assert.Equal(0, reader.Permissions & PdfWriter.AllowCopy);
        }
        // The user password must also be enough to read the text.
        Assert.Contains("Forte", PdfText(job.OutputPath, "open"));
    }

    [Fact]
    public void DocumentPropertiesAreStamped()
    {
        AppSettings.StampDocumentProperties = true;
        AppSettings.DocumentTitle = "Forte title";
        AppSettings.DocumentSubject = "Forte subject";
        AppSettings.DocumentKeywords = "forte, keywords";
        AppSettings.DocumentAuthor = "Forte author";
        ConversionJob job = Job(Data("slidesample.pptx"), "slidesample.pdf");
        Run(ConversionFormat.PowerPointToPdf, job);
        using (PdfReader reader = new PdfReader(job.OutputPath))
        {
            Assert.Equal("Forte title", reader.Info["Title"]);
            Assert.Equal("Forte subject", reader.Info["Subject"]);
            Assert.Equal("forte, keywords", reader.Info["Keywords"]);
            Assert.Equal("Forte author", reader.Info["Author"]);
        }
    }

    [Fact]
    public void UnlockingNeedsTheRightPassword()
    {
        string path = Path.Combine(folder, "locked.pdf");
        iTextSharp.text.Document document = new iTextSharp.text.Document();
        using (FileStream stream = new FileStream(path, FileMode.Create))
        {
            PdfWriter.GetInstance(document, stream);
            document.Open();
            document.Add(new iTextSharp.text.Paragraph("locked"));
            document.Close();
        }
        // The file is encrypted in place, with "open" and "owner" as its two passwords.
        new PdfEncryptor().Encrypt("open", "owner", path, path);
        ConversionJob job = AppUtilities.InspectPdf(new ConversionJob("locked.pdf", path));
        Assert.True(job.IsEncrypted);

        // A wrong password must leave the file and its flag encrypted.
        job.Password = "wrong";
        AppUtilities.RepairPdf(job);
        Assert.True(job.IsEncrypted);
        Assert.Throws<BadPasswordException>(() => new PdfReader(path));

        // The owner password unlocks the file at its own path, since it then opens with no
        // password.
        job.Password = "owner";
        AppUtilities.RepairPdf(job);
        Assert.False(job.IsEncrypted);
        using (PdfReader reader = new PdfReader(path))
        {
            Assert.False(reader.IsEncrypted());
            Assert.Equal(1, reader.NumberOfPages);
        }
    }

    internal static void Run(ConversionFormat format, params ConversionJob[] jobs)
    {
        // Mirrors Convert's job loop but skips ApplySettings, so the values each test puts in
        // AppSettings are the ones used. Reading Handle creates the window handle, which ResetUI's
        // BeginInvoke needs.
        ConversionSettings settings = new ConversionSettings(new PDFtoTxt.MainWindow());
        Assert.NotEqual(IntPtr.Zero, settings.OwnerWindow.Handle);
        settings.Format = format;
        settings.Jobs = new Dictionary<int, ConversionJob>();
        settings.SelectedIndices = new List<int>();
        settings.FileSizes = new List<long>();
        for (int i = 0; i < jobs.Length; i++)
        {
            settings.Jobs.Add(i, jobs[i]);
            settings.SelectedIndices.Add(i);
            settings.FileSizes.Add(new FileInfo(jobs[i].InputPath).Length / SizeLimits.BytesPerMegabyte);
        }
        BaseConverter.CreateConverter(settings).RunBatch();
        Stopwatch watch = Stopwatch.StartNew();
        // Polls for up to three minutes until OwnerWindow is cleared. The final assertion shows
        // that the batch ended, even when a job failed.
        while (settings.OwnerWindow != null && watch.Elapsed < TimeSpan.FromMinutes(3))
        {
            Thread.Sleep(100);
        }
        Assert.Null(settings.OwnerWindow);
    }

    internal static string PdfText(string path, string password)
    {
        // The "-" argument sends text to standard output, and -upw passes a user password. The
        // password is not quoted, so it must not contain spaces.
        ProcessStartInfo start = new ProcessStartInfo("pdftotext", (password == null ? "" : "-upw " + password + " ") + "\"" + path + "\" -");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            return process.StandardOutput.ReadToEnd();
        }
    }

    internal static string MakeImage(string folder, string name, int width, int height, ImageFormat format)
    {
        // The format argument, not the name's extension, decides the encoding. The image is a
        // single solid colour.
        string path = Path.Combine(folder, name);
        using (Bitmap bitmap = new Bitmap(width, height))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.SteelBlue);
            bitmap.Save(path, format);
        }
        return path;
    }

    private string Data(string name)
    {
        // Sample files are copied from the "data" folder next to the working directory, so deleted
        // or rewritten sources never touch the originals.
        string path = Path.Combine(folder, name);
        File.Copy(Path.Combine("data", name), path);
        return path;
    }

    private ConversionJob Job(string inputPath, string outputName)
    {
        ConversionJob job = new ConversionJob(Path.GetFileName(inputPath), inputPath);
        // The "out" subfolder is not created here.
        job.OutputFolder = Path.Combine(folder, "out");
        job.OutputPath = Path.Combine(job.OutputFolder, outputName);
        return job;
    }
}
