using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Загруженные пакеты (asset bundles) по имени пакета
/// </summary>
public class BunldesManager
{
    #region Fields
    private static BunldesManager instance;
    private readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
    #endregion
    #region Properties
    public static BunldesManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BunldesManager();
            }
            return instance;
        }
    }
    /// <summary>
    /// Keyed by bundle name, which is the package id in lower case.
    /// </summary>
    public Dictionary<string, AssetBundle> LoadedBundles { get => loadedBundles; }
    #endregion
    #region Methods
    public AssetBundle LoadBundle(byte[] bundleData)
    {
        AssetBundle bundle = AssetBundle.LoadFromMemory(bundleData);
        loadedBundles[bundle.name] = bundle;
        return bundle;
    }
    public void UnloadAll()
    {
        foreach (AssetBundle bundle in loadedBundles.Values)
        {
            bundle.Unload(true);
        }
        loadedBundles.Clear();
    }
    #endregion
}
