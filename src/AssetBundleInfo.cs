/*
 * Holds one asset bundle's descriptor. The constructor sets the name and version; compression,
 * encryption mode and dependency names are public fields assigned afterwards.
 */
using System.Collections.Generic;

public class AssetBundleInfo
{
    public enum E_COMPRESSION
    {
        Uncompression,
        GZIP,
    };

    public enum E_CRYPTION
    {
        None,
        XOR,
        AES256,
    };


    public string               implicitName;
    public string               version;
    public E_COMPRESSION        compression;
    public E_CRYPTION           cryption;
    public List<string>         listDependency;


    public AssetBundleInfo(string name, string version)
    {
        implicitName = name;
        this.version = version;
    }

    /// <summary>
    /// Copies the name, version, compression and encryption mode; listDependency is not copied.
    /// </summary>
    public AssetBundleInfo(AssetBundleInfo other)
    {
        implicitName = other.implicitName;
        version = other.version;
        this.compression = other.compression;
        this.cryption = other.cryption;
    }
}
