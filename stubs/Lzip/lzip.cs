// Stand-in for the lzip native plugin (Unity asset): decompress_File extracts a zip archive through
// System.IO.Compression.
using System;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Extracts the zip file into outPath, overwriting files there; progress[0], when given, gets
    /// the number of entries. Returns 1 on success and -1 on failure. The in-memory buffer, byte
    /// progress and password of the plugin are not supported (the project passes none).
    /// </summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] fileBuffer,
        ulong[] byteProgress, string password)
    {
        try
        {
            ZipFile.ExtractToDirectory(zipArchive, outPath, true);
            if (progress != null && progress.Length > 0)
            {
                using var archive = ZipFile.OpenRead(zipArchive);
                progress[0] = archive.Entries.Count;
            }

            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
