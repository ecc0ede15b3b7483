// Stand-in for the game's servers (config CDN, patch CDN, web API server, web socket chat/party server, S3): a plain console program on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SAServer
{
	/// <summary>
	/// Settings (argument, else environment, else default):
	///   --port / SA_SERVER_PORT        HTTP and web socket port (default 8080)
	///   --ws-port / SA_SERVER_WS_PORT  second port with the same service, the port the game's ws:// URL names (default 3301; 0 = none)
	///   --resources / SA_RESOURCES     the Resources folder ("data" bundle from Resources/Data, tables for the rules)
	///   --uploads / SA_UPLOAD_DIR      folder for S3 PUT uploads
	///   SA_WEB_KEY                     AES key shared with the client (16, 24 or 32 bytes)
	///   SA_CLIENT_VER                  "ver" of the client config (default 1.0.0)
	///   SA_CLIENT_CRASH                "crash" of the client config: 1 has the game keep and upload crash logs (default 0)
	/// Console: "newday" turns the day over for every account (daily reset on the next heartbeat); "mail <uid> <type> <id> <amount> <minutes>" sends an account a mail; "quit" ends.
	///   SA_WS_HOST                     host the game is told to open its web socket on (default 127.0.0.1)
	/// </summary>
	public static class Program
	{
		public const string DEFAULT_WEB_KEY = "SA-web-stand-in-shared-key-00032";
		// The game's bundle keys (GAssetBundleData.CRYTION_DATA_KEY / CRYTION_HEADER_KEY).
		public const string BUNDLE_DATA_KEY = "REPLACE_WITH_32_CHAR_DATA_KEY___";
		public const string BUNDLE_HEADER_KEY = "REPLACE_WITH_32_CHAR_HEADER_KEY_";
		public const string BUNDLE_VERSION = "1.0";

		public static string WebKey;
		public static string ClientVersion;
		public static string WsHost;
		public static string ResourcesDir;
		public static string UploadDir;

		static byte[] s_DataBundle = new byte[0];
		static byte[] s_VersionFile = new byte[0];

		public static Game Game;
		public static Relay Relay;

		public static int Main(string[] args)
		{
			int port = GetInt(args, "--port", "SA_SERVER_PORT", 8080);
			int wsPort = GetInt(args, "--ws-port", "SA_SERVER_WS_PORT", 3301);
			ResourcesDir = Get(args, "--resources", "SA_RESOURCES", FindResources());
			UploadDir = Get(args, "--uploads", "SA_UPLOAD_DIR", Path.Combine(Path.GetTempPath(), "sa-server-uploads"));
			WebKey = Get(args, null, "SA_WEB_KEY", DEFAULT_WEB_KEY);
			ClientVersion = Get(args, null, "SA_CLIENT_VER", "1.0.0");
			WsHost = Get(args, null, "SA_WS_HOST", "127.0.0.1");

			Tables tables = new Tables(ResourcesDir);
			Game = new Game(tables);
			Relay = new Relay(Game);
			BuildBundle();

			HttpListener listener = new HttpListener();
			foreach(int p in new int[] { port, wsPort })
			{
				if(0 >= p)
					continue;
				listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", p));
				listener.Prefixes.Add(string.Format("http://localhost:{0}/", p));
			}
			listener.Start();
			Log("listening on 127.0.0.1:{0}{1}; resources {2}; uploads {3}", port, 0 < wsPort && wsPort != port ? " and :" + wsPort : "", ResourcesDir ?? "(none)", UploadDir);

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			Task.Run(() => Accept(listener));
			Task.Run(() =>
			{
				string line;
				while(null != (line = Console.ReadLine()))
				{
					if("quit" == line.Trim())
						break;
					if("newday" == line.Trim())
						Game.NewDay();	// operator: the day turns over for every account
					if(line.Trim().StartsWith("mail "))
						Game.SendMail(line);	// operator: a mail to an account
				}
				if(Console.IsInputRedirected && null == line)
					return; // stdin closed: keep running until killed
				quit.Set();
			});
			quit.WaitOne();
			listener.Stop();
			return 0;
		}

		static async Task Accept(HttpListener listener)
		{
			while(listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch(Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(ctx));
			}
		}

		static async Task Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath;
			try
			{
				if(req.IsWebSocketRequest)
				{
					await Relay.Accept(ctx).ConfigureAwait(false);
					return;
				}

				if("PUT" == req.HttpMethod)
				{
					Upload(ctx);
					return;
				}

				if("GET" == req.HttpMethod || "HEAD" == req.HttpMethod)
				{
					if(path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && path.Contains("config"))
					{
						Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(ClientConfig()));
					}
					else if(path.EndsWith("/version.claf", StringComparison.OrdinalIgnoreCase))
					{
						Reply(ctx, 200, "application/octet-stream", s_VersionFile);
					}
					else if(path.EndsWith("/data.claf", StringComparison.OrdinalIgnoreCase))
					{
						Reply(ctx, 200, "application/octet-stream", s_DataBundle);
					}
					else if(path.IndexOf("CCU", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						string json = Newtonsoft.Json.JsonConvert.SerializeObject(new { CCU = Relay.Count, Date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") });
						Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(json));
					}
					else
					{
						string file = UploadPath(path);
						if(null != file && File.Exists(file))
							Reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
						else
							Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
					}
					return;
				}

				if("POST" == req.HttpMethod)
				{
					string body;
					using(StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
						body = sr.ReadToEnd();
					string action = path.Trim('/');
					int slash = action.LastIndexOf('/');
					if(0 <= slash)
						action = action.Substring(slash + 1);
					// Photon's web hook (WebRpc) and the Photon stand-in's FindFriends: plain JSON both ways.
					string answer = "GameUpdate" == action ? Game.GameUpdate(body) : "GameMatch" == action ? Relay.GameMatchHook(body) : "FindFriends" == action ? Relay.FindFriends(body) : Game.Web(action, body);
					Reply(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(answer));
					return;
				}

				Reply(ctx, 405, "text/plain", Encoding.UTF8.GetBytes("method not allowed"));
			}
			catch(Exception e)
			{
				Log("{0} {1}: {2}", req.HttpMethod, path, e);
				try { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch(Exception) { }
			}
		}

		static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
			ctx.Response.ContentLength64 = data.Length;
			if("HEAD" != ctx.Request.HttpMethod)
				ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		static string ClientConfig()
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(new
			{
				crash = "1" == Environment.GetEnvironmentVariable("SA_CLIENT_CRASH") ? 1 : 0,
				ver = ClientVersion,
				begin = Environment.GetEnvironmentVariable("SA_DOWN_BEGIN") ?? string.Empty,
				end = Environment.GetEnvironmentVariable("SA_DOWN_END") ?? string.Empty,
				admin = string.Empty,
				reserve = string.Empty,
			});
		}

		//---------------------------------------------------------------------
		// S3: PUT /bucket/key (path style) into the upload folder.

		static string UploadPath(string path)
		{
			string rel = Uri.UnescapeDataString(path).TrimStart('/');
			if(string.IsNullOrEmpty(rel))
				return null;
			string root = Path.GetFullPath(UploadDir);
			string full = Path.GetFullPath(Path.Combine(root, rel));
			if(false == full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return null;
			return full;
		}

		static void Upload(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string file = UploadPath(req.Url.AbsolutePath);
			if(null == file)
			{
				Reply(ctx, 400, "text/plain", Encoding.UTF8.GetBytes("bad key"));
				return;
			}
			byte[] data;
			using(MemoryStream ms = new MemoryStream())
			{
				req.InputStream.CopyTo(ms);
				data = ms.ToArray();
			}
			string sha = req.Headers["x-amz-content-sha256"] ?? string.Empty;
			string enc = req.Headers["Content-Encoding"] ?? string.Empty;
			// S3 verifies the request signature, and for a streamed upload each chunk-signature,
			// and rejects a PUT that fails. This stub checks neither x-amz-content-sha256 nor any
			// signature: any PUT whose key resolves inside the upload folder is written as
			// received.
			if(sha.StartsWith("STREAMING-", StringComparison.Ordinal) || enc.Contains("aws-chunked"))
				data = Unchunk(data);

			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
			Log("S3 PUT {0} ({1} bytes)", file, data.Length);

			using(MD5 md5 = MD5.Create())
				ctx.Response.Headers["ETag"] = "\"" + Convert.ToHexString(md5.ComputeHash(data)).ToLowerInvariant() + "\"";
			Reply(ctx, 200, "text/plain", new byte[0]);
		}

		// aws-chunked: "<hex size>[;chunk-signature=..]\r\n<data>\r\n" ... "0..\r\n[trailers]\r\n"
		static byte[] Unchunk(byte[] data)
		{
			MemoryStream o = new MemoryStream();
			int pos = 0;
			while(pos < data.Length)
			{
				int eol = IndexOf(data, pos);
				if(0 > eol)
					break;
				string line = Encoding.ASCII.GetString(data, pos, eol - pos);
				int semi = line.IndexOf(';');
				// Only the hex size before ';' is read; the chunk-signature after it is dropped
				// unchecked, whereas S3 refuses a chunk whose signature does not match.
				int size = Convert.ToInt32(0 <= semi ? line.Substring(0, semi) : line, 16);
				pos = eol + 2;
				if(0 == size)
					break;
				o.Write(data, pos, Math.Min(size, data.Length - pos));
				pos += size + 2;
			}
			return o.ToArray();
		}

		static int IndexOf(byte[] data, int from)
		{
			for(int i = from; i + 1 < data.Length; ++i)
			{
				if('\r' == data[i] && '\n' == data[i + 1])
					return i;
			}
			return -1;
		}

		//---------------------------------------------------------------------
		// The "data" bundle (GAssetBundleData format) and the patch version file.

		static void BuildBundle()
		{
			List<string> names = new List<string>();
			byte[] zip;
			using(MemoryStream ms = new MemoryStream())
			{
				using(ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					string dataDir = null == ResourcesDir ? null : Path.Combine(ResourcesDir, "Data");
					if(null != dataDir && Directory.Exists(dataDir))
					{
						foreach(string file in Directory.GetFiles(dataDir, "*", SearchOption.AllDirectories))
						{
							string name = "Data/" + Path.GetRelativePath(dataDir, file).Replace('\\', '/');
							if(name.Contains(",") || name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
								continue;
							ZipArchiveEntry entry = archive.CreateEntry(name, CompressionLevel.Fastest);
							using(Stream s = entry.Open())
							{
								byte[] bytes = File.ReadAllBytes(file);
								s.Write(bytes, 0, bytes.Length);
							}
							names.Add(name);
						}
					}
				}
				zip = ms.ToArray();
			}

			byte[] header;
			using(MemoryStream ms = new MemoryStream())
			{
				using(BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8, true))
				{
					bw.Write(string.Join(",", names));
					bw.Write(zip.Length);
					bw.Write(0);	// Uncompression
					bw.Write(0);	// no cryption
					bw.Write(BUNDLE_VERSION);
				}
				header = Crypt.Encrypt(ms.ToArray(), BUNDLE_HEADER_KEY);
			}

			using(MemoryStream ms = new MemoryStream())
			{
				using(BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8, true))
				{
					bw.Write(header.Length);
					bw.Write(header);
					bw.Write(zip.Length);
					bw.Write(zip);
				}
				s_DataBundle = ms.ToArray();
			}

			string csv = string.Format("name,version,size\ndata,{0},{1}\n", BUNDLE_VERSION, s_DataBundle.Length);
			s_VersionFile = Crypt.Encrypt(Encoding.UTF8.GetBytes(csv), BUNDLE_DATA_KEY);
			Log("data bundle: {0} files, {1} bytes", names.Count, s_DataBundle.Length);
		}

		//---------------------------------------------------------------------

		static string FindResources()
		{
			foreach(string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				DirectoryInfo d = new DirectoryInfo(start);
				while(null != d)
				{
					string candidate = Path.Combine(d.FullName, "Resources");
					if(Directory.Exists(candidate) && File.Exists(Path.Combine(d.FullName, "SA.sln")))
						return candidate;
					d = d.Parent;
				}
			}
			return null;
		}

		static string Get(string[] args, string name, string env, string def)
		{
			if(null != name)
			{
				for(int i = 0; i + 1 < args.Length; ++i)
				{
					if(args[i] == name)
						return args[i + 1];
				}
			}
			string v = Environment.GetEnvironmentVariable(env);
			return string.IsNullOrEmpty(v) ? def : v;
		}

		static int GetInt(string[] args, string name, string env, int def)
		{
			int v;
			return int.TryParse(Get(args, name, env, null), out v) ? v : def;
		}

		static readonly object s_LogLock = new object();
		public static void Log(string format, params object[] args)
		{
			lock(s_LogLock)
				Console.WriteLine("[{0:HH:mm:ss}] {1}", DateTime.Now, 0 == args.Length ? format : string.Format(format, args));
		}
	}

	/// <summary>AES-256-CBC, zero IV, PKCS7, key = UTF-8 bytes: the same as the game's GCrypt.</summary>
	public static class Crypt
	{
		static Aes Make(string key)
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.IV = new byte[16];
			return aes;
		}

		public static byte[] Encrypt(byte[] data, string key)
		{
			using(Aes aes = Make(key))
				return aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
		}

		public static byte[] Decrypt(byte[] data, string key)
		{
			using(Aes aes = Make(key))
				return aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
		}

		public static string EncryptText(string text, string key)
		{
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), key));
		}

		public static string DecryptText(string text, string key)
		{
			return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(text.Trim()), key));
		}
	}
}
