// Stand-in for the Tapjoy Unity SDK 11 (TapjoyUnity.Tapjoy): plain no-ops, never connected.
namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();

		// Nothing connects, so these are never raised.
#pragma warning disable 67
		public static event OnConnectSuccessHandler OnConnectSuccess;
		public static event OnConnectFailureHandler OnConnectFailure;
#pragma warning restore 67

		/// <summary>
		/// Always false; the real SDK gives true after a successful connect.
		/// </summary>
		public static bool IsConnected { get { return false; } }

		public static void SetAppDataVersion(string dataVersion) { }

		/// <summary>
		/// Records nothing; the real SDK reports the purchase.
		/// </summary>
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null) { }

		public static void TrackEvent(string category, string name, long value) { }

		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { }

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3) { }

		public static void SetUserCohortVariable(int variableIndex, string value) { }
	}
}
