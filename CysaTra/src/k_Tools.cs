/// <summary>
/// Helpers of the portal.
/// </summary>
public static class k_Tools
{
	/// <summary>
	/// A text of the kiosk component's string table.
	/// </summary>
	public static string LoadString(int ai_StringId) { return Global.ElriNia.LoadString(ai_StringId); }
}
