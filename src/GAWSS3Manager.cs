using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

/// <summary>
/// S3 업로드 (AWSSDK.S3).
/// The S3 endpoint is the one for the S3 region, reached through the host-map setting (SA_HOSTMAP),
/// which points it at this machine's stand-in server; path-style addressing, unsigned requests
/// (no credentials are looked up, so nothing else is contacted). Uploads run on background tasks;
/// their callbacks run in Update.
/// </summary>
public class GAWSS3Manager : GSingletonMono<GAWSS3Manager>
{
	public delegate void OnPostFunc(bool error, string msg, string file);

	private AmazonS3Client m_client = null;
	private string m_strServiceURL = null;
	private string m_strPoolID = string.Empty;
	private RegionEndpoint m_regionCredential = null;
	private RegionEndpoint m_regionS3 = null;
	private ConcurrentQueue<Action> m_queueCallback = new ConcurrentQueue<Action>();

	/// <summary>
	/// poolID: Cognito 풀 ID (이 기계에서는 쓰지 않음), regionCredential/regionS3: 리전, now: 서버 기준 현재 시각
	/// (기기 시계와의 차이를 서명 시각에 보정).
	/// </summary>
	public void Init(string poolID, RegionEndpoint regionCredential, RegionEndpoint regionS3, DateTime now)
	{
		m_strPoolID = poolID ?? string.Empty;
		m_regionCredential = regionCredential;
		m_regionS3 = regionS3 ?? RegionEndpoint.APNortheast2;

		AWSConfigs.ManualClockCorrection = now - DateTime.Now;

		string url = BestHTTP.HTTPHostMap.Map(string.Format("https://s3.{0}.amazonaws.com/", m_regionS3.SystemName));
		if(null != m_client && url == m_strServiceURL)
			return;

		if(null != m_client)
		{
			m_client.Dispose();
			m_client = null;
		}

		m_strServiceURL = url;
		if(null == url)
		{
			Debug.LogWarning("GAWSS3Manager: no S3 endpoint on this machine (SA_HOSTMAP)");
			return;
		}

		AmazonS3Config config = new AmazonS3Config();
		config.ServiceURL = url;
		config.ForcePathStyle = true;
		config.AuthenticationRegion = m_regionS3.SystemName;
		config.UseHttp = url.StartsWith("http:", StringComparison.OrdinalIgnoreCase);
		config.RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED;
		config.ResponseChecksumValidation = ResponseChecksumValidation.WHEN_REQUIRED;
		config.MaxErrorRetry = 2;
		config.Timeout = TimeSpan.FromSeconds(60);
		m_client = new AmazonS3Client(new AnonymousAWSCredentials(), config);
	}

	/// <summary>로컬 파일을 bucket/key 로 올린다. callback(error, msg, localPath) 는 Update 에서 한 번.</summary>
	public void Post(string bucket, string key, string localPath, Action<bool, string, string> callback)
	{
		if(null == m_client)
		{
			_Callback(callback, true, "S3 not initialised", localPath);
			return;
		}
		if(false == File.Exists(localPath))
		{
			_Callback(callback, true, "file not found", localPath);
			return;
		}

		AmazonS3Client client = m_client;
		Task.Run(async () =>
		{
			bool error = true;
			string msg;
			try
			{
				PutObjectRequest req = new PutObjectRequest();
				req.BucketName = bucket;
				req.Key = key;
				req.FilePath = localPath;
				req.UseChunkEncoding = false;
				req.DisablePayloadSigning = true;
				PutObjectResponse resp = await client.PutObjectAsync(req).ConfigureAwait(false);
				int code = (int)resp.HttpStatusCode;
				error = code < 200 || code >= 300;
				msg = string.Format("{0} {1}", code, resp.ETag);
			}
			catch(Exception e)
			{
				msg = e.Message;
			}
			_Callback(callback, error, msg, localPath);
		});
	}

	private void _Callback(Action<bool, string, string> callback, bool error, string msg, string file)
	{
		if(error)
			Debug.LogWarning(string.Format("GAWSS3Manager: post {0} failed: {1}", file, msg));
		if(null != callback)
			m_queueCallback.Enqueue(() => callback(error, msg, file));
	}

	private void Update()
	{
		Action action;
		int count = m_queueCallback.Count;
		while(0 < count-- && m_queueCallback.TryDequeue(out action))
			action();
	}

	private void OnDestroy()
	{
		if(null != m_client)
		{
			m_client.Dispose();
			m_client = null;
		}
	}
}
