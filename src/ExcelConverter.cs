/*
 * Converts one spreadsheet job to PDF with Aspose.Cells, writing to the job's output path. If
 * either password is configured, it then encrypts that PDF in place. After that it marks the job
 * completed, bumps the batch's completed count and deletes the source file unless the job keeps
 * it. Any exception is shown in a message box and not rethrown, so a failure before the status
 * line leaves the job status untouched.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Cells;

internal class ExcelConverter : BaseConverter
{
    public ExcelConverter(ConversionSettings settings) : base(settings)
    {
    }

    /// <summary>
    /// Returns one static lock object shared by every ExcelConverter instance.
    /// </summary>
    protected override object GetSyncRoot()
    {
        return ExcelConverter.SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        Workbook workbook = null;
        try
        {
            PdfEncryptor encryptor = new PdfEncryptor();
            workbook = new Workbook(job.InputPath);
            workbook.Save(job.OutputPath, SaveFormat.Pdf);
            if (AppSettings.HasOwnerPassword || AppSettings.HasUserPassword) // SECURITY ON
            {
                // The same path is passed as both input and output, so the unencrypted PDF is
                // replaced.
                encryptor.Encrypt(AppSettings.UserPassword, AppSettings.OwnerPassword, job.OutputPath, job.OutputPath);
            }
            job.Status = ItemStatus.Completed;
            // Interlocked keeps the increment atomic if several conversions finish at the same
            // time.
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
        // This runs after both success and a caught exception.
        GC.Collect();
    }

    protected static int ConvertedCount = 0;

    protected static object SyncRoot = new object();
}
