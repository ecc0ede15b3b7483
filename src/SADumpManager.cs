/*
 * Writes each reported error log to a text file under persistentDataPath/crash and later uploads
 * those files to S3, deleting each local file once its upload succeeds. Awake routes the shared
 * log callback to OnErrorCB. Writing and uploading both do nothing unless enabledLog is set.
 * m_hashFile tracks uploads in flight so repeated Upload calls do not post the same file twice.
 * OnS3PostCB clears the entry; on failure it keeps the file so a later Upload sends it again.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

public class SADumpManager : GSingletonMono<SADumpManager> {
    #region Var

    /// <summary>
    /// Key(파일명), FileInfo
    /// </summary>
    private Dictionary<string, FileInfo> m_hashFile = new Dictionary<string, FileInfo>();

    #endregion
    #region UnityCallback

    public override void Awake() {
        base.Awake();

        GSingletonMono<GUnityLogCallback>.Inst.callbackLog = OnErrorCB;
    }

    #endregion

    #region Public

    public void Upload() {
        if (false == enabledLog) {
            return;
        }

        DirectoryInfo dirCrash = new DirectoryInfo(string.Format("{0}/crash", Application.persistentDataPath));
        if (true == dirCrash.Exists) {
            FileInfo[] fileList = dirCrash.GetFiles();
            if (0 < fileList.Length) {
                // The S3 manager is set up only when at least one crash file exists.
                GSingletonMono<GAWSS3Manager>.Inst.Init("YOUR_COGNITO_IDENTITY_POOL_ID", SAConfig.AWS_REGION_CREDENTIAL, SAConfig.AWS_REGION_S3, GDateTime.Now);
                for (int i = 0, max = fileList.Length; i < max; i++) {
                    // Entries are keyed by full path, and OnS3PostCB looks them up by the file
                    // string it receives, so that string must equal this key for the entry to be
                    // cleared.
                    if (false == m_hashFile.ContainsKey(fileList[i].FullName)) {
                        m_hashFile.Add(fileList[i].FullName, fileList[i]);
                        GSingletonMono<GAWSS3Manager>.Inst.Post("YOUR_S3_BUCKET", string.Format("client/crash/{0}", fileList[i].Name), fileList[i].FullName, OnS3PostCB);
                    }
                }
            }
        }
    }

    public bool enabledLog { get; set; }

    #endregion

    #region CallBack

    public void OnErrorCB(string log) {
        if (false == enabledLog) {
            return;
        }

        DateTime dt = GDateTime.Now.ToUniversalTime();
        string dir = string.Format("{0}/crash", Application.persistentDataPath);
        // Names use zero-padded UTC fields followed by the device id, so month 3 and day 7 give
        // "0307" and the files sort by time.
        string name = string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}_{6}.txt", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, SystemInfo.deviceUniqueIdentifier);

        DirectoryInfo dirCrash = new DirectoryInfo(dir);
        if (false == dirCrash.Exists) {
            dirCrash.Create();
        }

        // A header with the user, device and app version is prepended to the log text.
        string msg = "-----------------------------------------\r\n" +
                "uid = " + SAWeb.UID + "\r\n" +
                "nickname = " + GSingletonMono<SAUserManager>.Inst.nickName + "\r\n" +
                "device = " + SystemInfo.deviceModel + "\r\n" +
                "OS = " + SystemInfo.operatingSystem + "\r\n" +
                "Ver = " + Application.version + "\r\n" +
                "-----------------------------------------\r\n\r\n";

        // WriteAllText overwrites an existing file, so two errors within the same second on one
        // device leave only the later one.
        File.WriteAllText(string.Format("{0}/{1}", dir, name), msg + log);
    }

    /// <summary>
    /// On failure only the tracking entry is dropped and the file stays for a retry; on success the
    /// local file is deleted too.
    /// </summary>
    public void OnS3PostCB(bool error, string msg, string file) {
        if (true == error) {
            m_hashFile.Remove(file);
        }
        else {
            FileInfo infoFile = null;
            if (true == m_hashFile.TryGetValue(file, out infoFile)) {
                infoFile.Delete();
                m_hashFile.Remove(file);
            }
        }
    }

    #endregion
}
