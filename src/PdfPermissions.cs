/*
 * Flags enum whose members reuse iTextSharp's PdfWriter permission bits, so permissions combine
 * with bitwise OR into the same values PdfWriter uses.
 */
using System;
using iTextSharp.text.pdf;

namespace PDFtoTxt.Helper
{
    [Flags]
    internal enum PdfPermissions
    {
        /// <summary>
        /// All is zero, so OR-ing it into a combination sets no bit.
        /// </summary>
        All = 0,
        AllowPrinting = PdfWriter.AllowPrinting,
        AllowModifyContents = PdfWriter.AllowModifyContents,
        AllowCopy = PdfWriter.AllowCopy,
        AllowModifyAnnotations = PdfWriter.AllowModifyAnnotations,
        AllowFillIn = PdfWriter.AllowFillIn,
        AllowScreenReaders = PdfWriter.AllowScreenReaders,
        AllowAssembly = PdfWriter.AllowAssembly,
        AllowDegradedPrinting = PdfWriter.AllowDegradedPrinting
    }
}
