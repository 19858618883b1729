// Stand-in for Aspose.Slides (paid, not served): the presentation is converted by LibreOffice into the format of the path it is saved to.
namespace Aspose.Slides
{
    public class Presentation
    {
        private readonly string path;

        public Presentation(string path)
        {
            this.path = path;
        }

        public void Save(string outputPath, Export.SaveFormat format)
        {
            // The format argument is ignored here; Aspose.Slides itself writes the SaveFormat it
            // is given.
            LibreOffice.Convert(path, outputPath);
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf
    }
}
