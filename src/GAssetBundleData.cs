/*
 * Turns a packed bundle file into a Unity AssetBundle. The file holds a length-prefixed,
 * AES-encrypted header and then the bundle payload. Header serializes the resource path list, the
 * expected payload size, the compression and encryption modes and a version string, and it writes
 * and reads that encrypted block. The outer class keeps a file path and reads the header and the
 * bundle from it lazily on first access, so filePath must be set before header or bundle is used.
 * Read undoes encryption first, then compression, and returns bytes only if their size matches the
 * header. GetResFilePath fills lowercased lookup tables that map resource and scene names to this
 * bundle's file name.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Text;

public class GAssetBundleData
{
    public const string RES_EXT = ".claf";
    /// <summary>
    /// The header key only protects the header block; payload and version files use the data key.
    /// </summary>
    public const string CRYTION_DATA_KEY = "REPLACE_WITH_32_CHAR_DATA_KEY___";
    public const string CRYTION_HEADER_KEY = "REPLACE_WITH_32_CHAR_HEADER_KEY_";

    public enum E_COMPRESSION : int
    {
        Uncompression = 0,
        GZIP = 1,
        Total,
    }
    public enum E_CRYPTION
    {
        None = 0,
        AES256,
        XOR,
        Total,
    }
    /// <summary>
    /// Per-file metadata. headerSize is filled only by Read and holds the encrypted header's byte
    /// length, which Read() on the outer class needs to skip past the header.
    /// </summary>
    public class Header
    {
        public int headerSize;
        public string[] resPath;
        public int nBundleSize;
        public E_COMPRESSION eCompression = E_COMPRESSION.Uncompression;
        public E_CRYPTION eCryption = E_CRYPTION.None;
        public string version;
        
        public Header()
        {
        }
        public Header(string[] resPath, int bundleSize, E_CRYPTION cryption, E_COMPRESSION compression, string version)
        {
            this.resPath = resPath;
            this.nBundleSize = bundleSize;
            this.eCryption = cryption;
            this.eCompression = compression;
            this.version = version;
        }
        /// <summary>
        /// The fields are serialized in a fixed order (joined paths, size, compression, encryption,
        /// version), and Read must use the same order. The whole block is then AES-encrypted with
        /// the header key.
        /// </summary>
        public byte[] GetHeader()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Paths are stored as one comma-joined string, so a path that itself contains
                    // a comma comes back from Read as two entries.
                    var joinedResPath = string.Join(",", resPath);
                    bw.Write(joinedResPath);
                    bw.Write(nBundleSize);
                    bw.Write((int)eCompression);
                    bw.Write((int)eCryption);
                    bw.Write(version);
                }
                byte[] buffer = ms.GetBuffer();
                return GCrypt.AES_encrypt(buffer, CRYTION_HEADER_KEY);
            }
        }
        /// <summary>
        /// On-disk form is an int32 byte count followed by the encrypted header bytes. Any
        /// exception is logged and reported as false.
        /// </summary>
        public bool Write(BinaryWriter bw)
        {
            if (bw == null)
                return false;

            try
            {
                var header = GetHeader();
                bw.Write(header.Length);
                bw.Write(header, 0, header.Length);
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message.ToString());
                return false;
            }
        }
        public bool Read(BinaryReader br)
        {
            if (br == null)
                return false;

            try
            {
                // headerSize is kept after the read so that later code can seek past this block.
                headerSize = br.ReadInt32();
                var header = br.ReadBytes(headerSize);
                var decryptedHeader = GCrypt.AES_decrypt(header, CRYTION_HEADER_KEY);
                using (MemoryStream ms = new MemoryStream(decryptedHeader))
                {
                    using (BinaryReader hbr = new BinaryReader(ms))
                    {
                        var joinedResPath = hbr.ReadString();
                        nBundleSize = hbr.ReadInt32();
                        eCompression = (E_COMPRESSION)hbr.ReadInt32();
                        eCryption = (E_CRYPTION)hbr.ReadInt32();
                        version = hbr.ReadString();
                        // Splitting restores the array that GetHeader joined; the enum values are
                        // cast back without range checks.
                        resPath = joinedResPath.Split(',');
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Opens the file read-only and reads only the header block from its start; the payload is
        /// not touched.
        /// </summary>
        public bool Read(string filePath)
        {
            try
            {
                using (FileStream fs = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs, System.Text.Encoding.UTF8))
                    {
                        return Read(br);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message.ToString());
                return false;
            }
        }
    }
    private Header m_header;
    private AssetBundle m_bundle;

    public string filePath { get; set; }
    public Header header 
    {
        // Reads the header lazily from filePath. A failed read puts the field back to null, so
        // every later access retries the file read.
        get { if (m_header == null) { m_header = new Header(); if (!m_header.Read(filePath)) m_header = null; } return m_header; }
        set { m_header = value; }
    }
    public AssetBundle bundle
    {
        // Loads on first access. If Read rejects the file, m_bundle stays null and each access
        // tries again.
        get { if (null == m_bundle) { Load(filePath); } return m_bundle; }
    }
    public void Load(string bundleName)
    {
        byte[] m_buffer = Read(bundleName);
        if( m_buffer != null )
             m_bundle = AssetBundle.LoadFromMemory(m_buffer);
    }
    public void Unload()
    {
        if( null != m_bundle )
        {
            // Passing true also unloads assets already loaded from the bundle. Clearing the field
            // lets the bundle property reload it later.
            m_bundle.Unload(true);
            m_bundle = null;
        }
    }
    /// <summary>
    /// Maps each lowercased resource path without its extension to this file's name without
    /// extension; for example, assets/ui/hero.prefab maps to bundle01 for bundle01.claf. Scene
    /// entries are also keyed by bare scene name, so assets/scenes/main.unity gives main. Returns
    /// false if the header cannot be read.
    /// </summary>
    public bool GetResFilePath(string filePath, Dictionary<string, string> hashFileList, Dictionary<string, string> hashSceneList)
    {
        this.filePath = filePath;

        if (null == header)
            return false;

        string _fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
        for (int i = 0, imax = m_header.resPath.Length; i < imax; ++i)
        {
            string _filePath = m_header.resPath[i].ToLower();
            // Later entries with the same key overwrite earlier ones, including keys from other
            // bundles, so the last bundle processed wins.
            hashFileList[_GetUntiyFile(_filePath)] = _fileName;
            if (string.Equals(Path.GetExtension(_filePath), ".unity"))
            {
                hashSceneList[Path.GetFileNameWithoutExtension(_filePath)] = _fileName;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns null when the header is unreadable or the final size differs from nBundleSize; for
    /// example, nBundleSize 1024 and 1020 decoded bytes gives null.
    /// </summary>
    public byte[] Read()
    {
        if( null == header )
            return null;

        using (System.IO.FileStream fs = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read))
        {
            // The file starts with the int32 length and the header bytes, so headerSize + 4 points
            // to the payload's int32 length. For example, headerSize 48 seeks to byte 52.
            fs.Seek(m_header.headerSize + 4, SeekOrigin.Begin);
            using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs, System.Text.Encoding.UTF8))
            {
                var nlen = br.ReadInt32();
                var buffer = br.ReadBytes(nlen);
                byte[] decryptBuffer = null;
                byte[] uncompressBuffer = null;
                switch (m_header.eCryption)
                {
                    case E_CRYPTION.AES256:
                        decryptBuffer = GCrypt.AES_decrypt(buffer, CRYTION_DATA_KEY);
                        break;
                    case E_CRYPTION.XOR:
                        // The XOR key comes from the file name with its extension, so the same
                        // bytes under another file name do not decode the same way.
                        decryptBuffer = GZip.SimpleCrypt(buffer, System.IO.Path.GetFileName(filePath).GetHashCode(), 256);
                        break;
                    default:
                        decryptBuffer = buffer;
                        break;
                }
                
                // Decompression runs after decryption, so the writer must have compressed before
                // encrypting.
                if( m_header.eCompression == E_COMPRESSION.GZIP )
                {
                    uncompressBuffer = GZip.UncompressBuffer(decryptBuffer);
                }
                else
                {
                    uncompressBuffer = decryptBuffer;
                }
                if (uncompressBuffer.Length == m_header.nBundleSize)
                    return uncompressBuffer;
                return null;
            }
        }
    }
    public byte[] Read(string filePath)
    {
        this.filePath = filePath;
        return Read();
    }

    /// <summary>
    /// Returns everything before the last dot, so a.b/c.prefab gives a.b/c. A name with no dot
    /// gives an empty string.
    /// </summary>
    private string _GetUntiyFile(string fileName)
    {
        string strResult        = string.Empty;
        int nNameEndPos         = fileName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
        if (0 <= nNameEndPos)
        {
            strResult = fileName.Substring(0, nNameEndPos);
        }
        return strResult;
    }
}
