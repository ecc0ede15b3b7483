/*
 * Lazily provides one instance of T per type: Inst returns the cached instance, else the first
 * found in the scene, else adds T to a new GameObject named "[T]"; Awake keeps it across scene
 * loads.
 */
using UnityEngine;

public class GSingletonPun<T> : Photon.PunBehaviour where T : GSingletonPun<T> 
{
	public static T g_Instance;
	public static T Inst
	{
		get
		{
			if( null == g_Instance)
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
		DontDestroyOnLoad( this );
	}
}
