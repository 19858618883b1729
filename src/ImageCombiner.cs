/*
 * Builds one PDF from the images listed in AppSettings, one image per page, each scaled to fit
 * within the margins and centred on the page. Page size, margin and orientation come from
 * AppSettings or defaults when the converter is constructed, and the setters can change them. Each
 * job's ConvertFile writes CombinedImages-output.pdf in that job's output folder.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;

internal class ImageCombiner : BaseConverter
{
    public ImageCombiner(ConversionSettings settings) : base(settings)
    {
        this.InitPageSize();
        this.InitMargin();
        this.InitOrientation();
    }

    public float GetMargin()
    {
        return this.margin;
    }

    public void SetMargin(float value)
    {
        this.margin = value;
    }

    public PDFtoTxt.Orientation GetOrientation()
    {
        return this.orientation;
    }

    public void SetOrientation(PDFtoTxt.Orientation value)
    {
        this.orientation = value;
    }

    public Rectangle GetPageSize()
    {
        return this.pageSize;
    }

    public void SetPageSize(Rectangle value)
    {
        this.pageSize = value;
    }

    /// <summary>
    /// Maps page-size indices 0 to 6 onto A0 to A6; any other index leaves pageSize null.
    /// </summary>
    private void InitPageSize()
    {
        if (AppSettings.GetPageSizeIndex() == 0)
        {
            this.SetPageSize(PageSize.A0);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 1)
        {
            this.SetPageSize(PageSize.A1);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 2)
        {
            this.SetPageSize(PageSize.A2);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 3)
        {
            this.SetPageSize(PageSize.A3);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 4)
        {
            this.SetPageSize(PageSize.A4);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 5)
        {
            this.SetPageSize(PageSize.A5);
            return;
        }
        if (AppSettings.GetPageSizeIndex() == 6)
        {
            this.SetPageSize(PageSize.A6);
        }
    }

    private void InitMargin()
    {
        this.SetMargin(AppSettings.GetDefaultMargin());
    }

    private void InitOrientation()
    {
        this.SetOrientation(PDFtoTxt.Orientation.Auto);
    }

    /// <summary>
    /// Returns a lock shared by all ImageCombiner instances, so their workers take queue keys one
    /// at a time.
    /// </summary>
    protected override object GetSyncRoot()
    {
        return ImageCombiner.SyncRoot;
    }

    protected override void ConvertFile(ConversionJob job)
    {
        // The file name is fixed, and FileMode.Create replaces an earlier output in the same
        // folder.
        string path = Path.Combine(job.OutputFolder, "CombinedImages-output.pdf");
        Document document = new Document();
        document.SetMargins(this.GetMargin(), this.GetMargin(), this.GetMargin(), this.GetMargin());
        using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            PdfWriter.GetInstance(document, fileStream);
            document.Open();
            // Images are taken from AppSettings.GetFileList rather than from the job.
            foreach (string imagePath in AppSettings.GetFileList())
            {
                using (FileStream imageStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Image image = Image.GetInstance(imageStream);
                    switch (this.GetOrientation())
                    {
                        // Auto gives wide images the rotated, landscape page; square or tall
                        // images keep the unrotated size.
                        case PDFtoTxt.Orientation.Auto:
                            document.SetPageSize((image.Width > image.Height) ? this.GetPageSize().Rotate() : this.GetPageSize());
                            break;
                        case PDFtoTxt.Orientation.Portrait:
                            document.SetPageSize(this.GetPageSize());
                            break;
                        case PDFtoTxt.Orientation.Landscape:
                            document.SetPageSize(this.GetPageSize().Rotate());
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // The page size is set before NewPage because it applies to the page begun
                    // next.
                    document.NewPage();
                    // Scales with the aspect ratio kept into the space inside the margins, less
                    // one point. Example: an 800 by 600 image on a rotated A4 page of 842 by 595
                    // with 36-point margins must fit 769 by 522. The factor is 0.87, so the image
                    // becomes 696 by 522.
                    image.ScaleToFit(document.PageSize.Width - (document.RightMargin + document.LeftMargin + 1f), document.PageSize.Height - (document.BottomMargin + document.TopMargin + 1f));
                    image.Alignment = Element.ALIGN_CENTER;
                    // A single full-width cell whose minimum height equals the space between the
                    // margins lets middle alignment centre the image vertically on the page.
                    PdfPTable pdfPTable = new PdfPTable(1)
                    {
                        WidthPercentage = 100f
                    };
                    PdfPCell pdfPCell = new PdfPCell
                    {
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        MinimumHeight = document.PageSize.Height - (document.BottomMargin + document.TopMargin),
                        Border = Rectangle.NO_BORDER,
                        BorderWidth = 0f,
                        Padding = 0f,
                        Indent = 0f
                    };
                    pdfPCell.AddElement(image);
                    pdfPTable.AddCell(pdfPCell);
                    document.Add(pdfPTable);
                }
            }
            document.Close();
        }
        GC.Collect();
    }

    private float margin;

    private PDFtoTxt.Orientation orientation;

    private Rectangle pageSize;

    protected static int ConvertedCount = 0;

    protected static object SyncRoot = new object();
}
