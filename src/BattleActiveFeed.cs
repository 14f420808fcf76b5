// バトル中のフィードバック用画像の制御クラス
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleActiveFeed : MonoBehaviour
{
	[SerializeField]
	private UISprite m_Fukidashi		= null;
	/// <summary>
	/// SetMode indexes this array by Mode value and activates only the matching object, so its
	/// order must follow Die, Stamp, UnisonTime, UnisonCombo.
	/// </summary>
	[SerializeField]
	private GameObject[] m_ModeObjs		= null;

	[Header("Die")]
	[SerializeField]
	private UILabel m_DieLabel			= null;

	[Header("Stamp")]
	[SerializeField]
	private UILabel m_StampLabel		= null;
	[SerializeField]
	private UISprite m_StampSprite		= null;

	[Header("UnisonTime")]
	[SerializeField]
	private UILabel m_UnisonTimeLabel	= null;
	[SerializeField]
	private UIProgressBar m_UnisonTimeBar= null;

	[Header("UnisonCombo")]
	[SerializeField]
	private UISprite m_UnisonComboAttrIcon= null;
	[SerializeField]
	private UISprite m_UnisonComboSprite= null;

	// 画像Load
	private UIAtlas m_StampAtlas		= null;
	/// <summary>
	/// A value of 0 means the stamp atlas is not loaded yet; once loaded, the atlas is kept and
	/// released in OnDestroy.
	/// </summary>
	private ulong m_StampKey			= 0;

	// モード処理
	private System.Func<Hashtable, IEnumerator>[] m_ModeFunc	= null;
	// モード
	private Mode m_Mode					= Mode.Die;
	// コルーチン
	private Coroutine m_ModeCoroutine	= null;
	// キュー
	private Queue<FeedData> m_FeedQueue	= null;
	// 予約
	private FeedData m_FeedReserve;
	// フラグ1
	private bool m_CanInterrupt			= true;

	// モード
	public enum Mode
	{
		Die,
		Stamp,
		UnisonTime,
		UnisonCombo,
		None,
	}

	private void Awake()
	{
		// SetMode indexes this array with (int)mode, so its order must match the enum; Mode.None
		// has no entry and must not be queued.
		m_ModeFunc = new System.Func<Hashtable, IEnumerator>[]
		{
			Mode_Die,
			Mode_Stamp,
			Mode_UnisonTime,
			Mode_UnisonCombo,
		};

		m_FeedQueue					= new Queue<FeedData>();
		// A reserve mode of None means EndMode hides the panel instead of resuming a mode.
		m_FeedReserve.m_Mode		= Mode.None;
		m_FeedReserve.m_Hash		= new Hashtable();
	}

	private void Start()
	{
		m_CanInterrupt				= true;
		m_ModeCoroutine				= null;
	}

	/// <summary>
	/// Shows at most one queued feed per frame, and only while the running mode has allowed
	/// interruption.
	/// </summary>
	private void Update()
	{
		// 中断可能かつキューが溜まってたら
		if (m_FeedQueue.Count > 0 && m_CanInterrupt)
		{
			// 先頭を取得
			FeedData nextData = m_FeedQueue.Dequeue();

			// 再生中の処理を停止
			if (m_ModeCoroutine != null)
			{
				// Stopping the coroutine this way skips its EndMode, so a Unison mode's reserve
				// stays set and is resumed when the new feed ends.
				StopCoroutine(m_ModeCoroutine);
				m_ModeCoroutine		= null;
			}

			// モード変更
			SetMode(nextData.m_Mode, nextData.m_Hash);
		}
	}

	private void OnDestroy()
	{
		if (m_StampKey != 0)
		{
			ResourcesLoad.Unload(m_StampKey);
			m_StampKey				= 0;
		}
	}

	// フィードバック発動
	public void AddFeed(Mode mode, Hashtable hash)
	{
		// Only enqueues the feed; Update shows it on a later frame once interruption is allowed.
		FeedData data;
		data.m_Mode					= mode;
		data.m_Hash					= hash;
		m_FeedQueue.Enqueue(data);
	}

	// モード変更
	private void SetMode(Mode mode, Hashtable hash)
	{
		m_Mode						= mode;

		// オブジェクトのアクティブ切り替え
		for (int ii = 0; ii < m_ModeObjs.Length; ii++)
		{
			// For example, Stamp (1) activates only m_ModeObjs[1].
			m_ModeObjs[ii].SetActive(ii == (int)m_Mode);
		}

		// フラグOFF
		m_CanInterrupt				= false;

		// モードコルーチン起動
		m_ModeCoroutine				= StartCoroutine(m_ModeFunc[(int)m_Mode](hash));

		// Tween
		Tween(0.0f, 1f, 0.2f, "easeOutBack");
	}

	// モード終了
	private void EndMode()
	{
		// 予約があったら
		if (m_FeedReserve.m_Mode != Mode.None)
		{
			// 予約モードに
			SetMode(m_FeedReserve.m_Mode, m_FeedReserve.m_Hash);
		}
		else
		{
			// Tween
			Tween(1f, 0.0f, 0.2f, "easeInBack");

			// フラグOn
			m_CanInterrupt			= true;
			// コルーチン停止
			m_ModeCoroutine			= null;
		}
	}

	// 死亡
	private IEnumerator Mode_Die(Hashtable hash)
	{
		// Die never re-enables interruption, so queued feeds wait the full 5 seconds.
		m_DieLabel.text								= UtilText.GetText("ActiveFeed_Die");

		yield return StartCoroutine(Wait(5f));

		EndMode();
	}

	// スタンプ
	private IEnumerator Mode_Stamp(Hashtable hash)
	{
		// The hash must hold a string "stamp" and a float "center"; "center" is the starting y
		// position.
		string stamp			= (string)hash["stamp"];
		float center			= (float)hash["center"];

		m_StampSprite.transform.localScale			= Vector3.zero;
		m_StampLabel.text							= string.Empty;

		Vector3 startPos		= new Vector3(134f, center, 0f);
		Vector3 endPos			= new Vector3(48f, 0f, 0f);

		int startSize			= 220;
		int endSize				= 40;

		// The atlas is loaded on the first stamp only, and its callback stores the key and atlas
		// that later stamps reuse.
		if (m_StampKey == 0)
		{
			yield return StartCoroutine(ResourcesLoad.LoadStamp("StampAtlas",
				(key, atlas) =>
				{
					m_StampKey						= key;
					m_StampAtlas					= atlas;
				}));
		}

		m_StampSprite.atlas							= m_StampAtlas;
		m_StampSprite.spriteName					= stamp;
		m_StampSprite.width							= startSize;
		m_StampSprite.height						= startSize;
		m_StampSprite.transform.localPosition		= startPos;

		m_StampSprite.transform.localScale			= Vector3.one;

		yield return StartCoroutine(Wait(1f));

		m_StampLabel.text							= UtilText.GetText("Stamp" + stamp);

		// Interruption is allowed only after the stamp has shown for 1 second.
		m_CanInterrupt								= true;

		float time				= 0f;

		// 0.5s かけて縮小移動
		do
		{
			time								+= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			// Example: at time 0.25 the rate is 0.5, so size is 220 + (int)(-180 × 0.5) = 130 and
			// x is 91. The rate can pass 1 on the last frame, so the final values are set again
			// after the loop.
			float rate							= time / 0.5f;

			m_StampSprite.width					= startSize + (int)((endSize - startSize) * rate);
			m_StampSprite.height				= startSize + (int)((endSize - startSize) * rate);
			m_StampSprite.transform.localPosition = startPos + (endPos - startPos) * rate;

			yield return null;

		} while (time < 0.5f);

		m_StampSprite.width							= endSize;
		m_StampSprite.height						= endSize;
		m_StampSprite.transform.localPosition		= endPos;

		yield return StartCoroutine(Wait(5f));

		EndMode();
	}

	// ユニゾンタイム
	private IEnumerator Mode_UnisonTime(Hashtable hash)
	{
		// The hash must hold a float "time". The mode registers itself as the reserve, so a feed
		// that interrupts it hands back to it when that feed ends.
		float time				= (float)hash["time"];

		m_FeedReserve.m_Mode	= Mode.UnisonTime;
		m_FeedReserve.m_Hash	= hash;

		m_UnisonTimeBar.value		= 1.0f;

		m_CanInterrupt			= true;

		do
		{
			yield return null;

			// The bar shows the remaining fraction; for example, 6 left of 12 gives 0.5.
			m_UnisonTimeBar.value = BattleManager.photon.unisonTime / time;
		}
		while (BattleManager.photon.unisonTime > 0.0f);

		// The reserve is cleared before EndMode so that EndMode hides the panel instead of
		// restarting this mode.
		m_FeedReserve.m_Mode	= Mode.None;
		m_FeedReserve.m_Hash	= null;

		EndMode();
	}

	// ユニゾンコンボ
	private IEnumerator Mode_UnisonCombo(Hashtable hash)
	{
		// The hash must hold a byte "attr" (an index into ATTR_COLOR) and an int "combo"; a combo
		// of 7 gives sprite "bat_unison_07".
		byte attr				= (byte)hash["attr"];
		int combo				= (int)hash["combo"];

		m_FeedReserve.m_Mode	= Mode.UnisonCombo;
		m_FeedReserve.m_Hash	= hash;

		// 属性アイコンの色
		m_UnisonComboAttrIcon.color					= Configuration.ATTR_COLOR[attr];

		// コンボ数画像
		m_UnisonComboSprite.spriteName				= "bat_unison_" + combo.ToString("00");

		m_CanInterrupt			= true;

		do
		{
			yield return null;
		}
		while (BattleManager.photon.unisonTime > 0.0f);

		m_FeedReserve.m_Mode	= Mode.None;
		m_FeedReserve.m_Hash	= null;

		EndMode();
	}

	// Tween
	private void Tween(float start, float end, float time, string ease)
	{
		// A tween that is still running is stopped so that opening and closing never run at the
		// same time.
		if (GetComponent<iTween>() != null)
		{
			iTween.Stop(gameObject);
		}

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", start, "to", end, "time", time, "easeType", ease,
			"loopType", "none", "delay", 0.0f,
			"onupdate", "TweenAnim", "onupdatetarget", gameObject
			));
	}

	// Tween処理
	private void TweenAnim(float val)
	{
		// Only x is scaled, so the panel opens and closes horizontally.
		Vector3 vec				= new Vector3(val, 1f, 1f);

		transform.localScale	= vec;
	}

	// 指定秒数待機
	private IEnumerator Wait(float seconds)
	{
		float time				= 0.0f;

		do
		{
			// Uses the battle time manager's delta, and the do-while always waits at least one
			// frame.
			time				+= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			yield return null;
		}
		while (time < seconds);
	}

	private struct FeedData
	{
		public Mode m_Mode;
		public Hashtable m_Hash;
	}
}
