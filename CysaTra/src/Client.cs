using System;
using System.Net;
using System.Web.SessionState;

/// <summary>
/// A guest of the hotspot, known by its address, and the code it logs in with.
/// </summary>
public class Client
{
	private readonly IPAddress mk_Ip;
	private string ms_Code;
	private string ms_Message;
	private HttpSessionState mk_Session;
	private bool mb_Detached;

	public Client(IPAddress ak_Ip, string as_Code)
	{
		mk_Ip = ak_Ip;
		ms_Code = as_Code;
	}

	public IPAddress Ip { get { return mk_Ip; } }
	public string Code { get { return ms_Code; } set { ms_Code = value; } }
	public HttpSessionState Session { set { mk_Session = value; } }

	/// <summary>
	/// The component's text for the last failed call.
	/// </summary>
	public string Message { get { return ms_Message; } }

	/// <summary>
	/// Set once the client is removed; its pages then stop pinging.
	/// </summary>
	public bool Detached { get { return mb_Detached; } set { mb_Detached = value; } }

	public double Credit { get { return Global.ElriNia.Component.CurrentCredit(mk_Ip.ToString()); } }

	/// <summary>
	/// The time the credit buys at the component's hourly price, as a time of day from midnight.
	/// </summary>
	public DateTime TimeLeft
	{
		get
		{
			double ld_Price = Global.ElriNia.GetPrice();
			return DateTime.FromOADate(0).AddHours(ld_Price != 0 ? Credit / ld_Price : 0);
		}
	}

	/// <summary>
	/// Logs the code in at the component; on failure Message holds the component's error text.
	/// </summary>
	public bool Verify() { return Login(ms_Code) == 0; }

	/// <summary>
	/// Logs in the guest whose kiosk client is connected: no code, the component knows the
	/// address. Returns the component's result, 0 for success.
	/// </summary>
	public int VerifyExt() { return Login(string.Empty); }

	public bool IsSCClientConnected()
	{
		bool lb_Connected = Global.ElriNia.Component.IsConnected();
		if (!lb_Connected) { ms_Message = Global.ElriNia.Component.LoadErrorString(ErrorNotConnected); }
		return lb_Connected;
	}

	/// <summary>
	/// The component's error id for "not connected to its server".
	/// </summary>
	public const int ErrorNotConnected = 30100;

	/// <summary>
	/// Notes that the client is still there, for the timeout that drops clients.
	/// </summary>
	public void Ping() { new k_Database(mk_Ip.GetHashCode()).CheckOrUpdateClient(); }

	private int Login(string as_Code)
	{
		int li_Result = Global.ElriNia.Component.LoginCode(as_Code, mk_Ip.ToString());
		ms_Message = li_Result == 0 ? null : Global.ElriNia.Component.LoadErrorString(li_Result);
		return li_Result;
	}
}
