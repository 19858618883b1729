/*
 * Product settings are initialized before the main window opens and runs the message loop on an
 * STA thread.
 */
using System;
using System.Windows.Forms;

namespace PDFtoTxt
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ProductSettings.InitializeProduct();
            Application.Run(new MainWindow());
        }
    }
}
