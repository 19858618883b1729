using System.Windows.Forms;

namespace PDFtoTxt
{
    internal class MainWindow : Form
    {
        internal void PrepareConversion()
        {
            Enabled = false;
        }

        internal void ResetUI()
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                Enabled = true;
                AppUtilities.ShowProgressFinished();
            }));
        }
    }
}
