// Stand-in for BestHTTP (host guard): maps each address through the engine stand-in's UnityEngine.HostMap (setting SA_HOSTMAP) and refuses any that does not then point at this machine.
using System;
using System.Net;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// The one setting is SA_HOSTMAP, read by UnityEngine.HostMap: "host[:port]=127.0.0.1:port;..."
	/// (a target without a scheme speaks plain http / ws; an entry for a loopback address, such as
	/// "127.0.0.1:3301", applies too). BestHTTP adds two rules: an entry "*" stands for every host
	/// not listed but loopback ones, and an address that does not end on this machine
	/// (loopback) after mapping is refused (Map returns null): no request leaves this machine.
	/// </summary>
	public static class HTTPHostMap
	{
		public const string ANY_HOST = "*";

		public static bool IsLoopback(string host)
		{
			if(string.IsNullOrEmpty(host))
				return false;
			if(string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
				return true;
			IPAddress ip;
			if(IPAddress.TryParse(host.Trim('[', ']'), out ip))
				return IPAddress.IsLoopback(ip);
			return false;
		}

		/// <summary>The address on this machine for the given one, or null when it may not be reached.</summary>
		public static Uri Map(Uri uri)
		{
			if(null == uri || false == uri.IsAbsoluteUri)
				return null;
			if(uri.IsFile)
				return uri;

			// a loopback address with no entry of its own maps to itself here
			Uri mapped;
			if(Uri.TryCreate(HostMap.Map(uri), UriKind.Absolute, out mapped) && IsLoopback(mapped.Host))
				return mapped;

			string any;
			lock(HostMap.map)
			{
				if(false == HostMap.map.TryGetValue(ANY_HOST, out any))
					return null;
			}
			if(Uri.TryCreate(ApplyTarget(uri, any), UriKind.Absolute, out mapped) && IsLoopback(mapped.Host))
				return mapped;
			return null;
		}

		public static string Map(string url)
		{
			Uri uri;
			if(false == Uri.TryCreate(url, UriKind.Absolute, out uri))
				return null;
			Uri mapped = Map(uri);
			return null == mapped ? null : mapped.ToString();
		}

		// the same rule as UnityEngine.HostMap for one target
		private static string ApplyTarget(Uri uri, string target)
		{
			string scheme = uri.Scheme;
			string authority = target;
			int sep = target.IndexOf("://", StringComparison.Ordinal);
			if(0 < sep)
			{
				scheme = target.Substring(0, sep);
				authority = target.Substring(sep + 3).TrimEnd('/');
			}
			else if("https" == scheme)
				scheme = "http";
			else if("wss" == scheme)
				scheme = "ws";
			if(authority.IndexOf(':') < 0)
				authority += ":" + uri.Port;
			return scheme + "://" + authority + uri.PathAndQuery + uri.Fragment;
		}
	}
}
