/*
 * Finds which bundle files must be downloaded and downloads them into the persistent res folder.
 * GetVersion fetches and decrypts the remote version table, reads the local one, and compares both
 * with the version in each existing file's header. This builds the download list and the full list
 * of bundle paths. GetDownloadNeedSpace and GetDownload then work on that download list, so they
 * must run after reqWaitVersion turns false. Each finished download is written into the local
 * version table, so an interrupted run resumes without fetching finished files again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

public class GAssetBundlePatchManager : GSingletonMono<GAssetBundlePatchManager> {
    public const string VERSION_FILE = "version.claf";
    public sealed class S_Version
    {
        private S_Version()
        {
        }
        /// <summary>
        /// A production patch bumps the major number and a test patch bumps the minor number: 3.7
        /// becomes 4.7, or 3.8 with IsTest. Input without a dot gives 0.0.
        /// </summary>
        public static string GetPatchedVersion(string version, bool IsTest)
        {
            if (string.IsNullOrEmpty(version))
                return "0.0";

            var splited = version.Split('.');
            if (splited.Length < 2)
                return "0.0";

            if (!IsTest)
                return string.Format("{0}.{1}", GValueParse.IntParse(splited[0]) + 1, splited[1]);
            return string.Format("{0}.{1}", splited[0], GValueParse.IntParse(splited[1]) + 1);
        }

        /// <summary>
        /// Compares only the major numbers, so 2.5 against 1.9 is patchable but 2.5 against 2.1 is
        /// not. An empty version on either side always counts as patchable.
        /// </summary>
        public static bool Patchable(string targetVersion, string localVersion)
        {
            if (string.IsNullOrEmpty(targetVersion) || string.IsNullOrEmpty(localVersion))
                return true;

            // A bare number such as 3 becomes 3.0, so the split always has at least two parts.
            if (false == targetVersion.Contains("."))
                targetVersion += ".0";

            if (false == localVersion.Contains("."))
                localVersion += ".0";


            var splitedOriginal = targetVersion.Split('.');
            var splitedLocal = localVersion.Split('.');

            if (GValueParse.IntParse(splitedOriginal[0]) > GValueParse.IntParse(splitedLocal[0]))
                return true;

            return false;
        }
    }

    public string error { get; set; }
    /// <summary>
    /// Recomputed on every access, and the folder is created if it is missing, so callers can write
    /// into it right away.
    /// </summary>
    public static string relativeSavePath
    {
        get
        {
            string savePath = Path.Combine(Application.persistentDataPath, "res");
            if (Directory.Exists(savePath) == false)
                Directory.CreateDirectory(savePath);

            return savePath;
        }
    }

    public string url { get; set; }

    private Coroutine m_coroutineDownload = null;
    private Coroutine m_coroutineVersion = null;

    private List<string> m_listDownload = new List<string>();
    private List<string> m_listDownloadComplete = new List<string>();
    private List<string> m_listBundleFileList = new List<string>();
    private GAssetBundleCSVPatch m_csvLocalPatch = new GAssetBundleCSVPatch();
    private GAssetBundleCSVPatch m_csvRemotePatch = new GAssetBundleCSVPatch();

    public bool reqWaitVersion 
    {
        get { return (null != m_coroutineVersion); }
    }
    public bool isDownload
    { 
        get { return (null != m_coroutineDownload); } 
    }
    public List<string> bundleFileList
    {
        get { return m_listBundleFileList; }
    }
    public void Destroy()
    {
        if (null != m_coroutineVersion)
        {
            StopCoroutine(m_coroutineVersion);
            m_coroutineVersion = null;
        }
        if (null != m_coroutineDownload)
        {
            StopCoroutine(m_coroutineDownload);
            m_coroutineDownload = null;
        }
    }
    public void GetVersion(string url)
    {
        this.url = url;
        m_csvLocalPatch.Release();
        m_csvRemotePatch.Release();

        if (null != m_coroutineVersion)
            StopCoroutine(m_coroutineVersion);
        m_coroutineVersion = StartCoroutine(OnWebResponseVersionCB(url.TrimEnd('/') + "/" + VERSION_FILE));
    }
    /// <summary>
    /// Guards against bundle names from the remote table that would resolve outside the save
    /// folder, for example ../x.
    /// </summary>
    private static bool _IsInsideSaveFolder(string path)
    {
        try
        {
            string root = Path.GetFullPath(relativeSavePath);
            if (false == root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // The trailing separator stops a sibling folder such as res2 from passing as inside
            // res. Any path error counts as outside.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// Sums the remote sizes of the queued bundles; each name comes from the remote table, so
    /// GetData finds it.
    /// </summary>
    public ulong GetDownloadNeedSpace()
    {
        ulong size = 0;
        for (int i = 0, imax = m_listDownload.Count; i < imax; ++i)
        {
            var data = m_csvRemotePatch.GetData(m_listDownload[i]);
            size += (ulong)data.size;
        }
        return size;
    }
    public void GetDownload(Action<int, int, ulong> callbackComplete, Action<ulong, ulong> callbackProgress)
    {
        m_coroutineDownload = StartCoroutine(OnDownload(callbackComplete, callbackProgress));
    }
    /// <summary>
    /// Downloads one file at a time straight to disk. The first network or HTTP error is stored in
    /// error and the loop stops, skipping the rest. Either way the coroutine field ends up null, so
    /// isDownload alone cannot tell success from failure.
    /// </summary>
    private IEnumerator OnDownload( Action<int,int,ulong> callbackComplete, Action<ulong, ulong> callbackProgress )
    {
        for (int i = 0, iMax = m_listDownload.Count; i < iMax; ++i)
        {
            var stCSV = m_csvRemotePatch.GetData(m_listDownload[i]);
            string strFileName = m_listDownload[i] + GAssetBundleData.RES_EXT;
            UnityWebRequest uwr = new UnityWebRequest(url.TrimEnd('/') + "/" + strFileName, "GET");
            string strPath = Path.Combine(relativeSavePath, strFileName);
            uwr.downloadHandler = new DownloadHandlerFile(strPath);
            uwr.SendWebRequest();

            ulong nProgress = 0;
            while (!uwr.isDone)
            {
                if (null != callbackProgress)
                {
                    // Progress is estimated as a fraction of the table's size; for example, 0.25
                    // of 4000 reports 1000 of 4000.
                    var nTempProgress = (ulong)(uwr.downloadProgress * stCSV.size);
                    if (nProgress != nTempProgress)
                    {
                        callbackProgress.Invoke(nTempProgress, (ulong)stCSV.size);
                    }
                }
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                this.error = uwr.error;
                break;
            }
            else
            {
                m_listDownloadComplete.Add(m_listDownload[i]);
                // Recording each file as soon as it arrives means a later version check finds it
                // current and does not queue it again.
                m_csvLocalPatch.SaveNewVersion(Path.Combine(relativeSavePath, VERSION_FILE), m_listDownload[i], stCSV.version, stCSV.size);

                if (null != callbackComplete)
                {
                    callbackComplete.Invoke(m_listDownloadComplete.Count, m_listDownload.Count, (ulong)stCSV.size);
                }
            }
        }
        m_coroutineDownload = null;
    }
    /// <summary>
    /// Only the success path clears m_coroutineVersion.
    /// </summary>
    private IEnumerator OnWebResponseVersionCB(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (false == string.IsNullOrEmpty(www.error))
            {
                this.error = www.error;
                yield break;
            }
            else
            {
                if (null != www.bytes)
                {
                    // The remote version file is encrypted with the data key and parsed as UTF-8
                    // CSV text.
                    var buffer = GCrypt.AES_decrypt(www.bytes, GAssetBundleData.CRYTION_DATA_KEY);
                    m_csvRemotePatch.LoadString(System.Text.Encoding.UTF8.GetString(buffer));
                }
                // If the local version file is missing or unreadable, the exception is swallowed
                // and the local table stays empty, since GetVersion released it.
                try
                {
                    using (System.IO.FileStream fs = System.IO.File.Open(Path.Combine(relativeSavePath, VERSION_FILE), FileMode.Open, FileAccess.Read))
                    {
                        using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs, System.Text.Encoding.UTF8))
                        {
                            var buffer = GCrypt.AES_decrypt(br.ReadBytes((int)fs.Length), GAssetBundleData.CRYTION_DATA_KEY);
                            m_csvLocalPatch.LoadString(System.Text.Encoding.UTF8.GetString(buffer));
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // Collects names of files on disk whose header version is not behind the remote
                // major version. Despite the list's name, these are the files that may be kept.
                List<string> _listRemove = new List<string>();
                DirectoryInfo _info = new DirectoryInfo(relativeSavePath);
                if( _info.Exists )
                {
                    var _arr = _info.GetFiles();
                    if (0 < _arr.Length)
                    {
                        for (int i = 0; i < _arr.Length; ++i)
                        {
                            var _name = System.IO.Path.GetFileNameWithoutExtension(_arr[i].Name);
                            var _data = m_csvRemotePatch.GetData(_name);
                            if (null != _data)
                            {
                                GAssetBundleData.Header _header = new GAssetBundleData.Header();
                                // If the header read fails, version stays null, Patchable returns
                                // true, and the file is not marked as current.
                                _header.Read(_arr[i].FullName);

                                if (false == S_Version.Patchable(_data.version, _header.version))
                                {
                                    _listRemove.Add(_name);
                                }
                            }
                        }
                    }
                }

                // The three lists are rebuilt from scratch on each check.
                m_listDownload.Clear();
                m_listDownloadComplete.Clear();
                m_listBundleFileList.Clear();

                Dictionary<string, GAssetBundleCSVPatch.S_Data>.Enumerator it = m_csvRemotePatch.hashBundle.GetEnumerator();
                while (it.MoveNext())
                {
                    // Entries with size zero are neither downloaded nor listed for loading.
                    if (it.Current.Value.size == 0)
                        continue;

                    string _bundlePath = Path.Combine(relativeSavePath, it.Current.Key + GAssetBundleData.RES_EXT);
                    if (false == _IsInsideSaveFolder(_bundlePath))
                        continue;
                    
                    // Every valid bundle is listed for GAssetBundleManager, whether or not it
                    // needs a download.
                    m_listBundleFileList.Add(_bundlePath);

                    // A file is skipped only when its header and its local table entry are both
                    // current. A missing local entry, or an older one, queues it again.
                    if (false == _listRemove.Contains(it.Current.Key))
                    {
                        m_listDownload.Add(it.Current.Key);
                    }
                    else
                    {
                        var _local = m_csvLocalPatch.GetData(it.Current.Key);
                        if (null != _local)
                        {
                            if (false == S_Version.Patchable(it.Current.Value.version, _local.version))
                            {
                                continue;
                            }
                        }
                        m_listDownload.Add(it.Current.Key);
                    }
                }

                // Clearing the field makes reqWaitVersion false, which means the download list is
                // ready.
                m_coroutineVersion = null;
            }
        }
    }
}
