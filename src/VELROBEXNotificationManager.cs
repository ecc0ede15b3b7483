using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 로컬 알림 (device notification schedule).
/// Add schedules a notification sec seconds from now and returns its id; Remove cancels it. The
/// device stand-in shows a notification by writing it to the log when its time comes.
/// </summary>
public class VELROBEXNotificationManager : GSingletonMono<VELROBEXNotificationManager>
{
	public struct S_Notification
	{
		public string id;
		public string smallIcon;
		public string largeIcon;
		public string title;
		public string text;
		public string sound;
		public DateTime dtFire;
	}

	private Dictionary<string, S_Notification> m_hashNotification = new Dictionary<string, S_Notification>();
	private int m_nSequence = 0;

	/// <summary>예약된 알림 수</summary>
	public int count { get { return m_hashNotification.Count; } }

	/// <summary>알림 예약. sec 초 뒤에 뜬다. 반환값은 Remove 에 쓰는 id.</summary>
	public string Add(string smallIcon, string largeIcon, string title, string text, string sound, long sec)
	{
		S_Notification data;
		data.id = string.Format("{0}_{1}", DateTime.UtcNow.Ticks, ++m_nSequence);
		data.smallIcon = smallIcon;
		data.largeIcon = largeIcon;
		data.title = title;
		data.text = text;
		data.sound = sound;
		data.dtFire = DateTime.Now.AddSeconds(Math.Max(0, sec));
		m_hashNotification[data.id] = data;
		Debug.Log(string.Format("VELROBEXNotificationManager: scheduled {0} at {1:yyyy/MM/dd HH:mm:ss}: {2} - {3}", data.id, data.dtFire, title, text));
		return data.id;
	}

	/// <summary>예약 취소</summary>
	public void Remove(string id)
	{
		if(false == string.IsNullOrEmpty(id) && m_hashNotification.Remove(id))
			Debug.Log(string.Format("VELROBEXNotificationManager: removed {0}", id));
	}

	/// <summary>예약된 알림 (없으면 false)</summary>
	public bool TryGet(string id, out S_Notification data)
	{
		data = default(S_Notification);
		return false == string.IsNullOrEmpty(id) && m_hashNotification.TryGetValue(id, out data);
	}

	private void Update()
	{
		if(0 == m_hashNotification.Count)
			return;

		DateTime now = DateTime.Now;
		List<string> listFired = null;
		foreach(KeyValuePair<string, S_Notification> iter in m_hashNotification)
		{
			if(iter.Value.dtFire <= now)
			{
				if(null == listFired)
					listFired = new List<string>();
				listFired.Add(iter.Key);
			}
		}
		if(null == listFired)
			return;

		for(int i = 0; i < listFired.Count; ++i)
		{
			S_Notification data = m_hashNotification[listFired[i]];
			m_hashNotification.Remove(listFired[i]);
			Debug.Log(string.Format("VELROBEXNotificationManager: notification {0}: {1} - {2}", data.id, data.title, data.text));
		}
	}
}
