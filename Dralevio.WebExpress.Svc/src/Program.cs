/*
 * Entry point that picks a run mode from the first command-line argument. It can install or
 * uninstall the Windows service through k_ProjectInstaller, or run k_WebExpressService in the
 * console. With no argument, or any other one, it hands the service to the service control
 * manager. Each run mode first hooks Trace to its own listener, and unhandled exceptions from any
 * thread end in Trace.Fail.
 */
using System;

using System.Collections;
using System.Diagnostics;
using System.ServiceProcess;

namespace Dralevio.WebExpress.Svc
{
	static class k_Program
	{
		static int Main(string[] ak_Arguments)
		{
			AppDomain.CurrentDomain.UnhandledException += AppDomain_OnUnhandledException;
			if (ak_Arguments.Length > 0)
			{
				// Matching ignores case and accepts a slash or dash prefix, so "/Install" and
				// "-INSTALL" both install; an unmatched argument falls through to ServiceMain.
				switch (ak_Arguments[0].ToLower())
				{
					case "/install": case "-install": return InstallService(ak_Arguments);
					case "/uninstall": case "-uninstall": return UninstallService(ak_Arguments);
					case "/console": case "-console": return ConsoleMain();
				}
			}
			return ServiceMain();
		}

		static void AppDomain_OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var lk_Exception = (Exception)e.ExceptionObject;
			Trace.Fail(lk_Exception.Message, lk_Exception.ToString());
		}

		static int ConsoleMain()
		{
			var lk_TraceListener = Trace.Listeners["ConsoleTraceListener"] as ConsoleTraceListener;
			if (lk_TraceListener == null) { Trace.Listeners.Add(lk_TraceListener = new ConsoleTraceListener()); }

			new k_WebExpressService().Start();
			return 0;
		}

		static int ServiceMain()
		{
			var lk_Service = new k_WebExpressService();
			// A listener named "EventLogTraceListener" from the configuration is reused; otherwise
			// one is added. Either way its event source ends up as the service name
			// ("WebExpressSvc"), not the "WebExpress" passed below.
			var lk_TraceListener = Trace.Listeners["EventLogTraceListener"] as System.Diagnostics.EventLogTraceListener;
			if (lk_TraceListener == null) { Trace.Listeners.Add(lk_TraceListener = new System.Diagnostics.EventLogTraceListener("WebExpress")); }
			lk_TraceListener.EventLog.Source = lk_Service.ServiceName;
			ServiceBase.Run(lk_Service);
			return 0;
		}

		static int InstallService(string[] ak_Arguments)
		{
			// Any failure is traced and becomes exit code -1, success returns 0; UninstallService
			// follows the same pattern.
			try { (new k_ProjectInstaller(ak_Arguments)).Install(new Hashtable()); return 0; }
			catch (Exception ex) { Trace.TraceError("Install error:\n{0}\nSource:\n{1}\nDetails:\n{2}", ex.Message, ex.Source, ex.StackTrace); return -1; }
		}

		static int UninstallService(string[] ak_Arguments)
		{
			try { (new k_ProjectInstaller(ak_Arguments)).Uninstall(null); return 0; }
			catch (Exception ex) { Trace.TraceError("Uninstall error:\n{0}\nSource:\n{1}\nDetails:\n{2}", ex.Message, ex.Source, ex.StackTrace); return -1; }
		}
	}
}
