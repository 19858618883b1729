// Stand-in for Aspose.Words (paid, not served): the document is converted by LibreOffice into the format of the path it is saved to.
namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf
    }

    public class Document
    {
        private readonly string path;

        public Document(string path)
        {
            this.path = path;
        }

        public void Save(string outputPath)
        {
            LibreOffice.Convert(path, outputPath);
        }

        public void Save(string outputPath, SaveFormat format)
        {
            LibreOffice.Convert(path, outputPath);
        }
    }
}
