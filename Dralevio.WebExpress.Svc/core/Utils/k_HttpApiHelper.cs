using System;
using System.Diagnostics;
using System.Security.Principal;

namespace Dralevio.WebExpress.Core.Utils
{
	/// <summary>
	/// URL reservations (URL ACLs) of the HTTP API, made through netsh.
	/// </summary>
	public static class k_HttpApiHelper
	{
		/// <summary>
		/// Grants the account the right to listen on the URL, or with ab_Remove deletes the URL's
		/// reservation. A failing netsh throws.
		/// </summary>
		public static void ChangeExtensionsAce(string as_Url, SecurityIdentifier ak_Sid, bool ab_Remove)
		{
			string ls_Args = GetNetshArguments(as_Url, ak_Sid, ab_Remove);
			var lk_Info = new ProcessStartInfo("netsh.exe", ls_Args) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
			using (var lk_Process = Process.Start(lk_Info))
			{
				string ls_Output = lk_Process.StandardOutput.ReadToEnd();
				lk_Process.WaitForExit();
				Trace.TraceInformation("netsh {0}: {1}", ls_Args, ls_Output);
				if (lk_Process.ExitCode != 0) { throw new InvalidOperationException(string.Format("netsh {0} failed ({1}): {2}", ls_Args, lk_Process.ExitCode, ls_Output)); }
			}
		}

		public static string GetNetshArguments(string as_Url, SecurityIdentifier ak_Sid, bool ab_Remove)
		{
			return ab_Remove
				? string.Format("http delete urlacl url={0}", as_Url)
				: string.Format("http add urlacl url={0} sddl=D:(A;;GX;;;{1})", as_Url, ak_Sid.Value);
		}
	}
}
