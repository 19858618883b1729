/*
 * Small helpers for culture lookup and for rewriting a PDF's document-information entries from
 * AppSettings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.util;
using iTextSharp.text.pdf;

internal class PdfUtilities
{
    internal static CultureInfo CreateCulture(string name)
    {
        return new CultureInfo(name);
    }

    /// <summary>
    /// Indices 1 to 5 map to culture names; 0 and any other value fall back to "en".
    /// </summary>
    internal static string GetLanguageCode(int languageIndex)
    {
        switch (languageIndex)
        {
            case 1:
                return "en";
            case 2:
                return "zh-CHS";
            case 3:
                return "fr-FR";
            case 4:
                return "de-DE";
            case 5:
                return "ru-RU";
            default:
                return "en";
        }
    }

    /// <summary>
    /// Writes a stamped copy to tempPath, then, with the reader closed, copies it over pdfPath; the
    /// copy at tempPath remains.
    /// </summary>
    internal static void StampMetadata(string pdfPath, string tempPath)
    {
        PdfReader pdfReader = new PdfReader(pdfPath);
        using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (PdfStamper pdfStamper = new PdfStamper(pdfReader, fileStream))
            {
                INullValueDictionary<string, string> infoDictionary = pdfReader.Info;
                // Each key is removed before it is added, so the AppSettings value replaces any
                // existing entry; Creator and Author both receive DocumentAuthor.
                infoDictionary.Remove("Title");
                infoDictionary.Add("Title", AppSettings.DocumentTitle);
                infoDictionary.Remove("Subject");
                infoDictionary.Add("Subject", AppSettings.DocumentSubject);
                infoDictionary.Remove("Keywords");
                infoDictionary.Add("Keywords", AppSettings.DocumentKeywords);
                infoDictionary.Remove("Creator");
                infoDictionary.Add("Creator", AppSettings.DocumentAuthor);
                infoDictionary.Remove("Author");
                infoDictionary.Add("Author", AppSettings.DocumentAuthor);
                pdfStamper.MoreInfo = infoDictionary;
                pdfStamper.Close();
            }
        }
        pdfReader.Close();
        File.Copy(tempPath, pdfPath, true);
    }
}
