// Part of the stand-ins for the paid Aspose libraries: each hands its conversion to LibreOffice
// (soffice from Debian's packages), with a profile folder of its own so that two runs don't collide.
using System;
using System.Diagnostics;
using System.IO;

internal static class LibreOffice
{
    internal static void Convert(string inputPath, string outputPath)
    {
        string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string outDir = Path.Combine(work, "out");
        string extension = Path.GetExtension(outputPath).TrimStart('.');
        Directory.CreateDirectory(outDir);
        try
        {
            ProcessStartInfo start = new ProcessStartInfo("soffice",
                "-env:UserInstallation=" + new Uri(Path.Combine(work, "profile")).AbsoluteUri
                + " --headless --convert-to " + extension + " --outdir \"" + outDir + "\" \"" + Path.GetFullPath(inputPath) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            string error;
            using (Process process = Process.Start(start))
            {
                error = process.StandardError.ReadToEnd();
                process.WaitForExit();
            }
            string result = Path.Combine(outDir, Path.GetFileNameWithoutExtension(inputPath) + "." + extension);
            if (!File.Exists(result))
            {
                throw new InvalidOperationException("LibreOffice could not convert " + inputPath + " to " + extension + ". " + error);
            }
            File.Copy(result, outputPath, true);
        }
        finally
        {
            Directory.Delete(work, true);
        }
    }
}
