using UnityEngine;

/// <summary>
/// MonoBehaviour singleton. Inst finds the live instance in the scene, or makes a "[T]" object
/// carrying it. g_Instance is public so a manager may hand the role over to another instance
/// (GUIManager does, when two copies meet after a scene change).
/// </summary>
public class GSingletonMono<T> : MonoBehaviour where T : GSingletonMono<T>
{
	public static T g_Instance;
	public static T Inst
	{
		get
		{
			// UnityEngine.Object's == reads a destroyed instance as null, so a destroyed singleton
			// is found or made again here.
			if( null == g_Instance )
			{
				g_Instance = FindObjectOfType( typeof( T ) ) as T;

				if( null == g_Instance )
				{
					string unityName = typeof( T ).ToString();
					GameObject obj = new GameObject( string.Format( "[{0}]", unityName ) );
					g_Instance = obj.AddComponent<T>();
				}
			}

			return g_Instance;
		}
	}

	public static bool IsValid()
	{
		return ( null != g_Instance );
	}

	public virtual void Awake()
	{
		// An instance already registered keeps the role; the first one awake takes it otherwise.
		if( null == g_Instance )
		{
			g_Instance = this as T;
		}
		DontDestroyOnLoad( this );
	}
}
