/*
 * Uploads a configured list of asset bundle files to an S3 bucket when play starts. Start first
 * initialises the shared GAWSS3Manager singleton with the Cognito pool and both regions, then
 * posts each listed file, so Init always runs before any Post.
 */
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundleUploader : MonoBehaviour
{
    public string               strS3Bucket;
    public string               strPoolID;                      // Cognito PoolID
    public string               strCredentialRegion;            // Cognito Region
    public string               strS3Region;                    // S3 Region
    public string               strSavePath;
    public string               strPlatform;
    public List<string>         listAwsPost;

    private void Start()
    {
        if (false == Application.isPlaying)
            return;

        GSingletonMono<GAWSS3Manager>.Inst.Init(strPoolID, Amazon.RegionEndpoint.GetBySystemName(strCredentialRegion), Amazon.RegionEndpoint.GetBySystemName(strS3Region), DateTime.Now);

        for (int i = 0, imax = listAwsPost.Count; i < imax; ++i)
        {
            // For entry "ui", save path "Bundles" and platform "Android", the object key is
            // client/data/ui and the local file is ui.ares inside Bundles/Android.
            GSingletonMono<GAWSS3Manager>.Inst.Post(strS3Bucket, string.Format("client/data/{0}", listAwsPost[i]), Path.Combine(strSavePath + '/' + strPlatform, listAwsPost[i] + ".ares"), OnCompleteCB);
        }
    }

    void OnCompleteCB(bool error, string msg, string file)
    {

    }
}
