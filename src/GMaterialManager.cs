/*
 * Hands out one shared runtime copy per source material, loading sources from Resources by path
 * and caching both the asset and its copy. GMaterialToonEdge keeps the line width of a GMaterial
 * component in step with the camera distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GMaterialManager : GSingletonMono<GMaterialManager>
{
	private Dictionary<Material, Material> m_hashMaterial = new Dictionary<Material, Material>();
	private Dictionary<string, Material> m_hashRes = new Dictionary<string, Material>();

	public GMaterialManager()
	{
	}

	public void Destroy()
	{
        if (0 < m_hashMaterial.Count)
        {
            foreach (KeyValuePair<Material, Material> pair in m_hashMaterial)
            {
                Material material = pair.Value;
                UnityEngine.Object.DestroyImmediate(material);
            }
        }

		// Only the copies are destroyed; loaded assets stay in m_hashRes, so a later Get by path
		// makes a fresh copy from the cached asset.
		m_hashMaterial.Clear();
	}

	public Material Get(string res)
	{
		Material mat = null;
		if (!m_hashRes.TryGetValue(res, out mat))
		{
			mat = Resources.Load<Material>(res);
			// A failed load is cached as null as well, so later calls with that path return null
			// without loading again.
			m_hashRes.Add(res, mat);
		}

		return Get(mat);
	}

	public Material Get(Material mat)
	{
		if (null == mat)
		{
			return null;
		}

		Material material = null;
		if (!m_hashMaterial.TryGetValue(mat, out material))
		{
			material = new Material(mat);
			m_hashMaterial.Add(mat, material);
		}

		return material;
	}
}

public class GMaterialToonEdge : MonoBehaviour
{
	private GMaterial m_material = null;
	public GMaterial material
	{
		get
		{
            if (null == m_material)
            {
				if (null == (m_material = gameObject.GetComponent<GMaterial>()))
				{
					m_material = gameObject.AddComponent<GMaterial>();
				}
            }

			return m_material;
		}
		set
		{
			m_material = value;
		}
	}

	private Transform m_tmCache = null;
	private Camera m_camera = null;
	private float m_fWidth = 1.0f;

	public float width
	{
		set
		{
			m_fWidth = value;
		}
	}

	void Start()
	{
		m_tmCache = transform;
	}

	void Update()
	{
		if (null == m_camera &&
			null != Camera.main)
		{
			m_camera = Camera.main;
		}

		// m_camera stays null until a main camera exists, and the width is recomputed every frame
		// so it follows the camera distance.
		material.lineWidth = GMath.GetCameraDistancePixel(m_camera, m_tmCache, m_fWidth);
	}
}
