// Stand-in for the kiosk client COM component (ProgId "LanveTo.WelbeViaClientCom"), an outside
// billing and sign-in service: a managed class with the same ProgId that Interaction.CreateObject
// finds under Mono. It answers unpaid: it knows no paid code, so LoginCode refuses every code,
// unless a test's own call to RegisterPaidCode made one known. A logged-in code's credit runs down
// at BasicPrice per hour. Its texts are a plain table of the ids the portal loads.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LanveTo;

namespace WelbeViaClient
{
	[ProgId("LanveTo.WelbeViaClientCom"), ClassInterface(ClassInterfaceType.None)]
	public class WelbeViaClientCom : IWelbeViaClientCom, IWelbeViaClientLocaleManager
	{
		public const int ErrorNotConnected = 30100, ErrorUnknownCode = 30101, ErrorNoKioskClient = 30125, ErrorNoCredit = 30126;
		public const double Price = 2.0;

		private class Session { public string Code; public DateTime Since; }

		private static readonly object mk_Lock = new object();
		private static readonly Dictionary<string, double> mk_Credits = new Dictionary<string, double>();
		private static readonly Dictionary<string, Session> mk_Sessions = new Dictionary<string, Session>();

		/// <summary>
		/// Whether the component reaches its server; a test may turn it off.
		/// </summary>
		public static bool Connected = true;

		/// <summary>
		/// Makes a paid code known with its credit. Only tests call this.
		/// </summary>
		public static void RegisterPaidCode(string as_Code, double ad_Credit)
		{
			lock (mk_Lock) { mk_Credits[as_Code] = ad_Credit; }
		}

		public void Init() { }
		public bool IsConnected() { return Connected; }
		public double BasicPrice() { return Price; }
		public int SCGetServerIntervall() { throw new NotSupportedException(); }

		/// <summary>
		/// A known code opens a session for the address; an empty code logs in the address's own
		/// session again while it has credit.
		/// </summary>
		public int LoginCode(string abs_Code, string abs_Ip)
		{
			lock (mk_Lock)
			{
				Session lk_Session;
				if (string.IsNullOrEmpty(abs_Code))
				{
					if (!mk_Sessions.TryGetValue(abs_Ip, out lk_Session)) { return ErrorNoKioskClient; }
					return CurrentCredit(abs_Ip) > 0 ? 0 : ErrorNoCredit;
				}
				if (!mk_Credits.ContainsKey(abs_Code)) { return ErrorUnknownCode; }
				EndSession(abs_Ip);
				if (mk_Credits[abs_Code] <= 0) { return ErrorNoCredit; }
				mk_Sessions[abs_Ip] = new Session { Code = abs_Code, Since = DateTime.Now };
				return 0;
			}
		}

		public bool Logout(string abs_Ip) { lock (mk_Lock) { return EndSession(abs_Ip); } }

		public double CurrentCredit(string abs_Ip)
		{
			lock (mk_Lock)
			{
				Session lk_Session;
				if (!mk_Sessions.TryGetValue(abs_Ip, out lk_Session)) { return 0; }
				double ld_Used = (DateTime.Now - lk_Session.Since).TotalHours * Price;
				return Math.Max(0, mk_Credits[lk_Session.Code] - ld_Used);
			}
		}

		public bool UpdateCredit(string abs_Code, double ad_NewValue, string abs_Ip) { throw new NotSupportedException(); }

		/// <summary>
		/// Keeps the credit left at the end of the address's session.
		/// </summary>
		private bool EndSession(string as_Ip)
		{
			Session lk_Session;
			if (!mk_Sessions.TryGetValue(as_Ip, out lk_Session)) { return false; }
			mk_Credits[lk_Session.Code] = CurrentCredit(as_Ip);
			return mk_Sessions.Remove(as_Ip);
		}

		public string LoadErrorString(int ai_Id)
		{
			string ls_Text;
			return Strings.TryGetValue(ai_Id, out ls_Text) ? ls_Text : string.Format("Error {0}", ai_Id);
		}

		public uint CurrentLanguage { get; set; } = 1033;
		public object Languages { get { return null; } }
		public string GetName(uint adw_LangID) { throw new NotSupportedException(); }
		public string GetEnglishName(uint adw_LangID) { throw new NotSupportedException(); }

		public string LoadString(uint adw_StringID)
		{
			string ls_Text;
			return Strings.TryGetValue((int)adw_StringID, out ls_Text) ? ls_Text : string.Empty;
		}

		private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
		{
			{ 40000, "WLAN Hotspot" },
			{ 40001, "Prepaid code" },
			{ 40002, "Please enter the code of your ticket." },
			{ 40003, "Code:" },
			{ 40004, "Login" },
			{ 40005, "By logging in you accept the <a href=\"javascript:ShowTOU(true)\">terms of use</a>." },
			{ 40006, "Please enter your code." },
			{ 40007, "The code may contain letters and digits only." },
			{ 40008, "Logout" },
			{ 40009, "Hotspot clients" },
			{ 40010, "Gateway: {0} &ndash; Adapter: {1}" },
			{ 40011, "driver not initialized" },
			{ 40012, "Counter" },
			{ 40022, "Your credit" },
			{ 40023, "Credit" },
			{ 40024, "Time left" },
			{ 40025, "You are online.{0}" },
			{ 40027, "Please allow pop-ups for this page to see your counter." },
			{ 40028, "Keep this page open while you surf." },
			{ 40030, "The counter opens in a window of its own." },
			{ 40031, "Logged in" },
			{ 40032, "Counter" },
			{ 40033, "Please turn on JavaScript to log in." },
			{ 40034, "Hotspot login" },
			{ 40035, "Hotspot statistics" },
			{ 40036, "Terms of use: the hotspot may be used for \"lawful\" purposes only.\r\nThe operator logs the times of use." },
			{ 40037, "Closing this window does not end your session." },
			{ 40038, "Do you really want to log out?" },
			{ ErrorNotConnected, "The hotspot cannot reach its server." },
			{ ErrorUnknownCode, "This code is not valid." },
			{ ErrorNoKioskClient, "No kiosk client is logged in at this address." },
			{ ErrorNoCredit, "The credit of this code is used up." },
		};
	}
}
