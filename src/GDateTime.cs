using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net;

//! @brief DateTime 싱글톤 객체
public class GDateTime : GSingletonMono<GDateTime>
{
	void OnEnable()
	{
		// Seeds the offset with local time so Now is usable before the server answers.
		ServerTime = DateTime.Now;
	}

	private const int CHECK_TIME_COUNT = 5;
	public System.Action callbackSpeedHack { get; set; }
	public static bool recvServerTime = false;
	private System.Action m_callbackResume = null;

	/// <summary>
	/// Stores only the offset from the local clock, so Now keeps advancing between server updates;
	/// setting it also resets the speed check.
	/// </summary>
	public static DateTime ServerTime
	{
		set
		{
			recvServerTime = true;
			Inst.m_IsUpdateServerTime = true;
			Inst.m_ts = value - DateTime.Now;
			Inst.m_dtTime = Now;
		}
	}

	public static DateTime Now
	{
		get
		{
			if (recvServerTime)
			{
				// Once a server time is set, Now is local time shifted by the stored offset.
				return DateTime.Now.Add(Inst.m_ts);
			}
			else
			{
				return Inst.m_dtTime;
			}
		}
	}

	public static float deltaTime
	{
		get
		{
			return Inst.m_fDeltaTime * TIME_SCALE;
		}
	}

	public static float unscaledDeltaTime
	{
		get
		{
			return Inst.m_fUnscaledDeltaTime;
		}
	}

	public static float smoothDeltaTime
	{
		get
		{
			return Inst.m_fSmoothDeltaTime * TIME_SCALE;
		}
	}

	public static float TIME_SCALE = 1.0f;

	private TimeSpan m_ts = new TimeSpan();
	private DateTime m_dtTime = DateTime.Now;
	private int m_nFrameCount = -1;

	public static Action callbackResume
	{
		set
		{
			if (IsValid())
			{
				Inst.m_callbackResume = value;
			}
		}
	}

	/// <summary>
	/// On resume the frame counter is pushed one frame ahead so the first frame's long delta is not
	/// copied into the cached deltas.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			m_nFrameCount = Time.frameCount + 1;
		}
	}

	void Update()
	{
		// Deltas are refreshed at most once per frame and skipped on the frame right after
		// resuming.
		if (m_nFrameCount < Time.frameCount)
		{
			m_fDeltaTime = Time.deltaTime;
			m_fSmoothDeltaTime = Time.smoothDeltaTime;
			m_fUnscaledDeltaTime = Time.unscaledDeltaTime;

			m_nFrameCount = Time.frameCount;
		}

		if (recvServerTime)
		{
			DateTime dtNow = Now;

			float fDelta = m_fDeltaTime;

			// A jump of more than one second against the previous sample means the clock moved, as
			// after a pause; the resume callback then runs and server time is marked stale.
			if (1f < Mathf.Abs((float)dtNow.Subtract(m_dtTime.AddSeconds(fDelta)).TotalSeconds))
			{
				if (null != m_callbackResume)
				{
					recvServerTime = false;
					m_callbackResume();
					return;
				}
			}
			else
			{
				m_dtTime = dtNow;
			}
		}

		// A fresh server time or a long frame over 0.5 seconds restarts the measurement so the
		// stall is not counted as a speed change.
		if (m_IsUpdateServerTime ||
			0.5f < m_fUnscaledDeltaTime)
		{
			m_fCheckTime = 0f;
			m_IsUpdateServerTime = false;
			m_nCheckCount = 0;
		}

		if (Mathf.Approximately(m_fCheckTime, 0f))
		{
			m_fCheckTime = Time.deltaTime;
			m_dtCheckTime = DateTime.Now;
		}
		else
		{
			// Compares measured game time against wall-clock time over the same window.
			float fDiffDeltaTime = Time.deltaTime - m_fCheckTime;
			if (1f <= fDiffDeltaTime)
			{
				float fDiffSecond = (float)(DateTime.Now - m_dtCheckTime).TotalSeconds;
				// A ratio of 1 means game time and real time agree; 1.2 means 1.2 real seconds per
				// game second.
				float fCompare = fDiffSecond / fDiffDeltaTime;

				// 카운트 증가
				if (0.05f <= Mathf.Abs(1f - fCompare))
				{
					m_nCheckCount++;
					if (CHECK_TIME_COUNT < m_nCheckCount)
					{
						if (null != callbackSpeedHack)
						{
							callbackSpeedHack();
						}
					}
				}
				else
				{
					m_nCheckCount = 0;
				}

				// 타임스케일 변경
				if (0.00001f > fCompare || 100f < fCompare)
				{
					Time.timeScale = 1f;
				}
				else
				{
					Time.timeScale = fCompare;
				}

				// 기준초기화
				m_fCheckTime = 0f;
			}
		}
	}

	/// <summary>
	/// Blocks the calling thread on DNS and a UDP round trip of up to three seconds; socket errors
	/// propagate to the caller.
	/// </summary>
	public static DateTime GetNetworkTime()
	{
		// First we create a block of data to contain the response (NTP packet)
		// To find out what all of this means, visit http://en.wikipedia.org/wiki/NTP_server_responsechechal
		byte[] datagram = new byte[48];

		// Set the 1rst byte of the packet to 27
		// This denotes the connection is unsynchronised and that only the SNTP protocol is used
		// More info http://tf.nist.gov/service/its.htm
		datagram[0] = 0x1B;

		// Find out the IP address of the ntp server
		IPAddress[] addresses = Dns.GetHostEntry("time.windows.com").AddressList;

		// Construct and IP endpoint with this IP address & specifiy that the UDP port should be 123
		IPEndPoint endPoint = new IPEndPoint(addresses[0], 123);

		// Create a new Socket and connect to this endpoint
		using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
		{
			socket.Connect(endPoint);

			// Give the socket a timeout for receiving data
			// If the server doesnt respond in a reasonable time, its likely the server is down
			// Dont wait around forever for a response
			socket.ReceiveTimeout = 3000; // Wait 3 seconds

			// Send the NTP packet to the server
			socket.Send(datagram);

			// Now we listen for a response
			socket.Receive(datagram);

			// No more need of the socket
			socket.Close();
		}

		// Fine, the socket is closed
		// Within the data there are some bytes containing the time
		// Since we have the data we dont need to worry any more about the socket

		// Well we have data!
		// The time information contained in the response is encoded from byte number 40 to 43 (32 bit unsigned integer specifying the number of seconds since 1st January 1900)
		ulong seconds = BitConverter.ToUInt32(datagram, 40);

		// Likewise, bytes 44 to 47 inclusive contain the fractional part of the number of second since 1st Jan 1900
		// This is used to get more presiscion in the time. If you only need seconds precision then ignore this
		ulong partialSeconds = BitConverter.ToUInt32(datagram, 44);

		// The number is encoded the wrong way round (big-endian) in the datagram
		// So we need to reverse it
		seconds = SwapEndianness(seconds);
		partialSeconds = SwapEndianness(partialSeconds);

		// Work out the seconds in the entire part of the timestamp (some precision will be lost but thats okay)
		ulong milliseconds = (seconds * (ulong)1000) + ((partialSeconds * 1000) / (ulong)0x100000000L);

		// Create a new DateTime object from the number of seconds
		// Note: this time is in UTC
		DateTime networkTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

		// Return the networkTime as a local time by calling ToLocalTime()
		return networkTime.ToLocalTime();
	}

	/// <summary>
	/// Takes the low 32 bits of x and reverses their byte order.
	/// </summary>
	private static uint SwapEndianness(ulong x)
	{
		return (uint)(((x & 0x000000ff) << 24) +
					   ((x & 0x0000ff00) << 8) +
					   ((x & 0x00ff0000) >> 8) +
					   ((x & 0xff000000) >> 24));
	}

	/// <summary>
	/// Begin is inclusive and end exclusive.
	/// </summary>
	public static bool IsDateTimeIn(DateTime dateTimeNow, DateTime dateTimeBegin, DateTime dateTimeEnd)
	{
		if (0 <= (dateTimeNow - dateTimeBegin).TotalSeconds)
		{
			if (0 < (dateTimeEnd - dateTimeNow).TotalSeconds)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Compares whole days: begin from midnight, end through 23:59:59 of the end day.
	/// </summary>
	public static bool IsDateIn(DateTime dateTimeNow, DateTime dateTimeBeginS, DateTime dateTimeEndS)
	{
		DateTime dateTimeBegin = new DateTime(dateTimeBeginS.Year, dateTimeBeginS.Month, dateTimeBeginS.Day, 0, 0, 0);
		DateTime dateTimeEnd = new DateTime(dateTimeEndS.Year, dateTimeEndS.Month, dateTimeEndS.Day, 23, 59, 59);

		if (0 > dateTimeNow.Subtract(dateTimeBegin).TotalSeconds)
		{
			return false;
		}

		if (0 > dateTimeEnd.Subtract(dateTimeNow).TotalSeconds)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Uses only the time of day of begin and end on today's date, so ranges crossing midnight
	/// never match.
	/// </summary>
	public static bool IsTimeIn(DateTime dateTimeNow, DateTime dateTimeBeginS, DateTime dateTimeEndS)
	{
		DateTime dateTimeBegin = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, dateTimeBeginS.Hour, dateTimeBeginS.Minute, dateTimeBeginS.Second);
		DateTime dateTimeEnd = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, dateTimeEndS.Hour, dateTimeEndS.Minute, dateTimeEndS.Second);

		if (0 > dateTimeNow.Subtract(dateTimeBegin).TotalSeconds)
		{
			return false;
		}

		if (0 > dateTimeEnd.Subtract(dateTimeNow).TotalSeconds)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns midnight of the next given weekday; when today is that weekday the result is seven
	/// days ahead.
	/// </summary>
	public static DateTime GetLeftDateTime(DayOfWeek dayOfWeek, DateTime dateTimeNow)
	{
		int count = (int)dayOfWeek - (int)dateTimeNow.DayOfWeek;
		if (0 >= count)
		{
			count = 7 + count;
		}
		DateTime test = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, 0, 0, 0);
		test = test.AddDays(count);
		return test;
	}

	private bool m_IsUpdateServerTime = false;
	private float m_fCheckTime = 0f;
	private DateTime m_dtCheckTime;
	private int m_nCheckCount = 0;
	private float m_fDeltaTime;
	private float m_fSmoothDeltaTime;
	private float m_fUnscaledDeltaTime;
}
