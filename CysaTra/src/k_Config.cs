/*
 * Holds site settings that start from built-in defaults and are overridden by an XML file, which
 * is located through an install directory stored in the registry. A single shared instance is
 * created when the type is first used, and its constructor reads the settings; calling
 * UpdateValues again reloads them. Title, logo and the terms-of-use flag are read-only, while the
 * client timeout and currency sign can also be set directly.
 */
using System.Xml;

using Microsoft.Win32;

public class k_Config
{
	private string ms_Title;
	private bool mb_ShowTermsOfUse;
	private string ms_CompanyLogo;
	private int mi_ClientTimeout;
	private string ms_CurrencySign;

	public string CurrencySign { get { return ms_CurrencySign; } set { ms_CurrencySign = value; } }
	public int ClientTimeout { get { return mi_ClientTimeout; } set { mi_ClientTimeout = value; } }
	public string Title { get { return ms_Title; } }
	public bool ShowTermsOfUse { get { return mb_ShowTermsOfUse; } }
	public string CompanyLogo { get { return ms_CompanyLogo; } }
	public static k_Config Instance { get { return mk_Instance; } }

	/// <summary>
	/// Built once at type initialization. LoginBox reads ShowTermsOfUse from this instance in its
	/// constructor.
	/// </summary>
	private static k_Config mk_Instance = new k_Config();

	public k_Config() { UpdateValues(); }

	public void UpdateValues()
	{
		//default settings
		string ls_Title = k_Tools.LoadString(40000);
		// These defaults are kept when the registry value, the file or an individual element is
		// missing.
		bool lb_ShowTermsOfUse = true;
		string ls_CompanyLogo = "wlan_logo_gfx.gif";
        mi_ClientTimeout = 900;
        ms_CurrencySign = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

		//read XML config file for user defined configuration
		RegistryKey LorsatroInstall = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DRALEVIO\ElriNia");
		// If the key is absent or the value is not a string, the path is null and the file is
		// skipped.
		string InstallPath = LorsatroInstall != null ? LorsatroInstall.GetValue("LorsaTroInstallDir") as string : null;
		if (LorsatroInstall != null) LorsatroInstall.Close();
		if (!string.IsNullOrEmpty(InstallPath))
		{
			XmlDocument docConfig = new XmlDocument();
			// A null resolver stops the document from fetching external resources while it loads.
			docConfig.XmlResolver = null;
			string filename = InstallPath + @"\Config\Config\WelbeViaClientComConfig.config";
			if (System.IO.File.Exists(filename))
			{
				docConfig.Load(filename);
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(docConfig.NameTable);
				// Only the root and custom elements carry the prefix. The leaf names are
				// unprefixed, so they match elements in no namespace.
				nsmgr.AddNamespace("scconfig", "urn:schemas-sitekiosk-com:elriniaconfig");

				//title
				XmlNode nd = docConfig.SelectSingleNode("/scconfig:WelbeViaClientConfig-configuration/scconfig:custom/title", nsmgr);
				if (nd != null) ls_Title = nd.InnerText;

				//logo
				nd = docConfig.SelectSingleNode("/scconfig:WelbeViaClientConfig-configuration/scconfig:custom/CompanyLogo", nsmgr);
				if (nd != null) ls_CompanyLogo = nd.InnerText;

				//show terms of use
				nd = docConfig.SelectSingleNode("/scconfig:WelbeViaClientConfig-configuration/scconfig:custom/showtermsofuse", nsmgr);
				// Only the exact text -1 turns the flag on; any other value, such as 1 or true,
				// turns it off.
				if (nd != null) lb_ShowTermsOfUse = nd.InnerText == "-1";

				//ClientTimeout
				nd = docConfig.SelectSingleNode("/scconfig:WelbeViaClientConfig-configuration/scconfig:custom/clienttimeout", nsmgr);
				if (nd != null)
				{
					int ClientTimeout = 0;
					// Non-numeric text leaves the current timeout in place, which is 900 by
					// default.
					if (int.TryParse(nd.InnerText, out ClientTimeout))
					{
						mi_ClientTimeout = ClientTimeout;
					}
				}

                nd = docConfig.SelectSingleNode("/scconfig:WelbeViaClientConfig-configuration/scconfig:custom/CurrencySign", nsmgr);
                if (nd != null)
                {
                    ms_CurrencySign = nd.InnerText;
                }
                else
                {
                    ms_CurrencySign = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
                }
			}
		}
	
		//apply parameters
		ms_Title = ls_Title;
		// Title, logo and flag are applied only here, whereas the timeout and currency sign were
		// written to their fields directly above.
		mb_ShowTermsOfUse = lb_ShowTermsOfUse;
		ms_CompanyLogo = ls_CompanyLogo;
	}
}
