/*
 * Sends tracking calls through FoxPlugin. One instance persists across scenes and sends a start
 * conversion once when it first becomes the singleton. Static methods send named events, ltv
 * records and purchases, and none of them need an instance.
 */
using UnityEngine;

public class FoxManager : SingletonMonoBehaviour<FoxManager> {

	/// <summary> 起動用アクセスURL(Android) </summary>
	private readonly string START_ACCESS_URL_ANDROID = "default";
	
	#region FOX

	/// <summary>
	/// Each value maps to a fixed label in SendEvent.
	/// </summary>
	public enum eFoxEvent{
		PushStart = 1,
		InviteRegister = 2,
		InputSerialCode = 3,
		EndTutorial = 4,
		GuardianStrengthen = 5,
		GuardianEvolution = 6,
		FriendInvites = 7,
		MultiGamePlay = 8,
		GameRetire = 9,
		RareGacha = 10,
	}

	/// <summary>
	/// The numeric value of each member is sent as the ltv id.
	/// </summary>
	public enum eFoxLTV {
		BillingIOS	= 6768,
		EndTutorialIOS = 6769,
		BillingAndroid	= 6770,
		EndTutorialAndroid = 6771,
	}
	#endregion

	/// <summary>
	/// 初期化
	/// インスタンス生成時に1度行う
	/// </summary>
	private void Awake()
	{	
		// Captures whether a singleton existed before base.Awake. Init runs only when this Awake
		// is the one that registered the instance, so duplicate components never send the start
		// conversion again.
		bool	bAwake = SingletonMonoBehaviour<FoxManager>.isInstance;
		
		base.Awake();
		
		if( bAwake == false && SingletonMonoBehaviour<FoxManager>.isInstance == true ){
			DontDestroyOnLoad(this);
			Init();	
		}
	}

	/// <summary>
	/// 初期化
	/// インスタンス生成時に1度行う
	/// </summary>
	private void Init(){
		FoxPlugin.sendConversion(START_ACCESS_URL_ANDROID);
	}

	/// <summary>
	/// 各イベント発生時にコールするAPI
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public static void SendEvent(FoxManager.eFoxEvent eventId){

		// An id with no case sends an empty event name.
		string eventStr = string.Empty;
		switch(eventId){
			case FoxManager.eFoxEvent.PushStart:			eventStr = "Pushから起動";		break;
			case FoxManager.eFoxEvent.InviteRegister:		eventStr = "招待からの登録";		break;
			case FoxManager.eFoxEvent.InputSerialCode:		eventStr = "シリアルコード入力";	break;
			case FoxManager.eFoxEvent.EndTutorial:			eventStr = "チュートリアル完了";	break;
			case FoxManager.eFoxEvent.GuardianStrengthen:	eventStr = "強化";				break;
			case FoxManager.eFoxEvent.GuardianEvolution:	eventStr = "進化";				break;
			case FoxManager.eFoxEvent.FriendInvites:		eventStr = "友達招待";			break;
			case FoxManager.eFoxEvent.MultiGamePlay:		eventStr = "マルチプレイ参加";	break;
			case FoxManager.eFoxEvent.GameRetire:			eventStr = "リタイア";			break;
			case FoxManager.eFoxEvent.RareGacha:			eventStr = "レアガチャ";			break;
			default:
				break;
		}

		// Passes null for the two middle arguments and 1 for the last.
		FoxPlugin.sendEvent( eventStr,null,null,1 );
	}

	/// <summary>
	/// Ltv送信
	/// </summary>
	/// <param name="rtvID">Foxのイベント番号</param>
	/// <param name="userID">User identifier.</param>
	public static void SendLtv ( FoxManager.eFoxLTV rtvID, ulong userID,string sku = "", uint price = 0 ){

		// Only the two billing ids carry _sku and _price, added before sendLtv. With the defaults,
		// these are an empty sku and price "0".
		if( rtvID == FoxManager.eFoxLTV.BillingAndroid || rtvID == FoxManager.eFoxLTV.BillingIOS  ){
			FoxPlugin.addParameter("_sku",sku);
			FoxPlugin.addParameter("_price",price.ToString());
		}

		FoxPlugin.sendLtv((int)rtvID, userID.ToString());
	}

	public static void SendEventPurchase(string sku,string itemName, uint price){
		// Uses a fixed event name, converts price to double, and passes 1 and "JPY".
		FoxPlugin.sendEventPurchase("課金", null, null, null,sku,itemName,(double)price,1,"JPY" );
	}
}
