// Stand-in for Aspose.CAD (paid, not served): the drawing is converted by LibreOffice Draw into the format of the path it is saved to.
// The rasterization options are kept but LibreOffice lays out the drawing itself.
using System;

namespace Aspose.CAD
{
    public struct Color
    {
        public static readonly Color White = new Color();
    }

    public class Image : IDisposable
    {
        private readonly string path;

        private Image(string path)
        {
            this.path = path;
        }

        public static Image Load(string path)
        {
            return new Image(path);
        }

        public void Save(string outputPath, ImageOptions.PdfOptions options)
        {
            LibreOffice.Convert(path, outputPath);
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.CAD.ImageOptions
{
    public enum UnitType
    {
    }

    public class CadRasterizationOptions
    {
        public Color BackgroundColor { get; set; }

        public bool CenterDrawing { get; set; }

        public UnitType UnitType { get; set; }
    }

    public class PdfOptions
    {
        public CadRasterizationOptions VectorRasterizationOptions { get; set; }
    }
}
