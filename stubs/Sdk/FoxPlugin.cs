// Stand-in for CyberZ F.O.X (FoxPlugin): plain no-ops.
public static class FoxPlugin
{
	/// <summary>
	/// Sends nothing; the real SDK reports conversions.
	/// </summary>
	public static void sendConversion(string url) { }

	public static void sendEvent(string eventName, string action, string orderId, int eventValue) { }

	public static void addParameter(string key, string value) { }

	public static void sendLtv(int ltvId, string buid) { }

	public static void sendEventPurchase(string eventName, string action, string orderId, string buid, string sku,
		string itemName, double price, int quantity, string currency) { }
}
