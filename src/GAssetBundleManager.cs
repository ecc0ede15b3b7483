/*
 * Keeps a name-to-bundle table for every downloaded bundle file and serves asset and scene lookups
 * from it, falling back to Resources when a path is not in any bundle. Load(list, …) clears the
 * old state and starts a coroutine that registers one bundle per frame. Each bundle's header
 * supplies the path and scene tables through GAssetBundleData.GetResFilePath. Asset lookups
 * lowercase the path, find the owning bundle name, then get the AssetBundle, which loads on first
 * use unless it was loaded up front.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

public sealed class GAssetBundleManager : GSingletonMono<GAssetBundleManager>
{
    /// <summary>
    /// Non-null only while OnLoad runs; isLoaded reads it.
    /// </summary>
    private Coroutine m_coroutineLoad = null;
    private Dictionary<string, string> m_hashFilePath = new Dictionary<string, string>();
    private Dictionary<string, string> m_hashScenePath = new Dictionary<string, string>();
    private Dictionary<string, GAssetBundleData> m_hashData = new Dictionary<string, GAssetBundleData>();

    /// <summary>
    /// Also true before any load has started, because the coroutine field starts as null.
    /// </summary>
    public bool isLoaded
    {
        get
        {
            return (null == m_coroutineLoad);
        }
    }
    /// <summary>
    /// Stops any running registration and unloads every bundle with its loaded assets, but leaves
    /// the path and scene tables as they are.
    /// </summary>
    public void Destroy()
    {
        if( null != m_coroutineLoad )
        {
            StopCoroutine(m_coroutineLoad);
            m_coroutineLoad = null;
        }

        if (0 < m_hashData.Count)
        {
            Dictionary<string, GAssetBundleData>.Enumerator it = m_hashData.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.Unload();
            }
            m_hashData.Clear();
        }
    }
    public void Load(List<string> listBundleFile, Action<string, int,int> callbackProgress, bool isLoad)
    {
        Destroy();
        m_hashFilePath.Clear();
        m_hashScenePath.Clear();
        m_coroutineLoad = StartCoroutine(OnLoad(listBundleFile, callbackProgress, isLoad));
    }
    /// <summary>
    /// Unloads the bundle but keeps its entry, so a later GetBundle reloads it from disk through
    /// the lazy bundle property.
    /// </summary>
    public void Unload(string bundleName)
    {
        GAssetBundleData data = null;
        if (m_hashData.TryGetValue(bundleName, out data))
        {
            data.Unload();
        }
    }
    private IEnumerator OnLoad( List<string> listBundle, Action<string, int, int> callbackProgress, bool isLoad )
    {
        for (int i = 0, iMax = listBundle.Count; i < iMax; ++i)
        {
            GAssetBundleData abData     = new GAssetBundleData();
            string strFilePath          = Path.Combine(GAssetBundlePatchManager.relativeSavePath, listBundle[i]);
            string strName              = System.IO.Path.GetFileNameWithoutExtension(listBundle[i]);

            // When isLoad is false, only the header is read here and the bundle loads the first
            // time something asks for it.
            if (isLoad)
            {
                abData.Load(strFilePath);
            }
            // The boolean result is ignored: a file with an unreadable header is still registered,
            // but it adds no paths.
            abData.GetResFilePath(strFilePath, m_hashFilePath, m_hashScenePath);

            // Keyed by file name without extension, the same value GetResFilePath writes into the
            // tables. A repeated name makes Dictionary.Add throw, which ends the coroutine with
            // m_coroutineLoad still set.
            m_hashData.Add(strName, abData);
            if (null != callbackProgress)
            {
                callbackProgress.Invoke(strName, i + 1, listBundle.Count);
            }
            // Yields after each bundle so that registration spreads over frames and progress can
            // be shown.
            yield return null;
        }
        m_coroutineLoad = null;
    }
    public AssetBundle GetBundle(string bundleName)
    {
        GAssetBundleData bundleData = null;

        if (m_hashData.TryGetValue(bundleName, out bundleData))
        {
            return bundleData.bundle;
        }
        return null;
    }
    /// <summary>
    /// Scene names are matched case-insensitively. The bundle's full scene path is returned when
    /// found; otherwise the argument comes back unchanged.
    /// </summary>
    public string GetScenePath(string sceneName)
    {
        string strScene = sceneName.ToLower();
        string strBundle = null;
        if (m_hashScenePath.TryGetValue(strScene, out strBundle))
        {
            AssetBundle bundle = GetBundle(strBundle);
            if (null != bundle)
            {
                string[] arrScene = bundle.GetAllScenePaths();
                for (int i = 0, imax = arrScene.Length; i < imax; ++i)
                {
                    if (string.Equals(System.IO.Path.GetFileNameWithoutExtension(arrScene[i]).ToLower(), strScene))
                        return arrScene[i];
                }
            }
        }
        return sceneName;
    }
    /// <summary>
    /// The asset is looked up in the bundle by its lowercased file name alone. For example,
    /// Assets/UI/Hero.prefab uses key assets/ui/hero.prefab and asset name hero.prefab.
    /// </summary>
    public UnityEngine.Object Load(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        path = path.ToLower();
        string strBundle = null;
        string strFileName = System.IO.Path.GetFileName(path);

        if (m_hashFilePath.TryGetValue(path, out strBundle))
        {
            AssetBundle bundle = GetBundle(strBundle);
            if (null != bundle)
            {
                return bundle.LoadAsset(strFileName);
            }
        }
        // Reached when the path is not in the table or the bundle failed to load.
        return Resources.Load(path);
    }
    /// <summary>
    /// A null type is widened to UnityEngine.Object, so every asset type matches.
    /// </summary>
    public UnityEngine.Object Load(string path, System.Type type)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        if (type == null)
            type = typeof(UnityEngine.Object);

        path = path.ToLower();
        string strBundle = null;
        string strFileName = System.IO.Path.GetFileName(path);

        if (m_hashFilePath.TryGetValue(path, out strBundle))
        {
            AssetBundle bundle = GetBundle(strBundle);
            if (null != bundle)
            {
                return bundle.LoadAsset(strFileName, type);
            }
        }
        return Resources.Load(path, type);
    }
    public T Load<T>(string path) where T : UnityEngine.Object
    {
        if (path == null)
            return null;

        if (string.IsNullOrEmpty(path))
            return null;

        path = path.ToLower();
        string strBundle = null;
        string strFileName = System.IO.Path.GetFileName(path);

        if (m_hashFilePath.TryGetValue(path, out strBundle))
        {
            AssetBundle bundle = GetBundle(strBundle);
            if (null != bundle)
            {
                return bundle.LoadAsset<T>(strFileName);
            }
        }
        return Resources.Load<T>(path);
    }
}
