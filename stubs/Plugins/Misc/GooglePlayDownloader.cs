// Replacement for the Google Play expansion-file (OBB) downloader (stubs/Plugins): this build ships all its
// data, so the expansion folder is the app's data folder, the main expansion counts as present and nothing is
// downloaded.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static string GetExpansionFilePath()
    {
        return Application.persistentDataPath;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return expansionFilePath;
    }

    public static void FetchOBB()
    {
    }
}
