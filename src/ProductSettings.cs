/*
 * Holds the fixed product constants and passes them to CoolBehavior. It also works out where the
 * registration data file lives, as a file inside the last subdirectory of the application's
 * startup folder.
 */
using System.IO;
using System.Windows.Forms;
using PDFCool;

internal class ProductSettings
{
    /// <summary>
    /// Walks every entry returned by Directory.GetDirectories and keeps the last one, so the result
    /// depends on the order that call returns. If the startup folder has no subdirectories,
    /// indexing element zero throws.
    /// </summary>
    public static string GetLastDirectory()
    {
        string result = "";
        string[] directories = Directory.GetDirectories(Application.StartupPath);
        new DirectoryInfo(directories[0]);
        foreach (string path in directories)
        {
            result = path;
        }
        return result;
    }

    internal static void InitializeProduct()
    {
        // Copies each constant below into a ProductInfo initializer, so InitializeProduct should
        // run before GetCoolBehavior is expected to return a set-up instance.
        CoolBehavior.Init(new ProductInfo
        {
            ck = ProductSettings.CheckKey,
            cr = ProductSettings.ClientRegistration,
            key = ProductSettings.Key,
            domain = ProductSettings.Domain,
            it = ProductSettings.IsTrial,
            tc = ProductSettings.TrialCount,
            pcd = ProductSettings.ProductCode,
            pnm = ProductSettings.ProductName,
            pvn = ProductSettings.ProductVersion,
            rgd = ProductSettings.RegistryPath,
            rstip = ProductSettings.RegisteredSuccessTip,
            rtip = ProductSettings.RegisteredTip,
            unrtip = ProductSettings.UnregisteredTip,
            rushKey = ProductSettings.RushKey
        });
    }

    internal static CoolBehavior GetCoolBehavior()
    {
        return CoolBehavior.GetCb();
    }

    private static readonly string RushKey = "<rush-key>";

    internal static readonly string RegisteredTip = "PDF Forte (Free)";

    internal static readonly string UnregisteredTip = "PDF Forte (Free)";

    internal static readonly string RegisteredSuccessTip = "Register Successfully. Now you can convert your PDF documents to other formats without limitation.";

    internal static readonly string Domain = "www.product-site.example";

    internal static readonly string CheckKey = "<check-key>";

    internal static readonly string ProductName = "PDF Forte";

    internal static readonly string RegistryPath = "Software\\LorsaTix\\";

    internal static readonly string ProductCode = "21";

    internal static readonly string ProductVersion = "2.1.0";

    internal static readonly string Key = "<registration-key>";

    internal static readonly string ClientRegistration = "<client-registration>";

    /// <summary>
    /// The trial limit is kept as the string "100", not as a number.
    /// </summary>
    internal static readonly bool IsTrial = true;

    internal static readonly string TrialCount = "100";

    internal static readonly int DefaultLevel = 1;

    /// <summary>
    /// This runs as a static field initializer, so the first use of ProductSettings runs
    /// GetLastDirectory. If that throws, the error surfaces as a TypeInitializationException.
    /// </summary>
    internal static string RegistrationFilePath = ProductSettings.GetLastDirectory() + "\\regForte.dat";
}
