/*
 * Obtains an Android push registration id through a Java GCM manager and posts it with the user id
 * to the server once the send flag covers PUSH_PRESEND. It also wraps Java calls that schedule,
 * query and cancel local notifications. Awake starts registration, and OnEnable starts a coroutine
 * that polls for the id, which then reaches SendPushRegistPushToken through
 * AndroidRemoteRegistrationSucceeded. The login path must call SendPushRegistPushTokenFromLogin to
 * set its part of the flag.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("nic/Native/NativeAttachManager")]
public class NativeAttachManager : SingletonMonoBehaviour<NativeAttachManager>
{
	private const uint PUSH_REMOTE_REGIST = 1;	//!< リモートレジスト
	private const uint PUSH_LOGIN = 2;			//!< ログイン
	private const uint PUSH_PRESEND = 3;		//!< 全要素
	/// <summary>
	/// Bits set by the remote-registration and login entry points; checked against PUSH_PRESEND and
	/// reset when the server request's callback runs.
	/// </summary>
	private uint m_TokenSendFlag = 0;

	private string m_DeviceToken = string.Empty;
	public string DeviceToken { get { return m_DeviceToken; } }

	private static AndroidJavaObject m_gcmManager = null;
	private static string SENDER_ID { get { return "YOUR_GCM_SENDER_ID"; } }
	//! Aｗake
	void Awake()
	{
		// Read before base.Awake so DontDestroyOnLoad runs only on the call that first makes this
		// object the instance.
		bool inst = isInstance;
		base.Awake ();
		if(isInstance && !inst)	DontDestroyOnLoad(this);
		RunRegistGcm ();
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {

	}

	void OnEnable()
	{
		StartCoroutine(SendTokenProc());
	}

	private void OnDisable()
	{

	}



	private void AndroidRemoteRegistrationSucceeded(string deviceToken)
	{
		Debug.Log("DeviceToken Get Success : " + deviceToken);
		m_DeviceToken = GetRegisterationId();
		SendPushRegistPushTokenFromRemoteRegistration ();
	}

	IEnumerator SendTokenProc()
	{
		// Loops until the Java side reports a non-empty id, and each pass waits five seconds
		// first, so the earliest read comes five seconds after enable.
		while(string.IsNullOrEmpty(m_DeviceToken))
		{
			yield return new WaitForSeconds( 5.0f );
			m_DeviceToken = GetRegisterationId();
			Debug.Log("Wait for get DeviceToken : " + m_DeviceToken);
		}

		AndroidRemoteRegistrationSucceeded(m_DeviceToken);
	}

	/** リモートレジスト */
	public void SendPushRegistPushTokenFromRemoteRegistration()
	{
		Debug.Log("+++++ SendPushRegistPushTokenFromRemoteRegistration");
		Util.SetBit(ref m_TokenSendFlag, PUSH_REMOTE_REGIST);
		SendPushRegistPushToken();
	}

	/** ログイン */
	public void SendPushRegistPushTokenFromLogin()
	{
		Debug.Log("+++++ SendPushRegistPushTokenFromLogin");
		Util.SetBit(ref m_TokenSendFlag, PUSH_LOGIN);
		SendPushRegistPushToken();
	}

	public void SendPushRegistPushToken()
	{
		// Both the flag check and a non-empty token must pass; otherwise the call does nothing,
		// and a later entry-point call tries again.
		if(!Util.IsAllBit(m_TokenSendFlag, PUSH_PRESEND))	
		{
			Debug.Log("+++++ SendPushRegistPushToken flag false return");
			return;
		}
		if (string.IsNullOrEmpty(DeviceToken))
		{
			return;
		}
		// API通信開始
		Hashtable bodyHash = new Hashtable();
		bodyHash["usr_user_id"] = Global.user.id;
		bodyHash["user_push_token"] = DeviceToken; 

		Debug.Log("+++++ SendPushRegistPushToken flag server send");
		// The callback clears the PUSH_PRESEND bits whatever the result, so another send needs the
		// entry points to set them again.
		Api.Request("push/registPushToken", bodyHash, (result) => {
			// フラグのリセット.
			Util.ResetBit(ref m_TokenSendFlag, PUSH_PRESEND);
			return;});
	}
	
	/** デバイスにローカル通知を登録こちらで行う */
	public static void SetNativeLocalNotification(int notifiId, string message, int fireDelay)
	{
		AndroidJavaObject data = new AndroidJavaObject ("jp.beldarel.lib.notification.NotificationData", notifiId, message, fireDelay);
		AndroidJavaClass mgr = new AndroidJavaClass ("jp.beldarel.lib.notification.NotificationManager");
		mgr.CallStatic("send", data);
	}

	/** 予約確認 */
	public static int CheckNaitiveNotificationDelay(int notifiId)
	{
		AndroidJavaClass mgr = new AndroidJavaClass ("jp.beldarel.lib.notification.NotificationManager");
		return mgr.CallStatic<int> ("getDelayTime", notifiId);
	}

	/** 全てキャンセル */
	public static void DeleteNativeLocalNotification ()
	{
		// Cancels every id in LocalPushManager.eLocalPush, with one Java cancel call per value.
		System.Array ePushs = System.Enum.GetValues(typeof(LocalPushManager.eLocalPush));
		foreach (LocalPushManager.eLocalPush e in ePushs) {
			CallCancel((int)e);
		}
	}

	/** キャンセル */
	public static void DeleteNativeLocalNotificationWithId(int notifiId)
	{
		CallCancel(notifiId);
	}

	/** キャンセル実態 */
	public static void CallCancel(int id)
	{
		AndroidJavaClass mgr = new AndroidJavaClass ("jp.beldarel.lib.notification.NotificationManager");
		mgr.CallStatic("cancel", id);
	}
	
	/** レジストIDの取得 */
	public static string GetRegisterationId()
	{
		// On first use the manager is created and registration is started; later calls only read
		// the Java field, with null mapped to an empty string.
		if (m_gcmManager == null) {
			m_gcmManager = new AndroidJavaObject ("jp.beldarel.lib.gcm.GcmManager", SENDER_ID);
			RunRegistGcm ();
		}
		string val = m_gcmManager.Get<string> ("mRegisterationId");
		return val == null ? string.Empty : val;
	}

	/** レジストの実行 */
	public static void RunRegistGcm()
	{
		// Replaces any existing manager on each call.
		m_gcmManager = new AndroidJavaObject ("jp.beldarel.lib.gcm.GcmManager", SENDER_ID);
		m_gcmManager.Call ("regist");
	}
}
