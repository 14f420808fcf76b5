/*
 * Builds the battle scene's objects from inspector prefabs and from assets loaded through
 * ResourcesLoad. These include players, team players, enemies, cards, weapons, stages, UI widgets
 * and effects. Each asset load runs as a coroutine that hands back a key and an object in a
 * callback, and every key stored in resKeys is unloaded when this component is destroyed. The
 * Create coroutines start their loads in a fixed order, and several wait on counters or flags
 * before handing the finished object to the caller's callback. The callback may be null. The card
 * atlas is created once and shared, so the same atlas is reused across calls to
 * CreateBattleCardList and released only in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Priratix;

public class BattleDataFactory : SingletonMonoBehaviour<BattleDataFactory> {
    [Header("モデル")]
    public BattlePlayer playerPref;
    public BattleTeamPlayer teamPref;
    public BattleCard cardPref;
    public BattleEnemy enemyPref;

    [Header("親とするトランスフォーム")]
    public Transform fieldTrans;
    public Transform fieldPlayerTrans;
    /// <summary>
    /// One parent per team slot, indexed by the no argument of CreateBattleTeamPlayer.
    /// </summary>
    public Transform[] fieldTeamTrans;
    public Transform fieldEnemyTrans;
    public Transform fieldEffectTrans;
    /// <summary>
    /// Offline card slots. CreateBattleCard uses indexes 0 to 3, and every card numbered above 3 is
    /// also placed under index 3.
    /// </summary>
    public Transform[] cardSoloParentTrans;
    /// <summary>
    /// Online card slots. Only cards numbered 0 to 2 are parented here, so indexes 0 to 2 are used.
    /// </summary>
    public Transform[] cardMultiParentTrans;
    
    [Header("2D 親とするトランスフォーム")]
    public Transform uiCenterAnchor;
    public Transform uiBottomAnchor;
    public Transform uiTopAnchor;

    [Header("ゲージ")]
    public GameObject enemyGaugePref;

    [Header("特徴")]
    public GameObject enemyTraitNamePref;

	[Header("使用するカメラ　3D、2D")]
	public Camera mainCamera;
	public Camera ui3DCamera;

    public BattleNumberPopup numPopPref;
    public GameObject dropNoPref;
    public GameObject explosionPref;
    public GameObject bossExplosionPref;
    public GameObject encountPref;
    public GameObject skillCutInPref;
    public AutoHide changeWeaponPref;
    public GameObject vtCutInPref;
    public GameObject unisonCutInPref;
    /// <summary>
    /// Bad-state effect prefabs. CreateStateEff maps the id parsed from an effect name to index id
    /// - 1, so id 1 selects the first entry.
    /// </summary>
    public GameObject[] butEffect;
    public UISprite stateIconPref;
    public GameObject revivalEffPref;

    [Header("敵の頭の上に表示するターゲットマーカー")]
    public GameObject targetMarkerPref;

    [Header("アクティブフィード")]
    public GameObject activeFeedPref;

    [Header("チュートリアルの")]
    public GameObject battleTutorial;

    private int testCnt = 0;

    /// <summary>
    /// Created lazily by CreateBattleCardList and kept for later calls; OnDestroy destroys it.
    /// </summary>
    public CardAtlas cardAtlas = null;
    /// <summary>
    /// Keys of every asset loaded through ResourcesLoad by this factory, except the unison cut-in
    /// texture. They are released together in OnDestroy.
    /// </summary>
    List<ulong> resKeys = new List<ulong>();

    void OnDestroy ()
    {
        if (cardAtlas != null) {
            cardAtlas.Destroy ();
            cardAtlas = null;
        }

        foreach (ulong key in resKeys) {
            // A key of 0 is skipped, so it is never passed to Unload.
            if (key == 0) {
                continue;
            }

            ResourcesLoad.Unload (key);
        }

        resKeys.Clear ();
    }
    #region 作成関数
    /// <summary>
    /// Places the player under fieldPlayerTrans, loads the character model named from unit_sex_cd,
    /// and initialises the player after the load finishes. For example, unit_sex_cd 2 loads "ch_2".
    /// The load is yielded, so Initialize and the callback run only after the load callback. If the
    /// model is missing, the player is initialised without one.
    /// </summary>
    public IEnumerator CreateBattlePlayer(string userName, ulong unit_sex_cd, BattlePlayer_StatusBar statusBar, BattleViolation vio, System.Action<BattlePlayer> callback)
    {
        BattlePlayer player = (BattlePlayer)Instantiate(playerPref);

        Transform plTrans = player.transform;
        plTrans.parent = fieldPlayerTrans;
        plTrans.localPosition = Vector3.zero;
        plTrans.localScale = Vector3.one;

        yield return StartCoroutine (
            ResourcesLoad.LoadChara (
                "ch_" + unit_sex_cd.ToString (), ( ulong key, GameObject obj ) => {
                    if (obj != null) {
                        GameObject model = (GameObject)Instantiate (obj);
                        Transform mdlTrans = model.transform;
                        mdlTrans.parent = plTrans;
                        // The model sits 8 units back on the local z axis from the player's root.
                        mdlTrans.localPosition = new Vector3 (0.0f, 0.0f, -8.0f);
                        mdlTrans.localScale = Vector3.one;
                        mdlTrans.localRotation = Quaternion.identity;

                        player.modelRootCtr = model.AddComponent<BattleModelControl> ();
                        player.SetModel (model);
                    }

                    // The key is stored even when obj is null, so OnDestroy can still unload it.
                    resKeys.Add (key);
                }
            )
        );

        player.Initialize(userName, statusBar, vio);

        if(callback != null)
            callback(player);
    }

    /// <summary>
    /// The team member's card ids come from the Photon player's custom properties as a
    /// comma-separated string. For example, "1001,0,1003" gives three ids. Each non-zero id has its
    /// weapon and motion loaded in turn. The leader thumbnail and the character model are then
    /// loaded, and the player is initialised with both.
    /// </summary>
    public IEnumerator CreateBattleTeamPlayer(PhotonPlayer pplayer, byte unit_sex_cd, BattlePlayer_StatusBar statusBar, int no, System.Action<BattleTeamPlayer> callback)
    {
        BattleTeamPlayer player = (BattleTeamPlayer)Instantiate(teamPref);
        Transform plTrans = player.transform;
        List<BattleTeamPlayer.Card> cardList = new List<BattleTeamPlayer.Card>();
        Texture2D leaderTex = null;

        // The no argument selects the parent in fieldTeamTrans and must be a valid index into it.
        Util.Attach(fieldTeamTrans[no], plTrans);

        //カードモデル生成
        ulong[] mst_card_ids = pplayer.customProperties[ PlayerProperties.mst_card_ids.ToString() ]
                                    .ToString()
                                    .Split(',')
                                    .Select(c => ulong.Parse(c))
                                    .ToArray();
        int cnt = 0;
        BattleTeamPlayer.Card card = new BattleTeamPlayer.Card();
       // An id of 0 adds nothing to cardList, so cardList can hold fewer entries than
       // mst_card_ids.
       while(cnt < mst_card_ids.Length)
        {
            if(mst_card_ids[cnt] == 0)
            {
                card.mst              = null;
                card.rightWeaponModel = null;
                card.leftWeaponModel  = null;
                card.motionData       = null;
            }
            else
            {
                // The master lookup is keyed by card id. The card's weapon_cd then drives
                // CreateCardModel, whose callback appends the card once its models are ready.
                card.mst = Global.master<mst_card>()[mst_card_ids[cnt]];
                yield return StartCoroutine(CreateCardModel(card.mst.weapon_cd, unit_sex_cd,
                    (right, left, motion)=>
                    {
                        card.rightWeaponModel = right;
                        card.leftWeaponModel  = left;
                        card.motionData       = motion;
                        cardList.Add(card);
                    }
                ));
            }

            cnt++;
        }
        player.cardList = cardList;

        //リーダーテクスチャ取得
        yield return StartCoroutine(
            ResourcesLoad.LoadCardThumTexture(
                GuardiansUtil.GetTexCardName(mst_card_ids[0]), ( ulong key, Texture2D tex2D ) => {
                    leaderTex = tex2D;
                    resKeys.Add (key);
                }
            )
        );

        yield return StartCoroutine(
            ResourcesLoad.LoadChara (
                "ch_" + unit_sex_cd.ToString (), ( ulong key, GameObject obj ) => {
                    if (obj != null) {
                        GameObject model = Instantiate( obj ) as GameObject;
                        Util.Attach(plTrans, model.transform);

                        player.modelRootCtr = model.AddComponent<BattleModelControl> ();
                        player.SetModel (model);
                    }
                    resKeys.Add (key);
                }
            )
        );

		// Initialize receives leaderTex as set by the thumbnail callback, which may be null.
		player.Initialize (pplayer, statusBar, leaderTex);

		if (callback != null)
			callback (player);
	}

	/// <summary>
	/// Two loads run together. The material load is started without yielding, while the model load
	/// is yielded. loadCount rises once per load and each callback lowers it, and the do-while loop
	/// waits until both callbacks have run.
	/// </summary>
	public IEnumerator CreateBattleEnemy(int number, mst_apear_enemy dataEnemy, bool bossFlag, System.Action<BattleEnemy> callback)
	{
		BattleEnemy enemy = (BattleEnemy)GameObject.Instantiate(enemyPref);

		Transform enTrans = enemy.transform;
		enTrans.parent = fieldEnemyTrans;
		enTrans.localPosition = Vector3.zero;
		enTrans.localScale = Vector3.one;

		Material mat = null;

		mst_enemy mst = Global.master<mst_enemy>()[dataEnemy.mst_enemy_id];
        testCnt++;
        int loadCount = 0;

        loadCount++;
        StartCoroutine(
            ResourcesLoad.LoadEnemyMaterial(mst.model_name + mst.element_cd.ToString("00"), ( ulong key,  Material obj ) => {
                if (obj != null) {
                    mat = obj;
                }

                resKeys.Add (key);
                loadCount--;
            })
	    );

	    loadCount++;
		yield return StartCoroutine (
			ResourcesLoad.LoadEnemy ( mst.model_name, ( ulong key, GameObject obj ) => {
				if (obj != null) {
					GameObject model = (GameObject)Instantiate (obj);
					Transform mdlTrans = model.transform;
					mdlTrans.parent = enTrans;
					// The position comes from the appearance data, while scale and rotation are
					// copied from the loaded prefab.
					mdlTrans.localPosition = dataEnemy.position;
					mdlTrans.localScale = obj.transform.localScale;
					mdlTrans.localRotation = obj.transform.localRotation;

					enemy.modelRootCtr = model.AddComponent<BattleModelControl> ();
					enemy.SetModel (model);

					// The model is left inactive after loading; this method never reactivates it.
					model.SetActive (false);
				}

				resKeys.Add (key);
                loadCount--;
			} )
		);

        // The loop always yields at least one frame, even if both callbacks have already run.
        do {
            yield return null;  
        } while (loadCount > 0);

		enemy.Initialize(dataEnemy, mst, number, bossFlag );

		// The material is applied after Initialize and only if its load returned one. It assumes
		// the model load set modelRootCtr.
		if (mat != null) {
			enemy.modelRootCtr.SetMaterial (mat);
		}

		if(callback != null)
			callback(enemy);
	}

	/// <summary>
	/// Creates the enemies one after another, each started with its list index as number. It then
	/// orders the results and renumbers them, so the callback receives enemies numbered 0 to Count
	/// - 1 in display order.
	/// </summary>
	public IEnumerator CreateBattleEnemyList(List<mst_apear_enemy> dataEnemyList, bool bossFlag ,System.Action<List<BattleEnemy>> callback)
	{
		int loadCount = 0;
		List<BattleEnemy> battleEnemys = new List<BattleEnemy>();
		for(int cnt = 0; cnt < dataEnemyList.Count; cnt++)
		{
			//敵生成
			loadCount++;
			// Each creation is yielded, so loadCount is back to 0 by the end of the loop. The wait
			// that follows only adds one frame.
			yield return StartCoroutine(CreateBattleEnemy(cnt, dataEnemyList[cnt], bossFlag, (enemy) =>
				{
					battleEnemys.Add(enemy);
					loadCount--;
				}
			));
		}

		//生成が終わるまで待つ
		do { yield return null; } while(loadCount > 0);

		//並び変え　位置が低い順 -> x座標が小さい順
		battleEnemys.Sort((e1,e2) => (byte)e1.placement - (byte)e2.placement);
		// Sort groups enemies by placement. This pass then orders enemies within the same
		// placement by ascending x. For example, three enemies sharing a placement at x = 2, 0, 1
		// end up as 0, 1, 2.
		for(int cnt = 0; cnt < battleEnemys.Count - 1; cnt++)
		{
			for(int cnt2 = battleEnemys.Count - 1; cnt2 > cnt; cnt2--)
			{
				if(battleEnemys[cnt].placement == battleEnemys[cnt2].placement)
				{
					if(battleEnemys[cnt].modelRootCtr.baseTrans.position.x > battleEnemys[cnt2].modelRootCtr.baseTrans.position.x)
					{
						// x座標が小さい方を前に、大きい方を後ろにさせる
						BattleEnemy temp      = battleEnemys[cnt];
						battleEnemys[cnt]     = battleEnemys[cnt2];
						battleEnemys[cnt2]    = temp;
					}
				}
			}
		}

		//number再割り振り
		for(int cnt = 0; cnt < battleEnemys.Count; cnt++)
		{
			// number is rewritten to the sorted index, which replaces the list index given at
			// creation.
			battleEnemys[cnt].number = cnt;
		}

		if(callback != null)
			callback(battleEnemys);
	}

    /// <summary>
    /// Loads weapon and motion models for a real card, then instantiates the card and parents it by
    /// mode and slot. A null dataCard skips the model loads and passes three nulls to Initilize.
    /// </summary>
    public IEnumerator CreateBattleCard(Data_card dataCard, Data_deck sub, int num, byte unit_sex_cd, System.Action<BattleCard> callback)
    {
        GameObject rightWeaponModel = null;
        GameObject leftWeaponModel  = null;
        GameObject motionData = null;

        if(dataCard != null)
        {
            yield return StartCoroutine(CreateCardModel(dataCard.mst.weapon_cd, unit_sex_cd,
                (rightWeapon, leftWeapon, motion) =>
                {
                    rightWeaponModel = rightWeapon;
                    leftWeaponModel  = leftWeapon;
                    motionData       = motion;
                }
            ));
        }

        BattleCard card = (BattleCard)Instantiate(cardPref);
        card.Initilize(num, dataCard, sub, cardAtlas, rightWeaponModel, leftWeaponModel, motionData);
        // When Photon is connected, only cards 0 to 2 get a slot. Every later card is deactivated
        // and left without a parent.
        if (BattleManager.photon.isConnected) {
            if (num < 3) {
                Util.Attach(cardMultiParentTrans[num], card.transform);
            } else {
                card.gameObject.SetActive (false);
            }
        } else {
            // Offline, every card numbered above 3 shares slot 3, and those marked emptyFlag are
            // also deactivated. For example, card 5 is parented to cardSoloParentTrans[3].
            if ( num > 3 ) {
                if (card.emptyFlag) {
                    card.gameObject.SetActive (false);
                }
				num = 3;
            }
			Util.Attach(cardSoloParentTrans[num], card.transform);
		}
		if (callback != null)
			callback (card);

        rightWeaponModel = null;
        leftWeaponModel  = null;
        motionData       = null;
    }

    /// <summary>
    /// First collects the distinct texture names for the deck and loads them into the shared atlas.
    /// Only then are the cards created, so each card's Initilize gets an atlas that already holds
    /// its texture.
    /// </summary>
    public IEnumerator CreateBattleCardList(List<Data_card> dataCardList, Data_deck sub, byte unit_sex_cd, System.Action<List<BattleCard>> callback)
    {
        List<string> cardFileNames = new List<string>();
        for (int cnt = 0; cnt < dataCardList.Count; ++cnt) {
            string name = string.Empty;
            if (dataCardList [cnt] != null) {
                // Card ids are padded to seven digits, so id 12 becomes "0000012". Null entries
                // use the blank card name instead.
                name = dataCardList [cnt].mst_card_id.ToString ("0000000");
            } else {
                name = Configuration.CARD_BLANK_NAME;
            }

            // Duplicates and empty names are dropped, so each texture is added to the atlas once.
            if (cardFileNames.Contains (name) == false && name != string.Empty) {
                cardFileNames.Add (name);
            }
        }

        if (cardAtlas == null) {
            cardAtlas = new CardAtlas ("CardAtlas", 250, 325, 1);
        }
        yield return StartCoroutine (cardAtlas.AddTexture (cardFileNames, null));

        int loadCount = 0;
        List<BattleCard> battleCards = new List<BattleCard>();
        for(int cnt = 0; cnt < dataCardList.Count; cnt++)
        {
            //生成
            loadCount++;
            // Each card is yielded in turn, so the list keeps dataCardList order and its indexes
            // match the num passed to CreateBattleCard.
            yield return StartCoroutine(CreateBattleCard(dataCardList[cnt], sub, cnt, unit_sex_cd , (card) =>
                {
                    battleCards.Add(card);
                    loadCount--;
                }
            ));
        }

        //生成が終わるまで待つ
        do { yield return null; } while(loadCount > 0);

        if (callback != null)
			callback (battleCards);
	}
    /// <summary>
    /// Resolves a weapon code into right and left weapon models and the character's motion object.
    /// A weapon_cd of 0 loads nothing, and the callback then receives three nulls.
    /// </summary>
    public IEnumerator CreateCardModel(byte weapon_cd, byte unit_sex_cd, System.Action<GameObject, GameObject, GameObject> callback)
    {
        GameObject rightWeaponModel = null;
        GameObject leftWeaponModel  = null;
        GameObject motionData       = null;

        if(weapon_cd != 0)
        {
            // The weapon id is the two-digit code followed by "001". For example, weapon_cd 7
            // gives 7001.
            ulong id = ulong.Parse(weapon_cd.ToString("00") + "001");
            yield return StartCoroutine(CreateWeapon(id, weapon_cd, ( rightObj, leftObj ) => {
                    rightWeaponModel = rightObj;
                    leftWeaponModel = leftObj;
                }
            ) );

            // The motion name joins the character code with the two-digit weapon code. For
            // example, unit_sex_cd 1 and weapon_cd 7 give "ch_1_07_m".
            string motion = "ch_" + unit_sex_cd.ToString() + "_" + weapon_cd.ToString("00") + "_m";
            yield return StartCoroutine(
                ResourcesLoad.LoadMotion( motion,
                    ( ulong key, GameObject obj ) => {
                        motionData = obj;
                        resKeys.Add (key);
                }));
        }

        if(callback != null)
            callback(rightWeaponModel, leftWeaponModel, motionData);

        rightWeaponModel = null;
        leftWeaponModel = null;
        motionData = null;
    }
	//HPゲージ生成
	public GameObject CreateEenemyGauge(Transform targetTrans)
	{
		// Instantiates the enemy gauge prefab through CreateGauge, which attaches it to the 3D UI
		// camera.
		return CreateGauge (enemyGaugePref, targetTrans);
	}

	//敵の特徴名生成
	public GameObject CreateTraitName(Transform targetTrans)
	{
		// Resolves to the two-argument overload with the inspector's trait-name prefab.
		return CreateTraitName (enemyTraitNamePref, targetTrans);
	}

	//HPゲージ生成
	public GameObject CreateGauge(GameObject gaugePrf, Transform targetTrans)
	{
		GameObject targetUICamera = ui3DCamera.gameObject;

		GameObject gaugeObj = (GameObject)GameObject.Instantiate (gaugePrf) as GameObject;
		Transform gaugeTrans = gaugeObj.transform;
		gaugeTrans.parent = targetUICamera.transform;
		gaugeTrans.localPosition = Vector3.zero;
		gaugeTrans.localRotation = Quaternion.identity;
		gaugeTrans.localScale = Vector3.one;

		BattleUnitUI battleUI = gaugeObj.GetComponent<BattleUnitUI> ();

		if (battleUI != null) {
			battleUI.Initialize (targetTrans, mainCamera, ui3DCamera);
		}

		return gaugeObj;
	}

	//敵の特徴名
	public GameObject CreateTraitName(GameObject traitNamePrf, Transform targetTrans)
	{
		GameObject targetUICamera = ui3DCamera.gameObject;

		GameObject nameObj = (GameObject)GameObject.Instantiate (traitNamePrf) as GameObject;
		Transform nameTrans = nameObj.transform;
		nameTrans.parent = targetUICamera.transform;
		nameTrans.localPosition = Vector3.zero;
		nameTrans.localRotation = Quaternion.identity;
		nameTrans.localScale = Vector3.one;

		BattleUnitUI battleUI = nameObj.GetComponent<BattleUnitUI> ();

		if (battleUI != null) {
			battleUI.Initialize (targetTrans, mainCamera, ui3DCamera);
		}

		return nameObj;
	}

    //ダメージポップ生成
    public BattleNumberPopup CreateNumberPopup(Vector3 targetPos , string text , BattleNumberPopup.eType type)
    {
        GameObject targetUICamera = ui3DCamera.gameObject;

        BattleNumberPopup numPop = (BattleNumberPopup)GameObject.Instantiate(numPopPref) as BattleNumberPopup;
        Transform numPopTrans = numPop.gameObject.transform;
        numPopTrans.parent = targetUICamera.transform;
        numPopTrans.localPosition = Vector3.zero;
        numPopTrans.localRotation = Quaternion.identity;
        numPopTrans.localScale = Vector3.one;

        if (numPop != null)
        {
            numPop.Initialize(text, targetPos, mainCamera, ui3DCamera, type);
        }

        return numPop;
    }

	/// <summary>
	/// Loads the weapon model named from the five-digit id and returns inactive instances. For
	/// example, id 7001 loads "wp_07001". The caller owns these instances.
	/// </summary>
	public IEnumerator CreateWeapon(ulong id, byte weaponCd, System.Action<GameObject, GameObject> callback)
	{
		string fileName = "wp_" + id.ToString("00000");
        GameObject model = null;
        GameObject leftModel = null;

        yield return StartCoroutine(
            ResourcesLoad.LoadWeapon(fileName, ( ulong key, GameObject obj ) => {
                if ( obj != null ) {
                    //３D情報生成
                    model = ( GameObject ) Instantiate ( obj );
                    model.SetActive( false );
                }
                resKeys.Add(key);
            })
        );

        //弾(とりあえず右利きのみ対応)
        if(weaponCd == 5)
        {
            leftModel = model;

            string ArrowFileName = "wp_" + id.ToString("00000") + "_01";
            yield return StartCoroutine(
                ResourcesLoad.LoadWeapon(ArrowFileName, ( ulong key, GameObject obj ) => {
                    if ( obj != null ) {
                        //３D情報生成
                        model = ( GameObject ) Instantiate ( obj );
                        model.SetActive( false );
                    }
                    resKeys.Add(key);
                })
            );
        }

        if(callback != null)
            callback(model, leftModel);
	}

	/// <summary>
	/// Builds the drop prefab through CreateDropItem and returns its BattleDropNo component.
	/// </summary>
	public BattleDropNo CreateDropNo( Transform targetTrans )
	{
		GameObject dropObj = CreateDropItem ( dropNoPref, targetTrans );
		return dropObj.GetComponent<BattleDropNo> ();
	}

	/// <summary>
	/// Parents the instance to the UI camera 50 units above the camera's origin. Initialize2D then
	/// links it to the target and both cameras.
	/// </summary>
	GameObject CreateDropItem(GameObject createPref, Transform targetTrans)
	{
		GameObject targetUICamera = ui3DCamera.gameObject;

		GameObject temp = ( GameObject ) Instantiate ( createPref );

		//UI情報生成
		BattleDropItem battleUI = temp.GetComponent<BattleDropItem>();
        Transform battleUITans = battleUI.gameObject.transform;
		battleUITans.parent = targetUICamera.transform;
        battleUITans.localPosition = new Vector3(0f, 50f, 0f);
        battleUITans.localRotation = Quaternion.identity;
        battleUITans.localScale = Vector3.one;
		if ( battleUI != null )
		{
			battleUI.Initialize2D(targetTrans, mainCamera, ui3DCamera);
		}

		return battleUI.gameObject;
	}

	/// <summary>
	/// Loads the treasure-box prefab named from the rarity as two digits and instantiates it under
	/// fieldTrans. For example, rarerity 3 loads "treasurebox_03".
	/// </summary>
	public IEnumerator CreateDropTreasure( Transform targetTrans, uint rarerity, System.Action<BattleDropTreasure> callback )
	{
		string fileName = "treasurebox_" + rarerity.ToString ("00");
        GameObject model = null;

        yield return StartCoroutine(
            ResourcesLoad.LoadTreasureBox( fileName, ( ulong key, GameObject obj ) => {
                if ( obj != null ) {
                    model = obj;
                }
                resKeys.Add(key);
            })
        );
        // The coroutine continues only once the load callback has set model to a non-null prefab.
        while (model == null) {
            yield return null;
        }

        GameObject dropItemObj = (GameObject)Instantiate (model);
        BattleDropTreasure dropItem = dropItemObj.GetComponent<BattleDropTreasure>();
        Transform t = dropItem.gameObject.transform;
        t.parent = fieldTrans;
        t.localPosition = new Vector3( 0f, 0.5f, 0f);
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        if (dropItem != null)
        {
            // Initialize3D links the box to the target transform and the cameras, and Init runs
            // after it.
            dropItem.Initialize3D(targetTrans, mainCamera, ui3DCamera);
            dropItem.Init ();
        }
        if ( callback != null ) {
            callback(dropItem);
        }
	}
	#endregion

    /// <summary>
    /// Chooses the boss or normal explosion prefab and parents it to fieldEffectTrans. It then
    /// moves the explosion to the given world position.
    /// </summary>
    public void CreateExplosion(Vector3 targetTrans, bool boss, byte size, System.Action<GameObject> callback)
    {
        GameObject explosionRef = null;
        if (!boss)
        {
            explosionRef = explosionPref;
        }
        else
        {
            explosionRef = bossExplosionPref;
        }

        GameObject explosionObj = (GameObject)Instantiate(explosionRef);
        Transform explosionTrans = explosionObj.transform;
        explosionTrans.parent = fieldEffectTrans;
        explosionTrans.localPosition = Vector3.zero;
        explosionTrans.localRotation = Quaternion.identity;
        explosionTrans.localScale = Vector3.one;
        // The world position is set last, so it overrides the zero local position set above.
        explosionTrans.position = targetTrans;

        if ( callback != null ) {
            callback (explosionObj);
        }
    }

    /// <summary>
    /// Spawns the encounter effect at a world position with the prefab's scale and the given local
    /// rotation. A coroutine then removes it.
    /// </summary>
    public void CreateEncountEff(Vector3 position, Quaternion rotate)
    {
        GameObject encountRef = encountPref;

        GameObject encountObj = (GameObject)GameObject.Instantiate(encountRef);
        Transform encountTrans = encountObj.transform;
        encountTrans.parent = fieldEffectTrans;
        encountTrans.localScale = encountRef.transform.localScale;
        encountTrans.position = position;
        encountTrans.localRotation = rotate;

        StartCoroutine(_CreateEncountEff(encountObj, encountTrans.localScale));
    }

    public IEnumerator _CreateEncountEff(GameObject encountObj, Vector3 baseScale)
    {
        // The effect is destroyed three seconds after being spawned.
        yield return new WaitForSeconds(3.0f);
        GameObject.Destroy(encountObj);
    }

    /// <summary>
    /// Creates the weapon-change effect under parentTrans with the prefab's rotation and scale.
    /// SetActive(false) is called on it before the callback gets it.
    /// </summary>
    public void CreateChangeWeaponEff(Transform parentTrans, System.Action<AutoHide> callback)
    {
        Transform myTrans = changeWeaponPref.transform;

        AutoHide cngWep = (AutoHide)Instantiate(changeWeaponPref) as AutoHide;
        Transform cngWepTrans = cngWep.gameObject.transform;
        cngWepTrans.parent = parentTrans;
        cngWepTrans.localPosition = Vector3.zero;
        cngWepTrans.localRotation = myTrans.localRotation;
        cngWepTrans.localScale = myTrans.localScale;

        cngWep.SetActive(false);

        if (callback != null)
            callback(cngWep);
    }

    /*** スキル CUT IN 演出 ***/
    public void CreateSkillCutIn(System.Action<GameObject> callback)
    {
        // The prefab itself is passed, not an instance.
        if (callback != null)
            callback(skillCutInPref);
    }

    /*** VT CUT IN 演出 ***/
    public void CreateVtCutIn(System.Action<GameObject> callback)
    {
        // As with the skill cut-in, the callback receives the prefab reference itself.
        if (callback != null)
            callback(vtCutInPref);
    }

    /*** ユニゾンCUT IN 演出 ***/
    public IEnumerator CreateUnisonCutIn(ulong mstCardId, int cutinNo)
    {
        Texture2D cutinTex = null;
        ulong cutinKey = 0;
        // 画像取得
        yield return StartCoroutine (
            ResourcesLoad.LoadCardTexture(
                GuardiansUtil.GetTexCardName (mstCardId), ( ulong key, Texture2D tex ) => {
                    cutinTex = tex;
                    cutinKey = key;
                }
            )
        );

        GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
        
        GameObject cutinObj = (GameObject)Instantiate(unisonCutInPref);
        UITexture uiTex = cutinObj.transform.FindChild("textureMain").GetComponent<UITexture>();
        if (cutinTex != null && uiTex != null)
        {
            uiTex.mainTexture = cutinTex;
            //切り抜きするテクスチャ位置の設定
            float cutinMax = Configuration.SKILL_TEXTURE_UVMAX;
            float cutinPos = (float)Global.master<mst_card>()[mstCardId].cutin_position;
            // texPos works out to (cutinPos / cutinMax) * (1 - UVDIFF). For example, with a max of
            // 100, a diff of 0.5 and a position of 40, texPos is 0.2 and uvRect.y becomes 1 - 0.5
            // - 0.2 = 0.3.
            float texPos = cutinPos / cutinMax - cutinPos / cutinMax * Configuration.SKILL_TEXTURE_UVDIFF;
            Rect uvRect = uiTex.uvRect;
            uvRect.y = 1 - Configuration.SKILL_TEXTURE_UVDIFF - texPos;
            uiTex.uvRect = uvRect;
        }

        // These are the vertical offsets for cutinNo 0 to 3. For example, cutinNo 2 places the
        // cut-in at y = 307.5.
        float[] cutinPosNo = new float[] {102.5f, -102.5f, 307.5f, -307.5f};
        Util.Attach(uiCamera, cutinObj);
        cutinObj.transform.localPosition = new Vector3(0, cutinPosNo[cutinNo], 0f);

        // The loop relies on Unity's null check, which reports a destroyed object as null. It ends
        // only after something else destroys the cut-in.
        while ( null != cutinObj ) {
            yield return null;
        }

        //メモリ解放
        if ( cutinKey != 0 )  {
            ResourcesLoad.Unload( cutinKey );
        }
    }

    /// <summary>
    /// Only names whose second underscore-separated part is "bad" create an effect. For example,
    /// "eff_bad_2" parses id 2 and uses butEffect[1]. Any other name passes null to the callback.
    /// </summary>
    public void CreateStateEff(string effName, Transform parentTrans, System.Action<GameObject> callback)
    {
        GameObject temp = null;

        string[] split = effName.Split('_');
        if (split.Length >= 3 && split[1] == "bad")
        {
            int id = int.Parse(split[2]);
            temp = (GameObject)GameObject.Instantiate(butEffect[id - 1]);
            Transform tempTran = temp.transform;
            tempTran.parent = parentTrans;
            tempTran.localPosition = Vector3.zero;
            tempTran.localRotation = butEffect[id - 1].transform.localRotation;
            tempTran.localScale = butEffect[id - 1].transform.localScale;
        }

        if(callback != null)
            callback(temp);
    }

    /// <summary>
    /// Starts the load without waiting for it. The callback runs from inside the load callback, and
    /// receives null if the effect was not found.
    /// </summary>
    public void CreateDebuffStateEff(string effName, Transform trans, System.Action<GameObject> callback)
    {
        StartCoroutine(
            ResourcesLoad.LoadEffect(effName, (ulong key, GameObject obj) => {
                GameObject temp = null;
                if (obj != null)
                {
                    temp = (GameObject)GameObject.Instantiate(obj);
                    Transform tempTrans = temp.transform;
                    tempTrans.parent = trans;
                    tempTrans.localPosition = Vector3.zero;
                    tempTrans.localScale = Vector3.one;
                }

                resKeys.Add(key);

                if (callback != null)
                    callback(temp);
            })
        );
    }

    /// <summary>
    /// The icon is created right away, and its atlas and sprite are set when the atlas load
    /// returns. If parentTrans is null, nothing is created and the callback is never called.
    /// </summary>
    public void CreateStateIcon(Transform parentTrans, string spriteName, System.Action<GameObject> callback)
    {
        if ( parentTrans != null )
        {
            UISprite stateIcon = (UISprite)Instantiate(stateIconPref);
            Transform tempTran = stateIcon.transform;

            tempTran.parent = parentTrans;
            tempTran.localPosition = Vector3.zero;
            tempTran.localScale = Vector3.one;

            StartCoroutine(
                ResourcesLoad.LoadStatusIconAtlas ("StatusIconAtlas", (ulong key, UIAtlas atlas) => {
                    stateIcon.atlas = atlas;
                    stateIcon.spriteName = spriteName;
                    UISpriteData info = stateIcon.GetAtlasSprite();
                    UIRect rect = stateIcon.GetComponent<UIRect>();
                    // The position is saved before SetRect and written back after it, so only the
                    // size changes to match the sprite.
                    Vector3 posAdjust = rect.transform.localPosition;
                    if (info != null) rect.SetRect(0, 0, info.width, info.height);
                    rect.transform.localPosition = posAdjust;

                    resKeys.Add(key);

                    if (callback != null)
                        callback(stateIcon.gameObject);
                })
            );
        }
    }
    
    /// <summary>
    /// Loads the debuff object named from the status number as three digits. For example, statusNo
    /// 7 loads "DeBuff007". The callback runs only when the load returns an object, and never when
    /// parentTrans is null.
    /// </summary>
    public void CreateStateObj(Transform parentTrans, int statusNo, System.Action<GameObject> callback)
    {
        if ( parentTrans != null )
        {
            StartCoroutine(
                ResourcesLoad.LoadDeBuffStatusIcon("DeBuff" + statusNo.ToString("000"), (ulong key, GameObject obj) => {
                    if (obj != null)
                    {
                        GameObject go = GameObject.Instantiate(obj) as GameObject;
                        Transform t = go.transform;
                        t.parent = parentTrans;
                        t.localPosition = Vector3.zero;
                        t.localEulerAngles = Vector3.zero;
                        t.localScale = Vector3.one;

                        if(callback != null)
                            callback(go);
                    }

                    resKeys.Add(key);
                })
            );
        }
    }

    public void CreateRevivalEff(Transform parentTrans, System.Action<GameObject> callback)
    {
        // Uses the prefab's own rotation and scale under the new parent.
        GameObject tempObj = GameObject.Instantiate(revivalEffPref) as GameObject;
        Transform tempTrans = tempObj.gameObject.transform;
        tempTrans.parent = parentTrans;
        tempTrans.localPosition = Vector3.zero;
        tempTrans.localRotation = revivalEffPref.transform.localRotation;
        tempTrans.localScale = revivalEffPref.transform.localScale;

        if(callback != null)
            callback(tempObj);
    }

    /// <summary>
    /// Starts the ground and sky loads at the same time and waits for both callbacks. For example,
    /// id 12 loads "st_00000012" and "st_00000012s". Each flag is set on entry to its callback, so
    /// a missing asset still ends the wait, and the callback may then receive null for that part.
    /// </summary>
    public IEnumerator CreateStage(ulong id, System.Action<GameObject, GameObject> callback)
    {
        GameObject stGroundObj = null;
        GameObject stSkyObj = null;

        bool loadStageGroundEnd = false;
        bool loadStageSkyEnd = false;

        // バトル背景 地面生成
        StartCoroutine(
            ResourcesLoad.LoadStage("st_" + id.ToString("00000000"), (ulong key, GameObject obj) => {
                loadStageGroundEnd = true;

                if (obj != null)
                {
                    // ３Ｄ情報生成
                    stGroundObj = GameObject.Instantiate(obj) as GameObject;
                    Transform stageGround = stGroundObj.gameObject.transform;
                    stageGround.parent = fieldTrans;
                    stageGround.localPosition = Vector3.zero;
                    stageGround.localRotation = obj.transform.localRotation;
                    stageGround.localScale = obj.transform.localScale;
                }

                resKeys.Add(key);
            })
        );

        // バトル背景 空
        StartCoroutine(
            ResourcesLoad.LoadStage("st_" + id.ToString("00000000") + "s", (ulong key, GameObject obj) => {
                loadStageSkyEnd = true;
                if (obj != null)
                {
                    // ３Ｄ情報生成
                    stSkyObj = GameObject.Instantiate(obj) as GameObject;
                    Transform stageSky = stSkyObj.gameObject.transform;
                    stageSky.parent = fieldTrans;
                    stageSky.localPosition = Vector3.zero;
                    stageSky.localRotation = obj.transform.localRotation;
                    stageSky.localScale = obj.transform.localScale;
                }

                resKeys.Add(key);
            })
        );

        while(!loadStageGroundEnd || !loadStageSkyEnd)
            yield return null;

        if(callback != null)
            callback(stGroundObj, stSkyObj);
    }


    /// <summary>
    /// offset is applied as a world position and the rotation is zeroed in world space, so the
    /// marker does not follow the parent's rotation at creation.
    /// </summary>
    public void CreateTargetMarker(Transform parentTrans, Vector3 offset, System.Action<GameObject> callback)
    {
        GameObject tempObj = GameObject.Instantiate(targetMarkerPref) as GameObject;
        Transform tempTrans = tempObj.gameObject.transform;
        tempTrans.parent = parentTrans;
        tempTrans.position = offset;
        tempTrans.eulerAngles = Vector3.zero;
        tempTrans.localScale = Vector3.one;

        if (callback != null)
            callback(tempObj);
    }

    public void CreateActiveFeed(BattleActiveFeed.Mode mode, Hashtable hash, BattlePlayer_StatusBar statusBar)
    {
        // The feed is created once per status bar, 128 units to the right, and reused for every
        // later entry.
        if ( null == statusBar.feed ) {
            GameObject obj = GameObject.Instantiate(activeFeedPref) as GameObject;
            Util.Attach(statusBar.gameObject, obj);
            obj.transform.localPosition = new Vector3(128f, 0, 0);
            statusBar.feed = obj.GetComponent<BattleActiveFeed>();
        }

        statusBar.feed.AddFeed(mode, hash);
    }
    
    /// <summary>
    /// The tutorial instance is created without a parent; placing it is left to the caller.
    /// </summary>
    public GameObject CreateBattleTutorial()
    {
        GameObject obj = GameObject.Instantiate(battleTutorial) as GameObject;
        return obj;
    }
}
