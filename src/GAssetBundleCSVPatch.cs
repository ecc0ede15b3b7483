/*
 * Keeps a table of asset bundle names with their version and size, filled row by row through the
 * GCSVParser callback and written back as an AES-encrypted CSV. The constructor registers
 * OnCallback, so each parsed row becomes one S_Data keyed by name. SaveNewVersion updates or adds
 * a row, then rewrites the whole file through Save.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GAssetBundleCSVPatch : GCSVParser
{
    public class S_Data
    {
        GCryptValue<string> m_cvName;
        GCryptValue<string> m_cvVersion;
        GCryptValue<int  > m_cvSize;

        public S_Data()
        {
        }

        public string name {
            get { return m_cvName.value; }
            set { m_cvName.value = value; }
        }

        public string version {
            get { return m_cvVersion.value; }
            set { m_cvVersion.value = value; }
        }

        public int size {
            get { return m_cvSize.value; }
            set { m_cvSize.value = value; }
        }
    }

    Dictionary<string, S_Data>          m_hashBundle;

    public GAssetBundleCSVPatch()
    {
        m_hashBundle = new Dictionary<string, S_Data>();
        SetCallback(OnCallback, null);
    }

    /// <summary>
    /// Reports true for an empty table.
    /// </summary>
    public bool invalid
    {
        get { return m_hashBundle.Count == 0 || null == m_hashBundle; }
    }

    public Dictionary<string, S_Data> hashBundle
    {
        get { return m_hashBundle; }
    }

    public override void Release()
    {
        base.Release();
        m_hashBundle.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data info = new S_Data();
        info.name = GetItem_Str(hashValue, "name");
        info.version = GetItem_Str(hashValue, "version");
        info.size = GetItem_Int(hashValue, "size");

        // Dictionary.Add throws ArgumentException on a repeated name.
        m_hashBundle.Add(info.name, info);
    }

    public S_Data GetData(string key)
    {
        S_Data data = null;
        if (true == m_hashBundle.TryGetValue(key, out data))
            return data;

        return null;
    }

    public bool SaveNewVersion(string filePath, string name, string version, int fileSize)
    {
        var data = GetData(name);
        if (null == data)
        {
            data = new S_Data();
            data.name = name;
            m_hashBundle.Add(name, data);
        }

        data.version = version;
        data.size = fileSize;
        return Save(filePath);
    }

    public bool Save(string filePath)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            // The writer is disposed before ms.ToArray so its buffered text reaches the stream;
            // ToArray still works on a closed MemoryStream.
            using (StreamWriter sw = new StreamWriter(ms))
            {
                sw.WriteLine("name,version,size");
                // Rows follow the dictionary's enumeration order, which is not sorted.
                var it = m_hashBundle.GetEnumerator();
                while (it.MoveNext())
                {
                    sw.WriteLine(string.Format("{0},{1},{2}", it.Current.Value.name, it.Current.Value.version, it.Current.Value.size));
                }
            }

            // 파일 기록.
            var buffer = ms.ToArray();
            var encrypt = GCrypt.AES_encrypt(buffer, GAssetBundleData.CRYTION_DATA_KEY);
            // FileMode.Create truncates any existing file, so the file ends up holding only this
            // encrypted table.
            using (System.IO.FileStream fs = System.IO.File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                fs.Write(encrypt, 0, encrypt.Length);
                return true;
            }
        }
    }
}
