using System;
using System.Diagnostics;

namespace PDFTool
{
    internal class MachineHelper
    {
        // Available physical memory in MB. Windows counts it under "Memory", Mono under its own category, in bytes.
        internal static long GetAvaliableMemory()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                using (PerformanceCounter counter = new PerformanceCounter("Memory", "Available MBytes"))
                {
                    return (long)counter.NextValue();
                }
            }
            using (PerformanceCounter counter = new PerformanceCounter("Mono Memory", "Available Physical Memory"))
            {
                return counter.RawValue / SizeLimits.BytesPerMegabyte;
            }
        }
    }
}
