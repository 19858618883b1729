/*
 * Loads a document with Aspose.Words and saves it to the job's output path, whose extension
 * selects the format, then marks the job completed and deletes the source unless it is kept.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

internal class WordConverter : BaseConverter
{
    public WordConverter(ConversionSettings settings) : base(settings)
    {
    }

    protected override object GetSyncRoot()
    {
        return WordConverter.SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        Aspose.Words.Document document = null;
        try
        {
            document = new Aspose.Words.Document(job.InputPath);
            document.Save(job.OutputPath);
            job.Status = ItemStatus.Completed;
            // Incremented atomically because several workers may finish at once.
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
