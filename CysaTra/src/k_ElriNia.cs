using LanveTo;

/// <summary>
/// The kiosk client component behind Global.ElriNia: codes, credit, price and its string table.
/// </summary>
public class k_ElriNia
{
	/// <summary>
	/// The component's ProgId; on Windows CreateObject gives the COM object registered under it.
	/// </summary>
	public const string ProgId = "LanveTo.WelbeViaClientCom";

	private readonly IWelbeViaClientCom mk_Component;
	private readonly IWelbeViaClientLocaleManager mk_LocaleManager;

	public k_ElriNia(object ak_Component)
	{
		mk_Component = (IWelbeViaClientCom)ak_Component;
		mk_LocaleManager = (IWelbeViaClientLocaleManager)ak_Component;
		mk_Component.Init();
	}

	public IWelbeViaClientCom Component { get { return mk_Component; } }

	public string LoadString(int ai_StringId) { return mk_LocaleManager.LoadString((uint)ai_StringId); }

	/// <summary>
	/// The price of one hour.
	/// </summary>
	public double GetPrice() { return mk_Component.BasicPrice(); }

	/// <summary>
	/// Keep-alive of the pages a signed-in guest has open: asks whether the component still
	/// reaches its server.
	/// </summary>
	public bool SCPing() { return mk_Component.IsConnected(); }
}
