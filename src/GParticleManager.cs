using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools effect objects per resource path. Add places one under a parent and gives back its
/// handle; Remove returns it to the pool. An effect nobody removes goes back on its own once
/// lifeTime seconds have passed, so one-shot effects need no call.
/// </summary>
public class GParticleManager : GSingletonMono<GParticleManager>
{
	/// <summary>
	/// The handle of one placed effect. go is null when the path gave no object.
	/// </summary>
	public class S_Data
	{
		public GameObject	go			= null;
		public string		path		= null;
		public float		endTime		= 0f;
		public bool			active		= false;
	}

	/// <summary> Seconds an effect stays out before it is taken back. </summary>
	public float lifeTime = 5f;

	private Dictionary<string, Stack<GameObject>>	m_hashIdle		= new Dictionary<string, Stack<GameObject>>();
	private List<S_Data>							m_listActive	= new List<S_Data>();

	public S_Data Add(string path, Transform parent)
	{
		S_Data data = new S_Data();
		data.path = path;

		if (string.IsNullOrEmpty(path))
			return data;

		GameObject go = null;
		Stack<GameObject> stack = null;
		if (m_hashIdle.TryGetValue(path, out stack))
		{
			// Pooled objects destroyed with a former parent read as null and are skipped.
			while (0 < stack.Count && null == go)
			{
				go = stack.Pop();
			}
		}

		if (null == go)
		{
			GameObject prefab = GResources.Load<GameObject>(path);
			if (null == prefab)
				return data;

			go = (GameObject)Instantiate(prefab);
			GPoolID poolID = go.GetComponent<GPoolID>();
			if (null == poolID)
				poolID = go.AddComponent<GPoolID>();
			poolID.id = path;
		}

		Transform tm = go.transform;
		tm.parent = (null != parent) ? parent : transform;
		tm.localPosition = Vector3.zero;
		tm.localRotation = Quaternion.identity;
		go.SetActive(true);

		data.go = go;
		data.active = true;
		data.endTime = Time.time + lifeTime;
		m_listActive.Add(data);
		return data;
	}

	/// <summary>
	/// Returns the effect to the pool; a handle already taken back is ignored.
	/// </summary>
	public void Remove(S_Data data)
	{
		if (null == data || false == data.active)
			return;

		m_listActive.Remove(data);
		_Release(data);
	}

	void Update()
	{
		float fTime = Time.time;
		for (int i = m_listActive.Count - 1; i >= 0; --i)
		{
			S_Data data = m_listActive[i];
			if (null == data.go || data.endTime <= fTime)
			{
				m_listActive.RemoveAt(i);
				_Release(data);
			}
		}
	}

	private void _Release(S_Data data)
	{
		data.active = false;
		GameObject go = data.go;
		// An effect destroyed along with its parent is simply dropped.
		if (null == go)
			return;

		go.SetActive(false);
		go.transform.parent = transform;

		Stack<GameObject> stack = null;
		if (false == m_hashIdle.TryGetValue(data.path, out stack))
		{
			stack = new Stack<GameObject>();
			m_hashIdle.Add(data.path, stack);
		}
		stack.Push(go);
	}
}
