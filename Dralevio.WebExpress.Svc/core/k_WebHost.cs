using System;
using System.Net;

namespace Dralevio.WebExpress.Core
{
	/// <summary>
	/// The HTTP listener for one address and port; each k_WebApplication on it listens under its
	/// own URL prefix.
	/// </summary>
	public class k_WebHost
	{
		private readonly HttpListener mk_Listener = new HttpListener();
		private readonly string ms_Address;
		private readonly int mi_Port;

		public k_WebHost(string as_Address, int ai_Port)
		{
			ms_Address = as_Address;
			mi_Port = ai_Port;
		}

		public string Address { get { return ms_Address; } }
		public int Port { get { return mi_Port; } }
		internal HttpListener Listener { get { return mk_Listener; } }

		/// <summary>
		/// The app's URL prefix, e.g. "http://127.0.0.1:8090/hotspot/"; the URL reservation is made
		/// for it.
		/// </summary>
		public string GetAppUrl(k_WebApplication ak_WebApp) { return FormatAppUrl(Address, Port, ak_WebApp.VirtDir); }

		internal static string FormatAppUrl(string as_Address, int ai_Port, string as_VirtDir)
		{
			return string.Format("http://{0}:{1}{2}/", as_Address, ai_Port, NormalizeVirtDir(as_VirtDir).TrimEnd('/'));
		}

		/// <summary>
		/// "hotspot/", "/hotspot" and "hotspot" all give "/hotspot"; an empty one gives "/".
		/// </summary>
		internal static string NormalizeVirtDir(string as_VirtDir)
		{
			return "/" + (as_VirtDir ?? string.Empty).Trim('/');
		}
	}
}
