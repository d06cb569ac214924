/*
 * A request crosses from the service's app domain into the web app's domain as a serializable
 * k_RequestData. There k_AspNetHost, a MarshalByRefObject, wraps it in a k_WorkerRequest, hands it
 * to HttpRuntime.ProcessRequest and blocks until the runtime signals the end. It then returns the
 * collected status, headers and body as a k_ResponseData, which is copied back. Init must follow
 * construction: it stores the notifier that reports the domain's unload and preloads the site's
 * bin assemblies. The worker answers the runtime's questions from the request copy and buffers all
 * output in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Dralevio.WebExpress.Core
{
	/// <summary>
	/// A request as the listener got it; copied into the web domain, since HttpListenerContext
	/// cannot cross domains.
	/// </summary>
	[Serializable]
	public class k_RequestData
	{
		/// <summary>
		/// Path is the absolute URL path with the virtual directory included; Query carries no
		/// leading '?', since Serve trims it.
		/// </summary>
		public string Verb, Path, Query, RawUrl, Protocol, RemoteAddress, LocalAddress;
		public int RemotePort, LocalPort;
		/// <summary>
		/// Each entry is a two-element name/value pair; GetUnknownRequestHeader reads index 0 as
		/// the name and 1 as the value.
		/// </summary>
		public string[][] Headers;
		/// <summary>
		/// Serve fills it with an empty array when there is no body, so the Length reads below have
		/// a value to work on.
		/// </summary>
		public byte[] Body;
	}

	[Serializable]
	public class k_ResponseData
	{
		/// <summary>
		/// These defaults stand if the runtime never calls SendStatus.
		/// </summary>
		public int Status = 200;
		public string StatusDescription = "OK";
		/// <summary>
		/// Name/value pairs in the order the runtime sent them; repeated names are kept as separate
		/// entries.
		/// </summary>
		public List<string[]> Headers = new List<string[]>();
		/// <summary>
		/// Left null until WaitForResponse copies the worker's buffer into it.
		/// </summary>
		public byte[] Body;
	}

	/// <summary>
	/// Lives in the web app's domain and runs each request through the ASP.NET runtime.
	/// </summary>
	internal class k_AspNetHost : MarshalByRefObject, IRegisteredObject
	{
		/// <summary>
		/// Set by Init and taken exactly once by OnDomainUnload.
		/// </summary>
		private k_UnloadNotifier mk_Notifier;

		public k_AspNetHost()
		{
			// Registering lets the hosting environment call Stop when it shuts the application
			// down.
			HostingEnvironment.RegisterObject(this);
			// Mono shadow-copies bin/ whatever the site says, and then neither finds the native
			// libraries nor the classes that sit in bin/ beside the site's assemblies: the site's
			// hostingEnvironment shadowCopyBinAssemblies="false" is applied here, before they load.
			var lk_Section = (System.Web.Configuration.HostingEnvironmentSection)System.Web.Configuration.WebConfigurationManager.GetSection("system.web/hostingEnvironment");
			// Looked up by name as a non-public instance property; where it does not exist,
			// GetProperty returns null and the shadow-copy change is skipped.
			var lk_Setup = typeof(AppDomain).GetProperty("SetupInformationNoCopy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// All three must hold: the section exists, the site turns shadow copying off, and the
			// property was found.
			if (lk_Section != null && !lk_Section.ShadowCopyBinAssemblies && lk_Setup != null)
			{
				((AppDomainSetup)lk_Setup.GetValue(AppDomain.CurrentDomain)).ShadowCopyFiles = "false";
			}
		}

		public void Init(k_UnloadNotifier ak_Notifier)
		{
			mk_Notifier = ak_Notifier;
			// Subscribed from inside the web domain, so the handler runs when this domain, not the
			// service's, unloads.
			AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
			// Loads the site's bin/ assemblies before the application starts, as ASP.NET does on
			// Windows, so that classes found by name (ProgIds) are there.
			foreach (string ls_File in Directory.GetFiles(Path.Combine(HttpRuntime.AppDomainAppPath, "bin"), "*.dll"))
			{
				// A native DLL in bin makes GetAssemblyName throw BadImageFormatException, and
				// that file is skipped; any other exception leaves Init.
				try { System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(ls_File)); }
				catch (BadImageFormatException) { }
			}
		}

		private void OnDomainUnload(object sender, EventArgs e)
		{
			// The exchange makes the notification one-shot even if the unload event is raised more
			// than once.
			var lk_Notifier = Interlocked.Exchange(ref mk_Notifier, null);
			// The notifier lives in the service's domain; a failing cross-domain call is swallowed
			// so the unload goes on.
			if (lk_Notifier != null) { try { lk_Notifier.Unloaded(); } catch (Exception) { } }
		}

		/// <summary>
		/// Called through the proxy from a service thread-pool thread, which stays blocked until
		/// the response is complete.
		/// </summary>
		public k_ResponseData ProcessRequest(k_RequestData ak_Request)
		{
			var lk_Worker = new k_WorkerRequest(ak_Request);
			HttpRuntime.ProcessRequest(lk_Worker);
			// The runtime may finish the request on another thread, so the result is taken only
			// after the done event is set.
			return lk_Worker.WaitForResponse();
		}

		/// <summary>
		/// Unregistering tells the hosting environment that this object has stopped.
		/// </summary>
		public void Stop(bool ab_Immediate) { HostingEnvironment.UnregisterObject(this); }

		/// <summary>
		/// A null lease keeps the proxy held by the service's domain from expiring while the
		/// application runs.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }
	}

	/// <summary>
	/// Hands one k_RequestData to ASP.NET and collects its response.
	/// </summary>
	internal class k_WorkerRequest : HttpWorkerRequest
	{
		private readonly k_RequestData mk_Request;
		private readonly k_ResponseData mk_Response = new k_ResponseData();
		/// <summary>
		/// The whole response body collects here; nothing reaches the client before the request
		/// ends.
		/// </summary>
		private readonly MemoryStream mk_Body = new MemoryStream();
		/// <summary>
		/// Set by the final flush or by EndOfRequest, whichever comes first; setting it twice does
		/// no harm.
		/// </summary>
		private readonly ManualResetEvent mk_Done = new ManualResetEvent(false);
		/// <summary>
		/// Read when the worker is built, which happens inside the web domain.
		/// </summary>
		private readonly string ms_AppPath = HttpRuntime.AppDomainAppVirtualPath;
		private readonly string ms_AppPathTranslated = HttpRuntime.AppDomainAppPath;

		public k_WorkerRequest(k_RequestData ak_Request) { mk_Request = ak_Request; }

		public k_ResponseData WaitForResponse()
		{
			mk_Done.WaitOne();
			// ToArray copies every byte written so far into the response.
			mk_Response.Body = mk_Body.ToArray();
			return mk_Response;
		}

		public override string GetUriPath() { return mk_Request.Path; }
		public override string GetQueryString() { return mk_Request.Query; }
		public override string GetRawUrl() { return mk_Request.RawUrl; }
		public override string GetHttpVerbName() { return mk_Request.Verb; }
		public override string GetHttpVersion() { return mk_Request.Protocol; }
		public override string GetRemoteAddress() { return mk_Request.RemoteAddress; }
		public override int GetRemotePort() { return mk_Request.RemotePort; }
		public override string GetLocalAddress() { return mk_Request.LocalAddress; }
		public override int GetLocalPort() { return mk_Request.LocalPort; }
		public override string GetServerName() { return mk_Request.LocalAddress; }
		public override string GetAppPath() { return ms_AppPath; }
		public override string GetAppPathTranslated() { return ms_AppPathTranslated; }
		public override string GetFilePath() { return mk_Request.Path; }
		public override string GetFilePathTranslated() { return MapPath(mk_Request.Path); }
		/// <summary>
		/// Path info is always empty, so the whole path counts as the file path.
		/// </summary>
		public override string GetPathInfo() { return string.Empty; }

		/// <summary>
		/// Maps by itself: HostingEnvironment.MapPath would call back into this request.
		/// </summary>
		public override string MapPath(string as_VirtualPath)
		{
			// For example, with app path "/hotspot", "/hotspot/img/a.png" becomes "img/a.png" and
			// then "img\a.png" on Windows, joined to the app folder. A null path maps to the app
			// folder itself.
			string ls_Relative = as_VirtualPath ?? string.Empty;
			if (ls_Relative.StartsWith(ms_AppPath, StringComparison.OrdinalIgnoreCase)) { ls_Relative = ls_Relative.Substring(ms_AppPath.Length); }
			return Path.Combine(ms_AppPathTranslated, ls_Relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// Known headers are looked up by their standard name in the same pair list as every other
		/// header.
		/// </summary>
		public override string GetKnownRequestHeader(int ai_Index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(ai_Index)); }

		public override string GetUnknownRequestHeader(string as_Name)
		{
			foreach (var lk_Header in mk_Request.Headers)
			{
				// The first match wins, compared without regard to case.
				if (string.Equals(lk_Header[0], as_Name, StringComparison.OrdinalIgnoreCase)) { return lk_Header[1]; }
			}
			return null;
		}

		public override string[][] GetUnknownRequestHeaders() { return mk_Request.Headers; }
		public override byte[] GetPreloadedEntityBody() { return mk_Request.Body; }
		/// <summary>
		/// The whole body is preloaded, which is why ReadEntityBody has nothing more to give and
		/// returns 0.
		/// </summary>
		public override int GetPreloadedEntityBodyLength() { return mk_Request.Body.Length; }
		public override int GetTotalEntityBodyLength() { return mk_Request.Body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int ReadEntityBody(byte[] ak_Buffer, int ai_Size) { return 0; }

		public override void SendStatus(int ai_StatusCode, string as_StatusDescription)
		{
			mk_Response.Status = ai_StatusCode;
			mk_Response.StatusDescription = as_StatusDescription;
		}

		/// <summary>
		/// The known index is turned into its header name, so Serve handles every header the same
		/// way.
		/// </summary>
		public override void SendKnownResponseHeader(int ai_Index, string as_Value) { mk_Response.Headers.Add(new[] { GetKnownResponseHeaderName(ai_Index), as_Value }); }
		public override void SendUnknownResponseHeader(string as_Name, string as_Value) { mk_Response.Headers.Add(new[] { as_Name, as_Value }); }
		public override void SendResponseFromMemory(byte[] ak_Data, int ai_Length) { mk_Body.Write(ak_Data, 0, ai_Length); }

		public override void SendResponseFromFile(string as_FileName, long al_Offset, long al_Length)
		{
			using (var lk_File = File.OpenRead(as_FileName)) { SendResponseFromStream(lk_File, al_Offset, al_Length); }
		}

		public override void SendResponseFromFile(IntPtr ak_Handle, long al_Offset, long al_Length)
		{
			// ownsHandle is false, so disposing the stream leaves the runtime's handle open.
			using (var lk_File = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(ak_Handle, false), FileAccess.Read)) { SendResponseFromStream(lk_File, al_Offset, al_Length); }
		}

		private void SendResponseFromStream(Stream ak_Stream, long al_Offset, long al_Length)
		{
			// A negative length means read to the end: a 100-byte file at offset 10 gives 90
			// bytes.
			if (al_Length < 0) { al_Length = ak_Stream.Length - al_Offset; }
			ak_Stream.Seek(al_Offset, SeekOrigin.Begin);
			// The whole range is held in memory at once before being appended to the body.
			var lk_Buffer = new byte[al_Length];
			int li_Read = ak_Stream.Read(lk_Buffer, 0, lk_Buffer.Length);
			mk_Body.Write(lk_Buffer, 0, li_Read);
		}

		/// <summary>
		/// Non-final flushes leave data in the buffer; only the final one releases WaitForResponse.
		/// </summary>
		public override void FlushResponse(bool ab_FinalFlush) { if (ab_FinalFlush) { mk_Done.Set(); } }
		public override void EndOfRequest() { mk_Done.Set(); }
	}
}
