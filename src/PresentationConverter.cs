/*
 * Converts a presentation to PDF with Aspose.Slides, then optionally stamps document properties
 * and encrypts the result in place. It marks the job completed and deletes the source unless it is
 * kept.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Slides;
using Aspose.Slides.Export;

internal class PresentationConverter : BaseConverter
{
    public PresentationConverter(ConversionSettings settings) : base(settings)
    {
    }

    protected override object GetSyncRoot()
    {
        return PresentationConverter.SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        Presentation presentation = null;
        // This relative name, the input's base name plus .pdf, becomes StampMetadata's temporary
        // file in the working directory.
        string title = Path.GetFileNameWithoutExtension(job.InputPath) + ".pdf";
        try
        {
            PdfEncryptor encryptor = new PdfEncryptor();
            presentation = new Presentation(job.InputPath);
            presentation.Save(job.OutputPath, SaveFormat.Pdf);
            if (AppSettings.StampDocumentProperties)
            {
                PdfUtilities.StampMetadata(job.OutputPath, title);
            }
            if (AppSettings.HasOwnerPassword || AppSettings.HasUserPassword) // SECURITY ON
            {
                // Input and output are the same path; the encryptor writes through a temporary
                // file, so this works in place.
                encryptor.Encrypt(AppSettings.UserPassword, AppSettings.OwnerPassword, job.OutputPath, job.OutputPath);
            }
            job.Status = ItemStatus.Completed;
            // Interlocked keeps the shared count correct while several workers finish at once.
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

    protected static int ConvertedCount = 0;

    protected static object SyncRoot = new object();
}
