using System.IO;

namespace IXVEVO.Manageability.Core.DriverPack
{
    public static class Extensions
    {
        /// <summary>
        /// Get the total size of the given files in kilobytes.
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static int GetTotalSizeInKb(this string[] files)
        {
            int totalSizeInKb = 0;         
            foreach (var childFile in files)
            {
                // Uses 1000 bytes per kilobyte and truncates each file separately, so three
                // 999-byte files total 0. The sum overflows int beyond about 2 TB.
                totalSizeInKb += (int)(new FileInfo(childFile).Length / 1000);
            }
            return totalSizeInKb;
        }
    }
}
