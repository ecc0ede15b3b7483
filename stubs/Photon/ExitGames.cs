// Stand-in for ExitGames.Client.Photon (Photon's client library): Hashtable, OperationResponse, EventData and the peer's settings.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's Hashtable: a Dictionary whose indexer gives null for a missing key and whose enumerator yields DictionaryEntry.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int capacity) : base(capacity) { }
		public Hashtable(IDictionary<object, object> other) : base(other) { }

		public new object this[object key]
		{
			get { object value; return (null != key && TryGetValue(key, out value)) ? value : null; }
			set { base[key] = value; }
		}

		public new IEnumerator<DictionaryEntry> GetEnumerator()
		{
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
				yield return new DictionaryEntry(pair.Key, pair.Value);
		}

		public object Clone()
		{
			return new Hashtable(this);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
			{
				if (1 < sb.Length)
					sb.Append(", ");
				sb.Append('(').Append(pair.Key).Append(")=(").Append(pair.Value).Append(')');
			}
			return sb.Append('}').ToString();
		}
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte parameterCode]
		{
			get { object value; return Parameters.TryGetValue(parameterCode, out value) ? value : null; }
			set { Parameters[parameterCode] = value; }
		}

		public override string ToString()
		{
			return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
		}
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key]
		{
			get { object value; return Parameters.TryGetValue(key, out value) ? value : null; }
			set { Parameters[key] = value; }
		}
	}

	public enum PeerStateValue : byte
	{
		Disconnected = 0,
		Connecting = 1,
		InitializingApplication = 10,
		Connected = 3,
		Disconnecting = 4,
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1,
		WebSocket = 4,
		WebSocketSecure = 5,
	}

	/// <summary>The client peer: keeps its settings; the round trip time is the stand-in's ping setting.</summary>
	public class PhotonPeer
	{
		public int DisconnectTimeout { get; set; } = 10000;
		public bool IsSimulationEnabled { get; set; }
		public bool CrcEnabled { get; set; }
		public int SentCountAllowance { get; set; } = 7;
		/// <summary>
		/// Round trip time, its variance and PeerState are fixed at 0 and Disconnected in this
		/// stub; Photon's peer measures the times from acknowledgements and reports its real
		/// connection state.
		/// </summary>
		public virtual int RoundTripTime { get { return 0; } }
		public virtual int RoundTripTimeVariance { get { return 0; } }
		public virtual PeerStateValue PeerState { get { return PeerStateValue.Disconnected; } }
	}
}
