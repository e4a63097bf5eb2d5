using System;
using ICSharpCode.SharpZipLib.Zip;

namespace ExtCtrlLib
{
    public static class ZipFunc
    {
        /// <summary>
        /// True when the archive opens and every entry's data passes its CRC-32 check.
        /// </summary>
        public static bool CheckCrc32Signature(string zipPath)
        {
            try
            {
                using (var zip = new ZipFile(zipPath))
                    return zip.TestArchive(true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void ExtractZip(string zipPath, string dir)
        {
            new FastZip().ExtractZip(zipPath, dir, null);
        }
    }
}
