using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Helpers of the files sent to terminals: the gzip form of a configuration file and the MD5 of an application file.
    /// </summary>
    public static class DataUtility
    {
        /// <summary>The data compressed with gzip.</summary>
        public static byte[] Compressdata(this byte[] data)
        {
            if (data == null)
                return null;
            using (var output = new MemoryStream())
            {
                // The gzip stream has to be disposed before ToArray so that its final block and
                // trailer are in the output. Reading inside this using would give a truncated
                // file.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>The MD5 hash of the file's content in hex (AppVersion.VersionMd5; a terminal checks the file it downloads with it).</summary>
        public static string GetHashFromFile(byte[] fileData)
        {
            if (fileData == null)
                return null;
            using (var md5 = MD5.Create())
            {
                // MD5's 16 bytes become 32 lower-case hex characters without dashes. The
                // terminal's comparison depends on this exact form.
                return BitConverter.ToString(md5.ComputeHash(fileData)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
