// Stand-in for Aspose.Cells (paid, not served): the workbook is converted by LibreOffice into the format of the path it is saved to.
namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Pdf
    }

    public class Workbook
    {
        private readonly string path;

        public Workbook(string path)
        {
            this.path = path;
        }

        public void Save(string outputPath, SaveFormat format)
        {
            LibreOffice.Convert(path, outputPath);
        }
    }
}
