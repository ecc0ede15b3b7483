// Stand-in for the Unity engine (UnityEngine.Camera): keeps its settings and projects for real (perspective or orthographic) from its transform and the screen size; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		float m_aspect = -1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public DepthTextureMode depthTextureMode { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; } = true;
		public bool hdr { get { return allowHDR; } set { allowHDR = value; } }
		public int targetDisplay { get; set; }

		int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
		int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public Rect pixelRect
		{
			get { Rect r = rect; int w = TargetWidth, h = TargetHeight; return new Rect(r.x * w, r.y * h, r.width * w, r.height * h); }
			set { int w = TargetWidth, h = TargetHeight; rect = new Rect(w > 0 ? value.x / w : 0f, h > 0 ? value.y / h : 0f, w > 0 ? value.width / w : 0f, h > 0 ? value.height / h : 0f); }
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float aspect
		{
			get { if (m_aspect > 0f) return m_aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
			set { m_aspect = value; }
		}
		public void ResetAspect() { m_aspect = -1f; }

		// Cameras look down their transform's forward (+z); half the view's height and width at distance 1.
		float HalfH => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0);
		Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
		Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToCamera(position);
			float hh = HalfH, hw = hh * aspect;
			float sx = orthographic ? l.x / hw : (l.z != 0f ? l.x / (l.z * hw) : 0f);
			float sy = orthographic ? l.y / hh : (l.z != 0f ? l.y / (l.z * hh) : 0f);
			return new Vector3((sx + 1f) * 0.5f, (sy + 1f) * 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfH, hw = hh * aspect, nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			Vector3 l = orthographic ? new Vector3(nx * hw, ny * hh, v.z) : new Vector3(nx * hw * v.z, ny * hh * v.z, v.z);
			return FromCamera(l);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3(p.width != 0f ? (s.x - p.x) / p.width : 0f, p.height != 0f ? (s.y - p.y) / p.height : 0f, s.z); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
		public Matrix4x4 worldToCameraMatrix
		{
			get { Matrix4x4 m = Matrix4x4.Inverse(Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one)); Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); return flip * m; }
		}
		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
		public Matrix4x4 projectionMatrix
		{
			get { if (orthographic) { float hh = orthographicSize, hw = hh * aspect; return Matrix4x4.Ortho(-hw, hw, -hh, hh, nearClipPlane, farClipPlane); } return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
		}
		/// <summary>
		/// Render and the replacement-shader calls below do nothing here, while Unity draws the
		/// camera's view.
		/// </summary>
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }
		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			// Only these settings and the transform's position and rotation are copied; unlike
			// Unity, the other camera's layer and settings such as allowHDR, depthTextureMode and
			// useOcclusionCulling are left as they are.
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
			depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}

		static Camera s_main;
		static int s_mainFrame = -1;
		bool Live => this != null && enabled && gameObject != null && gameObject.activeInHierarchy;
		// The first enabled camera tagged "MainCamera" (looked up once a frame while it stays valid).
		public static Camera main
		{
			get
			{
				if (s_main != null && s_mainFrame == Time.frameCount && s_main.Live && s_main.gameObject.CompareTag("MainCamera")) return s_main;
				s_main = null;
				foreach (Camera c in allCameras) if (c.gameObject.CompareTag("MainCamera")) { s_main = c; break; }
				s_mainFrame = Time.frameCount;
				return s_main;
			}
		}
		public static Camera current => null;
		public static Camera[] allCameras
		{
			get
			{
				var l = new List<Camera>();
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.Live) l.Add(c);
				l.Sort((a, b) => a.depth.CompareTo(b.depth));
				return l.ToArray();
			}
		}
		public static int allCamerasCount => allCameras.Length;
		public static int GetAllCameras(Camera[] cameras) { Camera[] a = allCameras; int n = Math.Min(a.Length, cameras.Length); Array.Copy(a, cameras, n); return n; }
	}
}
