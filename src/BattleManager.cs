// The game's Battle scene controller, the root of the Battle scene (own code, written from the game's callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// Runs one quest in the Battle scene: builds the players and the enemy waves through their managers,
// drives them each frame, handles the HUD buttons, drops, continue and pause, saves the battle for
// resume (battle/ under the document folder) and, at the end, sends quest/result and loads
// MenuQuestResult.
public class BattleManager : SingletonMonoBehaviour<BattleManager>
{
	// Battle phase. Enemies run their own state machines only from MultiStart to MultiClear (in single
	// and multi play alike), so the phases where everything must hold still lie outside that range.
	public enum eMode
	{
		None,
		Init,			// loading
		MultiStart,		// a wave is starting (production)
		Battle,			// fighting
		Continue,		// the player is down, waiting for continue
		MultiClear,		// the wave's enemies are all down
		UnisonSkill,	// multiplayer unison attack (enemies hold)
		WhiteOutWin,	// a boss fell at its defeat HP: the battle ends in a white-out
		GameOver,
		Result,
		End,			// forced end (debug "battleend"): treated as a win
	}

	public enum eActionType
	{
		Attack,
		Skill,
	}

	// Common armor break: every enemy broken at once; cards charge three times as fast in Update.
	public enum eArmorBreakState
	{
		None,
		Start,
		Update,
		End,
	}

	private const string BATTLE_DATA = "battle/battledata";
	private const string QUEST_DATA = "battle/questdata";
	private const string RESULT_DATA = "battle/resultdata";

	private const uint BGM_BATTLE = 1003;
	private const uint BGM_BOSS = 1004;
	private const float ARMOR_BREAK_TIME = 10f;

	// Link to the multiplayer side; never null once the scene has woken (offline it reports not connected).
	public static BattleManagerPhoton photon;

	// Set when the player lost a battle; the guardian list reads and clears it (it then opens on reinforcement).
	public static bool isGiveup { get; set; }

	// the scene's managers (singletons beside this object)
	private BattlePlayerManager playerManager;
	private BattleEnemyManager enemyManager;
	private BattleTimeManager timeManager;
	private BattleDataFactory dataFactory;
	private BattleCutInFactory cutInFactory;
	private BattleAutoPlayController autoPlay;

	[Header("ボタン")]
	public UIButton attackButton;
	[SerializeField] private UISprite attackButtonIcon;
	[SerializeField] private UIButton guardButton;
	[SerializeField] private UIButton itemButton;
	[SerializeField] private UIButton menuButton;
	[SerializeField] private UIButton autoButton;
	[SerializeField] private Transform tutoHelpRoot;

	[Header("アイテムリスト")]
	[SerializeField] private BattleItemSelect itemList;

	[Header("スキルウィンドウ")]
	[SerializeField] private GameObject skillWindow;
	[SerializeField] private UILabel skillNameLabel;
	[SerializeField] private UILabel skillDescLabel;

	[Header("暗転背景")]
	[SerializeField] private GameObject dimBackground;

	[Header("獲得表示")]
	public Transform faceIcon;
	[SerializeField] private UILabel zillLabel;
	[SerializeField] private UILabel treasureLabel;

	public Api_quest_start questData { get; private set; }
	public Req_quest_result quest_result { get; private set; }
	public Req_use_item_list use_item_list { get; private set; }
	public eMode battleMode { get; set; }
	public int stageNum { get; private set; }
	public eArmorBreakState abState { get; private set; }
	public bool isArmorBreak { get; private set; }
	public bool isWhiteOutWin { get; private set; }
	// 0..1..0 every two seconds, for flashing sprites.
	public float pingPongTime { get; private set; }

	private bool isMulti;
	private bool isTutorial;
	private BattleTutorial tutorial;
	private TutorialManager.eDegreeOfProgress tutorialStarted;	// the progress whose lesson was started
	private bool isLock;
	private int dimCount;
	private bool bossBgm;
	private bool isRecording;
	private bool autoOn;
	private uint dispZill;
	private int dispTreasure;
	private bool continueDone;
	private List<BattleDropTreasure> treasures = new List<BattleDropTreasure>();

	private void Awake()
	{
		base.Awake();
		photon = UnityEngine.Object.FindObjectOfType<BattleManagerPhoton>();
		if (photon == null) photon = gameObject.AddComponent<BattleManagerPhoton>();
		quest_result = new Req_quest_result();
		use_item_list = new Req_use_item_list();
		battleMode = eMode.None;
		abState = eArmorBreakState.None;
	}

	private void Start()
	{
		playerManager = SingletonMonoBehaviour<BattlePlayerManager>.Instance;
		enemyManager = SingletonMonoBehaviour<BattleEnemyManager>.Instance;
		timeManager = SingletonMonoBehaviour<BattleTimeManager>.Instance;
		dataFactory = SingletonMonoBehaviour<BattleDataFactory>.Instance;
		cutInFactory = SingletonMonoBehaviour<BattleCutInFactory>.Instance;
		autoPlay = SingletonMonoBehaviour<BattleAutoPlayController>.Instance;
		if (skillWindow != null) skillWindow.SetActive(false);
		if (dimBackground != null) dimBackground.SetActive(false);
		if (itemList != null) itemList.gameObject.SetActive(false);
		StartCoroutine(BattleMain());
	}

	private void Update()
	{
		pingPongTime = Mathf.PingPong(Time.time, 1f);
	}

	#region 進行
	private IEnumerator BattleMain()
	{
		battleMode = eMode.Init;
		ActiveAttackButton(false);
		ActiveGuardButton(false);
		ActiveItemButton(false);

		// Global.quest_start is null when GetUpdate resumes a saved battle (or the app restarted).
		bool resume = Global.quest_start == null;
		if (resume) {
			BattleLoadQuestData();
		}
		if (Global.quest_start == null) {
			Debug.LogError("BattleManager: no quest data");
			App.LoadLevel("MenuMypage");
			yield break;
		}
		questData = Global.quest_start;
		isMulti = photon.isConnected;
		isTutorial = SingletonMonoBehaviour<TutorialManager>.isInstance && !TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End);

		// the quest is saved so that a restart comes back here (MenuSortie has done it already)
		if (!resume) {
			BattleSaveQuestData(isMulti);
		}

		DataBase saved = null;
		if (resume) {
			BattleLoad((data) => { saved = data; });
		}
		stageNum = 0;
		if (saved != null) {
			stageNum = saved.getValue<int>("stageNum");
			string qr = saved.getValue<string>("quest_result");
			if (!string.IsNullOrEmpty(qr)) quest_result.DecompJson(qr);
			string ui = saved.getValue<string>("use_item_list");
			if (!string.IsNullOrEmpty(ui)) use_item_list.DecompJson(ui);
		}

		mst_quest_step step = Global.master<mst_quest_step>()[questData.mst_quest_step_id];
		ulong stageAsset = step != null ? step.asset_file_name : 0;

		yield return StartCoroutine(Run(dataFactory.CreateStage(stageAsset, null), 5f));
		yield return StartCoroutine(Run(playerManager.InitializeLoad(), 5f));
		if (itemList != null) {
			itemList.gameObject.SetActive(true);
			yield return StartCoroutine(Run(itemList.Initialize(), 5f));
			Try(() => itemList.ResumeItem(use_item_list.GetUseItemList()));
			itemList.gameObject.SetActive(false);
		}
		Try(() => playerManager.Init());

		if (isTutorial) {
			GameObject obj = null;
			if (dataFactory.battleTutorial != null) Try(() => { obj = dataFactory.CreateBattleTutorial(); });
			if (obj == null) obj = new GameObject("BattleTutorial");
			tutorial = obj.GetComponent<BattleTutorial>() ?? obj.AddComponent<BattleTutorial>();
			// the tutorial knows from its progress which wave to start from
			Try(() => { stageNum = tutorial.TutorialInit(); });
			saved = null;
		}
		if (questData.enemy_team.Count == 0) {
			Debug.LogError("BattleManager: the quest has no enemy team");
			yield break;
		}
		stageNum = Mathf.Clamp(stageNum, 0, questData.enemy_team.Count - 1);

		Debug.Log("Battle: quest step " + questData.mst_quest_step_id + ", " + questData.enemy_team.Count + " waves, from wave " + (stageNum + 1) + (resume ? " (resumed)" : "") + (isTutorial ? " (tutorial)" : ""));
		UpdateHud();
		if (Fade.isInstance) Fade.In(0.5f, Color.black);
		SoundManager.PlayBGM(BGM_BATTLE);
		isRecording = true;

		bool first = true;
		bool win = false;
		while (true) {
			Data_enemy_team team = questData.enemy_team[stageNum];
			bool boss = team.teamType == EnemyTeamType.Boss;
			bool resumeWave = first && saved != null && saved.Contains("enemy") && saved.getValue<object>("enemy") != null;

			battleMode = eMode.Init;
			if (enemyManager.battleEnemyList != null) Try(() => enemyManager.Delete());
			enemyManager.battleEnemyList = new List<BattleEnemy>();
			yield return StartCoroutine(Run(enemyManager.InitializeLoad(team.enemy_list, boss), 5f));
			Try(() => enemyManager.Init());
			if (isMulti) Try(() => enemyManager.InitializePhoton());
			// the battle lines, chosen from the quest and its first enemy
			if (first) Try(BattleVoice.CreateVoiceList);

			if (resumeWave) {
				Try(() => playerManager.Resume(saved.getValue<object>("player")));
				Try(() => enemyManager.Resume(saved.getValue<object>("enemy")));
			}

			battleMode = eMode.MultiStart;
			Debug.Log("Battle: wave " + (stageNum + 1) + "/" + questData.enemy_team.Count + (boss ? " (boss)" : ""));
			if (boss) {
				Try(() => SingletonMonoBehaviour<BattleCamera>.Instance.setBossMode());
				Try(() => cutInFactory.WarningObject.disp());
				yield return new WaitForSeconds(1.5f);
			} else {
				Try(() => SingletonMonoBehaviour<BattleCamera>.Instance.setZakoMode());
				Try(() => cutInFactory.BattleNoObject.disp(stageNum + 1));
			}
			if (first) {
				Try(() => SingletonMonoBehaviour<BattleCamera>.Instance.cutin(new BattleCameraQuestStart(questData.mst_quest_step_id, stageAsset), true));
				// (a player that could not be built, e.g. for want of its model, has no entrance)
				if (playerManager.myPlayer != null && playerManager.myPlayer.gameObject.activeInHierarchy) {
					yield return StartCoroutine(Run(playerManager.StartProduction(), 5f));
				}
			}
			if (resumeWave) {
				yield return StartCoroutine(Run(enemyManager.ResumeProduction(boss), 5f));
			} else {
				yield return StartCoroutine(Run(enemyManager.StartProduction(boss), 5f));
			}
			if (boss) {
				Try(() => cutInFactory.FightFYLObject.disp());
			} else {
				Try(() => cutInFactory.BattleStartObject.disp());
			}

			Try(() => enemyManager.ActiveUI(true));
			if (resumeWave) {
				Try(() => playerManager.BattleResumeStart());
				Try(() => enemyManager.BattleResumeStart());
			} else {
				Try(() => playerManager.BattleStart());
				Try(() => enemyManager.BattleStart());
			}
			SetButtons(true);
			battleMode = eMode.Battle;
			// each lesson starts once, on the first wave of its progress (a lesson's wave moves the progress on)
			if (tutorial != null && (first || TutorialManager.NowProgress() != tutorialStarted)) {
				tutorialStarted = TutorialManager.NowProgress();
				Try(() => tutorial.TutorialStart());
			}
			if (!resumeWave) BattleSave(false);
			first = false;

			// fight until the wave is cleared or the battle ends
			int outcome = 0;	// 1 wave cleared, 2 the battle is won at once, 3 lost
			while (outcome == 0) {
				switch (battleMode) {
				case eMode.End:
					outcome = 2;
					continue;
				case eMode.WhiteOutWin:
					yield return StartCoroutine(WhiteOut());
					outcome = 2;
					continue;
				case eMode.GameOver:
					outcome = 3;
					continue;
				case eMode.UnisonSkill:
					yield return StartCoroutine(Unison());
					continue;
				}

				ActionUpdate();

				if (battleMode == eMode.Battle && Check(enemyManager.CheckEnemyDead)) {
					outcome = 1;
				}
				else if (battleMode == eMode.Battle && Check(playerManager.CheckMyPlayerDead)) {
					yield return StartCoroutine(PlayerDown());
				}
				else if (battleMode == eMode.Battle && !isArmorBreak && Check(CheckAllBroken)) {
					StartCoroutine(CommonArmorBreak());
				}
				if (outcome == 0) yield return null;
			}

			if (outcome == 3) break;

			// wave cleared
			battleMode = eMode.MultiClear;
			SetButtons(false);
			HideSkillWindow();
			yield return StartCoroutine(WaitEnemyDeadEnd());
			yield return StartCoroutine(CollectTreasures());
			if (tutorial != null) Try(() => tutorial.BattleEnd());

			if (outcome == 2 || stageNum + 1 >= questData.enemy_team.Count) {
				win = true;
				break;
			}

			Try(() => playerManager.WaveEnd());
			BattleSave(true);
			stageNum++;
			Try(() => SingletonMonoBehaviour<BattleCamera>.Instance.setHalfTime());
			yield return new WaitForSeconds(1.0f);
		}

		yield return StartCoroutine(Finish(win));
	}

	// One battle frame: the players, then the enemies.
	private void ActionUpdate()
	{
		Try(() => playerManager.ActionUpdate());
		// (enemies act only for their owner, see BattleEnemy.isMine)
		Try(() => enemyManager.ActionUpdate(battleMode != eMode.Battle));
	}

	private IEnumerator WaitEnemyDeadEnd()
	{
		float t = 0f;
		while (!Check(enemyManager.CheckEnemyDeadEnd) && t < 5f) {
			ActionUpdate();
			t += Time.deltaTime;
			yield return null;
		}
	}

	// Opens the wave's treasure boxes and waits (a few seconds at most) for their contents to reach the face icon.
	private IEnumerator CollectTreasures()
	{
		int target = dispTreasure;
		foreach (BattleDropTreasure box in treasures) {
			if (box == null) continue;
			target++;
			BattleDropTreasure b = box;
			Try(() => b.Collect());
		}
		treasures.Clear();
		float end = Time.realtimeSinceStartup + 3f;
		while (dispTreasure < target && Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}

	// The player fell: the tutorial revives for free, otherwise the continue popup decides.
	private IEnumerator PlayerDown()
	{
		battleMode = eMode.Continue;
		SetButtons(false);
		HideSkillWindow();
		float t = 0f;
		while (!Check(playerManager.CheckMyPlayerDeadEnd) && t < 5f) {
			ActionUpdate();
			t += Time.deltaTime;
			yield return null;
		}

		continueDone = false;
		if (tutorial != null) {
			if (!Try(() => tutorial.Continue())) TutorialContinue();
		} else {
			if (!Try(ShowContinue)) battleMode = eMode.GameOver;
		}
		while (!continueDone && battleMode == eMode.Continue) {
			yield return null;
		}
	}

	private void ShowContinue()
	{
		PopupContinue.eQuestType type = isMulti ? PopupContinue.eQuestType.Multi : PopupContinue.eQuestType.single;
		PopupContinue pop = PopupContinue.Create(type, (id, close) => {
			close();
			if (id == 1 && Global.user.ore > 0) {
				// a continue costs one ore; the server learns of it through continue_count
				Global.user.ore -= 1;
				quest_result.continue_count++;
				Revive();
			} else {
				ShowRetire();
			}
		});
		if (pop == null) {
			battleMode = eMode.GameOver;
		}
	}

	private void ShowRetire()
	{
		PopupContinue.eQuestType type = isMulti ? PopupContinue.eQuestType.Multi : PopupContinue.eQuestType.single;
		PopupRetire pop = PopupRetire.Create(type, (id) => {
			if (id == 1) {
				ShowContinue();
			} else {
				battleMode = eMode.GameOver;
			}
		});
		if (pop == null) {
			battleMode = eMode.GameOver;
		}
	}

	private void Revive()
	{
		Action revived = () => {
			continueDone = true;
			if (battleMode == eMode.Continue) {
				battleMode = eMode.Battle;
				SetButtons(true);
			}
		};
		Try(() => photon.SendPlayerContinue(playerManager.myPlayer.user_id));
		if (!Try(() => playerManager.Continue(revived))) revived();
	}

	private IEnumerator WhiteOut()
	{
		isWhiteOutWin = true;
		SetButtons(false);
		yield return new WaitForSeconds(2.0f);
		if (Fade.isInstance) {
			Fade.Out(1.0f, Color.white);
			float t = 0f;
			while (Fade.isFade && t < 3f) {
				t += Time.deltaTime;
				yield return null;
			}
			Fade.In(0.5f, Color.white);
		}
	}

	private IEnumerator Unison()
	{
		SetButtons(false);
		Try(() => SingletonMonoBehaviour<BattleCamera>.Instance.cutin(new BattleCameraUnison(playerManager.myPlayer.transform.position), true));
		yield return new WaitForSeconds(2.0f);
		Try(() => photon.UnisonReset());
		if (battleMode == eMode.UnisonSkill) {
			battleMode = eMode.Battle;
			SetButtons(true);
		}
	}

	private bool CheckAllBroken()
	{
		List<BattleEnemy> list = enemyManager.GetEnemyList();
		return list != null && list.Count > 0 && list.All(e => e.breakFlag);
	}

	// Every enemy broken at once: all of them hold still and the cards charge fast for a while.
	private IEnumerator CommonArmorBreak()
	{
		isArmorBreak = true;
		abState = eArmorBreakState.Start;
		Try(() => enemyManager.InitArmorBreak());
		Try(() => enemyManager.StartArmorBreak());
		Try(() => playerManager.myPlayer.StartArmorBreak());
		yield return StartCoroutine(Run(playerManager.myPlayer.ProductionArmorBreak(null), 5f));
		Try(() => enemyManager.ProductionArmorBreak());
		abState = eArmorBreakState.Update;
		float t = 0f;
		while (t < ARMOR_BREAK_TIME && battleMode == eMode.Battle) {
			t += timeManager.GetDeltaTime(true);
			yield return null;
		}
		abState = eArmorBreakState.End;
		isArmorBreak = false;
		Try(() => enemyManager.ResetArmorBreak());
		abState = eArmorBreakState.None;
	}

	// Win or loss: the cut-in, the tutorial hooks, then quest/result and MenuQuestResult.
	private IEnumerator Finish(bool win)
	{
		battleMode = eMode.Result;
		// a declined continue leaves the battle paused
		Try(() => { timeManager.SetMasterTimeRate(1f); timeManager.SetTimeScale(1f); });
		SetButtons(false);
		HideSkillWindow();
		if (autoOn && autoPlay != null) autoPlay.AutoPlayOff();
		Try(() => playerManager.BattleEnd());

		if (win) {
			Try(() => cutInFactory.ClearObject.disp(true));
			Try(() => playerManager.Win());
			float t = 0f;
			while (!Check(playerManager.CheckMyPlayerEnd) && t < 3f) {
				t += Time.deltaTime;
				yield return null;
			}
			if (tutorial != null) {
				Try(() => tutorial.ALLBattleEnd());
				Try(() => tutorial.End());
			}
		} else {
			Try(() => cutInFactory.GameoverObject.disp());
			// after a lost battle the guardian list opens on reinforcement
			isGiveup = true;
		}
		yield return new WaitForSeconds(2.0f);

		Debug.Log("Battle: " + (win ? "won" : "lost") + ", sending quest/result");
		StopRecoding();
		Try(() => playerManager.End());
		SaveResultData();

		Hashtable hash = new Hashtable();
		hash["usr_user_id"] = Global.user.id;
		hash["mst_quest_step_id"] = questData.mst_quest_step_id;
		hash["quest_result"] = quest_result.ToJson();
		hash["use_item_list"] = use_item_list.ToJson();
		bool end = false;
		bool sent = false;
		Api.Request("quest/result", hash, (result) => {
			Global.quest_result = new Api_quest_result(result);
			DeleteSaveData();
			sent = true;
			end = true;
		}, () => ResultFailed(() => { end = true; }));
		while (!end) yield return null;
		if (!sent) {
			// the saved battle stays, so the next start resumes it and sends the result again
			SoundManager.StopBGM();
			App.LoadLevel("MenuMypage");
			yield break;
		}

		SoundManager.StopBGM();
		bool multi = isMulti;
		bool waitDisconnect = true;
		photon.Disconnect(() => { waitDisconnect = false; });
		float w = 0f;
		while (multi && waitDisconnect && w < 5f) {
			w += Time.deltaTime;
			yield return null;
		}

		mst_quest_step endStep = Global.master<mst_quest_step>()[questData.mst_quest_step_id];
		if (isTutorial && SingletonMonoBehaviour<MenuTutorial>.isInstance) {
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestEndStory();
		} else if (win && !Global.isQuestStepClear && endStep != null && !string.IsNullOrEmpty(endStep.end_scenario_id)) {
			// the closing story plays on the first clear, as the opening one does (MenuSortie), then the result
			Global.storyId = endStep.end_scenario_id;
			Story.SetCallback(() => {
				Global.storyId = "";
				Story.SetCallback(null);
				App.LoadLevel("MenuQuestResult");
			});
			App.LoadLevel("Story");
		} else {
			App.LoadLevel("MenuQuestResult");
		}
	}
	#endregion

	private IEnumerator ResultFailed(Action done)
	{
		done();
		yield break;
	}

	#region 状態
	public bool IsBossBattle()
	{
		if (questData == null || stageNum >= questData.enemy_team.Count) return false;
		return questData.enemy_team[stageNum].teamType == EnemyTeamType.Boss;
	}

	// The highest demo priority among this wave's enemies; its owner switches the BGM.
	public int MostHighPriority()
	{
		int max = int.MinValue;
		if (enemyManager.battleEnemyList != null) {
			foreach (BattleEnemy e in enemyManager.battleEnemyList) {
				if (e == null || e.actionCtrl == null) continue;
				max = Mathf.Max(max, e.actionCtrl.DemoPriority);
			}
		}
		return max;
	}

	// rate: the attacker's chance in percent; inForceRate: the target's acceptance in percent.
	public bool CheckInForceBadStatus(int rate, int inForceRate)
	{
		int chance = rate * inForceRate / 100;
		return UnityEngine.Random.Range(0, 100) < chance;
	}

	public void SetLock(bool flag)
	{
		isLock = flag;
	}

	public bool IsLock()
	{
		return isLock;
	}

	public void ChangeBossBGM()
	{
		if (bossBgm) return;
		bossBgm = true;
		SoundManager.PlayBGM(BGM_BOSS);
	}

	public void StopRecoding()
	{
		isRecording = false;
	}
	#endregion

	#region ボタン
	private void SetButtons(bool on)
	{
		ActiveAttackButton(on);
		ActiveGuardButton(on);
		ActiveItemButton(on);
		ActiveViolationButton(on);
		if (!on && itemList != null) itemList.gameObject.SetActive(false);
	}

	public void ActiveAttackButton(bool active)
	{
		if (attackButton != null) attackButton.isEnabled = active;
	}

	public void ActiveGuardButton(bool active)
	{
		if (guardButton != null) guardButton.isEnabled = active;
	}

	public void ActiveItemButton(bool active)
	{
		if (itemButton != null) itemButton.isEnabled = active;
	}

	public void ActiveViolationButton(bool active)
	{
		if (playerManager != null && playerManager.myPlayer != null) Try(() => playerManager.myPlayer.ViolationActive(active));
	}

	public void ActiveMenuButton(bool active)
	{
		if (menuButton != null) menuButton.isEnabled = active;
	}

	public void DispAutoButton(bool disp)
	{
		if (autoButton != null) autoButton.gameObject.SetActive(disp);
	}

	public void SetTutoHelpButton(GameObject button)
	{
		Util.Attach(tutoHelpRoot != null ? tutoHelpRoot : transform, button.transform);
	}

	public void TutorialContinue()
	{
		SetLock(false);
		Revive();
	}

	public GameObject GetItemButton()
	{
		return itemButton.gameObject;
	}

	public BattleItemSelect GetItemListComponent()
	{
		return itemList;
	}

	// The attack button shows the weapon of the equipped card.
	public void ChangeAttackButtonCard(int cardNo)
	{
		BattlePlayer player = playerManager.myPlayer;
		if (attackButtonIcon == null || player == null || player.battleCards == null || cardNo < 0 || cardNo >= player.battleCards.Count) return;
		BattleCard card = player.battleCards[cardNo];
		if (card != null && card.weaponIcon != null) attackButtonIcon.spriteName = card.weaponIcon.spriteName;
	}

	private bool CanOperate()
	{
		return battleMode == eMode.Battle && !isLock && playerManager.myPlayer != null;
	}

	public void OnAttackPress()
	{
		if (!CanOperate() || attackButton != null && !attackButton.isEnabled) return;
		BattleCard card = playerManager.myPlayer.nowSelectCard;
		if (card != null) card.OnAttack();
		if (tutorial != null) tutorial.PressAttackButton();
	}

	public void OnGuardPress()
	{
		if (!CanOperate() || guardButton != null && !guardButton.isEnabled) return;
		BattleCard card = playerManager.myPlayer.nowSelectCard;
		if (card != null) card.OnGuard();
	}

	public void OnGuardRelease()
	{
		BattlePlayer player = playerManager.myPlayer;
		if (player == null) return;
		player.UnuseGuard();
		if (player.nowState == BattleChara.eMode.Guard && player.equipCard != null) {
			player.equipCard.EndGuard();
			player.GuardEnd();
		}
	}

	// Opens or closes the item list (it still answers while the tutorial locks the battle).
	public void OnItemPress()
	{
		if (itemList == null || battleMode != eMode.Battle || itemButton != null && !itemButton.isEnabled) return;
		bool open = !itemList.gameObject.activeSelf;
		itemList.gameObject.SetActive(open);
		if (tutorial != null) {
			tutorial.ItemList();
			// the list's opening tween (0.2 s) ends after the tutorial has started waiting for it
			if (open) tutorial.Invoke("ItemListTweenEnd", 0.2f);
		}
	}

	// An item of the list was used (BattleItem has counted it in use_item_list).
	public void OnItemUseClicked()
	{
		if (itemList != null) itemList.gameObject.SetActive(false);
		if (tutorial != null) tutorial.UseItem();
		BattleSave(false);
	}

	public void OnMenuPress()
	{
		if (!CanOperate() || menuButton != null && !menuButton.isEnabled) return;
		PopupBattle.Create(isMulti ? PopupBattle.eQuestType.Multi : PopupBattle.eQuestType.single);
	}

	// The debug build's cheat button: PopupCheat pauses a single battle till it closes and hands back the
	// id of its pressed button (what each id did is not in the code).
	public void OnCheatPress()
	{
		if (!CanOperate()) return;
		PopupCheat.Create(isMulti ? PopupContinue.eQuestType.Multi : PopupContinue.eQuestType.single, (id) => Debug.Log("Battle: cheat " + id));
	}

	public void OnAutoPress()
	{
		if (!CanOperate() || autoPlay == null) return;
		autoOn = !autoOn;
		if (autoOn) autoPlay.AutoPlayOn(); else autoPlay.AutoPlayOff();
	}

	public void DispSkillWindow(string skillName, string description)
	{
		if (skillWindow == null) return;
		skillWindow.SetActive(true);
		if (skillNameLabel != null) skillNameLabel.text = skillName;
		if (skillDescLabel != null) skillDescLabel.text = description;
	}

	public void HideSkillWindow()
	{
		if (skillWindow != null) skillWindow.SetActive(false);
	}

	public void DimBackGround()
	{
		dimCount++;
		if (dimBackground != null) dimBackground.SetActive(true);
	}

	public void ReleaseDimBackGround()
	{
		dimCount = Mathf.Max(0, dimCount - 1);
		if (dimCount == 0 && dimBackground != null) dimBackground.SetActive(false);
	}
	#endregion

	#region ドロップ
	// A defeated enemy: counts the kill and its rewards, shows the numbers and drops its treasure.
	public void ItemDrop(Transform target, ulong mst_enemy_id, uint exp, uint zill, uint mana, ulong unique_id, byte rarity)
	{
		quest_result.AddDefeatEnemy(mst_enemy_id);
		quest_result.get_exp += exp;
		quest_result.get_zill += zill;
		quest_result.get_mana += mana;
		if (dataFactory.dropNoPref != null) {
			BattleDropNo no = dataFactory.CreateDropNo(target);
			if (no != null) no.Drop(exp, zill, mana);
		}
		if (rarity != 0) {
			DropTreasure(target, mst_enemy_id, unique_id, rarity);
		}
	}

	// Drops a treasure box; its content is won at once, the box is opened when the wave ends.
	public void DropTreasure(Transform target, ulong mst_enemy_id, ulong unique_id, byte rarity)
	{
		int before = quest_result.get_treasure_data.Count;
		quest_result.AddGetTreasure(unique_id);
		if (quest_result.get_treasure_data.Count == before) return;
		StartCoroutine(dataFactory.CreateDropTreasure(target, rarity, (box) => {
			if (box == null) return;
			treasures.Add(box);
			box.Drop(mst_enemy_id, unique_id, rarity);
		}));
	}

	// A treasure box reached the face icon.
	public void AddTreasure(ulong mst_enemy_id, byte rarity)
	{
		dispTreasure++;
		UpdateHud();
	}

	// The dropped numbers reached the HUD.
	public void AddNo(uint exp, uint zill, uint mana)
	{
		dispZill += zill;
		UpdateHud();
	}

	private void UpdateHud()
	{
		if (zillLabel != null) zillLabel.text = Math.Max(dispZill, quest_result.get_zill).ToString();
		if (treasureLabel != null) treasureLabel.text = Math.Max(dispTreasure, quest_result.get_treasure_data.Count).ToString();
	}
	#endregion

	#region セーブ
	private static string DocPath(string name)
	{
		return Path.Combine(Util.GetDocumentPath(), name);
	}

	private static void WriteJson(string name, object data)
	{
		string json = MiniJSON.Json.Serialize(data);
		FileManager.Write(DocPath(name), (w) => { w.Write(json); });
	}

	private static object ReadJson(string name)
	{
		string path = DocPath(name);
		if (!FileManager.IsFileExists(path)) return null;
		string text = null;
		FileManager.Read(path, (r) => { text = r.ReadToEnd(); });
		if (string.IsNullOrEmpty(text)) return null;
		return MiniJSON.Json.Deserialize(text);
	}

	// Saves the battle for resume. nextStage: the wave was just cleared, so the save starts the next
	// wave afresh; otherwise the players' and enemies' states are saved too.
	public void BattleSave(bool nextStage)
	{
		if (questData == null) return;
		if (!nextStage && battleMode != eMode.Battle) return;
		try {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["stageNum"] = nextStage ? stageNum + 1 : stageNum;
			data["quest_result"] = quest_result.ToJson();
			data["use_item_list"] = use_item_list.ToJson();
			if (!nextStage) {
				data["player"] = playerManager.Save();
				data["enemy"] = enemyManager.Save();
			}
			WriteJson(BATTLE_DATA, data);
		}
		catch (Exception e) {
			Debug.LogWarning("BattleSave: " + e.Message);
		}
	}

	// Reads the saved battle: null, or a DataBase with stageNum, quest_result, use_item_list (and player/enemy).
	public static void BattleLoad(Action<DataBase> callback)
	{
		object json = null;
		try {
			json = ReadJson(BATTLE_DATA);
		}
		catch (Exception e) {
			Debug.LogWarning("BattleLoad: " + e.Message);
		}
		if (callback != null) callback(json is Dictionary<string, object> ? new DataBase(json) : null);
	}

	// Saves the started quest (Global.quest_start and what goes with it); multi: a multiplayer quest.
	public static void BattleSaveQuestData(bool multi)
	{
		if (Global.quest_start == null) return;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["quest_start"] = Global.quest_start.data;
		data["item_list"] = Global.quest_start.item_list != null ? Global.quest_start.ToJsonItemList() : string.Empty;
		data["quest_name"] = Global.quest_name ?? string.Empty;
		data["quest_world_type"] = Global.quest_world_type;
		data["isQuestStepClear"] = Global.isQuestStepClear ? 1 : 0;
		data["multi"] = multi ? 1 : 0;
		WriteJson(QUEST_DATA, data);
	}

	// Restores Global.quest_start (and the multi flag) from the saved quest; false when there is none.
	public static bool BattleLoadQuestData()
	{
		try {
			object json = ReadJson(QUEST_DATA);
			if (!(json is Dictionary<string, object>)) return false;
			DataBase data = new DataBase(json);
			object start = data.getValue<object>("quest_start");
			if (start == null) return false;
			Api_quest_start quest = new Api_quest_start(start, null);
			quest.DecompJsonItemList(data.getValue<string>("item_list"));
			Global.quest_start = quest;
			Global.quest_name = data.getValue<string>("quest_name");
			Global.quest_world_type = data.getValue<uint>("quest_world_type");
			Global.isQuestStepClear = data.getBool("isQuestStepClear");
			Global.resumeBattleMulti = data.getBool("multi");
			return true;
		}
		catch (Exception e) {
			Debug.LogWarning("BattleLoadQuestData: " + e.Message);
			return false;
		}
	}

	// Removes the saved battle and the saved quest.
	public static void DeleteSaveData()
	{
		foreach (string name in new[] { BATTLE_DATA, QUEST_DATA }) {
			string path = DocPath(name);
			if (FileManager.IsFileExists(path)) FileManager.DeleteFile(path);
		}
	}

	// Keeps what is sent to quest/result until the result screen has it.
	private void SaveResultData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["mst_quest_step_id"] = questData.mst_quest_step_id;
		data["quest_result"] = quest_result.ToJson();
		data["use_item_list"] = use_item_list.ToJson();
		WriteJson(RESULT_DATA, data);
	}

	public static void DeleteQuestResultSaveData()
	{
		string path = DocPath(RESULT_DATA);
		if (FileManager.IsFileExists(path)) FileManager.DeleteFile(path);
	}
	#endregion

	#region 実行の保護
	// Missing art (models, effects) makes some battle classes throw; a failed step is logged once and
	// the battle goes on, so it always reaches its end.
	private HashSet<string> loggedErrors = new HashSet<string>();

	private void LogOnce(Exception e)
	{
		string key = e.GetType().Name + ":" + e.Message + ":" + e.StackTrace;
		if (loggedErrors.Add(key)) Debug.LogWarning("BattleManager: " + e);
	}

	private bool Try(Action action)
	{
		try { action(); return true; }
		catch (Exception e) { LogOnce(e); return false; }
	}

	private bool Check(Func<bool> check)
	{
		try { return check(); }
		catch (Exception e) { LogOnce(e); return false; }
	}

	// Runs a coroutine step by step, stopping it on an exception or after timeout seconds.
	private IEnumerator Run(IEnumerator routine, float timeout)
	{
		bool done = false;
		Coroutine co = StartCoroutine(Guard(routine, () => { done = true; }));
		float end = Time.realtimeSinceStartup + timeout;
		while (!done && Time.realtimeSinceStartup < end) {
			yield return null;
		}
		if (!done) {
			Debug.LogWarning("BattleManager: a loading step did not finish in " + timeout + "s");
			StopCoroutine(co);
		}
	}

	private IEnumerator Guard(IEnumerator routine, Action done)
	{
		while (true) {
			object current;
			try {
				if (!routine.MoveNext()) break;
				current = routine.Current;
			}
			catch (Exception e) {
				LogOnce(e);
				break;
			}
			yield return current;
		}
		done();
	}
	#endregion
}
