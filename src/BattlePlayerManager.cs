/*
 * Holds the local player and the networked teammates for one battle. InitializeLoad builds them,
 * and the other methods pass battle phase events on to them. InitializeLoad must finish first,
 * since most methods use myPlayer without a null check. It creates the local player, then a
 * teammate and a stacked status bar for each other Photon room player, then the local card list,
 * and finally a dictionary of attack effect instances for each player. Resource keys from those
 * loads are kept in resKeys and released in OnDestroy. Save and Resume round-trip the local
 * player's state plus the rush system under a "rushSystem" key.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BattlePlayerManager
		:SingletonMonoBehaviour<BattlePlayerManager>
{
	/// <summary>
	/// Passed to the factory when the local player is created; nothing else in this class reads it.
	/// </summary>
	[SerializeField]
	private BattleViolation violation;		// 違反パネル

	/// <summary>
	/// Set only by the callback in InitializeLoad, so it stays null until the factory delivers the
	/// local player.
	/// </summary>
	public BattlePlayer		myPlayer;			// 自分
	/// <summary>
	/// Replaced with a new list at the start of team setup in InitializeLoad, then filled in the
	/// order Photon lists the other players.
	/// </summary>
	public List<BattleTeamPlayer>	teamPlayers;		// 味方

	public BattlePlayer_StatusBar		myPlayerStatusBar;		// マイプレイヤーのステータスバー
	/// <summary>
	/// Grows only inside the teammate creation callback, and its Count sets the vertical offset of
	/// the next bar.
	/// </summary>
	public List<BattlePlayer_StatusBar> teamPlayerStatusBar;	// チームプレイヤーのステータスバー
	public BattlePlayer_StatusBar		teamPlayerStatusBarPref;	// インスタンス用
	public Transform					teamPlayerStatusBarRoot;	// インスタンス用親

	public BattleRushSystem rushSystem;					// ラッシュ・システム

	/// <summary>
	/// Holds every key handed back by LoadAttackEffect, including keys whose object failed to load;
	/// released in OnDestroy.
	/// </summary>
	private List<ulong> resKeys = new List<ulong>();	// 攻撃エフェクトに入っているリソースキー


	/*
	 * 終了
	 */
	private void OnDestroy()
	{
		foreach(ulong key in resKeys)
		{
			// A zero key is skipped rather than passed to Unload.
			if(key == 0UL) continue;

			ResourcesLoad.Unload(key);
		}
		resKeys.Clear();

	}


	/*
	 * 初期化
	 */
	void Awake()
	{
		base.Awake();
	}

	/*
	 * 更新
	 */
	void Start()
	{
	}


	/*
	 * 行動
	 */
	public void ActionUpdate()
	{
		// Input and the local player's update run only once the local player exists; teammates
		// update on every call.
		if(null != myPlayer)
		{
			// 入力
			InputUpdate();

			// マイプレイヤー
			myPlayer.ActionUpdate();
		}

		foreach(BattleTeamPlayer p in teamPlayers)
		{
			p.ActionUpdate();
		}
	}

	/*
	 * 生成
	 */
	public IEnumerator InitializeLoad()
	{
		BattleManagerPhoton photon							= BattleManager.photon;
		byte						user_sex					= 1;
		List<Data_card>				dataCardList				= Global.quest_start.card_list;
		Data_deck					subDeck						= Global.quest_start.subDeck;

		// マイパーティのインスタンス生成
		yield return StartCoroutine(BattleDataFactory.Instance.CreateBattlePlayer(
				BattleManager.Instance.questData.user_data.user_name,					// 名前
				user_sex,					// 性別
				myPlayerStatusBar,			// マイプレイヤーのステータスバー
				violation,					// 違反パネル
				delegate( BattlePlayer player)		// 結果
				{
					myPlayer = player;			// マイプレイヤー
				}
			));

		// TeamPlayer以下の初期化
		teamPlayers	= new List<BattleTeamPlayer>();
		// Teammates are built only when a Photon connection is live; offline the team list stays
		// empty.
		if(null != photon && photon.isConnected)
		{
			BattlePlayer_StatusBar	statusBar;		// ステータスバー

			foreach(PhotonPlayer pplayer in photon.playerList)
			{
				// Photon player names are parsed as numeric user ids, and the local player's own
				// entry is skipped; this needs myPlayer set by the step above, and a non-numeric
				// name makes ulong.Parse throw.
				if(ulong.Parse(pplayer.name) == myPlayer.user_id)
				{
					// 自分
					continue;
				}

				// ステータスバー生成
				statusBar	= Instantiate(teamPlayerStatusBarPref) as BattlePlayer_StatusBar;
				Util.Attach(teamPlayerStatusBarRoot, statusBar.transform);
				// Each bar moves 80 units down for each bar already added: the first stays at the
				// prefab position, and the third (Count 2) drops by 160.
				statusBar.transform.localPosition	+=	new Vector3(0.0F, -80.0F * teamPlayerStatusBar.Count, 0.0F);

				// プレイヤーのインスタンス生成
				yield return StartCoroutine(BattleDataFactory.Instance.CreateBattleTeamPlayer(
						pplayer,							// 情報
						user_sex,						// 性別
						statusBar,						// ステータスバー
						teamPlayers.Count,				// プレイヤーindex
						delegate( BattleTeamPlayer player)		// 結果
						{
							// statusBar is shared across iterations, but each creation is awaited
							// before the next Instantiate, so this closure adds the bar made in
							// this pass as long as the factory calls back before it finishes.
							teamPlayers.Add(player);					// プレイヤー追加
							teamPlayerStatusBar.Add(statusBar);			// チームプレイヤーのステータスバー追加
						}
					));
			}
		}

		// マイプレイヤーのカードリスト
		yield return StartCoroutine(BattleDataFactory.Instance.CreateBattleCardList(
				dataCardList,		// カード情報
				subDeck,			// サブデッキ情報
				user_sex,			// マイプレイヤーの性別
				delegate( List<BattleCard> cardlist )		// 結果
				{
					// The card list is dropped if the local player was not created.
					if(null != myPlayer)
					{
						// カードリストの取得
						myPlayer.SetCardList(cardlist);
					}
				}
		));

		// マイプレイヤーの攻撃エフェクト読み込み
		if(null != myPlayer)
		{
			// One dictionary per player, shared by all of that player's cards, so cards with the
			// same weapon and element load their effects only once.
			Dictionary<string, BattleAttackEffect>	attackEffect	= new Dictionary<string, BattleAttackEffect>();
			foreach(Data_card card in dataCardList)
			{
				if(null == card)	continue;

				yield return StartCoroutine(LoadAttackEffect(attackEffect, card.mst));
			}
			myPlayer.attackEffectList	= attackEffect;
		}

		// 味方プレイヤーの攻撃エフェクト読み込み
		foreach(BattleTeamPlayer teamPlayer in teamPlayers)
		{
			Dictionary<string, BattleAttackEffect>	attackEffect	= new Dictionary<string, BattleAttackEffect>();
			foreach(BattleTeamPlayer.Card card in teamPlayer.cardList)
			{
				if(null == card.mst)	continue;

				yield return StartCoroutine(LoadAttackEffect(attackEffect, card.mst));
			}
			teamPlayer.attackEffectList	= attackEffect;
		}
	}

	/// <summary>
	/// Loads one effect for each combo step from 1 to CONTINUOUS_ATTACK_MOTION_MAX and stores a
	/// disabled instance of each under its name in the caller's dictionary.
	/// </summary>
	public IEnumerator LoadAttackEffect(Dictionary<string, BattleAttackEffect> attackEffect, mst_card mst)
	{
		int		maxReamAttack	= Configuration.CONTINUOUS_ATTACK_MOTION_MAX;
		for(int cnt = 1; cnt <= maxReamAttack; cnt++)
		{
			// The name is built from zero-padded codes: weapon_cd 3, element_cd 12 and step 1 give
			// "efw_030000012_01".
			string		effectName	= "efw_"+mst.weapon_cd.ToString("00")+"00000"+mst.element_cd.ToString("00")+"_"+cnt.ToString("00");
			// Already loaded for an earlier card of this player, so there is no second load or
			// instance.
			if(attackEffect.ContainsKey(effectName))	continue;

			yield return StartCoroutine(ResourcesLoad.LoadPlayerEffect(effectName,
					delegate( ulong key, GameObject obj )
					{
						// The key is kept even when no object came back, so OnDestroy still
						// releases it.
						resKeys.Add(key);

						if(null != obj)
						{
							// 攻撃エフェクト生成
							GameObject attackEffect_original = (GameObject)Instantiate(obj);
							
							// エフェクトリストに登録
							BattleAttackEffect effectClass = attackEffect_original.GetComponent<BattleAttackEffect>();
							// The copy, not the loaded asset, is deactivated before it is stored.
							effectClass.SetActive(false);
							attackEffect.Add(effectName, effectClass);
						}
					}
				));
		}
	}





	/*
	 * 初期化
	 */
	public void Init()
	{
		// マイプレイヤー初期化
		myPlayer.Init();
		// 味方プレイヤー初期化
		foreach(BattleTeamPlayer p in teamPlayers)
		{
			// Teammates are initialised after the local player, the same order that BattleStart
			// and BattleEnd use.
			p.Init();
		}
	}


	/*
	 * 演出開始.
	 */
	public IEnumerator StartProduction()
	{
		bool productionEnd			= false;

		// プレイヤー１の初期演出とキャラクターの初期演出
		myPlayer.StartProduction(
				(()=>{
					productionEnd	= true;
				})
			);

		// Polls once per frame until the local player's callback sets productionEnd; if it never
		// calls back, this coroutine never ends.
		do{
			yield return null;
		}while(false == productionEnd);
	}


	/*
	 * バトル開始.
	 */
	public void BattleStart()
	{
		// マイプレイヤー開始
		myPlayer.BattleStart();
		// 味方プレイヤー開始
		foreach(BattleTeamPlayer p in teamPlayers)
		{
			p.BattleStart();
		}
	}

	/*
	 * バトル復帰開始.
	 */
	public void BattleResumeStart()
	{
		// Only the local player resumes; teammates are not touched here.
		myPlayer.BattleResumeStart();
	}


	/*
	 * バトル終了.
	 */
	public void BattleEnd()
	{
		myPlayer.BattleEnd();
		foreach(BattleTeamPlayer p in teamPlayers)
		{
			p.BattleEnd();
		}
	}

	/*
	 * 終了.
	 */
	public void End()
	{
		myPlayer.End();
	}

	/*
	 * マイプレイヤー死亡
	 */
	public bool CheckMyPlayerDead()
	{
		// Asks the player itself, whereas CheckMyPlayerDeadEnd waits until the state machine
		// reaches Dead.
		if(myPlayer.IsDead())
		{
			return true;
		}

		return false;
	}

	/*
	 * マイプレイヤー死亡完了
	 */
	public bool CheckMyPlayerDeadEnd()
	{
		if(myPlayer.nowState == BattleChara.eMode.Dead)
		{
			return true;
		}

		return false;
	}

	/*
	 * マイプレイヤー演出終了
	 */
	public bool CheckMyPlayerEnd()
	{
		// True once the local player has finished either dead or as the winner.
		if(myPlayer.nowState == BattleChara.eMode.Dead ||
				myPlayer.nowState == BattleChara.eMode.Win)
		{
			return true;
		}

		return false;
	}

	/*
	 * マイプレイヤー ボス行動
	 */
	public bool CheckMyPlayerAction()
	{
		// Dead is not excluded here, so a dead local player still counts as acting; only Intro,
		// Win and Guard return false.
		if(myPlayer.nowState != BattleChara.eMode.Intro &&
				myPlayer.nowState != BattleChara.eMode.Win &&
				myPlayer.nowState != BattleChara.eMode.Guard)
		{
			return true;
		}

		return false;
	}

	/*
	 * チームプレイヤー ボス行動
	 */
	public bool CheckTeamPlayerAction()
	{
		// True as soon as any teammate is outside Intro, Win, Guard and Dead; an empty team
		// returns false.
		foreach(BattleTeamPlayer p in teamPlayers)
		{
			if(p.nowState != BattleChara.eMode.Intro &&
					p.nowState != BattleChara.eMode.Win &&
					p.nowState != BattleChara.eMode.Guard&&
					p.nowState != BattleChara.eMode.Dead)
			{
				return true;
			}
		}

		return false;
	}

	/*
	 * 対象プレイヤーの取得
	 */
	public BattleBasePlayer GetAimPlayer(ulong userId)
	{
		BattleBasePlayer ret	= null;

		// The local player is checked first; otherwise the first teammate with that id is taken.
		if(myPlayer.user_id == userId)
		{
			ret	= myPlayer;
		}
		else
		{
			// 仲間リストから自分を検索
			ret	= teamPlayers.FirstOrDefault(p => (p.user_id == userId));
		}

		// A dead match is treated the same as no match.
		if(null != ret && ret.IsDead())	return null;
		return ret;
	}

	/*
	 * 対象たち
	 */
	public List<BattleBasePlayer> GetMultiTargets()
	{
		// Holds living players only, the local player first and then teammates in list order; the
		// list is empty when everyone is dead.
		List<BattleBasePlayer> res = new List<BattleBasePlayer>();

		// 自分が生きていたら
		if(!myPlayer.IsDead())	res.Add(myPlayer);
		// 他のプレイヤ
		for(int i = 0; i < teamPlayers.Count; ++i)
		{
			// 生きていたら
			if(teamPlayers[i].IsDead()) continue;

			res.Add(teamPlayers[i]);
		}

		return res;
	}



	/*
	 * プレイヤー達データ情報のログ
	 */
	public void LogPlayerData()
	{
	}


	/*
	 * 続ける.
	 */
	public void Continue(System.Action	callback)
	{
		// BattleResumption runs inside the local player's completion callback, before the optional
		// caller callback.
		myPlayer.Continue(
				(()=>{
					BattleResumption();

					if(null != callback)	callback();
				})
			);
	}


	/*
	 * プレイヤ
	 */
	public void Win()
	{
		// WAVE終了
		WaveEnd();

		// マイプレイヤー
		myPlayer.Win();

		// プレイヤー
		foreach(BattleTeamPlayer p in teamPlayers)
		{
			// WaveEnd above reaches only the local player, but every teammate still gets Win.
			p.Win();
		}
	}

	/*
	 * Idle時
	 */
	public void ChangeIdle()
	{
		// マイプレイヤー
		myPlayer.IdleAnimPlay();
	}

	/*
	 * Wave終了
	 */
	public void WaveEnd()
	{
		// マイプレイヤー
		myPlayer.WaveEnd();
	}

	/*
	 * 復帰時
	 */
	public void BattleResumption()
	{
		// マイプレイヤー
		myPlayer.BattleResumption();
	}





	/*
	 * プレイヤーの指定のタイムレート
	 *   矢に使用
	 */
	public void SetTimeRate(float value)
	{
		// The same rate goes to the local player and to every teammate.
		myPlayer.SetTimeRate(value);

		foreach(BattleTeamPlayer p in teamPlayers)
		{
			p.SetTimeRate(value);
		}
	}

	/*
	 * セーブメソッド
	 * 必要なカードセーブコード
	 */
	public Dictionary<string, System.Object> Save()
	{
		// The local player's dictionary is extended in place; Add throws if it already holds a
		// "rushSystem" key.
		Dictionary<string, System.Object>	obj	= myPlayer.Save();

		obj.Add("rushSystem", rushSystem.Save());

		return obj;
	}

	/*
	 * セーブデータからの復活処理
	 */
	public void Resume(object json)
	{
		// Mirrors Save: the whole object goes to the local player, and only the "rushSystem" entry
		// goes to the rush system.
		DataBase	obj	= new DataBase(json);

		myPlayer.Resume(json);
		rushSystem.Resume(obj.getValue<object>("rushSystem"));
	}


	public void InputUpdate()
	{
		// フリック入力
		if(InputManager.IsFlick(TouchInfo.Finger0) == true)
		{
			TouchInput.eFlickDir flickDir	= InputManager.GetFlickDir(TouchInfo.Finger0);

			// Only horizontal flicks of the first finger change the target; other directions are
			// ignored.
			if(flickDir == TouchInput.eFlickDir.Right ||
					flickDir == TouchInput.eFlickDir.Left)
			{
				// 攻撃対象を選ぶ
				myPlayer.ChangeFlickTarget(flickDir);
			}

		}

	}

	/*
	 * 攻撃無効
	 */
	public void changeDisableAttack(bool flag)
	{
		// Sets the flag directly on the local player; this class never reads it back.
		myPlayer.disableAttack	= flag;
	}
}
