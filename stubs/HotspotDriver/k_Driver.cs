// Stand-in for the hotspot network driver (a device driver) behind Global.Driver: it lets the
// portal run without the device. It names the machine's first network adapter that is up as the
// hotspot adapter and records the allow/block calls the portal makes, in memory.
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace HotspotDriver
{
	public class k_Driver
	{
		private readonly List<string> mk_Calls = new List<string>();

		public k_Driver()
		{
			foreach (NetworkInterface lk_Interface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (lk_Interface.OperationalStatus == OperationalStatus.Up && lk_Interface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				{
					Adapter = lk_Interface.Name;
					break;
				}
			}
		}

		public bool IsInitialized { get { return Adapter != null; } }
		public string Adapter { get; private set; }

		/// <summary>
		/// The calls made so far, e.g. "Allow 127.0.0.1".
		/// </summary>
		public string[] Calls { get { lock (mk_Calls) { return mk_Calls.ToArray(); } } }

		public void Allow(IPAddress ak_Ip) { Record("Allow " + ak_Ip); }
		public void Block(IPAddress ak_Ip) { Record("Block " + ak_Ip); }
		public void AllowAll() { Record("AllowAll"); }

		private void Record(string as_Call) { lock (mk_Calls) { mk_Calls.Add(as_Call); } }
	}
}
