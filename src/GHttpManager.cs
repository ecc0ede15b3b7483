/*
 * Sends HTTP requests through Unity's WWW inside coroutines on a singleton MonoBehaviour, retrying
 * each request up to requestCount times with a per-attempt timeout. Asynchronous requests run side
 * by side. Synchronous requests run one at a time: while one is in flight, others wait in
 * m_queuePacket, and the next one starts only when the previous one succeeds. The callback gets
 * (false, body text) on success, or (true, error text) once all attempts have failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GHttpManager : GSingletonMono<GHttpManager>
{
	/// <summary>
	/// When error is true, data is the error message or "Time out"; when false, it is the response
	/// body.
	/// </summary>
	public delegate void func(bool error, string data);

	/// <summary>
	/// Holds the arguments of a synchronous request that is waiting for the one in flight.
	/// </summary>
	struct S_Packet
    {
		public string url;
		public WWWForm wwwForm;
		public byte[] data;
		public func onCallback;
	}
	GQueue<S_Packet> m_queuePacket = new GQueue<S_Packet>();
	bool m_IsSyncRunning = false;

	public int requestCount
	{
		set;
		get;
    }

	public float timeOut
    {
		set;
		get;
    }

    public override void Awake()
    {
        base.Awake();

		// Defaults: three attempts in total and a 30-second limit per attempt; a timeOut of zero
		// or less waits on the WWW with no limit.
		requestCount = 3;
		timeOut	= 30f;
    }

    public void SendPacket(string url, WWWForm wwwForm, byte[] data, func onCallback, bool IsSync)
	{
		if (IsSync)
		{
			// A sync request is queued while another sync request is in flight; otherwise it
			// starts at once.
			if (false == m_IsSyncRunning)
            {
				m_IsSyncRunning = true;
				StartCoroutine(OnWaitingForResponse(url, wwwForm, data, onCallback, true));
			}
			else
            {
				S_Packet Packet;
				Packet.url = url;
				Packet.wwwForm = wwwForm;
				Packet.data = data;
				Packet.onCallback = onCallback;

				m_queuePacket.Enqueue(Packet);
            }
		}
		else
        {
			StartCoroutine(OnWaitingForResponse(url, wwwForm, data, onCallback, false));
		}
	}

	static WWW _CreateWWW(string url, WWWForm wwwForm, byte[] data)
    {
		// A form takes precedence, and the raw data bytes are posted only when no form is given.
		if (null != wwwForm)
        {
			return new WWW(url, wwwForm);
        }

		return new WWW(url, data);
    }

	IEnumerator OnWaitingForResponse(string url, WWWForm wwwForm, byte[] data, func onCallback, bool IsSync)
	{		
		string error = null;
		// Local copy, so a change to requestCount mid-request does not alter this request; with 3,
		// the loop makes at most three attempts.
		int m_nRequestCount = requestCount;

		do
		{						
			WWW www;
			float fOldTime = Time.time;

			using (www = _CreateWWW(url, wwwForm, data))
			{
				if (0f < timeOut)
				{
					// Polls once per frame until the WWW reports an error, finishes, or has run
					// timeOut seconds since this attempt started, measured with Time.time.
					while (string.IsNullOrEmpty(www.error) && (www.isDone == false && ((Time.time - fOldTime) < timeOut)))
					{
						yield return null;
					}
				}
				else
				{
					yield return www;
				}								

				// Counts every attempt, including a successful one.
				m_nRequestCount--;

				if (www.isDone && string.IsNullOrEmpty(www.error))
				{
					error = null;
					if (null != onCallback)
					{
						onCallback(false, www.text);
					}
				}
				else if (false == string.IsNullOrEmpty(www.error))
				{
					error = www.error;
				}
				else
				{
					// Neither finished nor errored means the wait loop ended on the time limit.
					error = "Time out";
				}
			}

		} while (false == string.IsNullOrEmpty(error) && 0 < m_nRequestCount);

		// Stays true only after a success with work still queued, because the branch below then
		// starts the next packet; otherwise it is cleared so the next sync SendPacket starts at
		// once.
		if (IsSync)
			m_IsSyncRunning = (string.IsNullOrEmpty(error) && 0 < m_queuePacket.Count);
		
		if (false == string.IsNullOrEmpty(error))
		{
			if (null != onCallback)
			{
				// Intermediate failures stay silent; the caller hears once, after the last
				// attempt. For example, with 3 attempts and two timeouts followed by a success,
				// only the success callback fires.
				onCallback(true, error);
			}
		}
		else if (IsSync && 0 < m_queuePacket.Count)
		{
			// Starting the next queued packet from here keeps synchronous requests strictly one
			// after another.
			S_Packet Packet = m_queuePacket.Dequeue();

			StartCoroutine(OnWaitingForResponse(Packet.url, Packet.wwwForm, Packet.data, Packet.onCallback, true));
		}
	}
}
