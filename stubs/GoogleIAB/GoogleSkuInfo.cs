// Stand-in for Prime31's GoogleSkuInfo (own code): a product's store info read from a dictionary.
using System.Collections.Generic;

public class GoogleSkuInfo
{
	public string title;
	public string price;
	public string type;
	public string description;
	public string productId;
	public string priceCurrencyCode;

	public GoogleSkuInfo(Dictionary<string, object> dict)
	{
		title = Text(dict, "title");
		price = Text(dict, "price");
		type = Text(dict, "type");
		description = Text(dict, "description");
		productId = Text(dict, "productId");
		priceCurrencyCode = Text(dict, "price_currency_code") ?? Text(dict, "priceCurrencyCode");
	}

	private static string Text(Dictionary<string, object> dict, string key)
	{
		object value;
		if (dict == null || !dict.TryGetValue(key, out value) || value == null) return null;
		return value.ToString();
	}
}
