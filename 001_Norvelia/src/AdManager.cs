/*
 * Downloads a language-specific list of banner ads and their images, caches each image as a PNG
 * under the persistent data path, and hands out a random loaded ad when asked. Init starts the
 * DownloadAds coroutine on the lazily created singleton. The coroutine fills Data with entries
 * first and then attaches textures one at a time, so RequestAdBanner can return null or choose
 * only among ads whose images have arrived so far.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class AdManager:MonoBehaviour 
{
    private List<AdData> Data = new List<AdData>();

    public static void Init(bool clearOld = false)
    {
        // Clearing Data makes DownloadAds fetch the list again; otherwise an already filled list
        // is kept and only its images are loaded again.
        if(clearOld) ins.Data = null;
        ins.StartCoroutine(ins.DownloadAds());
    }

    public static AdData RequestAdBanner()
    {
        return ins.GetRandomAd();
    }

    private AdData GetRandomAd()
    {
        if (Data == null) return null;
        var filteredList = new List<AdData>();
        foreach (var item in Data)
        {
            if (item.Image == null) continue;
            // Ads whose filename contains "ad_facebook" are left out once the account has
            // ReceivedFacebookGems.
            if (item.Filename.Contains("ad_facebook") && Account.account.ReceivedFacebookGems) continue;
            filteredList.Add(item);
        }

        if (filteredList == null || filteredList.Count == 0) return null;
        int index = MathUtils.GetRandomInt(0, filteredList.Count);
        return filteredList[index];
    }

    IEnumerator DownloadAds()
    {
        string baseURL = string.Format("http://www.game-ads.example/mightandmayhem/ads/{0}/", Localization.CurrentLanguage);
        if(Data == null || Data.Count == 0)
        {
            Data = new List<AdData>();
            // The p query parameter carries the current millisecond of the clock, a value from 0
            // to 999.
            WWW www = new WWW(string.Format("{0}addata.txt?p={1}", baseURL, DateTime.Now.Millisecond));
            while (!www.isDone) yield return null;
            if (www.error != null) yield break;

            string splitter = "^^";
            // Split(char[]) breaks on every single '^' character, so "a^^b" yields "a", "", "b";
            // the length check below drops the empty pieces and any entry of two characters or
            // fewer.
            var split = www.text.Split(splitter.ToCharArray());
            foreach(var ad in split)
            {
                if (ad.Length <= 2) continue;

                splitter = "&&";
                // The same splitting rule turns "ad.png&&link" into "ad.png", "", "link", which is
                // why the link is read from index 2 and index 1 is ignored.
                var adSplit = ad.Split(splitter.ToCharArray());
                var adData = new AdData();
                adData.Filename = adSplit[0];
                adData.LinkURL = adSplit[2];
                Data.Add(adData);
            }
        }

        if (Data == null || Data.Count == 0) yield break;

        foreach (AdData ad in Data)
        {
            if (ad == null) continue;
            if (ad.Filename == null || ad.Filename.Length == 0) continue;

            string localPath = string.Format("{0}/{1}_{2}",Application.persistentDataPath, Localization.CurrentLanguage, ad.Filename);
            // The filename comes from downloaded text, so the joined path must resolve inside
            // persistentDataPath before it is read or written.
            if (!IsInsideFolder(localPath, Application.persistentDataPath))
            {
                Debug.LogWarning(string.Format("Ignoring Ad With Invalid Filename [{0}]", ad.Filename));
                continue;
            }

            if (File.Exists(localPath))
            {
                WWW img = new WWW("file:///" + localPath);
                while (!img.isDone) yield return 0;
                ad.Image = img.texture;
            }
            else
            {
                WWW img = new WWW(string.Format("{0}{1}", baseURL, ad.Filename));
                while (!img.isDone) yield return 0;
                // A failed download leaves Image null, so GetRandomAd skips this ad.
                if(img.error != null)
                {
                    Debug.LogWarning(string.Format("Error Downloading Image [{0}]: {1}", ad.Filename, img.error));
                    continue;
                }
                else
                {
                    try
                    {
                        // A failed save is only logged, and the downloaded texture is still used
                        // for this session.
                        File.WriteAllBytes(localPath, img.texture.EncodeToPNG());
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Ad Local Save Error: " + e.ToString());
                    }
                    ad.Image = img.texture;
                }
            }
        }


    }

    private static bool IsInsideFolder(string path, string folder)
    {
        try
        {
            // Appending a separator keeps a folder "/data" from matching a path under "/data2";
            // any exception while resolving paths counts as outside.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static GameObject _worldObject;
    private static AdManager _singleton;
    
    /// <summary>
    /// The first access creates an "AdManager" GameObject, passes its transform to
    /// ManagerInit.AddChild and adds this component; later accesses reuse them and recreate either
    /// one if it has been destroyed.
    /// </summary>
    public static AdManager ins
    {
        get
        {
            if (_worldObject == null)
            {
                _worldObject = new GameObject("AdManager");
                ManagerInit.AddChild(_worldObject.transform);
                
            }


            if (_singleton == null)
            {
                _singleton = _worldObject.AddComponent<AdManager>();
            }
            return _singleton;
        }
    }

    public class AdData
    {
        public string LinkURL;
        public string ImageURL;
        public string Filename;
        public Texture2D Image;
    }
}
