/*
 * Computes a file's CRC-32 with SharpZipLib over the whole file read into memory. The result is
 * eight uppercase, zero-padded hex digits; for example, 0x1A2B gives 00001A2B.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;

namespace RenviRo.Tools
{
    /// <summary>
    /// 文件CRC32校验(固件升级时发给打印机核对)
    /// </summary>
    public static class FileToCRC32Helper
    {
        /// <summary>
        /// 文件的CRC-32，8位大写十六进制
        /// </summary>
        public static string GetFileCRC32(string path)
        {
            Crc32 crc = new Crc32();
            crc.Update(File.ReadAllBytes(path));
            return crc.Value.ToString("X8");
        }
    }
}
