/*
 * Password-protects a PDF by copying every page of the input into a new, encrypted document in a
 * temporary file, then copying that file over the output path. Encrypt checks that a password was
 * given and passes permission flags built from AppSettings to EncryptFile. The input is read and
 * closed before the copy, so input and output may be the same path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using iTextSharp.text;

internal class PdfEncryptor
{
    public void Encrypt(string userPassword, string ownerPassword, string inputPath, string outputPath)
    {
        // With both passwords empty the user is warned and nothing is written.
        if (userPassword.Length <= 0 && ownerPassword.Length <= 0)
        {
            MessageBox.Show("Please input password.", "Warn", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        this.EncryptFile(userPassword, ownerPassword, inputPath, outputPath, (int)this.GetPermissions());
    }

    private PDFtoTxt.Helper.PdfPermissions GetPermissions()
    {
        // Starts from All and ORs in each permission switched on in AppSettings.
        PDFtoTxt.Helper.PdfPermissions result = PDFtoTxt.Helper.PdfPermissions.All;
        if (AppSettings.AllowDegradedPrinting)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowDegradedPrinting;
        }
        if (AppSettings.AllowPrinting)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowPrinting;
        }
        if (AppSettings.AllowCopy)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowCopy;
        }
        if (AppSettings.AllowScreenReaders)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowScreenReaders;
        }
        if (AppSettings.AllowAssembly)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowAssembly;
        }
        if (AppSettings.AllowModifyContents)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowModifyContents;
        }
        if (AppSettings.AllowModifyAnnotations)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowModifyAnnotations;
        }
        if (AppSettings.AllowFillIn)
        {
            result |= PDFtoTxt.Helper.PdfPermissions.AllowFillIn;
        }
        return result;
    }

    /// <summary>
    /// Returns false only when the input cannot be opened; errors while copying pages are shown in
    /// a message box and true is still returned.
    /// </summary>
    private bool EncryptFile(string userPassword, string ownerPassword, string inputPath, string outputPath, int permissions)
    {
        string user = null;
        string owner = null;
        if (this.isEnabled)
        {
            string tempFileName = Path.GetTempFileName();
            try
            {
                this.reader = new PdfReader(inputPath);
            }
            catch
            {
                MessageBox.Show("Failed. This PDF has been locked");
                return false;
            }
            this.document = new Document(this.reader.GetPageSize(1));
            this.fileStream = new FileStream(tempFileName, FileMode.OpenOrCreate);
            this.pdfCopy = new PdfCopy(this.document, this.fileStream);
            this.pdfCopy.Open();
            // An empty user password is passed as null, so no password is needed to open the file.
            if (userPassword.Length == 0)
            {
                user = null;
            }
            else
            {
                user = userPassword;
            }
            // Without an owner password, the user password also serves as owner and permissions
            // are 0, granting none of the flags; otherwise the flags from GetPermissions apply.
            // The true argument selects 128-bit encryption.
            if (ownerPassword.Length == 0)
            {
                owner = userPassword;
                this.pdfCopy.SetEncryption(true, user, owner, 0);
            }
            else
            {
                owner = ownerPassword;
                this.pdfCopy.SetEncryption(true, user, owner, permissions);
            }
            try
            {
                this.document.Open();
                for (int page = 1; page <= this.reader.NumberOfPages; page++)
                {
                    this.pdfCopy.AddPage(this.pdfCopy.GetImportedPage(this.reader, page));
                }
                // Closing the reader before File.Copy lets outputPath be the input file itself.
                this.document.Close();
                this.pdfCopy.Close();
                this.fileStream.Close();
                this.reader.Close();
                File.Copy(tempFileName, outputPath, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        return true;
    }

    /// <summary>
    /// The reader, copy, document and stream are kept in fields, so each call replaces those of the
    /// previous one.
    /// </summary>
    private PdfReader reader;

    private PdfCopy pdfCopy;

    private Document document;

    private FileStream fileStream;

    private bool isEnabled = true;
}
