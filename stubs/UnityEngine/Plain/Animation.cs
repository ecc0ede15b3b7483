// Stand-in for the Unity engine (UnityEngine animation): Animator keeps its parameters and current state; normalizedTime runs with Time and speed. Of the controller graph only its states' tags, the triggers that play them and the state each goes on to at its end are run (a ".controller" file in Resources).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
		// The states, one a line of its ".controller" file: "state tag trigger next" ("-" for none): its tag, the trigger that plays it, the state it goes on to when played once; the first is the default state.
		internal string[][] m_states = new string[0][];
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public bool isLooping { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_name, m_tag;
		public int fullPathHash { get; internal set; }
		public int shortNameHash { get; internal set; }
		public int nameHash => shortNameHash;
		public int tagHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public float speedMultiplier => 1f;
		public bool loop { get; internal set; }
		public bool IsName(string name) => name != null && (Animator.StringToHash(name) == shortNameHash || Animator.StringToHash(name) == fullPathHash);
		public bool IsTag(string tag) => tag != null && Animator.StringToHash(tag) == tagHash;
	}

	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_triggers = new HashSet<int>();
		string m_state = "";
		float m_stateTime;
		double m_lastClock = -1;
		RuntimeAnimatorController m_controller;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public int layerCount => 1;
		public bool isInitialized => m_controller != null;
		public bool hasBoundPlayables => m_controller != null;
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set { m_controller = value; Rebind(); }
		}

		// Unity's Animator.StringToHash is the CRC-32 of the name.
		static readonly uint[] s_crc = MakeCrc();
		static uint[] MakeCrc() { var t = new uint[256]; for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; } return t; }
		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			uint c = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) c = s_crc[(c ^ b) & 0xFF] ^ (c >> 8);
			return unchecked((int)(c ^ 0xFFFFFFFFu));
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { string[] s = State(null, id); if (s != null) Play(s[0]); else m_triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_triggers.Remove(id); }
		public void SetBool(string name, bool v) { m_bools[StringToHash(name)] = v; }
		public void SetBool(int id, bool v) { m_bools[id] = v; }
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => m_triggers.Contains(id) || (m_bools.TryGetValue(id, out bool v) && v);
		public void SetFloat(string name, float v) { m_floats[StringToHash(name)] = v; }
		public void SetFloat(int id, float v) { m_floats[id] = v; }
		/// <summary>
		/// dampTime and deltaTime are ignored and the value is set at once. Unity moves the
		/// parameter toward the value over dampTime.
		/// </summary>
		public void SetFloat(string name, float v, float dampTime, float deltaTime) { SetFloat(name, v); }
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => m_floats.TryGetValue(id, out float v) ? v : 0f;
		public void SetInteger(string name, int v) { m_ints[StringToHash(name)] = v; }
		public void SetInteger(int id, int v) { m_ints[id] = v; }
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => m_ints.TryGetValue(id, out int v) ? v : 0;

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Advance(); m_state = stateName ?? ""; m_stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
		// By hash: the current state again (the hashes of other states have no name here).
		public void Play(int stateNameHash, int layer, float normalizedTime) { if (stateNameHash == StringToHash(m_state) || stateNameHash == StringToHash("Base Layer." + m_state)) Play(m_state, layer, normalizedTime); }
		/// <summary>
		/// Cross-fades switch state at once without blending, and IsInTransition below is always
		/// false. Unity blends over transitionDuration.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
		public void Rebind() { m_state = m_controller != null && m_controller.m_states.Length > 0 ? m_controller.m_states[0][0] : ""; m_stateTime = 0f; m_lastClock = -1; }
		public void Update(float deltaTime) { Advance(); m_stateTime += deltaTime * speed / StateLength(); }
		public bool IsInTransition(int layerIndex) => false;

		// The controller's state of that name, or the one that trigger plays.
		string[] State(string name, int trigger)
		{
			if (m_controller != null) foreach (string[] s in m_controller.m_states) if (s[0] == name || StringToHash(s[2]) == trigger) return s;
			return null;
		}
		float StateLength()
		{
			AnimationClip c = Clip();
			return c != null && c.length > 0f ? c.length : 1f;
		}
		AnimationClip Clip()
		{
			if (m_controller == null || m_controller.animationClips == null) return null;
			foreach (var c in m_controller.animationClips) if (c != null && c.name == m_state) return c;
			return null;
		}
		// The state's time moves on with Time.time while the animator is enabled and its object active.
		void Advance()
		{
			double now = Time.time;
			if (m_lastClock >= 0 && now > m_lastClock && enabled && gameObject != null && gameObject.activeInHierarchy)
				m_stateTime += (float)(now - m_lastClock) * speed / StateLength();
			m_lastClock = now;
			string[] s = State(m_state, 0);
			if (s != null && "-" != s[3] && 1f <= m_stateTime) { m_state = s[3]; m_stateTime = 0f; }
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			int h = StringToHash(m_state);
			AnimationClip c = Clip();
			string[] s = State(m_state, 0);
			string tag = s != null && "-" != s[1] ? s[1] : "";
			return new AnimatorStateInfo { m_name = m_state, m_tag = tag, shortNameHash = h, fullPathHash = StringToHash("Base Layer." + m_state), tagHash = StringToHash(tag), normalizedTime = m_stateTime, length = StateLength(), speed = speed, loop = c != null && c.isLooping };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip c = Clip();
			return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = c, weight = 1f } };
		}
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
		public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "";
		public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
		public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : 0f;
		/// <summary>
		/// Only one layer exists and its weight stays 1, so this setter does nothing. Unity stores
		/// the weight of the given layer.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight) { }
	}
}
