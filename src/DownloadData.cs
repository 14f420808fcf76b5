/*
 * Downloads one file named by a code and a URL, then writes it under a local path built from them.
 * One of the SetData overloads must run first, because it sets download_cd, download_url and the
 * save path that DownloadCoroutine and SaveFile read. DownloadCoroutine retries until a request
 * succeeds, waiting on an alert after each stall or error. The code also chooses text or binary
 * writing, and for code 1 a master/ subfolder.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class DownloadData
{
    private string mSaveName = string.Empty;
    /// <summary>
    /// Seconds that both progress values may stay unchanged before an attempt counts as stalled.
    /// </summary>
    private readonly float TIMEOUT = 20f;
    public ulong download_cd { get; private set; }
    public string download_url { get; private set; }
    public float progress { get; private set; }
    public DownloadData()
    {
        download_cd = 0;
        download_url = null;
        progress = 0;
        mSaveName = string.Empty;
    }

    public void SetData(object obj)
    {
        DataBase wk = new DataBase(obj);
        this.download_cd = wk.getValue<ulong>("download_cd");
        this.download_url = wk.getValue<string>("download_url");

        // The save path is the download data folder plus the URL tail after the last "download/",
        // minus any leading platform folder.
        mSaveName = Path.Combine(Util.GetDownloadDataPath(), UrlToRelativePath(download_url));
    }

    public string SetData(ulong code, string url)
    {
        this.download_cd = code;
        this.download_url = url;
        string sep = "/";
        // The slice keeps the last "/": ".../files/a.bin" gives "/a.bin". Prefixing the enum
        // member's name then makes a subfolder named after that member. A URL without "/" makes
        // LastIndexOf return -1, and Substring throws.
        string name = download_url.Substring(download_url.LastIndexOf(sep));
        name = ((MenuUrawaza.eKind)code).ToString() + name;

        mSaveName = Path.Combine(Util.GetUrawazaTempDataPath(), name);

        return mSaveName;
    }

    public IEnumerator DownloadCoroutine(MonoBehaviour download, Action<float> progressCallback)
    {
        while (true)
        {
            using (WWW www = new WWW(this.download_url))
            {
                float stockV = 0.0f;
                float stockU = 0.0f;
                float stockCount = 0.0f;
                bool isTimeOut = false;

                while (!www.isDone)
                {
                    // progress is a field that survives retries, so Max keeps the reported value
                    // from dropping back to 0 when a new request starts.
                    progress = Mathf.Max(progress, www.progress);
                    progressCallback(progress);

                    // Time adds up only while both values match the previous frame. Any change
                    // resets the count, so a slow download that is still moving never times out.
                    if (stockV == www.progress
                     && stockU == www.uploadProgress)
                    {
                        stockCount += Time.deltaTime;
                    }
                    else
                    {
                        stockCount = 0.0f;
                        stockV = www.progress;
                        stockU = www.uploadProgress;
                    }
                    if (stockCount > TIMEOUT)
                    {
                        isTimeOut = true;
                        break;
                    }
                    yield return null;
                }

                // On timeout or error, the alert waits for the player, then the outer loop starts
                // a fresh request; the number of retries has no cap.
                if (isTimeOut == true ||
                    string.IsNullOrEmpty(www.error) == false)
                {
                    yield return download.StartCoroutine(AlertCoroutine());
                }
                else
                {
                    yield return download.StartCoroutine(SaveFile(www));
                    break;
                }
            }
        }
    }

    private IEnumerator AlertCoroutine()
    {
        bool close = false;
        PopupAlert.CreateOk(
            "エラー",
            "ダウンロードに失敗しました。\nリトライします。",
            (idx) => { close = true; });
        // Any button closes the alert; its index is ignored.
        while (!close)
        {
            yield return null;
        }
    }

    private IEnumerator SaveFile(WWW www)
    {
        bool isend = false;
        if (IsStringData())
        {
            string text = www.text;
            FileManager.Write(mSaveName,
                    (bw) => { bw.Write(text); },
                    (err) => { isend = true; },
                    () => { isend = true; },
                    true);
        }
        else
        {
            byte[] buff = www.bytes;
            FileManager.WriteBinaryCryptoNo(mSaveName,
                    (bw) => { bw.Write(buff); },
                    (err) => { isend = true; },
                    () => { isend = true; },
                    true);
        }
        // The error and completion callbacks both set isend, so a failed write ends the wait like
        // a successful one and the caller is not told which happened.
        do
        {
            yield return null;
        } while (!isend);
    }

    // urlの場合はファイル名 URL/download/{OSのタイプ}/{ファイル名}
    private string UrlToRelativePath(string fullPath)
    {
        string download = "download/";
        string relativePath = fullPath.Substring(fullPath.LastIndexOf(download) + download.Length);
        string[] dirs = new string[]{ "ios/", "and/", "common/" };
        foreach (var dir in dirs)
        {
            if (relativePath.StartsWith(dir))
            {
                relativePath = relativePath.Replace(dir, string.Empty);
                break;
            }
        }
        // マスタは「/master/」から
        if (this.download_cd == 1) relativePath = "master/" + relativePath;

        return relativePath;
    }

    private bool IsStringData()
    {
        // Codes 1 and 4 are written as text; every other code is written as raw bytes.
        return (this.download_cd == 1 || this.download_cd == 4);
    }
}
