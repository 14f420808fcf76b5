/*
 * Runs the scripted battle tutorial stages. TutorialInit prepares the battle UI and a stage-end
 * handler from the TutorialManager's current progress, and TutorialStart then runs the matching
 * stage, mostly as coroutines. Each coroutine freezes time through BattleTimeManager and the
 * player and enemy managers, then shows popup windows, markers and a black background. It waits by
 * polling local flags that handler delegates stored in the Action fields set, and the public event
 * methods such as PressAttackButton or BattleEnd invoke those handlers, doing nothing while a
 * field is null. Focus and ReturnFocus raise and lower widget depths in pairs so highlighted
 * objects draw above the background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stages share one inductionMarker, one black background and one set of Action handlers, so a
/// stage that installs a handler replaces whatever another stage left in the same field.
/// </summary>
public class BattleTutorial : SingletonMonoBehaviour<BattleTutorial>
{
	/// <summary>
	/// Prefab that CreateHelp instantiates as the help overlay; the instance must carry a UIButton,
	/// because a click on it is what removes it.
	/// </summary>
	public GameObject helpPraf;

	/// <summary>
	/// Live help overlay, non-null only between CreateHelp and DeleteHelp; it also acts as the
	/// guard that keeps the saved rates from being overwritten.
	/// </summary>
	private GameObject helpObj;

	/// <summary>
	/// Cached in Awake from the BattleTimeManager singleton, so that singleton must exist when this
	/// one initializes; every pause and resume of the master clock goes through it.
	/// </summary>
	private BattleTimeManager btime;

	/// <summary>
	/// Master time rate and time scale saved by CreateHelp and written back by DeleteHelp.
	/// </summary>
	private float mrate;

	private float srate;

	/// <summary>
	/// Prefab for the full-screen dark layer placed under the center UI anchor; widgets raised by
	/// Focus draw above it.
	/// </summary>
	[SerializeField]
	private GameObject background_BlackPref;

	[SerializeField]
	private GameObject background_CenterSpotPref;

	/// <summary>
	/// Single shared background instance; stages hide and reshow it with SetActive rather than
	/// building a new one each time.
	/// </summary>
	private GameObject background_BlackObj;

	/// <summary>
	/// Marker pointing the player at a control; stage coroutines create, re-parent and destroy it,
	/// and set it back to null after destroying it so MessageWindow4 knows to make a new one.
	/// </summary>
	private TutorialMarker inductionMarker;

	private UIButton helpButton;

	/// <summary>
	/// Handlers installed by the stage coroutines and invoked by the matching public event methods;
	/// many clear themselves on first call so a repeated event does nothing.
	/// </summary>
	private Action pressAttackCallback;

	private Action attackEndCallback;

	private Action skillStartCallback;

	private Action skillEndCallback;

	private Action damageCallback;

	private Action pressItemListCallback;

	private Action itemListTweenEndCallback;

	private Action useItemCallback;

	private Action vtCallback;

	private Action battleEndCallback;

	private Action endCallback;

	/// <summary>
	/// Multi-page windows are kept in fields because the page handler given to
	/// CreatePopUpMessageWindow calls SetMessage on the window that same call returns, and C# does
	/// not let a lambda read a local inside its own initializer.
	/// </summary>
	private Tuto_PopupMassage popupMessage4;

	private Tuto_PopupMassage SwitchGuardianWindow;

	private Tuto_PopupMassage vtWindow;

	/// <summary>
	/// Set true by the first Awake and false by TutorialStart for both Battle01 stages; nothing
	/// else here writes it.
	/// </summary>
	public bool enemyAttackFlag
	{
		get;
		set;
	}

	private void Awake()
	{
		// The instance flag is read before base.Awake so the fields below are reset only by the
		// Awake call that made this object the instance, not by a later duplicate.
		bool isInstance = SingletonMonoBehaviour<BattleTutorial>.isInstance;
		base.Awake();
		if (!isInstance && SingletonMonoBehaviour<BattleTutorial>.isInstance)
		{
			this.helpObj = null;
			this.btime = SingletonMonoBehaviour<BattleTimeManager>.Instance;
			this.background_BlackObj = null;
			this.inductionMarker = null;
			this.enemyAttackFlag = true;
		}
	}

	/// <summary>
	/// Click target bound by name in CommonInit through an EventDelegate, so renaming this method
	/// breaks the help button.
	/// </summary>
	public void OnHelpButton()
	{
		this.CreateHelp();
	}

	public void CreateHelp()
	{
		// Opening twice would save the already zeroed rates and DeleteHelp would then restore 0,
		// leaving the battle frozen; the null check prevents that.
		if (this.helpObj == null)
		{
			this.helpObj = (UnityEngine.Object.Instantiate(this.helpPraf) as GameObject);
			this.helpObj.transform.parent = SingletonMonoBehaviour<BattleDataFactory>.Instance.uiBottomAnchor;
			this.helpObj.transform.localPosition = Vector3.zero;
			this.helpObj.transform.localScale = Vector3.one;
			UIButton component = this.helpObj.GetComponent<UIButton>();
			// A click on the overlay's UIButton closes it; DeleteHelp is bound by its name string.
			component.onClick.Add(new EventDelegate(this, "DeleteHelp"));
			// Example: with master rate 1 and time scale 1, both values are saved and then set to
			// 0, so the battle stops while help is shown.
			this.mrate = this.btime.GetMasterTimeRate();
			this.srate = this.btime.GetTimeScale();
			this.btime.SetMasterTimeRate(0f);
			this.btime.SetTimeScale(0f);
		}
	}

	public void DeleteHelp()
	{
		// Restores only when an overlay exists, so a stray second click cannot write stale rates
		// back.
		if (this.helpObj != null)
		{
			UnityEngine.Object.Destroy(this.helpObj);
			this.helpObj = null;
			this.btime.SetMasterTimeRate(this.mrate);
			this.btime.SetTimeScale(this.srate);
		}
	}

	/// <summary>
	/// Returns 1 for Battle01_FreePlay, Battle03_VT and Battle04_End and 0 for every other progress
	/// value, including values that match no case below.
	/// </summary>
	public int TutorialInit()
	{
		int result = 0;
		this.helpButton = null;
		TutorialManager.eDegreeOfProgress tutorialProgress = SingletonMonoBehaviour<TutorialManager>.Instance.TutorialProgress;
		switch (tutorialProgress)
		{
		// These stages advance tutorial progress with one SetTutorialProgressNext call when End is
		// invoked.
		case TutorialManager.eDegreeOfProgress.Battle01_FreePlay:
		case TutorialManager.eDegreeOfProgress.Battle03_VT:
			this.CommonInit();
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
			break;
		// These stages call SetTutorialProgressNext twice on End.
		case TutorialManager.eDegreeOfProgress.Battle02_SwitchGuardian01:
		case TutorialManager.eDegreeOfProgress.Battle04_FreePlay:
			this.CommonInit();
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
			break;
		// These stages get the tutorial UI but no End handler here; the Battle01_BasicOperation
		// and Battle03_Item coroutines install their own handlers later.
		case TutorialManager.eDegreeOfProgress.Battle02_End:
		case TutorialManager.eDegreeOfProgress.Battle04_End:
		case TutorialManager.eDegreeOfProgress.Battle01_BasicOperation:
		case TutorialManager.eDegreeOfProgress.Battle03_Item:
			this.CommonInit();
			break;
		}
		if (tutorialProgress == TutorialManager.eDegreeOfProgress.Battle01_FreePlay || tutorialProgress == TutorialManager.eDegreeOfProgress.Battle03_VT || tutorialProgress == TutorialManager.eDegreeOfProgress.Battle04_End)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Hides the auto and menu buttons, creates the help button from Resources, hands it to
	/// BattleManager and clears Global.resumeBattleMulti; helpButton is assigned only here.
	/// </summary>
	private void CommonInit()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.DispAutoButton(false);
		// The loaded prefab must have a UIButton; its click opens help through OnHelpButton, bound
		// by name.
		UnityEngine.Object original = Resources.Load("Tutorial/Tuto_HelpButton", typeof(GameObject));
		GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
		this.helpButton = gameObject.GetComponent<UIButton>();
		this.helpButton.onClick.Add(new EventDelegate(this, "OnHelpButton"));
		SingletonMonoBehaviour<BattleManager>.Instance.SetTutoHelpButton(gameObject);
		SingletonMonoBehaviour<BattleManager>.Instance.ActiveMenuButton(false);
		Global.resumeBattleMulti = false;
	}

	public void TutorialStart()
	{
		// Without a TutorialManager there is no progress to read, so no stage starts.
		if (!SingletonMonoBehaviour<TutorialManager>.isInstance)
		{
			return;
		}
		switch (SingletonMonoBehaviour<TutorialManager>.Instance.TutorialProgress)
		{
		case TutorialManager.eDegreeOfProgress.Battle01_BasicOperation:
			this.enemyAttackFlag = false;
			// Coroutines are started by method name, so these strings must match the method names
			// exactly.
			base.StartCoroutine("Battle01_BasicOperation");
			break;
		case TutorialManager.eDegreeOfProgress.Battle01_FreePlay:
			this.enemyAttackFlag = false;
			// Free play has no scripted steps; it only installs the one-step End handler.
			this.Battle01_FreePlay();
			break;
		case TutorialManager.eDegreeOfProgress.Battle02_SwitchGuardian01:
			base.StartCoroutine("Battle02_SwitchGuardian01");
			break;
		case TutorialManager.eDegreeOfProgress.Battle03_Item:
			base.StartCoroutine("Battle03_Item");
			break;
		case TutorialManager.eDegreeOfProgress.Battle03_VT:
			base.StartCoroutine("Battle03_VT");
			break;
		// This is the same double-advance End handler that TutorialInit installs for this stage;
		// assigning it again replaces the earlier one.
		case TutorialManager.eDegreeOfProgress.Battle04_FreePlay:
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
			break;
		}
	}

	/// <summary>
	/// Shows a window with the given pages and resumes the caller once the window's finish handler
	/// fires; the window is closed here after the wait, not inside the handler.
	/// </summary>
	private IEnumerator DispPopUpMessageWindow(string title, string[] stringArray, TutorialManager.eWindowPosType windowPosType)
	{
		// Local flag set by the window's handler; the loop below polls it once per frame.
		bool tutoWindowEnd = false;
		// The array is copied into a List because this CreatePopUpMessageWindow call takes a list
		// of pages.
		List<string> messageList = new List<string>();
		messageList.AddRange(stringArray);
		Tuto_PopupMassage popupMessage = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpMessageWindow(title, messageList, windowPosType, delegate
		{
			tutoWindowEnd = true;
		}, false, TutorialManager.eWindowCharaType.Muyoku);
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		popupMessage.Close();
		yield break;
	}

	/// <summary>
	/// Shows the start-or-skip window and reports the choice: the first handler passes false to
	/// callback and the second passes true; a null callback still waits and closes the window.
	/// </summary>
	private IEnumerator DispTutorialSelect(string title, string message, Action<bool> callback)
	{
		bool tutoWindowEnd = false;
		bool skipFlag = false;
		Tuto_PopupBattleStart popupStart = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpBattleTutoStartWindow(title, message, delegate
		{
			tutoWindowEnd = true;
			skipFlag = false;
		}, delegate
		{
			tutoWindowEnd = true;
			skipFlag = true;
		});
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		popupStart.OnClose();
		if (callback != null)
		{
			callback(skipFlag);
		}
		yield break;
	}

	private string GetText(string key)
	{
		string tutorialText = Global.GetTutorialText(key);
		return tutorialText;
	}

	/// <summary>
	/// Wraps the looked-up text in parentheses, so text X becomes (X).
	/// </summary>
	private string GetTitleMessage(string key)
	{
		string text = this.GetText(key);
		text = "(" + text + ")";
		return text;
	}

	/// <summary>
	/// Makes a new marker under parent at the given local offset with unit scale; the caller owns
	/// it and must destroy its GameObject.
	/// </summary>
	private TutorialMarker CreateTutorialMarker(Transform parent, Vector3 offset)
	{
		TutorialMarker tutorialMarker = SingletonMonoBehaviour<TutorialManager>.Instance.CreateInductionMarker();
		Transform transform = tutorialMarker.gameObject.transform;
		transform.parent = parent;
		transform.localPosition = offset;
		transform.localScale = Vector3.one;
		return tutorialMarker;
	}

	/// <summary>
	/// Builds the background on first use, or again after DeleteBackground_Black, since Unity's
	/// equality reports a destroyed object as null; in both cases it ends up active.
	/// </summary>
	private void CreateBackground_Black()
	{
		if (this.background_BlackObj == null)
		{
			this.background_BlackObj = (UnityEngine.Object.Instantiate(this.background_BlackPref) as GameObject);
			this.background_BlackObj.transform.parent = SingletonMonoBehaviour<BattleDataFactory>.Instance.uiCenterAnchor;
			this.background_BlackObj.transform.localPosition = Vector3.zero;
			this.background_BlackObj.transform.localScale = Vector3.one;
		}
		this.background_BlackObj.SetActive(true);
	}

	/// <summary>
	/// Used when a stage is finished with the dark layer; where the layer will be shown again,
	/// stages use SetActive(false) instead.
	/// </summary>
	private void DeleteBackground_Black()
	{
		if (this.background_BlackObj != null)
		{
			UnityEngine.Object.Destroy(this.background_BlackObj);
		}
	}

	/// <summary>
	/// Undoes the freezes a stage applied before its skip choice: the master, player and enemy
	/// rates all go back to 1, and the time scale is left untouched.
	/// </summary>
	private void ResetTimeRate()
	{
		this.btime.SetMasterTimeRate(1f);
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(1f);
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(1f);
	}

	/// <summary>
	/// Event entry points: each forwards to the handler the running stage installed and does
	/// nothing while that handler is null.
	/// </summary>
	public void PressAttackButton()
	{
		if (this.pressAttackCallback != null)
		{
			this.pressAttackCallback();
		}
	}

	public void AttackEnd()
	{
		if (this.attackEndCallback != null)
		{
			this.attackEndCallback();
		}
	}

	public void SkillStart()
	{
		if (this.skillStartCallback != null)
		{
			this.skillStartCallback();
		}
	}

	public void SkillEnd()
	{
		if (this.skillEndCallback != null)
		{
			this.skillEndCallback();
		}
	}

	public void Damage()
	{
		if (this.damageCallback != null)
		{
			this.damageCallback();
		}
	}

	public void ItemList()
	{
		if (this.pressItemListCallback != null)
		{
			this.pressItemListCallback();
		}
	}

	public void ItemListTweenEnd()
	{
		if (this.itemListTweenEndCallback != null)
		{
			this.itemListTweenEndCallback();
		}
	}

	public void UseItem()
	{
		if (this.useItemCallback != null)
		{
			this.useItemCallback();
		}
	}

	public void VT()
	{
		if (this.vtCallback != null)
		{
			this.vtCallback();
		}
	}

	/// <summary>
	/// Starts the continue dialog; unlike the other entry points, it needs no installed handler.
	/// </summary>
	public void Continue()
	{
		base.StartCoroutine(this._Continue());
	}

	public void BattleEnd()
	{
		if (this.battleEndCallback != null)
		{
			this.battleEndCallback();
		}
	}

	/// <summary>
	/// helpButton is assigned only by CommonInit, so TutorialInit must have taken one of its
	/// CommonInit branches before this is called.
	/// </summary>
	public void ALLBattleEnd()
	{
		this.helpButton.isEnabled = false;
	}

	public void End()
	{
		if (this.endCallback != null)
		{
			this.endCallback();
		}
	}

	/// <summary>
	/// Locks the battle, darkens the screen and shows the message; when the window's handler fires,
	/// it hides the dark layer and calls TutorialContinue, and only then does the coroutine close
	/// the window.
	/// </summary>
	private IEnumerator _Continue()
	{
		bool tutoWindowEnd = false;
		SingletonMonoBehaviour<BattleManager>.Instance.SetLock(true);
		this.CreateBackground_Black();
		Tuto_PopupMassage popupMessage = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpMessageWindow(this.GetText("Tuto_Battle_MessageWndow_Title01"), this.GetText("Tuto_Battle_Dead"), TutorialManager.eWindowPosType.Center, delegate
		{
			this.background_BlackObj.SetActive(false);
			SingletonMonoBehaviour<BattleManager>.Instance.TutorialContinue();
			tutoWindowEnd = true;
		}, false, TutorialManager.eWindowCharaType.Muyoku);
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		popupMessage.Close();
		yield break;
	}

	/// <summary>
	/// Raises the depth of every sprite, label, texture and widget under target, inactive ones
	/// included, so they draw above the background; with the default, a depth of 5 becomes 1005.
	/// </summary>
	public void Focus(GameObject target, int addDepth = 1000)
	{
		UISprite[] componentsInChildren = target.GetComponentsInChildren<UISprite>(true);
		UILabel[] componentsInChildren2 = target.GetComponentsInChildren<UILabel>(true);
		UITexture[] componentsInChildren3 = target.GetComponentsInChildren<UITexture>(true);
		UIWidget[] componentsInChildren4 = target.GetComponentsInChildren<UIWidget>(true);
		foreach (UISprite uISprite in componentsInChildren)
		{
			uISprite.depth += addDepth;
		}
		foreach (UILabel uILabel in componentsInChildren2)
		{
			uILabel.depth += addDepth;
		}
		foreach (UITexture uITexture in componentsInChildren3)
		{
			uITexture.depth += addDepth;
		}
		foreach (UIWidget uIWidget in componentsInChildren4)
		{
			uIWidget.depth += addDepth;
		}
	}

	/// <summary>
	/// Inverse of Focus: it must be called with the same amount on the same target or depths drift,
	/// e.g. 1005 minus 1000 gives back 5; children added between the two calls are lowered without
	/// having been raised.
	/// </summary>
	public void ReturnFocus(GameObject target, int removeDepth = 1000)
	{
		UISprite[] componentsInChildren = target.GetComponentsInChildren<UISprite>(true);
		UILabel[] componentsInChildren2 = target.GetComponentsInChildren<UILabel>(true);
		UITexture[] componentsInChildren3 = target.GetComponentsInChildren<UITexture>(true);
		UIWidget[] componentsInChildren4 = target.GetComponentsInChildren<UIWidget>(true);
		foreach (UISprite uISprite in componentsInChildren)
		{
			uISprite.depth -= removeDepth;
		}
		foreach (UILabel uILabel in componentsInChildren2)
		{
			uILabel.depth -= removeDepth;
		}
		foreach (UITexture uITexture in componentsInChildren3)
		{
			uITexture.depth -= removeDepth;
		}
		foreach (UIWidget uIWidget in componentsInChildren4)
		{
			uIWidget.depth -= removeDepth;
		}
	}

	/// <summary>
	/// Helper labels loaded from Resources and given localized text; callers attach, show, hide and
	/// destroy them.
	/// </summary>
	private GameObject CreateConsSkillpointObj()
	{
		return this.CreateObj("Tutorial/Tuto_Consumption_Skillpoint", this.GetText("Tuto_Battle_Consumption_Skillpoint"));
	}

	private GameObject CreateTotalSkillpointObj()
	{
		return this.CreateObj("Tutorial/Tuto_Total_Skillpoint", this.GetText("Tuto_Battle_Total_Skillpoint"));
	}

	private GameObject CreateArrowTopObj()
	{
		return this.CreateObj("Tutorial/Tuto_ArrowTop", this.GetText("Tuto_Battle_Player_HP"));
	}

	private GameObject CreateSupportTopObj()
	{
		return this.CreateObj("Tutorial/Tuto_Supporter", this.GetText("Tuto_Suppot"));
	}

	/// <summary>
	/// The prefab at path must carry a Tuto_BattleObject, which receives the text.
	/// </summary>
	private GameObject CreateObj(string path, string text)
	{
		UnityEngine.Object original = Resources.Load(path, typeof(GameObject));
		GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
		Tuto_BattleObject component = gameObject.GetComponent<Tuto_BattleObject>();
		component.SetText(text);
		return gameObject;
	}

	/// <summary>
	/// First lesson: three guided attacks, then a skill with the gauge filled, with the enemy
	/// frozen throughout and master time running only while the player's action plays.
	/// </summary>
	private IEnumerator Battle01_BasicOperation()
	{
		// Index of the last card, e.g. four cards give 3; selection is toggled on card 0 and on
		// this card.
		int FRIEND_CARD_NUMBER = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards.Count - 1;
		// Freezes the battle clock and the enemy before any window appears.
		this.btime.SetMasterTimeRate(0f);
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
		this.CreateBackground_Black();
		string[] stringArray = new string[]
		{
			this.GetText("Tuto_Battle_Message_Tutorial01"),
			this.GetText("Tuto_Battle_Message_Tutorial02")
		};
		yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_MessageWndow_Title01"), stringArray, TutorialManager.eWindowPosType.Center));
		// Set from DispTutorialSelect's callback; true means the lesson is skipped.
		bool tutoSelectSkip = false;
		yield return base.StartCoroutine(this.DispTutorialSelect(this.GetText("Tuto_Battle_MessageWndow_Title01"), this.GetTitleMessage("Tuto_Battle_Description_Attack"), delegate(bool flag)
		{
			tutoSelectSkip = flag;
		}));
		// Skipping undoes the freeze and lets the battle run normally; battle end and End then
		// each advance progress one step.
		if (tutoSelectSkip)
		{
			this.DeleteBackground_Black();
			this.ResetTimeRate();
			this.battleEndCallback = delegate()
			{
				this.battleEndCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		else
		{
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Attack01")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_Attack"), stringArray, TutorialManager.eWindowPosType.Center));
			// Hides the dark layer and leaves only the attack button usable: cards 0 and last
			// cannot be selected, and the guard, item and violation buttons are off.
			this.background_BlackObj.SetActive(false);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.ChangeSelectCardAccept(false, 0, BattleCard.eAcceptType.Tutorial);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.ChangeSelectCardAccept(false, FRIEND_CARD_NUMBER, BattleCard.eAcceptType.Tutorial);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(false);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveItemButton(false);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveViolationButton(false);
			this.inductionMarker = this.CreateTutorialMarker(SingletonMonoBehaviour<BattleManager>.Instance.attackButton.transform, new Vector3(10f, 250f, 0f));
			this.inductionMarker.StartTouch(TutorialMarker.eDirection.Down, true, true);
			// In each attack cycle, pressing resumes master time and hides the marker, and the
			// attack's end freezes time again and counts down. Trace: 3 to 2 to 1 shows the marker
			// again each time, and 0 removes both handlers and ends the wait.
			int attackCnt = 3;
			this.pressAttackCallback = delegate()
			{
				this.btime.SetMasterTimeRate(1f);
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(false);
				this.inductionMarker.StopAnim();
				this.inductionMarker.gameObject.SetActive(false);
			};
			this.attackEndCallback = delegate()
			{
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(true);
				this.btime.SetMasterTimeRate(0f);
				attackCnt--;
				if (attackCnt == 0)
				{
					this.pressAttackCallback = null;
					this.attackEndCallback = null;
				}
				else
				{
					this.inductionMarker.gameObject.SetActive(true);
					this.inductionMarker.StartTouch(TutorialMarker.eDirection.Down, true, true);
				}
			};
			// Polled each frame; only attackEndCallback changes attackCnt.
			while (attackCnt != 0)
			{
				yield return null;
			}
			// The marker is destroyed and nulled here, so MessageWindow4 creates a fresh one for
			// the skill step.
			UnityEngine.Object.Destroy(this.inductionMarker.gameObject);
			this.inductionMarker = null;
			this.background_BlackObj.SetActive(true);
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Attack02"),
				this.GetText("Tuto_Battle_Message_Attack03"),
				this.GetText("Tuto_Battle_Message_Attack04"),
				this.GetText("Tuto_Battle_Message_Attack05")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_Attack"), stringArray, TutorialManager.eWindowPosType.Center));
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Skill01"),
				this.GetText("Tuto_Battle_Message_Skill02"),
				this.GetText("Tuto_Battle_Message_Skill03")
			};
			// Card 0 becomes selectable and the skill gauge is set to its maximum so a skill can
			// be used; the skill point area raised here is lowered again inside MessageWindow4.
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.ChangeSelectCardAccept(true, 0, BattleCard.eAcceptType.Tutorial);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.SetSkillValue(Configuration.SKILL_GAUGE_MAX);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(false);
			this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.skillPointObj, 1000);
			yield return base.StartCoroutine(this.MessageWindow4(this.GetText("Tuto_Battle_Description_Attack"), stringArray));
			this.background_BlackObj.SetActive(false);
			// Starting the skill removes the marker that MessageWindow4 placed on card 0 and runs
			// master time while the enemy stays at 0.
			this.skillStartCallback = delegate()
			{
				this.skillStartCallback = null;
				UnityEngine.Object.Destroy(this.inductionMarker.gameObject);
				this.inductionMarker = null;
				this.btime.SetMasterTimeRate(1f);
				SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
			};
			bool skillEnd = false;
			// When the skill finishes, time freezes, the last card becomes selectable and all
			// action buttons return.
			this.skillEndCallback = delegate()
			{
				this.skillEndCallback = null;
				skillEnd = true;
				this.btime.SetMasterTimeRate(0f);
				SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
				SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.ChangeSelectCardAccept(true, FRIEND_CARD_NUMBER, BattleCard.eAcceptType.Tutorial);
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(true);
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(true);
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveItemButton(true);
				SingletonMonoBehaviour<BattleManager>.Instance.ActiveViolationButton(true);
			};
			while (!skillEnd)
			{
				yield return null;
			}
			// Freezes master time again for the closing message; the enemy is still at 0 from the
			// skill handlers.
			this.btime.SetMasterTimeRate(0f);
			this.background_BlackObj.SetActive(true);
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Skill04")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_Attack"), stringArray, TutorialManager.eWindowPosType.Center));
			// After the last message the background is removed and master time runs; the enemy
			// rate returns to 1 only when battle end fires, which also advances progress one step.
			this.DeleteBackground_Black();
			this.btime.SetMasterTimeRate(1f);
			this.battleEndCallback = delegate()
			{
				this.battleEndCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
				SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(1f);
			};
		}
		yield break;
	}

	/// <summary>
	/// Skill explanation that needs at least three strings: at index 1 card 0 is raised and both
	/// skill-point labels show, at index 2 they hide and the marker appears pointing left, and a
	/// count of 3 ends the wait.
	/// </summary>
	private IEnumerator MessageWindow4(string title, string[] stringArray)
	{
		int tutoSkillCount = 0;
		bool tutoWindowEnd = false;
		this.CreateBackground_Black();
		// Reuses an existing marker if there is one; otherwise it makes one, since
		// Battle01_BasicOperation has just destroyed its own.
		if (this.inductionMarker == null)
		{
			this.inductionMarker = SingletonMonoBehaviour<TutorialManager>.Instance.CreateInductionMarker();
		}
		// The marker sits 70 units to the right of card 0 and stays hidden until index 2.
		this.inductionMarker.gameObject.transform.parent = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject.transform;
		this.inductionMarker.gameObject.transform.localPosition = new Vector3(70f, 0f, 0f);
		this.inductionMarker.gameObject.transform.localScale = Vector3.one;
		this.inductionMarker.gameObject.SetActive(false);
		GameObject consSPObj = this.CreateConsSkillpointObj();
		// Each label is attached, hidden and raised now, so showing it later needs only SetActive.
		Util.Attach(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject.transform, consSPObj.transform);
		consSPObj.SetActive(false);
		this.Focus(consSPObj, 1000);
		GameObject totalSPObj = this.CreateTotalSkillpointObj();
		Util.Attach(SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.skillPointObj.transform, totalSPObj.transform);
		totalSPObj.SetActive(false);
		this.Focus(totalSPObj, 1000);
		// tutoSkillCount is the index of the string being shown; each firing of the handler moves
		// it forward by one.
		this.popupMessage4 = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpMessageWindow(title, stringArray[tutoSkillCount], TutorialManager.eWindowPosType.Center, delegate
		{
			tutoSkillCount++;
			switch (tutoSkillCount)
			{
			case 1:
				this.popupMessage4.SetMessage(stringArray[tutoSkillCount]);
				this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
				consSPObj.SetActive(true);
				totalSPObj.SetActive(true);
				break;
			case 2:
				this.popupMessage4.SetMessage(stringArray[tutoSkillCount]);
				consSPObj.SetActive(false);
				totalSPObj.SetActive(false);
				this.inductionMarker.gameObject.SetActive(true);
				this.inductionMarker.StartTouch(TutorialMarker.eDirection.Left, true, true);
				break;
			case 3:
				tutoWindowEnd = true;
				break;
			}
		}, false, TutorialManager.eWindowCharaType.Muyoku);
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		// Lowers the skill point area raised by the caller and card 0 raised at index 1, keeping
		// every Focus paired; the labels are destroyed, but the marker is left for
		// skillStartCallback to remove.
		this.popupMessage4.Close();
		this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.skillPointObj, 1000);
		this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
		UnityEngine.Object.Destroy(consSPObj);
		UnityEngine.Object.Destroy(totalSPObj);
		yield break;
	}

	private void Battle01_FreePlay()
	{
		this.endCallback = delegate()
		{
			this.endCallback = null;
			SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
		};
	}

	/// <summary>
	/// Guardian switch lesson: freezes player and enemy, explains cards 0, 1 and the last card,
	/// points at the cards to switch, then resumes; both the skip path and the full path end with
	/// End calling SetTutorialProgressNext twice.
	/// </summary>
	private IEnumerator Battle02_SwitchGuardian01()
	{
		// With only two cards, index 1 and this index are the same card; it is then raised twice
		// and lowered twice, which stays balanced.
		int FRIEND_CARD_NUMBER = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards.Count - 1;
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(0f);
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
		this.CreateBackground_Black();
		bool tutoSelectSkip = false;
		yield return base.StartCoroutine(this.DispTutorialSelect(this.GetText("Tuto_Battle_MessageWndow_Title01"), this.GetTitleMessage("Tuto_Battle_Description_SwitchGuardian"), delegate(bool flag)
		{
			tutoSelectSkip = flag;
		}));
		if (tutoSelectSkip)
		{
			this.DeleteBackground_Black();
			this.ResetTimeRate();
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		else
		{
			string[] stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_SwitchGuardian01"),
				this.GetText("Tuto_Battle_Message_SwitchGuardian02")
			};
			yield return base.StartCoroutine(this.SwitchGuardian01(this.GetText("Tuto_Battle_Description_SwitchGuardian"), stringArray));
			// Places one marker under card 1 and one under the last card, each 100 units below and
			// pointing up; they exist only during the next message.
			List<TutorialMarker> inductionMarkers = new List<TutorialMarker>();
			inductionMarkers.Add(this.CreateTutorialMarker(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[1].gameObject.transform, new Vector3(-15f, -100f, 0f)));
			inductionMarkers.Add(this.CreateTutorialMarker(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[FRIEND_CARD_NUMBER].gameObject.transform, new Vector3(-15f, -100f, 0f)));
			foreach (TutorialMarker marker in inductionMarkers)
			{
				marker.StartTouch(TutorialMarker.eDirection.Up, false, true);
			}
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_SwitchGuardian03")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_SwitchGuardian"), stringArray, TutorialManager.eWindowPosType.Center));
			foreach (TutorialMarker marker2 in inductionMarkers)
			{
				UnityEngine.Object.Destroy(marker2.gameObject);
			}
			// Lowers the three cards raised in SwitchGuardian01.
			this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
			this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[1].gameObject, 1000);
			this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[FRIEND_CARD_NUMBER].gameObject, 1000);
			this.DeleteBackground_Black();
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(1f);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(1f);
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		yield break;
	}

	/// <summary>
	/// Raises cards 0, 1 and last, then shows two strings (at least two are needed; the supporter
	/// label appears at index 1), then drains card 0's energy.
	/// </summary>
	private IEnumerator SwitchGuardian01(string title, string[] stringArray)
	{
		int FRIEND_CARD_NUMBER = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards.Count - 1;
		this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
		this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[1].gameObject, 1000);
		this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[FRIEND_CARD_NUMBER].gameObject, 1000);
		// The supporter label is attached to the last card and raised with it.
		GameObject supportObj = this.CreateSupportTopObj();
		Util.Attach(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[FRIEND_CARD_NUMBER].gameObject.transform, supportObj.transform);
		supportObj.SetActive(false);
		this.Focus(supportObj, 1000);
		int tutoMessageCount = 0;
		bool tutoWindowEnd = false;
		this.SwitchGuardianWindow = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpMessageWindow(title, stringArray[tutoMessageCount], TutorialManager.eWindowPosType.Center, delegate
		{
			tutoMessageCount++;
			switch (tutoMessageCount)
			{
			case 1:
				this.SwitchGuardianWindow.SetMessage(stringArray[tutoMessageCount]);
				supportObj.SetActive(true);
				break;
			case 2:
				tutoWindowEnd = true;
				break;
			}
		}, false, TutorialManager.eWindowCharaType.Muyoku);
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		this.SwitchGuardianWindow.Close();
		// Reduces card 0's energy by its current amount plus 100; e.g. at 80 energy it is reduced
		// by 180, so the amount always exceeds what the card holds.
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].ReduceEnergy(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].nowEnergy + 100f);
		UnityEngine.Object.Destroy(supportObj);
		yield break;
	}

	/// <summary>
	/// Item lesson: the enemy runs at five times speed until damage lands, then the player is
	/// walked through opening the item list and using a heal item.
	/// </summary>
	private IEnumerator Battle03_Item()
	{
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(0f);
		this.CreateBackground_Black();
		bool tutoSelectSkip = false;
		yield return base.StartCoroutine(this.DispTutorialSelect(this.GetText("Tuto_Battle_MessageWndow_Title01"), this.GetTitleMessage("Tuto_Battle_Description_Item"), delegate(bool flag)
		{
			tutoSelectSkip = flag;
		}));
		if (tutoSelectSkip)
		{
			this.DeleteBackground_Black();
			this.ResetTimeRate();
			this.battleEndCallback = delegate()
			{
				this.battleEndCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		else
		{
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveViolationButton(false);
			// The enemy rate is 5 and the player rate 1 until Damage is called.
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(5f);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(1f);
			bool damageEnd = false;
			this.damageCallback = delegate()
			{
				damageEnd = true;
			};
			while (!damageEnd)
			{
				yield return null;
			}
			// After the damage, both sides freeze for the explanation.
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(0f);
			string[] stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Item01"),
				this.GetText("Tuto_Battle_Message_Item02")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_Item"), stringArray, TutorialManager.eWindowPosType.Center));
			this.background_BlackObj.SetActive(false);
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
			// The item button is raised by 9999, more than the 1000 used elsewhere, and the battle
			// is locked while the marker points at it from the left.
			GameObject itemButton = SingletonMonoBehaviour<BattleManager>.Instance.GetItemButton();
			this.Focus(itemButton, 9999);
			SingletonMonoBehaviour<BattleManager>.Instance.SetLock(true);
			this.inductionMarker = this.CreateTutorialMarker(itemButton.transform, new Vector3(-120f, 20f, 0f));
			this.inductionMarker.StartTouch(TutorialMarker.eDirection.Right, true, true);
			bool itemListEnd = false;
			// Opening the list hides the marker and lowers the button; this handler clears itself
			// so a second open does nothing.
			this.pressItemListCallback = delegate()
			{
				this.pressItemListCallback = null;
				itemListEnd = true;
				this.inductionMarker.gameObject.SetActive(false);
				this.ReturnFocus(itemButton, 9999);
			};
			while (!itemListEnd)
			{
				yield return null;
			}
			// The same flag is reused for the list's tween; it must be reset before the next
			// handler is installed or the next loop would exit at once.
			itemListEnd = false;
			// After the list finishes animating, the heal entry is raised and the marker moves
			// onto it, 100 units above and pointing down.
			this.itemListTweenEndCallback = delegate()
			{
				itemListEnd = true;
				this.itemListTweenEndCallback = null;
				SingletonMonoBehaviour<BattleManager>.Instance.SetLock(true);
				BattleItemSelect itemListComponent = SingletonMonoBehaviour<BattleManager>.Instance.GetItemListComponent();
				GameObject go = itemListComponent.TutoGetItemHeal();
				this.Focus(go, 9999);
				this.inductionMarker.transform.parent = go.transform;
				this.inductionMarker.transform.localPosition = new Vector3(15f, 100f, 0f);
				this.inductionMarker.gameObject.SetActive(true);
				this.inductionMarker.StartTouch(TutorialMarker.eDirection.Down, true, true);
			};
			while (!itemListEnd)
			{
				yield return null;
			}
			// One extra frame passes before the use handler is installed.
			yield return null;
			bool useItemEnd = false;
			// Using the item lowers the heal entry and unlocks the battle.
			this.useItemCallback = delegate()
			{
				useItemEnd = true;
				this.useItemCallback = null;
				BattleItemSelect itemListComponent = SingletonMonoBehaviour<BattleManager>.Instance.GetItemListComponent();
				GameObject go = itemListComponent.TutoGetItemHeal();
				this.ReturnFocus(go, 9999);
				SingletonMonoBehaviour<BattleManager>.Instance.SetLock(false);
			};
			while (!useItemEnd)
			{
				yield return null;
			}
			// WaitForSeconds runs on scaled time, so the length of this pause depends on the
			// current time scale.
			yield return new WaitForSeconds(0.4f);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(1f);
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_Item03"),
				this.GetText("Tuto_Battle_Message_Item04")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_Item"), stringArray, TutorialManager.eWindowPosType.Center));
			// The enemy resumes only after the final messages; battle end then advances progress
			// one step.
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(1f);
			UnityEngine.Object.Destroy(this.inductionMarker.gameObject);
			this.inductionMarker = null;
			this.battleEndCallback = delegate()
			{
				this.battleEndCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		yield break;
	}

	/// <summary>
	/// Violation lesson: shows five strings, points at the violation control until VT is called,
	/// then explains five more strings in VT02 before restoring buttons and rates.
	/// </summary>
	private IEnumerator Battle03_VT()
	{
		SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(0f);
		SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(0f);
		this.CreateBackground_Black();
		bool tutoSelectSkip = false;
		yield return base.StartCoroutine(this.DispTutorialSelect(this.GetText("Tuto_Battle_MessageWndow_Title01"), this.GetTitleMessage("Tuto_Battle_Description_VT"), delegate(bool flag)
		{
			tutoSelectSkip = flag;
		}));
		if (tutoSelectSkip)
		{
			this.DeleteBackground_Black();
			this.ResetTimeRate();
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		else
		{
			// The violation object is raised by 1000; only the attack, guard and item buttons are
			// turned off.
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveViolationButton(true);
			this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.GetViolationObject(), 1000);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.TutoViolationCountSet();
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(false);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(false);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveItemButton(false);
			// The %COUNT% and %TIME% placeholders are replaced with GetViolationStep and
			// GetViolationNowStepSecond as strings, read after TutoViolationCountSet; e.g. a step
			// of 2 turns %COUNT% into 2.
			string text = this.GetText("Tuto_Battle_Message_VT04");
			text = text.Replace("%COUNT%", SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.GetViolationStep().ToString());
			text = text.Replace("%TIME%", SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.GetViolationNowStepSecond().ToString());
			string[] stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_VT01"),
				this.GetText("Tuto_Battle_Message_VT02"),
				this.GetText("Tuto_Battle_Message_VT03"),
				text,
				this.GetText("Tuto_Battle_Message_VT05")
			};
			yield return base.StartCoroutine(this.DispPopUpMessageWindow(this.GetText("Tuto_Battle_Description_VT"), stringArray, TutorialManager.eWindowPosType.Center));
			this.background_BlackObj.SetActive(false);
			// The marker sits 100 units above the violation object and points down until
			// vtCallback fires.
			this.inductionMarker = this.CreateTutorialMarker(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.GetViolationObject().transform, new Vector3(0f, 100f, 0f));
			this.inductionMarker.StartTouch(TutorialMarker.eDirection.Down, true, true);
			bool pressVTEnd = false;
			this.vtCallback = delegate()
			{
				this.vtCallback = null;
				pressVTEnd = true;
			};
			while (!pressVTEnd)
			{
				yield return null;
			}
			// The marker is destroyed and the dark layer returns for the VT02 strings.
			UnityEngine.Object.Destroy(this.inductionMarker.gameObject);
			this.inductionMarker = null;
			this.background_BlackObj.SetActive(true);
			stringArray = new string[]
			{
				this.GetText("Tuto_Battle_Message_VT06"),
				this.GetText("Tuto_Battle_Message_VT07"),
				this.GetText("Tuto_Battle_Message_VT08"),
				this.GetText("Tuto_Battle_Message_VT09"),
				this.GetText("Tuto_Battle_Message_VT10")
			};
			yield return base.StartCoroutine(this.VT02(this.GetText("Tuto_Battle_Description_VT"), stringArray));
			this.background_BlackObj.SetActive(false);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveAttackButton(true);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveGuardButton(true);
			SingletonMonoBehaviour<BattleManager>.Instance.ActiveItemButton(true);
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.SetTimeRate(1f);
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.SetTimeRate(1f);
			this.endCallback = delegate()
			{
				this.endCallback = null;
				SingletonMonoBehaviour<TutorialManager>.Instance.SetTutorialProgressNext();
			};
		}
		yield break;
	}

	/// <summary>
	/// Needs at least five strings: at index 2 card 0 and its skill-point label are raised and
	/// shown, at 3 they are lowered and hidden, at 4 the HP gauge and its arrow label are raised
	/// and shown, and a count of 5 lowers them and ends the wait.
	/// </summary>
	private IEnumerator VT02(string title, string[] stringArray)
	{
		int tutoMessageCount = 0;
		bool tutoWindowEnd = false;
		GameObject consSPObj = this.CreateConsSkillpointObj();
		Util.Attach(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject.transform, consSPObj.transform);
		consSPObj.SetActive(false);
		this.Focus(consSPObj, 1000);
		GameObject arrowObj = this.CreateArrowTopObj();
		Util.Attach(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayerStatusBar.hp_gauge.gameObject.transform, arrowObj.transform);
		arrowObj.SetActive(false);
		this.Focus(arrowObj, 1000);
		this.vtWindow = SingletonMonoBehaviour<TutorialManager>.Instance.CreatePopUpMessageWindow(title, stringArray[tutoMessageCount], TutorialManager.eWindowPosType.Center, delegate
		{
			tutoMessageCount++;
			switch (tutoMessageCount)
			{
			case 1:
				this.vtWindow.SetMessage(stringArray[tutoMessageCount]);
				break;
			case 2:
				this.vtWindow.SetMessage(stringArray[tutoMessageCount]);
				this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
				consSPObj.SetActive(true);
				break;
			case 3:
				this.vtWindow.SetMessage(stringArray[tutoMessageCount]);
				this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards[0].gameObject, 1000);
				consSPObj.SetActive(false);
				break;
			case 4:
				this.vtWindow.SetMessage(stringArray[tutoMessageCount]);
				this.Focus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayerStatusBar.hp_gauge.gameObject, 1000);
				arrowObj.SetActive(true);
				break;
			case 5:
				this.ReturnFocus(SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayerStatusBar.hp_gauge.gameObject, 1000);
				arrowObj.SetActive(false);
				tutoWindowEnd = true;
				break;
			}
		}, false, TutorialManager.eWindowCharaType.Muyoku);
		while (!tutoWindowEnd)
		{
			yield return null;
		}
		this.vtWindow.Close();
		yield break;
	}
}
