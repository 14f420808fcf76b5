/*
 * Runs the shared kingdom layer that a MenuKingdomBehaviour menu attaches under itself. On Start
 * it finds that behaviour, reparents under it and requests kingdom/index, whose callback fills
 * factory_list and the cleared stage IDs, picks the background by kingdom level and sets
 * isInitialize. ConnectionEnd waits on that flag before loading the SD character and pushing
 * factory data to the MenuFactoryItem objects. Each frame Update polls for a finished
 * construction, calls kingdom/buildComplete and then refreshes the items, the background and a
 * completion popup, while the character wanders between factory path nodes. Static helpers test
 * zill, materials and cleared stages against the player's data, reaching this object through the
 * weak Instance reference.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beltelio; 

public class MenuKingdomCommon : MenuBehaviour
{
	/// <summary>
	/// Pairs a minimum kingdom level with the background prefab shown from that level up;
	/// UpdateBackground picks the highest entry whose level is not above the current kingdom level.
	/// </summary>
	[System.Serializable]
	public class BackgroundData
	{
		public int kingdomLevel;
		public GameObject prefab;
	}

	/// <summary>
	/// States of the SD character loop in UpdateSdChara: Wait picks a new target, Move walks the
	/// path, and Correct then Happy play a reaction set by SetSdCharaAction before returning to
	/// Wait.
	/// </summary>
	private enum eSdCharaActionType
	{
		Wait	= 0,
		Move	= 1,
		Correct	= 2,
		Happy	= 3,
	}

	//====================================================================
	//	projectからの参照項目
	//--------------------------------------------------------------------
	[Header("---施設要素")]
	[SerializeField] private List<MenuFactoryItem>	factoryItems;
	[Header("---NPCキャラクター")]
	[SerializeField] private MenuNpcCharacter		_npcCharacter;
	[Header("---切り替え用背景")]
	[SerializeField] private List<BackgroundData>	backgroundDatas = new List<BackgroundData>();
	[Header("---復興完了時NPCメッセージ(全メニュー共通)")]
	[SerializeField] private MenuNpcMessage.NpcMessageData		buildCompleteMessageData;
	[SerializeField, Header("---復興完了通知Prefab")] GameObject		prefBuildComplete;
	[SerializeField, Header("---ちびキャラSpineControl")] private SpineControl sdChara;
	[SerializeField, Header("---ちびキャラ経路探索ルート")] private GameObject factoryPathRoot;
	[Header("---背景配置Panel")]
	[SerializeField] private UIPanel panelBackground;
	[SerializeField, Header("---ちびキャラ、エフェクト配置用Panel")] private UIPanel panelCenter;
	[Header("---レンダーキュー更新クラス")]
	[SerializeField] private UpdateRenderQueue updateRenderQueue;
	[Header("---一枚絵背景Texture")]
	[SerializeField] private UITexture textureBackground;

	//====================================================================
	//	メンバ
	//--------------------------------------------------------------------
	private List<uint> clear_stage_ids = new List<uint>();
	private GameObject background;
	private GameObject currentBackgroundPrefab;
	/// <summary>
	/// Particle materials of the current background, collected so the render-queue callback set in
	/// Start can keep them at the panel's starting queue.
	/// </summary>
	private List<Material> backgroundEffectMaterials = new List<Material>();
	/// <summary>
	/// Set at the end of the kingdom/index callback; ConnectionEnd and the completion polling in
	/// Update wait until it is true.
	/// </summary>
	private bool isInitialize;
	/// <summary>
	/// Keeps kingdom/buildComplete requests from overlapping; cleared on success or in
	/// FailedBuildComplete.
	/// </summary>
	private bool isCallingBuildCompleteApi;
	/// <summary>
	/// True once InitSD's completion callback has run; sdCharaSkeleton is null before that, so the
	/// render-queue callback and UpdateSdChara check this flag first.
	/// </summary>
	private bool isSdCharaLoadEnd;
	private FactoryPath factoryPath;
	private eSdCharaActionType sdCharaActionType;
	/// <summary>
	/// Seconds left before the current state acts again; decremented by Time.deltaTime.
	/// </summary>
	private float sdCharaActionWait;
	private SkeletonAnimation sdCharaSkeleton;
	private Action correctCallback;
    /// <summary>
    /// Lets only the first call of ConnectionEnd past initialization do its work.
    /// </summary>
    private bool isCall;
    /// <summary>
    /// Frames left before Update may send another completion request; it drops by one per Update
    /// call, so it counts frames, not seconds.
    /// </summary>
    private int m_waitTime;
	private readonly int WaitTime = 400;
	//====================================================================
	//	関数
	//--------------------------------------------------------------------
	void Awake()
	{
		base.Awake();

		// Publishes this instance for the static Instance property; a WeakReference does not keep
		// the object from being collected.
		s_Instance = new WeakReference(this);
		factoryPath = new FactoryPath(factoryPathRoot);
		// Starts the SD character at a random factory's path node; factoryItems must not be empty,
		// or the index throws.
		int index = UnityEngine.Random.Range(0, factoryItems.Count);
		factoryPath.SetCurrentNode(factoryItems[index].pathNode);
		// Stays off until kingdom/index returns twitter_cure_flag.
		this.canUseTwitterCureButton = false;
	}

	void Start()
	{
		base.Start();

		// Prefers the behaviour recorded as last data on the menu root and falls back to the top
		// of the menu stack; if neither is found, the component destroys itself.
		MenuKingdomBehaviour kingdomBehaviour = menuRoot.LastData("MenuKingdomBehaviour") as MenuKingdomBehaviour;
		if (kingdomBehaviour == null)
		{
			kingdomBehaviour = menuRoot.menuStack.Peek() as MenuKingdomBehaviour;
		}

		if (kingdomBehaviour != null)
		{
			kingdomBehaviour.SetKingdomCommon(this);
			SetTextureBackground(kingdomBehaviour.textureBackground);
			SetParent(kingdomBehaviour.transform);
			// Starts the asynchronous kingdom/index request; enableBuildComplete is set now, but
			// Update still waits for isInitialize.
			CallReceiveKingdomApi();
			enableBuildComplete = true;
		}
		else
		{
			Debug.LogError("MenuKingdomBehaviourが見つかりませんでした。");
			Destroy(this);
		}

        // カスタムコールバックを設定する
		this.updateRenderQueue.callback = delegate (UIPanel panel) {
            if (panel == null)
            {
                return;
            }

            if (isSdCharaLoadEnd)
            {
                sdChara.SetUIPanelRenderQueue(panel);
                sdCharaSkeleton.skeleton.A = panel.finalAlpha;
            }
            foreach (Material mat in this.backgroundEffectMaterials)
            {
                mat.renderQueue = panel.startingRenderQueue;
            }
        };

		// Passes the factories' parent and the first two factory items to the second tutorial, so
		// at least two factory items are required.
		MenuTutorial.secondTutoRun( TutorialManager.eDegreeOfProgressSecond.Kingdom, new object[]{this.factoryItems[0].transform.parent.gameObject,factoryItems[0].gameObject,factoryItems[1].gameObject} );
	}

	/// <summary>
	/// MenuKingdomBehaviourから呼び出されます
	/// </summary>
	public IEnumerator ConnectionEnd()
	{
		//　通信完了してるかどうか
		while( isInitialize == false )
		{
			yield return null;
		}

		// Calls made after initialization, other than the first, end here without reloading the
		// character.
		if( isCall == true )
		{
			yield break;
		}
		isCall = true;
		
		// Loads the SD character with the walk animation; the callback places it at the current
		// path node, and only then are UpdateSdChara and the render-queue callback allowed to use
		// it.
		sdChara.InitSD(1, "walk_right", true, () =>
		{
			sdChara.transform.localPosition = factoryPath.currentPosition;
			sdChara.SetFlipX(false);
			
			isSdCharaLoadEnd = true;
			sdCharaSkeleton = sdChara.GetComponent<SkeletonAnimation>();
		});

		// Waits one frame, then pushes factory_list, filled by kingdom/index, to each factory
		// item.
		yield return null;

		UpdateFactoryList(factory_list);
	}

	void Update()
	{
        // After a completion request, this holds new checks off for up to 400 frames; a response
        // that reports a level-up cuts the wait to 1 frame.
        if (this.m_waitTime > 0)
        {
            m_waitTime--;
        }
		// A completion request is sent only when the kingdom data has loaded, no popup has paused
		// checks, no request is in flight, the wait has run out, and the top menu opts in through
		// buildCompleteCheck.
		if( isInitialize && enableBuildComplete && !isCallingBuildCompleteApi && this.m_waitTime <= 0)
		{
			MenuKingdomBehaviour kingdomBehaviour = menuRoot.menuStack.Peek() as MenuKingdomBehaviour;
			if (kingdomBehaviour != null && kingdomBehaviour.buildCompleteCheck)
			{
				if( CheckAnyFactoryBuildComplete() )
				{
					CallBuildCompleteApi(kingdomBehaviour);
				}
			}
		}
		UpdateSdChara();
	}

	void OnDestroy()
	{
		// Drops the skeleton, texture and particle-material references and clears the static
		// instance, so Instance returns null afterwards.
		sdCharaSkeleton = null;
		textureBackground.mainTexture	= null;

		for (int i = 0; i < backgroundEffectMaterials.Count; i++)
		{
			backgroundEffectMaterials[i] = null;
		}
		backgroundEffectMaterials.Clear();
		backgroundEffectMaterials.TrimExcess();
		backgroundEffectMaterials = null;

		s_Instance = null;
	}

	public void SetTextureBackground(Texture tex)
	{
		// A null texture hides the single-image background instead of showing an empty one.
		if (tex == null)
		{
			textureBackground.gameObject.SetActive(false);
		}
		else
		{
			textureBackground.gameObject.SetActive(true);
			textureBackground.mainTexture	= tex;
		}
	}

	/// <summary>
	/// 背景情報更新
	/// </summary>
	private void UpdateBackground( uint newLevel,bool isInit )
	{
		// Sorts ascending by kingdomLevel on the first call only, so the scan below ends on the
		// highest level not above newLevel.
		if( isInit )
		{
			backgroundDatas.Sort(( a, b ) => { return a.kingdomLevel - b.kingdomLevel; });
		}

		BackgroundData data = null;

		// Defaults to the lowest entry, so a level below every threshold still gets a background;
		// an empty list throws here. Example: with thresholds 1, 3 and 5 and newLevel 4, the entry
		// for 3 is chosen.
		data = backgroundDatas[0];
		foreach (var d in backgroundDatas)
		{
			if (d.kingdomLevel <= newLevel) data = d;
		}

		// Rebuilds only when the chosen prefab differs from the one on screen, so repeated calls
		// at the same level do nothing.
		if (data != null && currentBackgroundPrefab != data.prefab)
		{
			GameObject oldObj = background;
			background = Instantiate(data.prefab) as GameObject;
			Vector3 pos = background.transform.localPosition;
			Util.Attach(panelBackground.transform, background.transform);
			background.transform.localPosition = pos;
			currentBackgroundPrefab = data.prefab;
			// Destroys the old background only after the new one is attached.
			if (oldObj != null)
			{
				Destroy(oldObj);
			}

			// Rebuilds the material list from the new background's particle systems, so the
			// render-queue callback targets only the current materials.
			for (int i = 0; i < backgroundEffectMaterials.Count; i++)
			{
				backgroundEffectMaterials[i] = null;
			}
			backgroundEffectMaterials.Clear();
			backgroundEffectMaterials.TrimExcess();
			var particles = background.GetComponentsInChildren<ParticleSystem>();
			foreach (var p in particles)
			{
				if (p.renderer != null && p.renderer.material != null)
				{
					backgroundEffectMaterials.Add(p.renderer.material);
				}
			}
		}
	}

	/// <summary>
	/// SDキャラクタ更新
	/// </summary>
	private void UpdateSdChara()
	{
		if (!isSdCharaLoadEnd) return;

		// While a wait is pending the state does not change, but the position is still synced at
		// the end.
		if (sdCharaActionWait > 0f)
		{
			sdCharaActionWait -= Time.deltaTime;
		}
		else
		{
			switch (sdCharaActionType)
			{
				case eSdCharaActionType.Wait:
				{
					// Chooses a random factory other than the current one by rolling over Count-1
					// and skipping past currentIndex. Example: with 4 factories and current index
					// 1, rolls 0, 1 and 2 map to 0, 2 and 3.
					var currentIndex = factoryItems.FindIndex(x => x.pathNode == factoryPath.currentFactoryPath);
					var index = currentIndex > -1 ? UnityEngine.Random.Range(0, factoryItems.Count - 1) : UnityEngine.Random.Range(0, factoryItems.Count);
					if (currentIndex > -1 && index >= currentIndex)
					{
						index++;
					}
					// FindRoot sets a route from the current node to the chosen factory's node,
					// and Move then advances along it.
					factoryPath.FindRoot(factoryItems[index].pathNode);
					sdCharaActionType = eSdCharaActionType.Move;
					sdChara.ChangeAnim("walk_right", true, false);
					break;
				}
				case eSdCharaActionType.Move:
				{
					// Moves 25 units per second; Move returns true on arrival, which starts a
					// pause of 3 to 5 seconds before the next target.
					float moveDist = 25f * Time.deltaTime;
					if (factoryPath.Move(moveDist))
					{
						sdCharaActionType = eSdCharaActionType.Wait;
						sdCharaActionWait = UnityEngine.Random.Range(3f, 5f);
					}
					else
					{
						// Flips the sprite while it moves left.
						sdChara.SetFlipX(factoryPath.isLeftMove);
					}
					break;
				}
				case eSdCharaActionType.Correct:
				{
					// Correct holds the caller's animation for the 3 seconds set in
					// SetSdCharaAction, then switches to happy for another 3 seconds.
					sdCharaActionType = eSdCharaActionType.Happy;
					sdCharaActionWait = 3f;
					sdChara.ChangeAnim("happy", true, false);
					break;
				}
				case eSdCharaActionType.Happy:
				{
					// After the happy animation the optional callback runs and wandering resumes.
					if (correctCallback != null)
					{
						correctCallback();
					}
					sdCharaActionType = eSdCharaActionType.Wait;
					break;
				}
			}
		}
		// The sprite follows factoryPath every frame, including during waits.
		sdChara.transform.localPosition = factoryPath.currentPosition;
	}

	/// <summary>
	/// SDキャラクタ正解動作設定
	/// </summary>
	public void SetSdCharaAction(uint factory_cd, string animName, Action correctCallback = null)
	{
		// factory_cd must match an entry in factoryItems; the character jumps straight to that
		// factory's node and plays animName.
		var item = factoryItems.Find(x => x.factory_cd == factory_cd);
		factoryPath.SetCurrentNode(item.pathNode);
		sdCharaActionType = eSdCharaActionType.Correct;
		sdCharaActionWait = 3f;
		sdChara.transform.localPosition = factoryPath.currentPosition;
		sdChara.ChangeAnim(animName, true, false);
		sdChara.SetFlipX(false);
		// Casts factory_cd to eFactoryType to pick a sound effect; other codes play none.
		switch((eFactoryType)factory_cd)
		{
		case eFactoryType.Farm:
			SoundManager.PlaySE(203);
			break;
		case eFactoryType.Mine:
			SoundManager.PlaySE(204);
			break;
		case eFactoryType.Forest:
			SoundManager.PlaySE(201);
			break;
		case eFactoryType.River:
			SoundManager.PlaySE(202);
			break;
		default:
			break;
		}
		this.correctCallback = correctCallback;
	}

	protected static WeakReference s_Instance = null;
	public static MenuKingdomCommon Instance
	{
		get
		{
			// Returns null when no instance is registered, when OnDestroy has cleared it, or when
			// the target has been collected.
			if (s_Instance == null || !s_Instance.IsAlive)
			{
				return null;
			}
			if (s_Instance.Target == null)
			{
				s_Instance.Target = null;
				return null;
			}
			return s_Instance.Target as MenuKingdomCommon;
		}
	}
	public List<MenuFactoryItem> factoryItemsObj
	{
		get { return factoryItems; }
	}
	/// <summary>
	/// Null until kingdom/index responds, in which case CheckAnyFactoryBuildComplete and
	/// CheckAnyReconstruction return false.
	/// </summary>
	public List<Data_factory> factory_list { get; private set; }
	public List<Data_material> material_list { get; private set; }
	public MenuNpcCharacter npcCharacter { get { return _npcCharacter; } }
	/// <summary>
	/// Cleared while the completion or reconstruction popup is open, so Update sends no completion
	/// request.
	/// </summary>
	public bool enableBuildComplete { get;  set; }
	public bool canUseTwitterCureButton { get; set; }
	public string tweetMessage { get; set; }

	/// <summary>
	/// キングドム情報を取得
	/// </summary>
	private void CallReceiveKingdomApi()
	{
		Hashtable request = new Hashtable();
		request["usr_user_id"] = Global.user.id;

		Api.Request("kingdom/index", request, (result) =>
		{
			var db = new DataBase(result);

			factory_list = db.CreateList<Data_factory>("factory_list");

			// Also refreshes the player's material list from the same response.
			menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.Material_list);// prb_003

			MenuKingdomBehaviour kingdomBehaviour = menuRoot.menuStack.Peek() as MenuKingdomBehaviour;
			if (kingdomBehaviour != null)
			{
				// Sets the NPC greeting only when no completion is due on a menu that checks for
				// completion; otherwise the message shown when the completion popup closes takes
				// its place.
				if (!kingdomBehaviour.buildCompleteCheck || !CheckAnyFactoryBuildComplete())
				{
					kingdomBehaviour.SetNpcMessage();
				}
			}

			// ============================================================================
			//	spr_002_560対応
			// ----------------------------------------------------------------------------
			string[] str_clear_ids = db.getValue<string>("clear_stage_ids").Split(',');
			// clear_stage_ids arrives as a comma-separated string, and entries that do not parse
			// as uint are skipped; for example, "3,,7" adds 3 and 7.
			uint clear_stage_id = 0;
			foreach( var id_str  in str_clear_ids )
			{
			    if( uint.TryParse( id_str, out clear_stage_id ) )
				{
					clear_stage_ids.Add(clear_stage_id);
				}
			}

			canUseTwitterCureButton = db.getBool( "twitter_cure_flag" );
			tweetMessage = db.getValue<string>("twitter_message");
			// ============================================================================
			UpdateBackground( GetKingdomLevel() ,true);

			// Set last, so ConnectionEnd and Update see factory_list, the stage IDs and the
			// background already in place.
			isInitialize = true;
		});
	}

	/// <summary>
	/// 復興完了チェック
	/// </summary>
	private void CallBuildCompleteApi(MenuKingdomBehaviour kingdomBehaviour) {
		if (isCallingBuildCompleteApi) return;
		isCallingBuildCompleteApi = true;
		Hashtable request = new Hashtable();
		request["usr_user_id"] = Global.user.id;

        // ウェイトを入れておく。
        // upズレ防止
        m_waitTime = this.WaitTime;

		Api.Request("kingdom/buildComplete", request, (result) =>
		{
			var db = new DataBase(result);

			var newList = db.CreateList<Data_factory>("factory_list");
			var updateFactory = new List<Data_factory>();
			foreach (var newData in newList)
			{
				// A factory counts as just completed when its new lv is exactly one above its
				// level in the previous factory_list, which must still be in place here. Example:
				// previous 2 and new 3 is added; a factory absent before reads 0 and is added only
				// at lv 1.
				var prevLv = GetFactoryLevel(newData.factory_cd);
				if (prevLv == newData.lv-1)
				{
					updateFactory.Add(newData);
                    this.m_waitTime = 1;
				}
			}

			factory_list = newList;

			UpdateFactoryList(factory_list);

			UpdateBackground( GetKingdomLevel(), false );

			// Builds the popup only from the factories that levelled up.
			CreateBuildCompletePopup(updateFactory);
			kingdomBehaviour.BuildComplete();

			// Cleared here on success and by FailedBuildComplete on failure, so checks can resume
			// either way.
			isCallingBuildCompleteApi = false;
		},
		FailedBuildComplete);
	}

	/// <summary>
	/// 復興完了ポップアップ表示
	/// </summary>
	private void CreateBuildCompletePopup(List<Data_factory> updateFactory)
	{
		StringBuilder sbText = new StringBuilder();
		StringBuilder sbResult = new StringBuilder();
		bool isAppendMaterialText = false;
		SoundManager.PlaySE(1008);

		foreach (Data_factory factory in updateFactory)
		{
			// Writes one block per factory (its name, a newline, and a line such as "Lv2 ⇒ Lv3"),
			// followed by a blank line.
			sbText.AppendFormat(UtilText.GetText("Kingdom_Reconstruction_Comp", "{0}\nLv{1} ⇒ Lv{2}"), GetFactoryName(factory.factory_cd), factory.lv-1, factory.lv);
			sbText.Append("\n\n");
			// Codes 1 and 2 each add their own result line per factory; codes 3 to 6 and any other
			// code share one material line, added at most once.
			switch(factory.factory_cd)
			{
				// 調合場
			case 1:
				sbResult.Append(UtilText.GetText("Kingdom_Reconstruction_Comp_Compounding", "調合できるアイテムが増えました。"));
				sbResult.Append("\n");
				break;
				// 精製場
			case 2:
				sbResult.Append(UtilText.GetText("Kingdom_Reconstruction_Comp_Purification", "精製できるジュエルが増えました。"));
				sbResult.Append("\n");
				break;
				// 薬草畑 マテリアル
			case 3:
				// 鉱山 マテリアル
			case 4:
				// 森林 マテリアル
			case 5:
				// 水源 マテリアル
			case 6:
			default:
				if(!isAppendMaterialText)
				{
					sbResult.Append(UtilText.GetText("Kingdom_Reconstruction_Comp_Material", "採取できる素材が増えました。"));
					sbResult.Append("\n");
					isAppendMaterialText = true;
				}
				break;
			}
		}

		string popupText = sbText.ToString() + sbResult.ToString();
		// With no levelled-up factories both builders are empty, so no popup is shown.
		if (string.IsNullOrEmpty(popupText)) return;

		// Drops the final character, the newline after the last result line.
		popupText = popupText.Remove(popupText.Length-1);
		var obj = Instantiate(prefBuildComplete) as GameObject;
		Util.Attach(menuRoot.global.transform, obj.transform);
		var popup = obj.GetComponent<MenuBuildCompletePopup>();

		// Completion checks stay paused until the popup closes; its callback turns them back on
		// and shows the shared completion NPC message for 3 seconds.
		enableBuildComplete = false;
		popup.Open(popupText, () =>
		{
			enableBuildComplete = true;
			npcCharacter.SetMessage(buildCompleteMessageData, 3f);
		});
	}

	/// <summary>
	/// 復興完了チェック失敗
	/// </summary>
	private IEnumerator FailedBuildComplete() {
		// Failure handler for kingdom/buildComplete; releasing the guard lets Update retry once
		// m_waitTime runs out.
		isCallingBuildCompleteApi = false;
		yield break;
	}

	/// <summary>
	/// 施設情報を更新する
	/// </summary>
	public void UpdateFactoryList(List<Data_factory> factory_list)
	{
		this.factory_list = factory_list;

		foreach (var factoryItem in factoryItems)
		{
			// Gives each factory item its matching record, or null when the list has no entry for
			// its code.
			Data_factory data = factory_list.Find(x => (uint)x.factory_cd == factoryItem.factory_cd);
			factoryItem.SetFactoryData(data);
		}
	}
	
	/// <summary>
	/// 各Panelの描画順を設定する
	/// </summary>
	/// <param name="depth"></param>
	public void SetPanelDepth(int depth)
	{
		// Orders the panels below the given depth: with depth 20 this panel gets 15, the character
		// and effects panel 14 and the background 13, so the background draws under the character.
		panel.depth = depth - 5;
		panelCenter.depth = panel.depth - 1;
		panelBackground.depth = panel.depth - 2;
	}
	
	public void SetParent(Transform parent)
	{
		// Resets the local transform so this layer lines up with its new parent, then tells the
		// panel that its parent changed.
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		panel.ParentHasChanged();
	}
	
	public uint GetKingdomLevel()
	{
		// The kingdom level is the lowest factory level; for example, levels 3, 2 and 4 give 2. An
		// empty list returns uint.MaxValue.
		uint minLevel = uint.MaxValue;
		foreach (var factory in factory_list)
		{
			minLevel = minLevel > factory.lv ? factory.lv : minLevel;
		}
		
		return minLevel;
	}
	
	public string GetFactoryName(uint factory_cd)
	{
		var factoryItem = factoryItems.Find(x => x.factory_cd == factory_cd);
		if (factoryItem != null)
		{
			return factoryItem.GetFactoryName();
		}

		return string.Empty;
	}

	public void dispFactoryName( bool disp )
	{
		foreach (var factoryItem in factoryItems)
		{
			if( disp == false )
			{
				// Hiding tweens a value from 1 to 0 over 0.4 seconds, ignoring time scale, and
				// iTween sends each value to a tweenClose method on the item's GameObject; showing
				// calls OnOpen on each item.
				iTween.ValueTo(factoryItem.gameObject, iTween.Hash(
													"from"               	, 1f					,
													"to"			    	, 0f					,
													"time"          		, 0.4f					,
													"easeType"       		, "easeInBack"			,
													"loopType"       		, "none"				,
													"onupdate"		 		, "tweenClose"			,
													"onupdatetarget" 		, factoryItem.gameObject	,
	                								"ignoretimescale"				, true
													));
			}
			else
			{
				factoryItem.OnOpen();
			}
		}
	}

	private void tweenClose( float val )
	{
		// Scales this object uniformly in x and y by val, leaving z at 1.
		Vector3 scale =	new Vector3( val, val, 1 );
		this.gameObject.transform.localScale = scale;
	}

	/// <summary>
	/// 施設情報を取得
	/// </summary>
	public uint GetFactoryLevel(uint factory_cd)
	{
		// Returns 0 for a code not in factory_list.
		var factory = factory_list.Find(x => x.factory_cd == factory_cd);
		if (factory != null)
		{
			return factory.lv;
		}

		return 0;
	}

	/// <summary>
	/// 施設建設中かどうか
	/// </summary>
	public bool CheckFactoryBuildNow(uint factory_cd)
	{
		var factory = factory_list.Find(x => x.factory_cd == factory_cd);
		if (factory != null)
		{
			// status_cd 1 means under construction, the same test CheckAnyFactoryBuildComplete
			// uses.
			return factory.status_cd == 1;
		}

		return false;
	}

	/// <summary>
	/// 次レベル情報を取得
	/// </summary>
	public mst_factory_level GetNextFactoryLevel(uint factory_cd)
	{
		var factory = factory_list.Find(x => x.factory_cd == factory_cd);
		if (factory != null)
		{
			// Null means there is no next-level record; the reconstruction menu uses this to
			// disable the item and to show the max-level alert.
			return factory.next_factory_level;
		}

		return null;
	}

	/// <summary>
	/// 復興完了施設がないかどうか
	/// </summary>
	public bool CheckAnyFactoryBuildComplete()
	{
		if(factory_list == null) return false;

		var result = false;
		var now = DateTime.Now;
		foreach (var factory in factory_list)
		{
			// Returns true as soon as any factory under construction has a completion time at or
			// before the local DateTime.Now.
			if (factory.status_cd == 1 && factory.build_comp_date <= now)
			{
				result = true;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// 復興可能施設がないか
	/// </summary>
	/// <returns></returns>
	public bool CheckAnyReconstruction()
	{
		if (factory_list == null) return false;

		foreach (var factory in factory_list)
		{
			// A factory qualifies when a master record for lv+1 exists, it is not under
			// construction, the player has the zill and every material, and the required stage is
			// cleared or is 0; the first match returns true.
			var factory_level = Global.master<mst_factory_level>().list.Find(x => x.factory_cd == factory.factory_cd && x.lv == factory.lv + 1);
			if(factory_level == null) continue;

			if (CheckFactoryBuildNow(factory_level.factory_cd))
			{
				continue;
			}

			if (CheckCostZill(factory_level.need_zill) == false)
			{
				continue;
			}

			if (CheckReconstructionCostMaterialAll(factory_level) == false)
			{
				continue;
			}

			if (!CheckStageId(factory_level.mst_stage_id))
			{
				continue;
			}

			return true;
		}

		return false;
	}

	// ジルチェック
	public static bool CheckCostZill(uint costZill)
	{
		uint zill = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.zill;
		// Compares the cost against the player's zill in the global my-page data.
		return (costZill <= zill);
	}

	// マテリアルチェック（全て）
	public static bool CheckReconstructionCostMaterialAll(mst_factory_level factory_level)
	{
		// All five material slots must be affordable; a slot with a zero count passes in
		// CheckCostMaterial.
		for(int i = 0; i < 5; i++)
		{
			if(CheckCostMaterial(factory_level.GetMaterialId(i), (uint)factory_level.GetMaterialCount(i)) == false)
			{
				return false;
			}
		}

		return true;
	}

	// マテリアルチェック（全て）
	public static bool CheckCreateItemCostMaterialAll(mst_factory_recipe factory_recipe)
	{
		// Applies the same five-slot check to a recipe's materials.
		for(int i = 0; i < 5; i++)
		{
			if(CheckCostMaterial(factory_recipe.GetMaterialId(i), (uint)factory_recipe.GetMaterialCount(i)) == false)
			{
				return false;
			}
		}

		return true;
	}

	// マテリアルチェック（個々）
	public static bool CheckCostMaterial(ulong mst_material_id, uint costNum)
	{
		// 必要数が0の場合は true
		if(costNum <= 0)
		{
			return true;
		}

		// 所持していない場合は 0
		uint costSum = 0;
		// プレイヤーの所持数を取得
		Data_material data = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.material_list.Find(x => x.mst_material_id == mst_material_id);
		// Example: a cost of 5 with 3 owned returns false, and a material with no record counts as
		// 0 owned.
		if(data != null)
		{
			costSum = data.count;
		}
		// 必要数が所持数以下なら true
		return (costNum <= costSum);
	}

	/// <summary>
	/// stage_idチェック
	/// </summary>
	public static bool CheckStageId(uint stage_id)
	{
		var kingdom = MenuKingdomCommon.Instance;
		// Returns false whenever no kingdom instance exists, even for stage_id 0; otherwise 0
		// means the factory needs no stage.
		if (kingdom == null) return false;

		if(stage_id == 0) return true;

		return kingdom.clear_stage_ids.Contains(stage_id);
	}
}
