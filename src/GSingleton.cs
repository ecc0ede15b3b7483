
/// <summary>
/// Plain (non MonoBehaviour) singleton, made on first use of Inst.
/// </summary>
public class GSingleton<T> where T : new()
{
	private static T g_Instance;
	private static readonly object g_Lock = new object();

	public static T Inst
	{
		get
		{
			if( null == g_Instance )
			{
				lock( g_Lock )
				{
					if( null == g_Instance )
					{
						g_Instance = new T();
					}
				}
			}
			return g_Instance;
		}
	}
}
