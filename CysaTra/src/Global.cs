using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;

/// <summary>
/// The portal's application: the kiosk component, the hotspot driver and the clients logged in.
/// </summary>
public class Global : System.Web.HttpApplication
{
	public static k_ElriNia ElriNia;
	public static HotspotDriver.k_Driver Driver;

	/// <summary>
	/// The clients logged in, keyed by the hash of their address.
	/// </summary>
	public static Hashtable Clients = Hashtable.Synchronized(new Hashtable());

	/// <summary>
	/// The machine's default gateway, shown on Stats.
	/// </summary>
	public static string Gateway;

	/// <summary>
	/// How often clients whose last ping is older than k_Config.ClientTimeout are looked for.
	/// </summary>
	public const int OverdueCheckMilliseconds = 5000;

	private static System.Threading.Timer mk_OverdueTimer;

	protected void Application_Start(object sender, EventArgs e)
	{
		ElriNia = new k_ElriNia(Microsoft.VisualBasic.Interaction.CreateObject(k_ElriNia.ProgId));
		Driver = new HotspotDriver.k_Driver();
		Gateway = GetGateway();
		k_Database.Log("Application_Start");
		mk_OverdueTimer = new System.Threading.Timer(RemoveOverdueClients, null, OverdueCheckMilliseconds, OverdueCheckMilliseconds);
	}

	protected void Application_End(object sender, EventArgs e)
	{
		if (mk_OverdueTimer != null) { mk_OverdueTimer.Dispose(); mk_OverdueTimer = null; }
		k_Database.Log("Application_End");
	}

	protected void Session_Start(object sender, EventArgs e)
	{
		Session["ClientIp"] = Request.UserHostAddress;
	}

	public static void AddClient(IPAddress ak_Ip, Client ak_Client)
	{
		Driver.Allow(ak_Ip);
		Clients[ak_Ip.GetHashCode()] = ak_Client;
		k_Database.Log(string.Format("AddClient {0}", ak_Ip));
	}

	/// <summary>
	/// Logs the client out at the component, blocks it at the driver and forgets it.
	/// </summary>
	public static void RemoveClient(int ai_IpHash)
	{
		Client lk_Client = (Client)Clients[ai_IpHash];
		if (lk_Client != null)
		{
			ElriNia.Component.Logout(lk_Client.Ip.ToString());
			Driver.Block(lk_Client.Ip);
			lk_Client.Detached = true;
			Clients.Remove(ai_IpHash);
		}
		new k_Database(ai_IpHash).DeleteClient();
	}

	public static void RemoveAllClients()
	{
		foreach (int li_IpHash in new ArrayList(Clients.Keys)) { RemoveClient(li_IpHash); }
	}

	public static void AllowAllClients()
	{
		Driver.AllowAll();
		k_Database.Log("AllowAllClients");
	}

	private static void RemoveOverdueClients(object ak_State)
	{
		try
		{
			foreach (int li_IpHash in k_Database.GetClientsOverdue()) { RemoveClient(li_IpHash); }
		}
		catch (Exception ex)
		{
			System.Diagnostics.Trace.TraceError(ex.ToString());
		}
	}

	private static string GetGateway()
	{
		foreach (NetworkInterface lk_Interface in NetworkInterface.GetAllNetworkInterfaces())
		{
			foreach (GatewayIPAddressInformation lk_Gateway in lk_Interface.GetIPProperties().GatewayAddresses)
			{
				return lk_Gateway.Address.ToString();
			}
		}
		return string.Empty;
	}
}

namespace ASP
{
	/// <summary>
	/// The site's application type, as the precompiled Global.asax names it.
	/// </summary>
	public class global_asax : global::Global
	{
	}
}
