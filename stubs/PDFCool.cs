// Stand-in for the maker's licensing library PDFCool: it keeps the product info, and SaveTc records one more
// trial use under the program's registry path.
using Microsoft.Win32;

namespace PDFCool
{
    public class ProductInfo
    {
        public string ck;
        public string cr;
        public string key;
        public string domain;
        public bool it;
        public string tc;
        public string pcd;
        public string pnm;
        public string pvn;
        public string rgd;
        public string rstip;
        public string rtip;
        public string unrtip;
        public string rushKey;
    }

    public class CoolBehavior
    {
        private static CoolBehavior current;

        private readonly ProductInfo info;

        private CoolBehavior(ProductInfo info)
        {
            this.info = info;
        }

        public static void Init(ProductInfo info)
        {
            current = new CoolBehavior(info);
        }

        public static CoolBehavior GetCb()
        {
            return current;
        }

        public void SaveTc()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(info.rgd))
            {
                key.SetValue("tc", (int)key.GetValue("tc", 0) + 1);
            }
        }
    }
}
