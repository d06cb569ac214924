using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Hosting;

namespace Dralevio.WebExpress.Core
{
	/// <summary>
	/// One ASP.NET application: the site of a physical folder served under a virtual directory of
	/// a k_WebHost, in an app domain of its own.
	/// </summary>
	public class k_WebApplication
	{
		private readonly k_WebHost mk_WebHost;
		private readonly string ms_VirtDir;
		private readonly string ms_PhysicalDir;
		private readonly string ms_DefUrl;
		private readonly string ms_AppId;
		private k_AspNetHost mk_AspNetHost;
		private bool mb_Listening;
		private static int mi_ListeningApps;

		public k_WebApplication(k_WebHost ak_WebHost, string as_VirtDir, string as_PhysicalDir, string as_DefUrl)
		{
			mk_WebHost = ak_WebHost;
			ms_VirtDir = k_WebHost.NormalizeVirtDir(as_VirtDir);
			ms_PhysicalDir = Path.GetFullPath(as_PhysicalDir);
			ms_DefUrl = as_DefUrl;
			ms_AppId = string.Format("WebExpress{0}_{1}", ak_WebHost.Port, ms_VirtDir.Trim('/'));
		}

		public k_WebHost WebHost { get { return mk_WebHost; } }
		public string VirtDir { get { return ms_VirtDir; } }
		public string PhysicalDir { get { return ms_PhysicalDir; } }
		public string DefUrl { get { return ms_DefUrl; } }

		/// <summary>
		/// The id under which the ApplicationManager keeps the app's domain.
		/// </summary>
		public string AppId { get { return ms_AppId; } }

		/// <summary>
		/// Raised when the app's domain has unloaded, e.g. after its web.config changed.
		/// </summary>
		public event EventHandler Unloaded;

		/// <summary>
		/// Creates the app's domain and starts listening; called again after Unloaded, it only
		/// creates a new domain.
		/// </summary>
		public void Start()
		{
			var lk_Host = (k_AspNetHost)ApplicationManager.GetApplicationManager().CreateObject(ms_AppId, typeof(k_AspNetHost), VirtDir, PhysicalDir, false);
			lk_Host.Init(new k_UnloadNotifier(this));
			mk_AspNetHost = lk_Host;
			Trace.TraceInformation("WebExpress: {0} serves {1}", WebHost.GetAppUrl(this), PhysicalDir);

			if (mb_Listening) { return; }
			var lk_Listener = WebHost.Listener;
			lk_Listener.Prefixes.Add(WebHost.GetAppUrl(this));
			if (!lk_Listener.IsListening) { lk_Listener.Start(); }
			mb_Listening = true;
			System.Threading.Interlocked.Increment(ref mi_ListeningApps);
			// A foreground thread: it keeps the program alive while the app listens.
			new System.Threading.Thread(Listen) { Name = "WebExpress " + VirtDir }.Start();
		}

		public void Stop()
		{
			if (mb_Listening)
			{
				mb_Listening = false;
				System.Threading.Interlocked.Decrement(ref mi_ListeningApps);
				WebHost.Listener.Prefixes.Remove(WebHost.GetAppUrl(this));
				if (WebHost.Listener.Prefixes.Count == 0) { WebHost.Listener.Stop(); }
			}
			mk_AspNetHost = null;
			ApplicationManager.GetApplicationManager().ShutdownApplication(ms_AppId);
		}

		internal void OnUnloaded()
		{
			Trace.TraceInformation("WebExpress: {0} unloaded", WebHost.GetAppUrl(this));
			mk_AspNetHost = null;
			var lk_Handler = Unloaded;
			if (lk_Handler != null) { lk_Handler(this, EventArgs.Empty); }
		}

		private void Listen()
		{
			while (mb_Listening)
			{
				HttpListenerContext lk_Context;
				try { lk_Context = WebHost.Listener.GetContext(); }
				catch (Exception) { continue; }
				System.Threading.ThreadPool.QueueUserWorkItem(OnContext, lk_Context);
			}
			// A restart (after the service's .config changed) listens again from another thread:
			// waiting for it keeps the program from ending in between.
			for (int i = 0; i < 50 && System.Threading.Volatile.Read(ref mi_ListeningApps) == 0; i++) { System.Threading.Thread.Sleep(100); }
		}

		private void OnContext(object ak_State)
		{
			var lk_Context = (HttpListenerContext)ak_State;
			try { Serve(lk_Context); }
			catch (Exception ex) { Trace.TraceError("WebExpress: {0}", ex); try { lk_Context.Response.StatusCode = 500; } catch (Exception) { } }
			finally { try { lk_Context.Response.Close(); } catch (Exception) { } }
		}

		private void Serve(HttpListenerContext ak_Context)
		{
			var lk_Request = ak_Context.Request;
			var lk_Response = ak_Context.Response;
			string ls_Path = lk_Request.Url.AbsolutePath;

			// The virtual directory itself goes to the default URL.
			if (ls_Path.TrimEnd('/').Equals(VirtDir.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
			{
				lk_Response.Redirect(VirtDir.TrimEnd('/') + "/" + DefUrl);
				return;
			}

			var lk_Data = new k_RequestData
			{
				Verb = lk_Request.HttpMethod,
				Path = ls_Path,
				Query = lk_Request.Url.Query.TrimStart('?'),
				RawUrl = lk_Request.RawUrl,
				Protocol = "HTTP/" + lk_Request.ProtocolVersion,
				RemoteAddress = lk_Request.RemoteEndPoint.Address.ToString(),
				RemotePort = lk_Request.RemoteEndPoint.Port,
				LocalAddress = lk_Request.LocalEndPoint.Address.ToString(),
				LocalPort = lk_Request.LocalEndPoint.Port,
				Headers = new string[lk_Request.Headers.Count][],
			};
			for (int i = 0; i < lk_Request.Headers.Count; i++) { lk_Data.Headers[i] = new[] { lk_Request.Headers.GetKey(i), lk_Request.Headers.Get(i) }; }
			using (var lk_Body = new MemoryStream())
			{
				if (lk_Request.HasEntityBody) { lk_Request.InputStream.CopyTo(lk_Body); }
				lk_Data.Body = lk_Body.ToArray();
			}

			var lk_Host = mk_AspNetHost;
			if (lk_Host == null) { lk_Response.StatusCode = 503; return; }
			k_ResponseData lk_Result = lk_Host.ProcessRequest(lk_Data);

			lk_Response.StatusCode = lk_Result.Status;
			lk_Response.StatusDescription = lk_Result.StatusDescription;
			foreach (var lk_Header in lk_Result.Headers)
			{
				switch (lk_Header[0].ToLowerInvariant())
				{
					case "content-length": break;
					case "content-type": lk_Response.ContentType = lk_Header[1]; break;
					case "location": lk_Response.RedirectLocation = lk_Header[1]; break;
					default: lk_Response.Headers.Add(lk_Header[0], lk_Header[1]); break;
				}
			}
			lk_Response.ContentLength64 = lk_Result.Body.Length;
			lk_Response.OutputStream.Write(lk_Result.Body, 0, lk_Result.Body.Length);
		}
	}

	/// <summary>
	/// Lives in the service's domain; the web domain calls it when it unloads.
	/// </summary>
	internal class k_UnloadNotifier : MarshalByRefObject
	{
		private readonly k_WebApplication mk_WebApp;
		public k_UnloadNotifier(k_WebApplication ak_WebApp) { mk_WebApp = ak_WebApp; }
		public void Unloaded() { System.Threading.ThreadPool.QueueUserWorkItem(delegate { mk_WebApp.OnUnloaded(); }); }
		public override object InitializeLifetimeService() { return null; }
	}
}
