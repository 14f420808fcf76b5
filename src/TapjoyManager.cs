/*
 * Wraps the Tapjoy SDK in static calls. Init hooks the connect success and failure events, plus
 * optional caller handlers, sets the app data version, and refuses a second call. The Track
 * methods pass purchases, ore spending and custom events straight to Tapjoy, with purchases always
 * reported in JPY. BannerSender records which banner names it has tracked.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TapjoyUnity;

public class TapjoyManager {

	public class BannerSender {
		/// <summary>
		/// Track appends on every call, even if the name is already present; IsShowed only looks
		/// names up.
		/// </summary>
		private List<string> m_Showeds = new List<string>();
		public bool IsShowed(string bannerName) {
			return m_Showeds.Contains(bannerName);
		}
		public void Track(string eventName, string bannerName) {
			TapjoyManager.TrackCustomEvent("Banner", eventName, bannerName);
			m_Showeds.Add(bannerName);
		}
	}

	private const string CURRENCY_CODE = "JPY";

	private TapjoyManager() {}

	public static bool isInitialized { get; private set; }

	public static bool isConnected { get { return Tapjoy.IsConnected; } }

	/// <summary>
	/// The guard matters because the handlers are added to Tapjoy's static events, so a repeat call
	/// would register them twice.
	/// </summary>
	public static void Init(Tapjoy.OnConnectSuccessHandler onConnectSuccess = null, Tapjoy.OnConnectFailureHandler onConnectFailure = null) {
		if (isInitialized) {
			Debug.LogError("TapjoyManager is initialized");
			return;
		}

		Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
		if (onConnectSuccess != null) {
			Tapjoy.OnConnectSuccess += onConnectSuccess;
		}

		Tapjoy.OnConnectFailure += HandleOnConnectFailure;
		if (onConnectFailure != null) {
			Tapjoy.OnConnectFailure += onConnectFailure;
		}

		string versionDataStr = "0.1";
		Tapjoy.SetAppDataVersion(versionDataStr);
		isInitialized = true;
	}

	private static void HandleOnConnectSuccess() { }

	private static void HandleOnConnectFailure() { }

	public static void TrackBuyEvent(string productId, double productPrice, string campaignId = null) {
		Tapjoy.TrackPurchase(productId, CURRENCY_CODE, productPrice, campaignId);
	}

	/// <summary>
	/// Sends usedOre's free and purchased amounts as the first two named values of a "BuyItem"
	/// event, leaving the third value unset.
	/// </summary>
	public static void TrackUseOreEvent(string productName, Data_used_ore usedOre, string param1 = null, string param2 = null) {
		TrackCustomEvent ("BuyItem", productName, param1, param2,
			"Free Ore", usedOre.free,
			"Pay Ore", usedOre.purchased
		);
	}

	public static void TrackCustomEvent(string categoly, string name, long value) {
		Tapjoy.TrackEvent(categoly, name, value);
	}

	public static void TrackCustomEvent(string categoly, string name, string param1, string param2 = null, long value = 0) {
		Tapjoy.TrackEvent(categoly, name, param1, param2, value);
	}

	/// <summary>
	/// Value slots that are not given keep a null name and a value of 0.
	/// </summary>
	public static void TrackCustomEvent(
		string categoly, string name,
		string param1, string param2,
		string value1Name, long value1,
		string value2Name = null, long value2 = 0,
		string value3Name = null, long value3 = 0) {

		Tapjoy.TrackEvent(categoly, name,
			param1, param2,
			value1Name, value1,
			value2Name, value2,
			value3Name, value3
		);
	}

	public static void SetUserCohort(int index, string value) {
		Tapjoy.SetUserCohortVariable(index, value);
	}
}
