/*
 * Plays the reveal effect for a newly obtained card. It fades in, slides the card in, and shows
 * the rarity text and one star per rarity level, with particles and sound chosen by rarity. Init
 * starts it; AnimatorStart adds animation events to the clip that call CardMove, ShowRarityString,
 * ShowRarityStar and EndProduction by name. Screen taps call whatever tapCallback holds: first
 * EndProduction, which skips to the end, then either TransitionNext to open the card detail menu
 * when isSingle is set, or DeleteMy to run the end callback and destroy this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductionNewCard : MonoBehaviour {

	private const int CONST_RARITY_MAX = 6;

	[Header("---手に入れたカードを表示するオブジェクト")]
	[SerializeField] private UITexture getCardTexture;
	[Header("---カードのフレームプレハブ")]
	[SerializeField] private GuardianDetailCardFrame cardFramePrefab;
	private System.Action endCallback;

	private Data_card getCardData;

	[Header("---演出制御用Animator")]
	[SerializeField] private Animator animator;

	[Header("---フェードアウトにかける時間"), SerializeField]
	private float m_fadeInTime = 2.0f;
	
	[SerializeField] private AnimationClip clip;
	
	[Header("---depth操作用UIPanel")]
	[SerializeField] UIPanel m_panel;
	public int PanelDepth { set { m_panel.depth = value; } }

	[Header("---画面タップ判定用Listener")]
	[SerializeField] private UIEventListener m_listener;

	[Header("---タップを促す文字")]
	[SerializeField] private UILabel tapLabel;	
	
	private System.Action tapCallback;

	[Header("---レアリティ文字表示用プレハブ")]
	[SerializeField] private GameObject[] rarityStringPrefab;
	// レアリティ文字表示
	private GameObject rarityStringObj;

	[Header("---レアリティ星マーク表示用プレハブ")]
	[SerializeField] GameObject[] rarityStarPrefab;

	[Header("---演出用のパーティクル(新しい方)")]
	[SerializeField] GameObject[] particles;

	[Header("---(旧:ただし使用する可能性もあるため残しておく)")]
	[SerializeField] UnityEngine.ParticleSystem[] particleList;
	/// <summary>
	/// One slot per star, up to CONST_RARITY_MAX; ShowRarityStar treats a filled slot as already
	/// shown and does not create that star again.
	/// </summary>
	private GameObject[] starObjs = new GameObject[CONST_RARITY_MAX];
	
	private GameObject particle;
	
	private uint rarity;
	private uint rarityCount;
	Animator starAnimator;

	private bool m_TransitionFlag = false;

	bool isSingle;

	void OnEnable()
	{
		// After TransitionNext has set the flag, re-enabling this object destroys it.
		if (!m_TransitionFlag) return;

		DeleteMy();
	}

	void Start()
	{
		m_listener.onClick = OnScreenClicked;
	}

	void Update()
	{

	}

	public void Init(Data_card _card, Texture2D tex, bool _isSingle, System.Action _callback=null, byte _omake = 0)
	{
		endCallback = _callback;
		// The first tap skips the effect; EndProduction then swaps in the next handler.
		tapCallback = EndProduction;
		isSingle = _isSingle;
		omake = _omake;

		getCardTexture.mainTexture = tex;

		getCardData = _card;

		GameObject frameObj = null;
		GuardianDetailCardFrame frame = null;
		frameObj = Instantiate(cardFramePrefab.gameObject) as GameObject;
		Util.SetLayer(frameObj, gameObject.layer);
		Util.Attach(getCardTexture.gameObject.transform, frameObj.transform);
		frame = frameObj.GetComponent<GuardianDetailCardFrame>();
		if (_card != null)
		{
			frame.Init(_card.mst, _card.limit_break_count);
		}
		frame.SetScale(0.7f, 0.7f);
		Fade.In(m_fadeInTime, Color.white);

		rarity = _card.mst.rarity;
		AnimatorStart(false);

		CreateParticle(rarity);

		//----------------
		//SE
		uint SE_IDX = 0;
		// Rarity 1 to 3 plays sound 101, 4 to 5 plays 102, and 6 or above plays 103.
		if (_card.mst.rarity <= 3)
		{
			SE_IDX = 101;
		}
		else if (_card.mst.rarity <= 5)
		{
			SE_IDX = 102;
		}
		else if (_card.mst.rarity >= 6)
		{
			SE_IDX = 103;
		}
		SoundManager.PlaySE(SE_IDX);
		//----------------
	}

	private int GetCreateParticleIndex(uint _rarity)
	{
		// Maps rarity pairs to particle prefab indices 1 to 3; any other rarity, including 0, uses
		// index 0.
		switch (_rarity)
		{
			case 1:
			case 2:
				return 1;
			case 3:
			case 4:
				return 2;
			case 5:
			case 6:
				return 3;
		}
		return 0;
	}

	//演出用パーティクルの生成
	private void CreateParticle(uint _rarity)
	{
		particle = Instantiate(particles[GetCreateParticleIndex(_rarity)]) as GameObject;
		if (particle == null)
		{
			return;
		}
		Util.Attach(this.gameObject.transform, particle.transform);
		UnityEngine.ParticleSystem[] pl = particle.GetComponentsInChildren<UnityEngine.ParticleSystem>();
		foreach(UnityEngine.ParticleSystem p in pl)
		{
			if(p != null)
			{
				p.Play();
			}
		}
	}

	public void AnimatorStart(bool _isSkip)
	{
		animator.enabled = true;
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		// Restarts the current state at normalized time 0, or jumps to 1, the end, when skipping.
		animator.Play(info.nameHash, 0, _isSkip ? 1 : 0);
		if (!_isSkip)
		{
			//---------------
			//SE
			int SE_NUM = GetCreateParticleIndex(rarity);
			if (SE_NUM == 1)
			{
				SoundManager.PlaySE(101);
			}
			else if (SE_NUM == 2)
			{
				SoundManager.PlaySE(102);
			}
			else if (SE_NUM == 3)
			{
				SoundManager.PlaySE(103);
			}
			//---------------
			StartCoroutine(AddAnimEvent("CardMove", 0.0f));
			// Event times are fractions of the clip length. With a 2-second clip, ShowRarityString
			// fires at 0.4 s, ShowRarityStar at 0.7 s and EndProduction at 2 s.
			StartCoroutine(AddAnimEvent("ShowRarityString", 0.2f));
			StartCoroutine(AddAnimEvent("ShowRarityStar", 0.35f));
			StartCoroutine(AddAnimEvent("EndProduction", 1.0f));
		}
	}

	public void CardMove()
	{

		Debug.Log("CardMove");
		Hashtable hash = new Hashtable();
		hash.Add("from", -500.0f);
		hash.Add("to", 0.0f);
		hash.Add("speed", 1000.0f);
		hash.Add("looptype", iTween.LoopType.none);
		hash.Add("onupdate", "MoveTo");
		hash.Add("onupdatetarget", this.gameObject);
		hash.Add("easetype", iTween.EaseType.easeOutBack);		
		hash.Add("ignoretimescale", false);

		// iTween animates a value from -500 to 0 and calls MoveTo on this object with the current
		// value on each update.
		iTween.ValueTo(this.gameObject, hash);
	}

	// カードの位置を移動
	public void MoveTo(float value)
	{
		// Moves the texture's parent and keeps its x and z, so the frame attached under the
		// texture moves with it.
		var pos = getCardTexture.transform.parent.localPosition;
		getCardTexture.transform.parent.localPosition = new Vector3(pos.x, value, pos.z);
	}

	// レアリティ文字表示
	public void ShowRarityString()
	{
		
		if (rarity <= 0)
		{
			return;
		}

		if (rarityStringObj != null)
		{
			return;
		}

		// The prefab index is rarity minus one, so rarity 1 uses the first prefab; the
		// existing-object check stops a second creation if the event fires again.
		var go = Instantiate(rarityStringPrefab[rarity - 1]) as GameObject;
		rarityStringObj = go;
		Util.Attach(this.transform, go.transform);
		go.transform.localPosition = new Vector3(0.0f, 410.0f, 0.0f);
	}

	//	レアリティ数の星を演出つきで表示させます
	//	RarityStarAnimは何度もコールされる関数なので名称を変えています
	public void ShowRarityStar()
	{
		if(rarity <= 0)
		{
			return;
		}


		// rarityCount indexes the next star; it starts at 0 and RarityStarAnim advances it.
		if(starObjs[rarityCount] != null)
		{
			return;
		}

		var go = Instantiate(rarityStarPrefab[rarityCount]) as GameObject;
		starObjs[rarityCount] = go;
		Util.Attach(this.transform, go.transform);
		go.transform.localPosition = new Vector3(0.0f, -370.0f, 0.0f);
		starAnimator = go.GetComponent<Animator>();

		StartCoroutine(RarityStarAnim());
	}

	public IEnumerator RarityStarAnim()
	{
		//-------------------
		//SE
		SoundManager.PlaySE(111);
		//-------------------
		yield return new WaitForSeconds(0.3f);
		AnimatorStateInfo info = starAnimator.GetCurrentAnimatorStateInfo(0);
		// Waits while the star's animator is still in the state named for the current count, for
		// example "Base Layer.raritystar_02" for index 2.
		while (info.nameHash == Animator.StringToHash("Base Layer.raritystar_"+rarityCount.ToString("00")))
		{
			yield return null;
			info = starAnimator.GetCurrentAnimatorStateInfo(0);
		}

		// Chains the stars: each finished star increments the count and creates the next one until
		// the count reaches rarity.
		if (++rarityCount < rarity)
		{
			ShowRarityStar();
		}
	}

	public IEnumerator AddAnimEvent(string _eventName, float _startTime)
	{
		// Waits one frame, then adds the event only if the clip has none for that function name,
		// so replays do not stack duplicate events.
		yield return null;
		foreach (AnimationEvent existing in clip.events)
		{
			if (existing.functionName == _eventName)
			{
				yield break;
			}
		}
		AnimationEvent animEvent = new AnimationEvent();
		animEvent.functionName = _eventName;
		animEvent.time = clip.length * _startTime;
		clip.AddEvent(animEvent);
	}

	// 演出の終了
	void EndProduction()
	{
		AnimatorStart(true);

		Hashtable hash = new Hashtable();
		hash.Add("from", 1.0f);
		hash.Add("to", 0.0f);
		hash.Add("speed", 1.0f);
		// A ping-pong value from 1 to 0 drives tapLabel's alpha through ValueTo, so the tap prompt
		// pulses.
		hash.Add("looptype", iTween.LoopType.pingPong);
		hash.Add("onupdate", "ValueTo");
		hash.Add("onupdatetarget", this.gameObject);
		hash.Add("easetype", iTween.EaseType.easeInOutQuad);		
		hash.Add("ignoretimescale", true);

		iTween.ValueTo(this.gameObject, hash);

		if(isSingle)
		{
			tapCallback = TransitionNext;
		}
		else
		{
			tapCallback = DeleteMy;
		}		
	}
	
	// 文字の消失
	public void ValueTo(float _value)
	{
		tapLabel.alpha = _value;
	}
	void TransitionNext()
	{
		particle.SetActive(false);

		m_panel.enabled = false;
		// Setting the flag makes a later OnEnable destroy this object.
		m_TransitionFlag = true;
		Hashtable hash = new Hashtable();
		hash["Data_card"] = getCardData;
		hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
		hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Detail;
		SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail", hash);

		// When omake is 1, an extra alert is shown after the detail menu is loaded.
		if (omake == 1)
		{
			PopupAlert.CreateOk(Global.GetText("gacha_omake_title"), Global.GetText("gacha_omake_message"), null);
		}
    }
    private byte omake;

	private void DeleteMy()
	{
		if (endCallback != null)
		{
			endCallback();
		}

		// endCallback has already run by the time the object is destroyed.
		Destroy(this.gameObject);
	}

	public void OnScreenClicked(GameObject _go)
	{
		tapCallback();
	}
}
