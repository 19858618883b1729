/*
 * Page orientation choice, with Auto as the zero value and so the default.
 */
namespace PDFtoTxt
{
    internal enum Orientation
    {
        Auto,
        Portrait,
        Landscape
    }
}
