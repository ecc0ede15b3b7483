// Stand-in for BestHTTP (HTTPResponse): status, headers (lower-case names) and body of a finished HttpClient response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int VersionMajor { get; private set; }
		public int VersionMinor { get; private set; }
		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
		/// <summary>
		/// Always false in this stub, unlike BestHTTP, whose local cache can serve a response and
		/// then reports true here.
		/// </summary>
		public bool IsFromCache { get { return false; } }
		/// <summary>Header names in lower case, each with its values in order.</summary>
		public Dictionary<string, List<string>> Headers { get; private set; }
		public byte[] Data { get; private set; }
		public HTTPRequest Request { get; private set; }

		private string m_DataAsText;
		public string DataAsText
		{
			get
			{
				if(null == Data)
					return string.Empty;
				if(null == m_DataAsText)
				{
					m_DataAsText = Encoding.UTF8.GetString(Data);
					if(0 < m_DataAsText.Length && '\uFEFF' == m_DataAsText[0])
						m_DataAsText = m_DataAsText.Substring(1);
				}
				return m_DataAsText;
			}
		}

		/// <summary>A response made by hand (tests, stand-ins).</summary>
		public HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
		{
			Request = request;
			StatusCode = statusCode;
			Message = message ?? string.Empty;
			Data = data ?? Array.Empty<byte>();
			Headers = headers ?? new Dictionary<string, List<string>>();
			VersionMajor = 1;
			VersionMinor = 1;
		}

		internal HTTPResponse(HTTPRequest request, HttpResponseMessage resp, byte[] data)
		{
			Request = request;
			StatusCode = (int)resp.StatusCode;
			Message = resp.ReasonPhrase ?? string.Empty;
			VersionMajor = resp.Version.Major;
			VersionMinor = Math.Max(0, resp.Version.Minor);
			Data = data ?? Array.Empty<byte>();
			Headers = new Dictionary<string, List<string>>();
			foreach(KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
				AddHeader(h.Key, h.Value);
			foreach(KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
				AddHeader(h.Key, h.Value);
		}

		private void AddHeader(string name, IEnumerable<string> values)
		{
			string key = name.ToLowerInvariant();
			List<string> list;
			if(false == Headers.TryGetValue(key, out list))
				Headers[key] = list = new List<string>();
			list.AddRange(values);
		}

		public List<string> GetHeaderValues(string name)
		{
			List<string> list;
			if(null != name && Headers.TryGetValue(name.ToLowerInvariant(), out list))
				return list;
			return null;
		}

		public string GetFirstHeaderValue(string name)
		{
			List<string> list = GetHeaderValues(name);
			return null != list && 0 < list.Count ? list[0] : null;
		}

		public bool HasHeader(string name)
		{
			return null != GetHeaderValues(name);
		}

		public bool HasHeaderWithValue(string name, string value)
		{
			List<string> list = GetHeaderValues(name);
			return null != list && list.Exists(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
		}
	}
}
