// Stand-in for Prime31's GooglePurchase (own code): a purchase read from the store's dictionary.
using System;
using System.Collections.Generic;
using System.Globalization;

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string type;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string purchaseToken;
	public string signature;
	public string originalJson;

	public GooglePurchase(Dictionary<string, object> dict)
	{
		packageName = Text(dict, "packageName");
		orderId = Text(dict, "orderId");
		productId = Text(dict, "productId");
		developerPayload = Text(dict, "developerPayload");
		type = Text(dict, "type");
		purchaseToken = Text(dict, "purchaseToken");
		signature = Text(dict, "signature");
		originalJson = Text(dict, "originalJson");
		long time;
		if (long.TryParse(Text(dict, "purchaseTime"), NumberStyles.Integer, CultureInfo.InvariantCulture, out time)) purchaseTime = time;
		int state;
		if (int.TryParse(Text(dict, "purchaseState"), NumberStyles.Integer, CultureInfo.InvariantCulture, out state)) purchaseState = (GooglePurchaseState)state;
	}

	private static string Text(Dictionary<string, object> dict, string key)
	{
		object value;
		if (dict == null || !dict.TryGetValue(key, out value) || value == null) return null;
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}
}
