/*
 * Hosts one k_WebApplication as a Windows service and installs that service. k_WebExpressService
 * builds the application from k_WebExpressSection.Default and starts it again when it unloads
 * itself. When the restartOnConfigChanged setting is "true", it also watches the process
 * configuration file; on a change it stops, moves listener access to a new application URL and
 * starts again, all under one lock. k_ProjectInstaller turns command-line arguments into installer
 * parameters, picks the service account, publishes the core assembly to the GAC, and saves the
 * account SID in the exe configuration as "cipher", protected for the local machine. The service
 * reads that setting to move access rights, and uninstall reads it to remove them.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;

using Dralevio.WebExpress.Core;
using Dralevio.WebExpress.Core.Configuration;
using Dralevio.WebExpress.Core.Utils;

namespace Dralevio.WebExpress.Svc
{
	internal class k_WebExpressService : ServiceBase
	{
		private k_WebApplication mk_WebApplication;
		/// <summary>
		/// SID decrypted from "cipher" at the last configuration change. It is null until then, and
		/// again after a failure; in both cases EnsureListenerAccess uses the freshly decrypted SID
		/// as the previous one.
		/// </summary>
		private SecurityIdentifier mk_UserSid;
		private FileSystemWatcher mk_ConfigWatcher;
		/// <summary>
		/// Guards mk_WebApplication and mk_ConfigWatcher across the service thread, watcher
		/// callbacks and Unloaded events. A C# lock is re-entrant, so ConfigFile_Changed can call
		/// OnStop while holding it.
		/// </summary>
		private readonly object mk_Lock = new object();

		public k_WebExpressService()
		{
			ServiceName = k_ProjectInstaller.ServiceName;
			// AutoLog makes ServiceBase write start, stop and failure entries to the Application
			// event log.
			AutoLog = true;
		}

		/// <summary>
		/// Acts only when the application URL differs from as_PreviosExtention. The old URL goes to
		/// ChangeExtensionsAce with the previous SID and true, and the new URL with the stored SID
		/// and false, the same flags that uninstall and install use. A missing "cipher" setting
		/// leaves everything as is, and any failure is traced and clears mk_UserSid without
		/// stopping the restart.
		/// </summary>
		private void EnsureListenerAccess(string as_PreviosExtention, SecurityIdentifier ak_PreviousUserSid)
		{
			var lk_WebHost = k_WebExpressSection.Default.WebHost;
			var ls_VirtualExtention = lk_WebHost.GetAppUrl(lk_WebHost.WebApp);
			if (as_PreviosExtention == ls_VirtualExtention) { return; }
			try
			{
				var ls_Cipher = ConfigurationManager.AppSettings["cipher"];
				if (ls_Cipher == null) { return; }
				var lk_SidBytes = System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(ls_Cipher), null, System.Security.Cryptography.DataProtectionScope.LocalMachine);
				mk_UserSid = new SecurityIdentifier(lk_SidBytes, 0);
				// On the first change mk_UserSid is still null, so the old URL is handled with the
				// SID just decrypted.
				if (ak_PreviousUserSid == null) { ak_PreviousUserSid = mk_UserSid; }
				if (as_PreviosExtention != null) { k_HttpApiHelper.ChangeExtensionsAce(as_PreviosExtention, ak_PreviousUserSid, true); }
				k_HttpApiHelper.ChangeExtensionsAce(ls_VirtualExtention, mk_UserSid, false);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.ToString());
				mk_UserSid = null;
			}
		}

		/// <summary>
		/// Keeps the application running after it unloads itself, unless a stop or a restart has
		/// replaced it in between.
		/// </summary>
		private void OnWebUnloaded(object sender, EventArgs e) { lock (mk_Lock) { if (mk_WebApplication == sender) { mk_WebApplication.Start(); } } }

		/// <summary>
		/// Start does not take mk_Lock itself; when called from ConfigFile_Changed it runs inside
		/// that lock.
		/// </summary>
		public void Start()
		{
			// Stopping first lets Start be called on a running service to replace it; with nothing
			// running, OnStop returns at once.
			OnStop();

			var lk_WebHost = k_WebExpressSection.Default.WebHost;
			var lk_WebApp = lk_WebHost.WebApp;

			var lk_Listener = new k_WebHost(lk_WebHost.Address, lk_WebHost.Port);
			mk_WebApplication = new k_WebApplication(lk_Listener, lk_WebApp.VirtDir, lk_WebApp.PhysicalDir, lk_WebApp.DefUrl);
			mk_WebApplication.Unloaded += OnWebUnloaded;
			mk_WebApplication.Start();

		 	// Only the exact string "true" turns the watcher on; a missing setting or "True" does
		 	// not.
		 	if (ConfigurationManager.AppSettings["restartOnConfigChanged"] == "true")
		 	{
		 		string ls_ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
		 		string ls_ConfigName = Path.GetFileName(ls_ConfigurationFile);
		 		string ls_ConfigDir = Path.GetDirectoryName(ls_ConfigurationFile);

		 		// Watches only the process configuration file, by name, in its own directory. One
		 		// save can raise several Changed events, and each one goes through a full restart.
		 		mk_ConfigWatcher = new FileSystemWatcher(ls_ConfigDir, ls_ConfigName) { NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite };
		 		mk_ConfigWatcher.Changed += ConfigFile_Changed;
		 		mk_ConfigWatcher.EnableRaisingEvents = true;
		 	}
		}

		public override string ToString() { return ServiceName; }

		protected override void OnStart(string[] ak_Arguments) { Start(); base.OnStart(ak_Arguments); }

		protected override void OnStop()
		{
			lock (mk_Lock)
			{
				// A second stop, or a stop before any Start, does nothing.
				if (mk_WebApplication == null)  { return; }
				if (mk_ConfigWatcher != null)
				{
					mk_ConfigWatcher.EnableRaisingEvents = false;
					mk_ConfigWatcher.Changed -= ConfigFile_Changed;
					mk_ConfigWatcher.Dispose(); mk_ConfigWatcher = null;
				}

				// Unhooked before Stop so that any Unloaded raised during the stop does not reach
				// OnWebUnloaded.
				mk_WebApplication.Unloaded -= OnWebUnloaded;
				mk_WebApplication.Stop(); mk_WebApplication = null;

				// Called after the old application is gone and before the next Start reads
				// k_WebExpressSection.Default.
				k_WebExpressSection.RefreshDefault();

				base.OnStop();
			}
		}

		/// <summary>
		/// Runs on a pool thread; the lock keeps a stop or another change from running in between,
		/// and a change that comes after a stop restarts nothing.
		/// </summary>
		private void ConfigFile_Changed(object sender, FileSystemEventArgs e)
		{
			lock (mk_Lock)
			{
				if (mk_WebApplication == null) { return; }
				// Read before OnStop, which sets mk_WebApplication to null.
				string ls_PreviosExtension = mk_WebApplication.WebHost.GetAppUrl(mk_WebApplication);
				OnStop();
				EnsureListenerAccess(ls_PreviosExtension, mk_UserSid);
				// OnStart runs Start; its own OnStop call finds nothing running, so it builds a
				// fresh application and watcher, the current watcher having been disposed by the
				// OnStop above.
				OnStart(new string[0]);
			}
		}
	}

	[System.ComponentModel.RunInstaller(true)]
	public class k_ProjectInstaller : System.Configuration.Install.Installer, IDisposable
	{
		/// <summary>
		/// NTAccount.Translate throws IdentityNotMappedException when the name cannot be resolved,
		/// which fails the install or uninstall that called it.
		/// </summary>
		public static SecurityIdentifier GetUserSid(string as_UserName)
		{
			return (SecurityIdentifier)new NTAccount(as_UserName).Translate(typeof(SecurityIdentifier));
		}

		public const string ServiceName = "WebExpressSvc";
		public const string ServiceDisplayName = "WebExpress Service";
		public const string ServiceDescription = "Lightweight managed web server with ASP.NET support";

		public k_ProjectInstaller(params string[] ak_Arguments)
		{
			var lk_Context = new System.Configuration.Install.InstallContext();
			lk_Context.Parameters.Add("assemblypath", System.Reflection.Assembly.GetExecutingAssembly().Location);
			string ls_UserName = null, ls_UserPass = null, ls_DependOn = null, ls_PublishCore = "true";

			// Index 0 is the /install or /uninstall verb. Each later argument loses leading and
			// trailing dashes and slashes, then splits on '=': "-User=host\svc" gives key "user"
			// and value "host\svc". Only the text up to a second '=' is kept, and a bare "-x" gets
			// an empty value.
			for (int i = 1; i < ak_Arguments.Length; i++)
			{
				var ls_Arg = ak_Arguments[i].Trim('-', '/');
				var ls_Args = ls_Arg.Split('=');
				var ls_Key = ls_Args[0].ToLower();
				var ls_Val = ls_Args.Length > 1 ? ls_Args[1] : string.Empty;

				switch (ls_Key)
				{
					case "u": case "user": case "username": ls_UserName = ls_Val; break;
					case "p": case "pwd": case "pass": case "password": ls_UserPass = ls_Val; break;
					case "depends": case "dependencies": ls_DependOn = ls_Val; break;
					case "publishcorelib": case "publishlibgac": ls_PublishCore = ls_Val; break;
					// Unrecognised keys pass through lowercased; repeating one makes
					// Parameters.Add throw for the duplicate key.
					default: lk_Context.Parameters.Add(ls_Key, ls_Val); break;
				}
			}

			if (ls_UserName != null)
			{
				lk_Context.Parameters.Add("username", ls_UserName);
				lk_Context.Parameters.Add("password", ls_UserPass);
			}

			if (ls_DependOn != null) { lk_Context.Parameters.Add("dependencies", ls_DependOn); }
			// Only the exact value "false" is recorded; any other value leaves publishing on.
			if (ls_PublishCore == "false") { lk_Context.Parameters.Add("publishCoreLib", "false"); }

			Context = lk_Context;

			var lk_PSI = new System.ServiceProcess.ServiceProcessInstaller();
			// NetworkService is only the default here; OnBeforeInstall replaces it based on the
			// username parameter.
			lk_PSI.Account = ServiceAccount.NetworkService;
			Installers.Add(lk_PSI);

			var lk_SI = new System.ServiceProcess.ServiceInstaller();
			lk_SI.ServiceName = ServiceName;
			lk_SI.DisplayName = ServiceDisplayName;
			lk_SI.Description = ServiceDescription;
			lk_SI.StartType = ServiceStartMode.Automatic;
			Installers.Add(lk_SI);
		}

		/// <summary>
		/// Both casts rely on the order in which the constructor added the two installers.
		/// </summary>
		private System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller { get { return (System.ServiceProcess.ServiceProcessInstaller)Installers[0]; } }
		private System.ServiceProcess.ServiceInstaller ServiceInstaller { get { return (System.ServiceProcess.ServiceInstaller)Installers[1]; } }

		protected override void OnBeforeInstall(System.Collections.IDictionary ak_SavedState)
		{
			string ls_DependOn = Context.Parameters["dependencies"];
			if (!string.IsNullOrEmpty(ls_DependOn))
			{
				// A comma list such as "A,B" becomes two dependency names, taken exactly as
				// written, spaces included.
				ServiceInstaller.ServicesDependedOn = ls_DependOn.Split(',');
			}

			string ls_UserName = Context.Parameters["username"];
			SecurityIdentifier lk_UserSid = ls_UserName != null
				? GetUserSid(ls_UserName)
				: new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null)
			;

			// A SID matching one of the three built-in service accounts maps to that
			// ServiceAccount, and the password parameter is ignored. Any other account runs as
			// User with the given name and password.
			if (lk_UserSid.IsWellKnown(WellKnownSidType.LocalSystemSid))
			{
				ServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
			}
			else if (lk_UserSid.IsWellKnown(WellKnownSidType.LocalServiceSid))
			{
				ServiceProcessInstaller.Account = ServiceAccount.LocalService;
			}
			else if (lk_UserSid.IsWellKnown(WellKnownSidType.NetworkServiceSid))
			{
				ServiceProcessInstaller.Account = ServiceAccount.NetworkService;
			}
			else
			{
				ServiceProcessInstaller.Account = ServiceAccount.User;
				ServiceProcessInstaller.Username = ls_UserName;
				ServiceProcessInstaller.Password = Context.Parameters["password"];
			}

			bool lb_PublishCoreLib = Context.Parameters["publishCoreLib"] != "false";
			if (lb_PublishCoreLib)
			{
				var lk_Publisher = new System.EnterpriseServices.Internal.Publish();
				lk_Publisher.GacInstall(typeof(k_WebHost).Assembly.Location);
			}

			var lk_Config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			// Settings left by an earlier install are replaced; Add would join the values with a comma.
			lk_Config.AppSettings.Settings.Remove("publishCoreLib");
			lk_Config.AppSettings.Settings.Remove("cipher");
			if (!lb_PublishCoreLib)
			{
				lk_Config.AppSettings.Settings.Add("publishCoreLib", "false");
			}

			// EnsureListenerAccess and OnAfterUninstall decrypt this value to find the account
			// when no username is given. LocalMachine scope lets any account on this machine
			// unprotect it.
			var lk_SidBytes = new byte[lk_UserSid.BinaryLength];
			lk_UserSid.GetBinaryForm(lk_SidBytes, 0);
			var lk_Encrypted = System.Security.Cryptography.ProtectedData.Protect(lk_SidBytes, null, System.Security.Cryptography.DataProtectionScope.LocalMachine);
			lk_Config.AppSettings.Settings.Add("cipher", Convert.ToBase64String(lk_Encrypted));
			lk_Config.Save();

			var lk_WebHost = k_WebExpressSection.Default.WebHost;
			var ls_VirtualExt = lk_WebHost.GetAppUrl(lk_WebHost.WebApp);
			// Access for the configured application URL is set with the false flag before the base
			// install registers the service.
			k_HttpApiHelper.ChangeExtensionsAce(ls_VirtualExt, lk_UserSid, false);

			base.OnBeforeInstall(ak_SavedState);

			var lk_TraceListener = Trace.Listeners["EventLogTraceListener"] as System.Diagnostics.EventLogTraceListener;
			if (lk_TraceListener != null) { lk_TraceListener.EventLog.Source = ServiceInstaller.ServiceName; }
		}

		protected override void OnAfterInstall(System.Collections.IDictionary ak_SavedState)
		{
			base.OnAfterInstall(ak_SavedState);

			// Runs after base.OnAfterInstall, so the service is already registered when it is
			// started; a start failure throws out of Install.
			using (var lk_ServiceController = new System.ServiceProcess.ServiceController(ServiceInstaller.ServiceName))
			{
				lk_ServiceController.Start();
			}
		}

		protected override void OnBeforeUninstall(System.Collections.IDictionary ak_SavedState)
		{
			using (var lk_ServiceController = new System.ServiceProcess.ServiceController(ServiceInstaller.ServiceName))
			{
				if (lk_ServiceController.Status != ServiceControllerStatus.Stopped)
				{
					lk_ServiceController.Stop();
					lk_ServiceController.Refresh();
					if (
						lk_ServiceController.Status == ServiceControllerStatus.Running ||
						lk_ServiceController.Status == ServiceControllerStatus.StopPending
					)
					{
						// Waits at most 3 seconds, and only when the service has not already
						// stopped. WaitForStatus throws a timeout exception if the service is
						// still running after that, which ends the uninstall.
						lk_ServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(3));
					}
				}
			}

			base.OnBeforeUninstall(ak_SavedState);
		}

		protected override void OnAfterUninstall(System.Collections.IDictionary ak_SavedState)
		{
			base.OnAfterUninstall(ak_SavedState);

			SecurityIdentifier lk_UserSid;
			// The SID comes from, in order: the username argument, the "cipher" setting written at
			// install, or NetworkService, which matches the default install account.
			string ls_UserName = Context.Parameters["username"];
			if (ls_UserName != null)
			{
				lk_UserSid = GetUserSid(ls_UserName);
			}
			else
			{
				byte[] lk_SidBytes;
				string ls_Cipher = ConfigurationManager.AppSettings["cipher"];
				if (!string.IsNullOrEmpty(ls_Cipher))
				{
					lk_SidBytes = System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(ls_Cipher), null, System.Security.Cryptography.DataProtectionScope.LocalMachine);
					lk_UserSid = new SecurityIdentifier(lk_SidBytes, 0);
				}
				else
				{
					lk_UserSid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
				}
			}

			var lk_WebHost = k_WebExpressSection.Default.WebHost;
			var ls_VirtualExtension = lk_WebHost.GetAppUrl(lk_WebHost.WebApp);
			k_HttpApiHelper.ChangeExtensionsAce(ls_VirtualExtension, lk_UserSid, true);
			// Mirrors the install step: the GAC entry is removed unless install recorded
			// publishCoreLib=false.
			if (ConfigurationManager.AppSettings["publishCoreLib"] != "false")
			{
				var lk_Publisher = new System.EnterpriseServices.Internal.Publish();
				lk_Publisher.GacRemove(typeof(k_WebHost).Assembly.Location);
			}
		}
	}
}
