using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	static GUIManager UI { get { return GSingletonMono<GUIManager>.Inst; } }

	// A popup shown over another buries it under the top camera's parent; back (IsEmptyList)
	// closes the top one and brings the buried one back, then reports empty. The first popup
	// blurs the UI camera through SAUIScreenBlur and GBlurManager: the camera's GBlur fades in over
	// the blur duration (not at once), and the back closing the last popup fades it out and takes it
	// off the camera.
	[Fact]
	public void ScreensStackAndBackClosesTheTop()
	{
		Game.Start("SceneIntro");
		Assert.True(Game.Run(() => "SceneLogin" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
		Transform top = GSingletonMono<SAUIManager>.Inst.tmTop;
		Camera cam = GUIManager.uiCameraMain;
		Assert.Null(cam.GetComponent<GBlur>());

		SAUIOption option = UI.Get<SAUIOption>();
		Assert.Same(option, UI.Get<SAUIOption>());
		option.Show(true, GUIBase.E_POPUP_TYPE.Popup);
		GBlur blur = cam.GetComponent<GBlur>();
		List<float> amounts = new List<float>();
		Assert.True(Game.Run(() => { amounts.Add(blur.blurAmount); return Mathf.Approximately(1f, blur.blurAmount); }, 60));
		Assert.Contains(amounts, a => 0f < a && a < 1f);
		SAUIMessageBox box = UI.Get<SAUIMessageBox>();
		bool closed = false;
		box.SetText("title", "message", SAUIMessageBox.E_BUTTON_TYPE.OK);
		box.callbackOK = () => closed = true;
		Assert.True(box.isShow);
		Assert.Same(top, box.transform.parent);
		Assert.Same(UI.tmCache, option.transform.parent);
		Assert.True(UI.Get<SAUIScreenBlur>().isShow);

		box.OnClickOK();
		Assert.True(closed);
		Assert.True(box.isShow);

		Assert.False(UI.IsEmptyList());
		Assert.False(box.isShow);
		Assert.Null(box.callbackOK);
		Assert.True(option.isShow);
		Assert.Same(top, option.transform.parent);

		Assert.False(UI.IsEmptyList());
		Assert.False(option.isShow);
		amounts.Clear();
		Assert.True(Game.Run(() => { if (null != blur) amounts.Add(blur.blurAmount); return null == cam.GetComponent<GBlur>(); }, 60));
		Assert.Contains(amounts, a => 0f < a && a < 1f);
		Assert.True(UI.IsEmptyList());
	}

	// Unique: a newer Unique screen closes the older, and back closes the Unique one before any
	// queued popup. Pool: a screen handed back (hidden) is reused, one in use is not. Toast: shown
	// with its localized text, fades out after its duration.
	[Fact]
	public void UniquePoolAndToastRules()
	{
		Game.Start("SceneIntro");
		Assert.True(Game.Run(() => "SceneLogin" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));

		SAUIWait first = UI.GetPool<SAUIWait>();
		SAUIWait second = UI.GetPool<SAUIWait>();
		Assert.NotSame(first, second);
		first.Show(true, GUIBase.E_POPUP_TYPE.Unique);
		second.Show(true, GUIBase.E_POPUP_TYPE.Unique);
		Assert.False(first.isShow);
		Assert.Same(first, UI.GetPool<SAUIWait>());

		SAUIMessageBox box = UI.Get<SAUIMessageBox>();
		box.SetText("title", "message", SAUIMessageBox.E_BUTTON_TYPE.YesNo);
		Assert.False(UI.IsEmptyList());
		Assert.False(second.isShow);
		Assert.True(box.isShow);
		Assert.False(UI.IsEmptyList());
		Assert.False(box.isShow);

		SAUIToastMessage toast = UI.Get<SAUIToastMessage>();
		toast.Show("TEXT_CREATE_ROOM_FAILED");
		Assert.True(toast.isShow);
		Assert.Equal("Create room failed", toast.uiLabelMessage.text);
		Assert.True(UI.IsEmptyList());
		// it fades in; a second toast shown as the first's time runs out fades in and gets its own time, then slides and fades out
		Assert.True(Game.Run(() => 1f == toast.nguiPanel.alpha, 45));
		Game.Run(() => false, (int)((toast.duration - 0.5f) * 30));
		toast.Show("TEXT_CREATE_ROOM_FAILED");
		Assert.True(Game.Run(() => 1f == toast.nguiPanel.alpha, 45));
		Assert.True(Game.Run(() => AnimationOrTween.Direction.Reverse == toast.tweenAlpha.direction, (int)((toast.duration + 2f) * 30)));
		Assert.True(Game.Run(() => 50f < toast.tmCache.localPosition.y, 45));
		Assert.True(Game.Run(() => 0f == toast.nguiPanel.alpha, 45));
	}

	// The saved BGM mute holds from the start (intro loads it, login's title BGM plays muted);
	// unmuting reaches the playing source and is saved; the same BGM is not restarted; StopBGM
	// hands the source back; a one-shot effect returns to the pool after its clip and is reused.
	[Fact]
	public void SoundBgmMuteSavedAndPooledEffects()
	{
		Game.Start();
		PlayerPrefs.SetInt("BGM_MUTE", 1);
		UnityEngine.SceneManagement.SceneManager.LoadScene("SceneIntro");
		GSoundManager sound = GSingletonMono<GSoundManager>.Inst;
		Assert.True(Game.Run(() => "Audio/bgm/title" == sound.bgm));
		Game.Run(() => false, 2);
		GSound bgm = sound.hashList["Audio/bgm/title"][0];
		Assert.True(sound.bgmMute);
		Assert.True(bgm.audioSource.isPlaying);
		Assert.True(bgm.audioSource.mute && bgm.audioSource.loop);

		sound.bgmMute = false;
		Assert.False(bgm.audioSource.mute);
		Assert.Equal(0, PlayerPrefs.GetInt("BGM_MUTE", -1));
		sound.PlayBGM("Audio/bgm/title");
		Assert.True(bgm.gameObject.activeSelf);
		Assert.Single(sound.hashList["Audio/bgm/title"]);

		sound.sfxMute = true;
		Assert.Equal(1, PlayerPrefs.GetInt("SFX_MUTE", -1));
		GSound effect = sound.Add("Audio/sfx/basic_button");
		Game.Run(() => false, 2);
		Assert.True(effect.audioSource.mute && effect.audioSource.isPlaying);
		Assert.False(bgm.audioSource.mute);
		Assert.True(Game.Run(() => false == effect.gameObject.activeSelf, 60));
		Assert.Same(effect, sound.Add("Audio/sfx/basic_button"));

		sound.StopBGM();
		Assert.Equal(string.Empty, sound.bgm);
		Assert.False(bgm.gameObject.activeSelf);
	}

	// A screen's input as the game registers one (GInput registers itself when enabled); it
	// writes down what GInputManager hands it.
	class InputLog : GInput
	{
		public List<string> log = new List<string>();
		public override void OnPress(int inputID, Vector3 pos) { base.OnPress(inputID, pos); log.Add("press"); }
		public override void OnClick(Vector3 pos) { log.Add("click"); }
		public override void OnDbClick(Vector3 pos) { log.Add("dbclick"); }
		public override void OnDrag(Vector3 pos, Vector3 delta) { base.OnDrag(pos, delta); log.Add("drag " + delta.x + "," + delta.y); }
		public override void OnZoom(Vector3 center, float delta) { log.Add("zoom " + delta + " at " + center.x); }
		public override void OnRotate(float axisX, float axisY) { log.Add("rotate " + axisX + "," + axisY); }
	}

	static void Touches(params Touch[] frame)
	{
		Input.EnqueueTouches(frame);
		Game.Run(() => false, 1);
	}

	// Touches set on the Input stand-in reach a registered GInput as press, click, double
	// click (second tap close by), drag (past the 40 px threshold, not a click), two-finger zoom
	// (fingers apart) and rotate (fingers moving together); a release in the drag's own frame
	// replays a finite drag; a disabled GInput gets nothing.
	[Fact]
	public void InputGesturesReachRegisteredInput()
	{
		Game.Start();
		InputLog input = new GameObject("input").AddComponent<InputLog>();
		input.checkNGUIEvent = false;
		Game.Run(() => false, 1);

		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Began));
		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Ended));
		Touches(new Touch(0, new Vector2(110, 100), TouchPhase.Began));
		Touches(new Touch(0, new Vector2(110, 100), TouchPhase.Ended));
		Assert.Equal(new[] { "press", "click", "press", "dbclick" }, input.log);

		input.log.Clear();
		Game.Run(() => false, 30);
		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Began));
		Touches(new Touch(0, new Vector2(120, 100), TouchPhase.Moved));
		Touches(new Touch(0, new Vector2(200, 100), TouchPhase.Moved));
		Touches(new Touch(0, new Vector2(200, 100), TouchPhase.Ended));
		Assert.Equal("press", input.log[0]);
		Assert.Equal("drag 80,0", input.log[1]);
		Assert.DoesNotContain("click", input.log);

		input.log.Clear();
		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Began), new Touch(1, new Vector2(300, 100), TouchPhase.Began));
		Touches(new Touch(0, new Vector2(50, 100), TouchPhase.Moved), new Touch(1, new Vector2(350, 100), TouchPhase.Moved));
		Touches(new Touch(0, new Vector2(50, 150), TouchPhase.Moved), new Touch(1, new Vector2(350, 150), TouchPhase.Moved));
		Touches(new Touch(0, new Vector2(50, 150), TouchPhase.Ended), new Touch(1, new Vector2(350, 150), TouchPhase.Ended));
		Assert.Contains("zoom 100 at 200", input.log);
		Assert.Contains("rotate 50,0", input.log);

		input.log.Clear();
		input.OnPress(0, new Vector3(100, 100, 0));
		input.OnDrag(new Vector3(120, 100, 0), new Vector3(20, 0, 0));
		input.OnUnPress(0, new Vector3(120, 100, 0));
		Assert.Equal(3, input.log.Count);
		Assert.True(float.IsFinite(float.Parse(input.log[2].Substring("drag ".Length).Split(',')[0])), input.log[2]);

		input.log.Clear();
		input.enabled = false;
		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Began));
		Touches(new Touch(0, new Vector2(100, 100), TouchPhase.Ended));
		Assert.Empty(input.log);
	}

	// AES round trip (text and bytes; another key does not give the text back) and RSA with
	// a base64 XML key pair.
	[Fact]
	public void CryptAesAndRsaRoundTrip()
	{
		const string key = "0123456789abcdef0123456789abcdef";
		string sealedText = GCrypt.AES_encrypt("{\"nick\":\"홍길동\"}", key);
		Assert.NotEqual("{\"nick\":\"홍길동\"}", sealedText);
		Assert.Equal("{\"nick\":\"홍길동\"}", GCrypt.AES_decrypt(sealedText, key));
		byte[] data = { 0, 1, 2, 250, 251 };
		Assert.Equal(data, GCrypt.AES_decrypt(GCrypt.AES_encrypt(data, key), key));
		bool other;
		try { other = "{\"nick\":\"홍길동\"}" != GCrypt.AES_decrypt(sealedText, "fedcba9876543210fedcba9876543210"); }
		catch (System.Security.Cryptography.CryptographicException) { other = true; }
		Assert.True(other);

		using (System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024))
		{
			string pub = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(rsa.ToXmlString(false)));
			string prv = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(rsa.ToXmlString(true)));
			string cipher = GCrypt.RSAEncrypt("guest-1234", pub);
			Assert.Equal("guest-1234", GCrypt.RSADecrypt(cipher, prv));
		}
	}

	// A* on a 5x5 grid with a wall across but one gap: the path goes through the gap, ends at the
	// goal and excludes the start; a fully closed wall gives no path.
	[Fact]
	public void AStarFindsThePathThroughTheGap()
	{
		bool open = true;
		GAStar astar = new GAStar((x, y, sx, sy) => !(2 == y && (4 != x || !open)));
		astar.Init(5, 5, false);
		Stack<Vector2> path = astar.GeneratePath(new Vector2(0, 0), new Vector2(0, 4), Vector2.one, 0, 0);
		Assert.NotNull(path);
		List<Vector2> steps = new List<Vector2>(path);
		Assert.Contains(new Vector2(4, 2), steps);
		Assert.Equal(new Vector2(0, 4), steps[steps.Count - 1]);
		Assert.DoesNotContain(new Vector2(0, 0), steps);
		Assert.Equal(12, steps.Count);
		open = false;
		Assert.Null(astar.GeneratePath(new Vector2(0, 0), new Vector2(0, 4), Vector2.one, 0, 0));
	}

	// The maths the play field uses: segment hits (rounded up, ends excluded), fit to size,
	// quadrant direction, quadratic Bezier weights, isometric cell <-> pixel.
	[Fact]
	public void GeometryHelpers()
	{
		Vector3 hit;
		Assert.True(GMath.GetIntersectPoint(new Vector3(0, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10), new Vector3(10, 0, 0), out hit));
		Assert.Equal(new Vector3(5, 0, 5), hit);
		Assert.False(GMath.GetIntersectPoint(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 0, 1), new Vector3(10, 0, 1), out hit));
		Assert.Equal(new Vector2(50, 25), GMath.GetFixedSizeRate(200, 100, 50));
		Assert.Equal(new Vector2(30, 40), GMath.GetFixedSizeRate(30, 40, 50));
		Assert.Equal(new Vector3(3, 0, -4), GMath.GetDistanceXZ(new Vector3(4, 9, 1), new Vector3(1, 2, 5)));
		Assert.Equal(-1, GMath.GetDirection(0f, 0f));
		Assert.Equal(2, GMath.GetDirection(1f, 0f));
		Assert.Equal(0, GMath.GetInvDirection(2));

		Assert.Equal(new Vector3(5, 5, 0), GBezier.GetPos(Vector3.zero, new Vector3(10, 0, 0), new Vector3(5, 10, 0), 0.5f));
		Assert.Equal(new Vector2(10, 0), GBezier.GetPos(Vector2.zero, new Vector2(10, 0), new Vector2(5, 10), 1f));

		Vector2 tile = new Vector2(64, 32);
		Vector3 pixel = GIsoMetric.GetSel2Pixel(tile, 3, 2, true);
		Assert.Equal(new Vector2(3, 2), GIsoMetric.GetPixel2Sel(tile, pixel));
		Assert.Equal(new Vector2(32, -80), GIsoMetric.GetSel2PixelVec2(tile, 3, 2));
	}

	// The word filter as the data load fills it: bad words masked whatever their case, an
	// exception word left alone; nicknames only of letters and digits (no spaces, jamo, symbols).
	[Fact]
	public void WordFilterAndNicknameRules()
	{
		SAWordFilter.Load();
		Assert.Equal("you **** and ****!", SAWordFilter.Filter("you fool and FOOL!").ToLower());
		Assert.Equal("foolproof plan", SAWordFilter.Filter("foolproof plan"));
		Assert.Equal("****pro x", SAWordFilter.Filter("foolpro x"));
		Assert.True(SAWordFilter.HasBadWord("xxIdiotxx"));
		Assert.False(SAWordFilter.HasBadWord("friendly"));
		Assert.True(SAWordFilter.IsValidNickname("Gamer12"));
		Assert.True(SAWordFilter.IsValidNickname("홍길동"));
		Assert.False(SAWordFilter.IsValidNickname("Gamer 12"));
		Assert.False(SAWordFilter.IsValidNickname("ㄱamer"));
		Assert.False(SAWordFilter.IsValidNickname("Gamer!"));
	}

	// GDateTime: after the server's Date header the game's clock runs at the server's offset;
	// IsDateTimeIn takes the begin and not the end.
	[Fact]
	public void DateTimeRunsAtTheServerOffset()
	{
		Game.Start();
		DateTime server = DateTime.Now.AddHours(-5);
		GDateTime.ServerTime = server;
		Assert.InRange((GDateTime.Now - server).TotalSeconds, 0, 1);
		System.Threading.Thread.Sleep(200);
		Assert.InRange((GDateTime.Now - server).TotalSeconds, 0.15, 2);
		DateTime begin = new DateTime(2024, 1, 1, 9, 0, 0);
		Assert.True(GDateTime.IsDateTimeIn(begin, begin, begin.AddHours(1)));
		Assert.False(GDateTime.IsDateTimeIn(begin.AddHours(1), begin, begin.AddHours(1)));
		GDateTime.recvServerTime = false;
	}

	// The uploader as placed in a scene posts each listed bundle to the stand-in server's S3
	// (client/data/<name> in the bucket); a missing file comes back as an error without a request.
	[Fact]
	public void BundleUploaderPostsToS3()
	{
		int port = Game.Server();
		Game.Start();
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SA-tests", "bundles-" + Environment.ProcessId);
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "Android"));
		byte[] bundle = System.Text.Encoding.UTF8.GetBytes("bundle " + Guid.NewGuid());
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, "Android", "data.ares"), bundle);
		string uploaded = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SA-tests", "server-" + Environment.ProcessId, "uploads", "sa-bundles", "client", "data", "data");
		if (System.IO.File.Exists(uploaded))
			System.IO.File.Delete(uploaded);

		AssetBundleUploader uploader = new GameObject("uploader").AddComponent<AssetBundleUploader>();
		uploader.strS3Bucket = "sa-bundles";
		uploader.strPoolID = "ap-northeast-2:pool";
		uploader.strCredentialRegion = "ap-northeast-2";
		uploader.strS3Region = "ap-northeast-2";
		uploader.strSavePath = dir;
		uploader.strPlatform = "Android";
		uploader.listAwsPost = new List<string> { "data" };
		Assert.True(Game.Wait(() => System.IO.File.Exists(uploaded), 60), "no upload reached the server on port " + port);
		Assert.True(Game.Wait(() => bundle.Length == new System.IO.FileInfo(uploaded).Length, 10));
		Assert.Equal(bundle, System.IO.File.ReadAllBytes(uploaded));

		string answer = null;
		GSingletonMono<GAWSS3Manager>.Inst.Post("sa-bundles", "client/data/none", System.IO.Path.Combine(dir, "none.ares"), (error, msg, file) => answer = error + " " + msg);
		Assert.True(Game.Wait(() => null != answer, 10));
		Assert.Equal("True file not found", answer);
	}

	// Ftp against a local FTP server (Debian's python3-pyftpdlib): upload, time stamp, download and
	// delete; a wrong password is refused.
	[Fact]
	public void FtpUploadSizeDownloadDelete()
	{
		string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SA-tests", "ftp-" + Environment.ProcessId);
		System.IO.Directory.CreateDirectory(root);
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(System.IO.File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
			"-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d \"" + root + "\" -u sa -P pw") { RedirectStandardError = true, RedirectStandardOutput = true };
		using (System.Diagnostics.Process server = System.Diagnostics.Process.Start(info))
		{
			try
			{
				server.BeginErrorReadLine();
				server.BeginOutputReadLine();
				Assert.True(Game.Wait(() => { try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) return true; } catch (System.Net.Sockets.SocketException) { return server.HasExited; } }, 20));
				Assert.False(server.HasExited, "no FTP server (python3-pyftpdlib) on this machine");

				byte[] data = System.Text.Encoding.UTF8.GetBytes("crash dump " + Guid.NewGuid());
				Ftp ftp = new Ftp("ftp://127.0.0.1:" + port, "sa", "pw");
				ftp.Connect("dump.txt", System.Net.WebRequestMethods.Ftp.UploadFile);
				ftp.Stream.Write(data, 0, data.Length);
				ftp.Dispose();
				Assert.Equal(data, System.IO.File.ReadAllBytes(System.IO.Path.Combine(root, "dump.txt")));

				ftp.Connect("dump.txt", System.Net.WebRequestMethods.Ftp.GetDateTimestamp);
				Assert.InRange((DateTime.Now - ftp.Response.LastModified).TotalHours, -15, 15); // the server may answer in UTC
				ftp.Dispose();

				ftp.Connect("dump.txt", System.Net.WebRequestMethods.Ftp.DownloadFile);
				System.IO.MemoryStream got = new System.IO.MemoryStream();
				ftp.Stream.CopyTo(got);
				ftp.Dispose();
				Assert.Equal(data, got.ToArray());

				ftp.Connect("dump.txt", System.Net.WebRequestMethods.Ftp.DeleteFile);
				ftp.Dispose();
				Assert.False(System.IO.File.Exists(System.IO.Path.Combine(root, "dump.txt")));

				Assert.Throws<System.Net.WebException>(() => new Ftp("ftp://127.0.0.1:" + port + "/", "sa", "wrong").Connect("x.txt", System.Net.WebRequestMethods.Ftp.GetDateTimestamp));
			}
			finally
			{
				server.Kill();
			}
		}
	}

	// A camera shake swings the main camera about its place, alternating sides along its
	// right axis, for the set count, then puts it back and switches itself off.
	[Fact]
	public void CameraShakeSwingsAndReturns()
	{
		Game.Start();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.localPosition = new Vector3(1, 2, 3);
		GCameraShake shake = cam.AddComponent<GCameraShake>();
		Game.Run(() => false, 2);
		Assert.False(shake.enabled);

		shake.shakeSize = new Vector2(0.5f, 0f);
		shake.shakeTotal = 4;
		shake.shake = true;
		HashSet<float> xs = new HashSet<float>();
		Assert.True(Game.Run(() => { xs.Add(cam.transform.localPosition.x); return false == shake.shake; }, 120));
		Assert.Contains(0.5f, xs);
		Assert.Contains(1.5f, xs);
		Assert.Equal(new Vector3(1, 2, 3), cam.transform.localPosition);
		Game.Run(() => false, 2);
		Assert.False(shake.enabled);
	}
}
