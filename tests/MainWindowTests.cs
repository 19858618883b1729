/*
 * Drives the real window as a user would. It shows it, picks Combine images, adds a landscape and
 * a portrait image, sets the output folder and clicks Convert. It then polls for up to a minute
 * for the combined PDF and expects two pages.
 */
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using iTextSharp.text.pdf;
using PDFtoTxt;
using Xunit;

public class MainWindowTests
{
    [Fact]
    public void CombineImagesChosenInTheWindowGivesATwoPagePdf()
    {
        ProductSettings.InitializeProduct();
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        MainWindow window = new MainWindow();
        window.Show();
        // Selecting by enum value depends on the format list keeping ConversionFormat's order.
        window.formatBox.SelectedIndex = (int)ConversionFormat.CombineImages;
        window.fileList.Items.Add(ConverterTests.MakeImage(folder, "first.png", 200, 100, ImageFormat.Png));
        window.fileList.Items.Add(ConverterTests.MakeImage(folder, "second.png", 100, 200, ImageFormat.Png));
        window.outputBox.Text = Path.Combine(folder, "out");
        // PerformClick runs Convert on this thread, and ApplySettings takes its options from the
        // window's defaults.
        window.convertButton.PerformClick();

        string output = Path.Combine(folder, "out", "CombinedImages-output.pdf");
        int pages = 0;
        Stopwatch watch = Stopwatch.StartNew();
        while (pages == 0 && watch.Elapsed < TimeSpan.FromMinutes(1))
        {
            Thread.Sleep(100);
            // A missing or unfinished file raises an IOException, so polling continues.
            try
            {
                using (PdfReader reader = new PdfReader(output))
                {
                    pages = reader.NumberOfPages;
                }
            }
            catch (IOException)
            {
            }
        }
        Assert.Equal(2, pages);
        Directory.Delete(folder, true);
    }
}
