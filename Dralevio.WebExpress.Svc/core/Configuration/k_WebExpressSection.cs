using System;
using System.Configuration;

namespace Dralevio.WebExpress.Core.Configuration
{
	/// <summary>
	/// The &lt;webExpress&gt; section of the service's .config: the host and the web app it serves.
	/// </summary>
	public class k_WebExpressSection : ConfigurationSection
	{
		public const string SectionName = "webExpress";
		private static k_WebExpressSection mk_Default;

		/// <summary>
		/// Read once from the service's .config and cached until RefreshDefault.
		/// </summary>
		public static k_WebExpressSection Default
		{
			get
			{
				// Opened from the file itself: Mono's ConfigurationManager keeps the sections it read.
				if (mk_Default == null) { mk_Default = (k_WebExpressSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection(SectionName); }
				return mk_Default;
			}
		}

		/// <summary>
		/// Drops the cached section and the app settings, so the next read takes the file as it is now.
		/// </summary>
		public static void RefreshDefault()
		{
			ConfigurationManager.RefreshSection(SectionName);
			ConfigurationManager.RefreshSection("appSettings");
			mk_Default = null;
		}

		[ConfigurationProperty("webHost", IsRequired = true)]
		public k_WebHostElement WebHost { get { return (k_WebHostElement)this["webHost"]; } }
	}

	public class k_WebHostElement : ConfigurationElement
	{
		[ConfigurationProperty("address", DefaultValue = "127.0.0.1")]
		public string Address { get { return (string)this["address"]; } }

		[ConfigurationProperty("port", DefaultValue = 80)]
		public int Port { get { return (int)this["port"]; } }

		[ConfigurationProperty("webApp", IsRequired = true)]
		public k_WebAppElement WebApp { get { return (k_WebAppElement)this["webApp"]; } }

		public string GetAppUrl(k_WebAppElement ak_WebApp) { return k_WebHost.FormatAppUrl(Address, Port, ak_WebApp.VirtDir); }
	}

	public class k_WebAppElement : ConfigurationElement
	{
		[ConfigurationProperty("virtDir", DefaultValue = "/")]
		public string VirtDir { get { return (string)this["virtDir"]; } }

		/// <summary>
		/// A relative path is taken from the service's own folder.
		/// </summary>
		[ConfigurationProperty("physicalDir", IsRequired = true)]
		public string PhysicalDir { get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)this["physicalDir"])); } }

		[ConfigurationProperty("defUrl", DefaultValue = "Default.aspx")]
		public string DefUrl { get { return (string)this["defUrl"]; } }
	}
}
