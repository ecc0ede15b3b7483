using UnityEngine;

/// <summary>
/// A timed effect owned by a GBuffManager (one object per buff type under the manager's
/// transform). leftTime runs down with the scaled time times GBuffManager.TIME_SCALE; at zero the
/// buff calls OnEnd and the manager removes it. An infinity buff never runs out.
/// </summary>
public class GBuff : MonoBehaviour
{
	public GBuffManager	buffManager	{ get; set; }
	public float		duration	{ get; set; }
	public float		leftTime	{ get; set; }
	public float		value		{ get; set; }
	public string		fx			{ get; set; }
	public bool			infinity	{ get; set; }

	/// <summary>
	/// Starts the time over with a new duration.
	/// </summary>
	public virtual void Reset(float fDuration)
	{
		duration = fDuration;
		leftTime = fDuration;
	}

	/// <summary>
	/// Called once by the manager after the buff's values are set.
	/// </summary>
	public virtual void OnStart()
	{
	}

	/// <summary>
	/// Called when the time has run out, before the manager removes the buff.
	/// </summary>
	public virtual void OnEnd()
	{
	}

	protected virtual void Update()
	{
		if (infinity)
			return;

		leftTime -= Time.deltaTime * GBuffManager.TIME_SCALE;
		if (0f < leftTime)
			return;

		leftTime = 0f;
		OnEnd();

		if (null != buffManager)
		{
			// The manager keys its buffs by type, through its generic Remove<T>.
			typeof(GBuffManager).GetMethod("Remove").MakeGenericMethod(GetType()).Invoke(buffManager, null);
		}
		else
		{
			Destroy(gameObject);
		}
		enabled = false;
	}
}
