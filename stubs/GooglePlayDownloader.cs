// Stand-in for the Google Play OBB downloader plug-in: finds a main expansion file on the local disk.
using System.IO;
using System.Linq;

public static class GooglePlayDownloader
{
  /// <summary>The main expansion file (main.*.obb) under that folder, or null.</summary>
  public static string GetMainOBBPath(string expansionFilePath)
  {
    if (!Directory.Exists(expansionFilePath)) return null;
    return Directory.GetFiles(expansionFilePath, "main.*.obb").FirstOrDefault();
  }
}
