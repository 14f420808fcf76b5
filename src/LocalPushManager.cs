/*
 * Schedules native local notifications for AP recovery, revival completion, a daily lunch reminder
 * and a come-back reminder, gated by a bit mask of enabled kinds. Each kind's enum value is a
 * single bit, used both as its flag and as its native notification id. PushInit enables the global
 * bit and the first id of each kind. Scheduling methods check the global bit and their own bit
 * through CheckPushEnable, then hand the id, text and delay in seconds to NativeAttachManager. The
 * lunch and come-back methods each replace a series of five notifications, deleting each id before
 * setting it again.
 */
using UnityEngine;
using System.Collections.Generic;

/* ================================================================================*/
/* CLASS         : LocalPushManager                                                */
/* <summary>                                                                       */
/* ローカルプッシュ                                                                */
/* </summary>                                                                      */
/* ================================================================================*/
public class LocalPushManager : SingletonMonoBehaviour<LocalPushManager>
{
	#region -- Enum Define
	/// <summary>
	/// Powers of two, so values can be combined with | into m_LocalPushFlag; Global is bit 0 and
	/// ComeBack5 is bit 12.
	/// </summary>
	public enum eLocalPush
	{
		Global			= (1 << 0),
		ApFull			= (1 << 1),
		RevivalFinish	= (1 << 2),
		LunchTime		= (1 << 3),	// 昼の休憩を知らせる
		LunchTime2		= (1 << 4),	// 昼の休憩を知らせる
		LunchTime3		= (1 << 5),	// 昼の休憩を知らせる
		LunchTime4		= (1 << 6),	// 昼の休憩を知らせる
		LunchTime5		= (1 << 7),	// 昼の休憩を知らせる
		ComeBack		= (1 << 8),	// 使用せず戻って来ていない事を知らせる
		ComeBack2		= (1 << 9),	// 使用せず戻って来ていない事を知らせる
		ComeBack3		= (1 << 10),// 使用せず戻って来ていない事を知らせる
		ComeBack4		= (1 << 11),// 使用せず戻って来ていない事を知らせる
		ComeBack5		= (1 << 12),// 使用せず戻って来ていない事を知らせる
	}
	#endregion


	#region -- Const Define
	// Push Messages.
	const string LocalPush_MessageAPHull			= "体力が回復しました";
	const string LocalPush_MessageRevivalFinish		= "復興が完了したよ";
	const string LocalPush_MessageLunchTime1		= "ムヨク「お腹すいた！お腹すいた！お腹すいたぁぁぁ！」";
	const string LocalPush_MessageLunchTime2		= "マルセロ「殿下お腹すきましたね。」";
	const string LocalPush_MessageLunchTime3		= "エレノア「ちょっとあなた！ランチの時間ですわよ」";
	const string LocalPush_MessageComeBack1			= "ムヨク「ねぇ、この前イチゴジャムとブルーベリージャムの中身入れ替えたことなら謝るから早く戻ってきてよぅ。」";
	const string LocalPush_MessageComeBack2			= "マルセロ「殿下。。そろそろ戻ってきていただけませんか？」";
	const string LocalPush_MessageComeBack3			= "エレノア「わたくしとの約束忘れてしまったのですか・・・」";

	/// <summary>
	/// Seconds from midnight to 12:00, which is 43200.
	/// </summary>
	const float LunchTime = 12f * 60f * 60f;
	/// <summary>
	/// Twice LunchTime, 86400 seconds, the gap between one lunch notification and the next.
	/// </summary>
	const double LunchInterval = (double)LunchTime * 2.0; // 毎日12時に鳴らす
	/// <summary>
	/// Given in hours; SetLocalPushComeBack converts it to seconds and doubles it for each later
	/// notice.
	/// </summary>
	const double ComeBackTime = 72.0;	// 3日でローカルプッシュする
	#endregion


	#region -- Field
	/// <summary>
	/// Bit mask of enabled notification kinds, built from eLocalPush values.
	/// </summary>
	private uint m_LocalPushFlag;
	#endregion


	/* ================================================================================*/
	/* PUBLIC  FUNCTION																   */
	/* ================================================================================*/
	#region -- Function
		/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : Awakeメソッド                                                    */
	/// <summary>                                                                      */
	/// Awakeメソッド                                                                  */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
    private void Awake()
    {
		// Captured before base.Awake so that only the first registering instance is kept across
		// scenes.
		bool	isAlready = SingletonMonoBehaviour<LocalPushManager>.isInstance;
		base.Awake();

		if (isAlready == false && SingletonMonoBehaviour<LocalPushManager>.isInstance == true)
		{
			DontDestroyOnLoad(this);
		}

		// Runs outside the check above, so every Awake resets the flags to their defaults.
		PushInit();
    }

	/*
	 * Starメソッド
	 */
    void Start()
	{
	}

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION : ローカルプッシュの初期化                                                     */
	/// <summary>                                                                      */
	/// ローカルプッシュの初期化                                                               */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void PushInit()
	{
		// Only the first id of the lunch and come-back series is enabled; CheckPushEnable is only
		// ever asked about that first id, so the whole series depends on that bit.
		m_LocalPushFlag = (uint)(eLocalPush.Global | eLocalPush.ApFull | eLocalPush.RevivalFinish |
						 eLocalPush.LunchTime | eLocalPush.ComeBack);
	}

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュのフラグを立てる                                                     */
	/// <summary>                                                                      */
	/// ローカルプッシュのフラグを立てる                                                               */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void UpdateFlagOn(uint updateFlag)
	{
		// The mask is passed by reference, so Util.SetBit changes it in place; UpdateFlagOff does
		// the same through Util.ResetBit.
		Util.SetBit(ref m_LocalPushFlag, updateFlag);
	}

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュのフラグを下す                                                     */
	/// <summary>                                                                      */
	/// ローカルプッシュのフラグを下す                                                             */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void UpdateFlagOff(uint updateFlag)
	{
		Util.ResetBit(ref m_LocalPushFlag, updateFlag);
	}


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知が有効かチェックする.                        */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知が有効かチェックする.                                      */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	bool CheckPushEnable(int flag)
	{
		// グローバルOFFの場合無効.
		if ((m_LocalPushFlag & (uint)(eLocalPush.Global)) == 0x00)
		{
			// With the global bit clear, every kind is disabled regardless of its own bit.
			return false;
		}
		// この関数を呼出した場合は必ずフラグを立ててくるので
		// ビット演算でチェック.
		if (((long)m_LocalPushFlag & (long)flag) > (long)0)
		{
			// Any overlap between the flag and the mask enables it; a flag of 0 always returns
			// false.
			return true;
		}

		return false;
	}
    /// <summary>
    /// Identical to AddLocalNotification; both forward straight to the native manager, and callers
    /// here pass fireDelay in seconds.
    /// </summary>
    static void SetLocalNotification(int notifiId, string message, int fireDelay)
    {
        NativeAttachManager.SetNativeLocalNotification(notifiId, message, fireDelay);
    }


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知を追加.                                      */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知を追加.                                                    */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
    static void AddLocalNotification(int notifiId, string message, int fireDelay)
    {
        NativeAttachManager.SetNativeLocalNotification(notifiId, message, fireDelay);
    }


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知を全て削除.                                  */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知を全て削除.                                                */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
    static void DeleteLocalNotification()
    {
        NativeAttachManager.DeleteNativeLocalNotification();
    }


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : idを指定してローカルプッシュ通知削除.                            */
	/// <summary>                                                                      */
	/// idを指定してローカルプッシュ通知を削除する.                                    */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
    static public void DeleteLocalNotificationWithId(int notifiId)
    {
        // Public; the series methods use it to clear an id before registering it again.
        NativeAttachManager.DeleteNativeLocalNotificationWithId(notifiId);
    }


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知の作成.                                      */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知の作成.                                                    */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	static public void CreateLocalNotification(int notifiId, string message, int fireDelay)
	{
		return;
	}

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知登録APFull.                                  */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知登録APFull.                                                */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void SetLocalPushApFull(int delay)
	{
		int		loc_id = (int)eLocalPush.ApFull;

		if (CheckPushEnable(loc_id) == false)
		{
			return;
		}

		string	loc_message = LocalPush_MessageAPHull;

		// delay is passed through unchanged as the fire delay in seconds.
		SetLocalNotification(loc_id, loc_message, delay);
	}

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知登録復興完了.                                */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知登録復興完了.                                              */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void SetLocalPushRevivalFinish(int delay)
	{
		int		loc_id = (int)eLocalPush.RevivalFinish;
		if (CheckPushEnable(loc_id) == false)
		{
			return;
		}

		string	loc_message = LocalPush_MessageRevivalFinish;

		SetLocalNotification(loc_id, loc_message, delay);
	}


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知登録お昼時.                                  */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知登録お昼時.                                                */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void SetLocalPushLunchTime()
	{
		int		loc_id = (int)eLocalPush.LunchTime;
		if (CheckPushEnable(loc_id) == false)
		{
			return;
		}

		// idリスト.
		List<int> idList = new List<int>();
		// Five ids, scheduled one day apart starting from the next 12:00.
		idList.Add((int)eLocalPush.LunchTime);
		idList.Add((int)eLocalPush.LunchTime2);
		idList.Add((int)eLocalPush.LunchTime3);
		idList.Add((int)eLocalPush.LunchTime4);
		idList.Add((int)eLocalPush.LunchTime5);

		// 現在時間.
		System.DateTime dateTimeNow = System.DateTime.Now;
		// プッシュ開始時間.
		System.DateTime dateTimeStart = new System.DateTime(
				dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day,
				12, 0, 0);			// 12時.

		// 12時を過ぎていた場合は翌日に登録.
		if (dateTimeNow.TimeOfDay.TotalSeconds > LunchTime)
		{
			// After 12:00:00 today the series starts at tomorrow's noon; at exactly noon
			// TotalSeconds equals LunchTime, so today's noon is kept and the delay is 0. Example:
			// at 15:00 the first delay is 21 hours, or 75600 seconds.
			dateTimeStart = dateTimeStart.AddDays(1d);
		}

		for (int i = 0; i < idList.Count; ++i)
		{
			// 削除してから登録.
			DeleteLocalNotificationWithId(idList[i]);

			//　起動時から何秒後に登録するか,
			System.TimeSpan timeSpan = dateTimeStart - dateTimeNow;
			// Each pass measures from the same captured now while dateTimeStart moves on a day, so
			// the five delays are d, d+86400, d+172800 and so on.
			int delay = (int)timeSpan.TotalSeconds;
			string message = string.Empty;

			// ランダムで一個適応される.
			int randNum = (int)UnityEngine.Random.Range(1, 4);
			switch (randNum)
			{
			case 1:	message = LocalPush_MessageLunchTime1;	break;
			case 2:	message = LocalPush_MessageLunchTime2;	break;
			case 3:	message = LocalPush_MessageLunchTime3;	break;
			}

			SetLocalNotification(idList[i], message, delay);

			// 24時間後.
			dateTimeStart = dateTimeStart.AddSeconds(LunchInterval);
		}

	}


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : ローカルプッシュ通知登録帰還お知らせ.                            */
	/// <summary>                                                                      */
	/// ローカルプッシュ通知登録帰還お知らせ.                                          */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	public void SetLocalPushComeBack()
	{
		// フラグ.
		int		loc_id = (int)eLocalPush.ComeBack;
		if (CheckPushEnable(loc_id) == false)
		{
			return;
		}

		// id リスト.
		List<int> idList = new List<int>();
		idList.Add((int)eLocalPush.ComeBack);
		idList.Add((int)eLocalPush.ComeBack2);
		idList.Add((int)eLocalPush.ComeBack3);
		idList.Add((int)eLocalPush.ComeBack4);
		idList.Add((int)eLocalPush.ComeBack5);

		// Starts at 72 hours and doubles on each pass: 72, 144, 288, 576 and 1152 hours.
		double	dSecond = ComeBackTime;

		// Each id is cleared first, so running this method again restarts the whole series from
		// now.
		for (int i = 0; i < idList.Count; ++i)
		{
			// 登録前に前回登録していた同一IDのプッシュ通知を削除.
			DeleteLocalNotificationWithId(idList[i]);

			// Hours to seconds: 72 hours gives 259200, and the fifth, 1152 hours, gives 4147200,
			// well within int range.
			int delay = (int)(dSecond * 60d * 60d);
			string message = string.Empty;

			// ランダムで一個適応される.
			int randNum = (int)UnityEngine.Random.Range(1, 4);
			switch (randNum)
			{
				case 1:	message = LocalPush_MessageComeBack1;	break;
				case 2:	message = LocalPush_MessageComeBack2;	break;
				case 3:	message = LocalPush_MessageComeBack3;	break;
			}

			SetLocalNotification(idList[i], message, delay);

			// 倍にして待つ.
			dSecond *= 2.0;
		}
	}
	#endregion	// End of Function region.
}
