/// <summary>
/// Forwards an input event to a named method on a target object through SendMessage, without
/// requiring a receiver.
/// </summary>
public class GInputEventMessage : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject	target;
	public string					functionName;

	public void OnEventMessage(UnityEngine.GameObject go)
	{
		if (null != target && false == string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, go, UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
}
