using UnityEngine;
using System.Collections;
/// <summary>
/// Binds all the GUI and Downloader Client together
/// </summary>
public class GooglePlayPreload : ObjBase {

    private string expPath;
    private string logtxt;
    private bool downloadStarted = false;

    private GameObject objLoad;

    /// <summary>
    /// Scene loaded once the expansion file is ready, or immediately off Android.
    /// </summary>
    private string nextScene = "start";

    void Start()
    {
        Debug.Log("---------- start: " + Time.time);
        if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.Log("+++++++ Start preloading");

            Debug.Log("---->> GetExpansionFilePath=" + GooglePlayDownloader.GetExpansionFilePath());
            Debug.Log("---->> GetMainOBBPath=" + GooglePlayDownloader.GetMainOBBPath(expPath));
            Debug.Log("---->> GetPatchOBBPath=" + GooglePlayDownloader.GetPatchOBBPath(expPath));

            objLoad = GameObject.Find("button");
            preload();
        }
        else
        {
            Debug.Log("------ GooglePlayDownloader is required only on Android devices");
            Application.LoadLevel(nextScene);
        }
    }

    private void preload()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();

        // A null path means external storage is unavailable; only a warning is logged and no scene
        // change happens.
        if (expPath != null)
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            // With no main file present, a fetch is started; both branches then wait for the file
            // in loadLevel.
            if (mainPath == null)
            {
                objLoad.SetActive(false);
                GooglePlayDownloader.FetchOBB();
                StartCoroutine(loadLevel());
            }
            else
            {
                StartCoroutine(loadLevel());
            }
        }
        else
        {
            Debug.LogWarning("External storage is not available!");
        }
    }

    /// <summary>
    /// Polls every 0.5 s until the main file path exists. downloadStarted limits the load to one
    /// run per component.
    /// </summary>
    protected IEnumerator loadLevel()
    {
        string mainPath;
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("waiting: expPath=" + expPath + ", mainPath=" + mainPath);
        }
        while (mainPath == null);

        if (!downloadStarted)
        {
            downloadStarted = true;
            string uri = "file://" + mainPath;
            Debug.Log("downloading: url=" + uri);
            // Version 0 is the cache key for this load. On error only a warning is logged, and the
            // scene stays.
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return www;
            if (www.error != null)
            {
                Debug.LogWarning("wwww error " + www.error);
            }
            else
            {
                Debug.Log("--- DOWNLOAD COMPLETE ---");
                objLoad.SetActive(true);
                Application.LoadLevel(nextScene);
            }
        }
    }
}
