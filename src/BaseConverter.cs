/*
 * Runs a batch of conversions on background tasks. CreateConverter picks a subclass by format,
 * RunBatch starts a parent task that sizes a worker pool from free memory and file sizes, and each
 * worker takes job keys from the shared SelectedIndices list until it is empty. Subclasses supply
 * ConvertFile and the lock object that guards taking a key.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

internal abstract class BaseConverter : IDisposable
{
    protected BaseConverter(ConversionSettings settings)
    {
        this.completedCount = 0;
        this.batch = settings;
        // Sorting then reversing leaves FileSizes largest first, in the caller's own list, and
        // GetWorkerCount relies on that order.
        settings.FileSizes.Sort();
        settings.FileSizes.Reverse();
    }

    internal static BaseConverter CreateConverter(ConversionSettings settings)
    {
        // Formats without a case here yield null.
        BaseConverter result = null;
        switch (settings.Format)
        {
            case ConversionFormat.ImageToPdf:
                result = new ImagePdfConverter(settings);
                break;
            case ConversionFormat.CombineImages:
                result = new ImageCombiner(settings);
                break;
            case ConversionFormat.WordToPdf:
                result = new WordToPdfConverter(settings);
                break;
            case ConversionFormat.ExcelToPdf:
                result = new ExcelConverter(settings);
                break;
            case ConversionFormat.PowerPointToPdf:
                result = new PresentationConverter(settings);
                break;
            case ConversionFormat.WordConversion:
                result = new WordConverter(settings);
                break;
            case ConversionFormat.MagickImageToPdf:
                result = new MagickImageToPdfConverter(settings);
                break;
            case ConversionFormat.CadToPdf:
                result = new CadToPdfConverter(settings);
                break;
        }
        return result;
    }

    internal void RunBatch()
    {
        this.batch.OwnerWindow.PrepareConversion();
        Task task = new Task(new Action(this.StartConversion));
        // The continuation waits for the parent task, and that task does not finish until the
        // workers it attaches in StartWorkers have finished.
        task.ContinueWith(new Action<Task>(this.OnConversionFinished), TaskContinuationOptions.None);
        task.Start();
    }

    private void OnBatchCompleted()
    {
        // SaveTc runs only for an unlicensed batch that completed at least one job.
        if (!this.batch.IsLicensed && this.batch.CompletedCount > 0)
        {
            ProductSettings.GetCoolBehavior().SaveTc();
        }
        this.batch.OwnerWindow.ResetUI();
        this.batch.Reset();
        GC.Collect();
    }

    /// <summary>
    /// Lowers the requested count by one per call, recursing while it stays above 1, until free
    /// memory covers the files and the per-worker allowance. Example with sizes 500, 300, 200 and
    /// count 4: count becomes 3 with a total of 1000. With 900 free, 900 is under 1100, so count 2
    /// is retried. That pass sums only the sizes past the two largest, 200, and keeps 2 if 900 also
    /// covers two allowances.
    /// </summary>
    private int GetWorkerCount(int count)
    {
        // One file, a request of one, or output format index 0 or 3 means a single worker.
        if (this.batch.FileSizes.Count == 1 || count == 1 || this.batch.OutputFormatIndex == 0 || this.batch.OutputFormatIndex == 3)
        {
            return 1;
        }
        long totalSize = 0L;
        if (this.batch.FileSizes.Count > count)
        {
            totalSize = Enumerable.Sum(Enumerable.Skip<long>(this.batch.FileSizes, count));
        }
        else
        {
            count = this.batch.FileSizes.Count;
            totalSize = Enumerable.Sum(this.batch.FileSizes);
        }
        long availableMemory = PDFTool.MachineHelper.GetAvaliableMemory();
        if (availableMemory < totalSize + 100L || (this.batch.Format != ConversionFormat.RemoveSecurity && availableMemory < SizeLimits.MemoryPerWorkerMb * count))
        {
            count--;
            if (count > 1)
            {
                count = this.GetWorkerCount(count);
            }
        }
        return count;
    }

    protected void StartWorkers(int count)
    {
        for (int i = 0; i < count; i++)
        {
            new Task(new Action(this.Worker), TaskCreationOptions.AttachedToParent).Start();
        }
    }

    private void ProcessQueue()
    {
        // Only removing the first key is locked; the lock is released before converting, so
        // workers run ConvertFile in parallel.
        Monitor.Enter(this.GetSyncRoot());
        if (this.batch.SelectedIndices.Count > 0)
        {
            int key = this.batch.SelectedIndices[0];
            this.batch.SelectedIndices.RemoveAt(0);
            Monitor.Exit(this.GetSyncRoot());
            ConversionJob job = null;
            this.batch.Jobs.TryGetValue(key, out job);
            if (!object.Equals(job, null))
            {
                System.IO.Directory.CreateDirectory(job.OutputFolder);
                this.ConvertFile(job);
            }
        }
        else
        {
            Monitor.Exit(this.GetSyncRoot());
        }
        // The worker keeps taking keys until the list is empty.
        if (this.batch.SelectedIndices.Count > 0)
        {
            this.ProcessQueue();
        }
    }

    void IDisposable.Dispose()
    {
        this.batch.Reset();
        this.batch = null;
    }

    protected abstract object GetSyncRoot();

    protected abstract void ConvertFile(ConversionJob job);

    protected static int ActiveCount = 0;

    protected static int MaxThreads = AppSettings.WorkerCount;

    protected ConversionSettings batch;

    protected int completedCount;

    protected long pendingBytes;

    private void StartConversion()
    {
        this.StartWorkers(this.GetWorkerCount(BaseConverter.MaxThreads));
    }

    private void OnConversionFinished(Task task)
    {
        this.OnBatchCompleted();
    }

    private void Worker()
    {
        this.ProcessQueue();
    }
}
