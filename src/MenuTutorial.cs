/*
 * Runs the menu side of the tutorial as a singleton that menu screens call at fixed points. It
 * shows a pointing marker and a highlight frame, raises chosen UI objects above the rest by giving
 * them UIPanel depths near frontDepth, locks menu buttons and shows paged message popups. The
 * first-run steps move TutorialManager through eDegreeOfProgress: story, battle, gacha,
 * reinforcement and quest select. secondTutoRun dispatches one-off feature tutorials keyed by
 * eDegreeOfProgressSecond; each runs only when TutorialManager.isCheckProgress2 returns true for
 * it. The marker, the frame and the popupMessage field are shared by all steps, and MarkerMove and
 * FrameSet replace the marker or frame each time they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Singleton through SingletonMonoBehaviour; the static secondTutoRun reaches this object through
/// MenuTutorial.Instance.
/// </summary>
public class MenuTutorial : SingletonMonoBehaviour<MenuTutorial> {
	/// <summary>
	/// Backing field for the marker; the property below fills it on demand, while methods that must
	/// not create a marker read this field directly.
	/// </summary>
	private TutorialMarker InductionMarker;
	/// <summary>
	/// Reading this property creates a marker through TutorialManager whenever the field is null.
	/// After its object has been destroyed, Unity's overloaded == reports it as null, so the next
	/// read builds a new marker.
	/// </summary>
	public TutorialMarker inductionMarker {
		get {
			if (InductionMarker == null) {
				InductionMarker = TutorialManager.Instance.CreateInductionMarker();
			}
			return InductionMarker;
		}
		set {
			InductionMarker = value;
		}
	}

	/// <summary>
	/// Backing field for the highlight frame, filled on demand by the property below.
	/// </summary>
	private TutorialFrame InductionFrame;
	/// <summary>
	/// Reading this property lazily creates the frame through TutorialManager, the same way the
	/// marker property does.
	/// </summary>
	public TutorialFrame inductionFrame {
		get {
			if (InductionFrame == null) {
				InductionFrame = TutorialManager.Instance.CreateInductionFrame();
			}
			return InductionFrame;
		}
		set {
			InductionFrame = value;
		}
	}

	/// <summary>
	/// Cached menu root. It stays null until a MenuUIRoot instance exists; most steps dereference
	/// menuRoot without a null check.
	/// </summary>
	private MenuUIRoot menu;
	/// <summary>
	/// Resolves MenuUIRoot.Instance.global.menuRoot the first time it is needed while an instance
	/// exists, then returns the cached value.
	/// </summary>
	private MenuUIRoot menuRoot {
		get {
			if (this.menu == null && MenuUIRoot.isInstance) {
				this.menu = MenuUIRoot.Instance.global.menuRoot;
			}
			return this.menu;
		}
	}

	private TutorialManager tutoMng; 
	/// <summary>
	/// Records whether a singleton existed before base.Awake. Only when this call made the first
	/// instance is the marker field cleared, so the getter creates a fresh marker for this object.
	/// </summary>
	private void Awake() {
		bool oldInstance = MenuTutorial.isInstance;

		base.Awake();
		// Cached for the steps that use tutoMng, so TutorialManager must already exist when this
		// object wakes.
		this.tutoMng = TutorialManager.Instance;

		if (!oldInstance  &&  MenuTutorial.isInstance) {
			this.inductionMarker = null;
		}
	}

	/// <summary>
	/// Reading inductionMarker creates a marker if none exists. ActiveMarker(false) hides the
	/// marker and destroys its object rather than keeping it for reuse.
	/// </summary>
	public void ActiveMarker(bool active) {
		inductionMarker.gameObject.SetActive(active);
		if (!active) {
			Destroy(InductionMarker.gameObject);
		}
	}
	/// <summary>
	/// Always discards the current marker and lets the getter build a new one. The new marker is
	/// put at depth frontDepth+11 (6111), one above the frame's 6110, attached under parent and
	/// placed at localTraVec. When isTouch is false, no touch animation starts, and callers then
	/// start their own (StartSwipe, Press).
	/// </summary>
	private void MarkerMove(Transform parent, Vector3 localTraVec, TutorialMarker.eDirection dir = TutorialMarker.eDirection.Down, bool textActive = true, bool isTouch = true) {
		if (InductionMarker != null) {
			Destroy(InductionMarker.gameObject);
			InductionMarker = null;
		}
		// SetPanel also toggles the object off and on, so it is active before ActiveMarker(true).
		this.SetPanel(inductionMarker.gameObject, frontDepth + 11);

		Util.Attach(parent, inductionMarker.transform);
		ActiveMarker(true);
		inductionMarker.transform.localPosition = localTraVec;
		if (isTouch) {
			inductionMarker.StartTouch(dir, textActive);
		}
	}


	/// <summary>
	/// Reading inductionFrame creates a frame if none exists, and the frame is only hidden here,
	/// never destroyed.
	/// </summary>
	private void FrameActive(bool active) {
		inductionFrame.gameObject.SetActive(active);
	}
	/// <summary>
	/// Replaces the frame with a new one at depth frontDepth+10 (6110), under the marker and above
	/// raised objects. SetFrame gets the box size, an optional title and the arrow direction.
	/// </summary>
	private void FrameSet(Transform parent, Vector3 localTraVec, Vector2 size, string title = "", TutorialFrame.eDirection dir = TutorialFrame.eDirection.None) {
		if (inductionFrame != null) {
			Destroy(inductionFrame.gameObject);
			inductionFrame = null;
		}
		this.SetPanel(inductionFrame.gameObject, frontDepth + 10);
		
		Util.Attach(parent, inductionFrame.transform);
		FrameActive(true);
		inductionFrame.transform.localPosition = localTraVec;
		inductionFrame.SetFrame(size, title, dir);
	}

	/// <summary>
	/// True only while a TutorialManager exists and progress is QuestSelect, QuestSelect2 or
	/// QuestSelect3. QuestStartApiSuccess advances progress only in these steps.
	/// </summary>
	public static bool isNowQuestSellect() {
		if (!TutorialManager.isInstance) {
			return false;
		}

		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.QuestSelect)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.QuestSelect2)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.QuestSelect3)
		) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only for the odd story steps Story01, 03, 05 and 07; QuestBeforeStoryEnd advances
	/// progress only in these.
	/// </summary>
	public static bool isNowBefStory() {
		if (!TutorialManager.isInstance) {
			return false;
		}
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story01)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story03)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story05)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story07)
		) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// True only for the even story steps Story02, 04, 06 and 08, and false when no TutorialManager
	/// exists.
	/// </summary>
	public static bool isNowAftStory() {

		if (!TutorialManager.isInstance) {
			return false;
		}
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story02)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story04)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story06)
				|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story08)
		) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Base depth for raised objects. Callers use frontDepth, +1 and +3 for raised content, which
	/// keeps it below the frame (+10) and the marker (+11).
	/// </summary>
	private readonly int frontDepth = 6100;

	/// <summary>
	/// Looks up tutorial text by key through Global.GetTutorialText.
	/// </summary>
	private string GetText(string key) {
		string str = Global.GetTutorialText(key);
		return str;
	}

	/// <summary>
	/// Opens one popup showing stringArray[0]. Each tap increments tapCnt and shows the next
	/// string, then calls callNext with the new index. For 2 strings: tap 1 gives tapCnt=1, shows
	/// [1] and calls callNext(1); tap 2 gives tapCnt=2 ≥ 2, sets the end flag and calls
	/// callNext(2). callNext therefore never receives 0, and its last index equals the array
	/// length. Once the flag is seen, callBack runs before Close. An empty array throws on
	/// stringArray[0].
	/// </summary>
	private IEnumerator PopupMessage(string title
		, string[] stringArray
		, System.Action<int> callNext
		, System.Action callBack = null
		, System.Action closeEndCallback = null
		, bool back = true
		, TutorialManager.eWindowPosType type = TutorialManager.eWindowPosType.Bottom) {
		bool tutoWindowEnd = false;
		int tapCnt = 0;
		// The window is stored in the shared popupMessage field, so starting another popup
		// replaces the reference that later steps reparent objects under.
		this.popupMessage = TutorialManager.Instance.CreatePopUpMessageWindow(title, stringArray[tapCnt], type, () => {
			tapCnt++;
			if (tapCnt >= stringArray.Length) {
				tutoWindowEnd = true;
			}
			else {
				popupMessage.SetMessage(stringArray[tapCnt]);
			}

			if (callNext != null) {
				callNext(tapCnt);
			}
		}, back, closeEndCallback);

		// Polls once per frame. Callers that start this coroutine without yielding go on at once,
		// while callBack still runs later.
		while (!tutoWindowEnd) {
			yield return null;
		}


		if (callBack != null) {
			callBack();
		}

		// closeEndCallback is not called here; it was handed to CreatePopUpMessageWindow together
		// with back.
		popupMessage.Close();
	}

	/// <summary>
	/// Window of the most recent PopupMessage call; KingdomTuto and MaterialTuto attach objects
	/// under its transform so they show with it.
	/// </summary>
	private Tuto_PopupMassage popupMessage;
	/// <summary>
	/// Gets or adds a UIPanel on obj, sets its depth and returns it. The off/on toggle re-runs the
	/// object's enable handlers after the change. It also leaves obj active even if it was inactive
	/// before, which is why MypageTutp restores activeSelf afterwards.
	/// </summary>
	private UIPanel SetPanel(GameObject obj, int dep) {
		UIPanel panel = obj.GetComponent<UIPanel>();
		if (panel == null) {
			panel = obj.AddComponent<UIPanel>();
		}
		panel.depth = dep;
		obj.SetActive(false);
		obj.SetActive(true);

		return panel;
	}
	/// <summary>
	/// Returns 0 when obj has no UIPanel. Callers save this value before raising an object and pass
	/// it back to SetPanel to restore it, which leaves a depth-0 panel where none existed.
	/// </summary>
	private int GetPanelDepth(GameObject obj) {
		UIPanel panel = obj.GetComponent<UIPanel>();
		if (panel == null) {
			return 0;
		}
		return panel.depth;
	}

	/// <summary>
	/// Touches only the BoxCollider2D on obj itself, not on its children. It returns null and does
	/// nothing when obj has none.
	/// </summary>
	private BoxCollider2D SetColliderActive(GameObject obj, bool Active) {
		BoxCollider2D box = obj.GetComponent<BoxCollider2D>();
		if (box == null) {
			return null;
		}
		box.enabled = Active;
		return box;
	}

	/// <summary>
	/// With the default false, this destroys the marker through ActiveMarker and hides the frame.
	/// </summary>
	public void ObjectActive(bool active = false) {
		ActiveMarker(active);
		FrameActive(active);
	}


	/// <summary>
	/// Sets progress to Story01 and plays the opening story through StorySet. When the story calls
	/// back, apiBattle starts the first quest.
	/// </summary>
	public void Opening() {
		tutoMng.SetTutorialProgress(TutorialManager.eDegreeOfProgress.Story01, false);

		Global.storyId = "ME_00_001";
		Global.isQuestStepClear = false;

		StorySet(() => {
			StartCoroutine(this.apiBattle());
		});
	}
	/// <summary>
	/// Sends quest/start with fixed deck, step and helper values and waits until the result
	/// callback sets end. If that callback never runs, the coroutine keeps waiting and the Battle
	/// scene is never loaded.
	/// </summary>
	IEnumerator apiBattle()
	{
		bool end = false ;
		
		Hashtable hash = new Hashtable() ;
		hash["usr_user_id"] = Global.user.id ;
		hash["deck_no"] = 1 ;
		hash["mst_quest_step_id"] = 1001 ;
		hash["helper_usr_user_id"] = 0 ;

		Api.Request( "quest/start" , hash , delegate( object result )
			{
				Global.quest_start = new Api_quest_start( result , null ) ;
				Global.team_data = null ;

				// Single throws unless exactly one master row matches, in both this lookup and the
				// next.
				mst_quest_step stepMst = Global.master<mst_quest_step>().list.Single( s => s.mst_quest_step_id == Global.quest_start.mst_quest_step_id ) ;
				mst_quest a = Global.master<mst_quest>().list.Single( s => s.mst_quest_id == stepMst.mst_quest_id ) ;
				Global.quest_name = a.quest_name ;

			end = true ;
			}
		) ;
		
		while( !end )
		{
			yield return null ;
		}
		

		// Progress moves to Battle01_BasicOperation only after the quest data is stored, so the
		// Battle scene loads with it in place.
		tutoMng.SetTutorialProgress(TutorialManager.eDegreeOfProgress.Battle01_BasicOperation, false);
		App.LoadLevel("Battle");
	}

	/// <summary>
	/// Callers set Global.storyId before calling. The screen goes black at once, a callback is
	/// registered with Story and the Story scene is loaded.
	/// </summary>
	public void StorySet(System.Action callback) {

		Fade.Out(0.0f, Color.black);

		// When Story finishes, the screen is blacked out again and storyId is cleared before
		// callback runs, so the next scene starts from black.
		Story.SetCallback( () => {
			Fade.Out(0.0f, Color.black);

			Global.storyId = string.Empty;
			if (callback != null) {
				callback();
			}

			Story.SetCallback();
		});

		App.LoadLevel("Story");
	}

	/// <summary>
	/// Advances to the next tutorial step when the quest result is shown.
	/// </summary>
	public void QuestResult() {
		tutoMng.SetTutorialProgressNext();
	}

	/// <summary>
	/// Ends the first-run tutorial in a fixed order: lock the global buttons, set progress to End
	/// and set isFirstTutrialEnd, remove the marker, and wait for the finish popup. Then it reports
	/// the events, fades out over 1 second, exits the menu and loads Opening.
	/// </summary>
	public IEnumerator FinishTutorial() {
		menuRoot.global.LockGlobalTypeExcepting ( MenuGlobal.eGlobalButton.None ) ;

		tutoMng.SetTutorialProgress(TutorialManager.eDegreeOfProgress.End, false);

		// チュートリアル終了
		Global.isFirstTutrialEnd = true;

		// 指アニメ終了
		ActiveMarker(false);

		// ポップアップ表示
		string[] stringArray = { GetText("Tuto_Menu_Finish_Message"), };
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu_Finish_Title"), stringArray, TutorialManager.eWindowPosType.Center, true));

		// チュートリアル終了監視
		FoxManager.SendLtv(FoxManager.eFoxLTV.EndTutorialAndroid, Global.user.id, string.Empty, (uint)0);
		FoxManager.SendEvent(FoxManager.eFoxEvent.EndTutorial); // EndTutorial

		// フィルインで前画面を隠す
		Fade.Out(1f, Color.black);
		// The do-while yields at least one frame before Fade.isFade is checked, so the fade has
		// begun before the loop can end.
		do
		{
			yield return null;
		} while(Fade.isFade);

		menuRoot.Exit(0f);
		App.LoadLevel("Opening");
	}

	/// <summary>
	/// After the second story, progress becomes Gacha, the gacha list menu is loaded with
	/// reset=true and the global bottom bar is shown again.
	/// </summary>
	public void Story02End() {
		TutorialManager.Instance.SetTutorialProgress(TutorialManager.eDegreeOfProgress.Gacha, false);
		Hashtable prm = new Hashtable();
		prm["reset"] = true;
		menuRoot.LoadMenu("MenuGachaList", prm);
		menuRoot.global.baseBottom.gameObject.SetActive(true);
	}


	/// <summary>
	/// 【メニュー】入手アイテム
	/// </summary>
	public IEnumerator ItemGet() {
		// Does nothing outside Story04. Otherwise it unlocks the menu, waits for the popup and
		// then points the marker below centre.
		if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story04)) {
			yield break;
		}

		menuRoot.Unlock();
		string[] stringArray = { GetText("Tuto_Menu_Item_Get"), };
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu_Item_Get_Title"), stringArray, TutorialManager.eWindowPosType.Center, true));
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, -300f, 0f ), TutorialMarker.eDirection.Down);
	}
	/// <summary>
	/// Runs only during Story04: the marker is removed, then a two-page popup is shown and awaited.
	/// </summary>
	public IEnumerator FriendRequest() {
		if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story04)) {
			yield break;
		}


		ActiveMarker(false);
		string[] stringArray = { GetText("Tuto_Menu_Support_Forrow_1"), GetText("Tuto_Menu_Support_Forrow_2"), };
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu_Support_Forrow_Title"), stringArray, TutorialManager.eWindowPosType.Center, true));
	}

	/// <summary>
	/// Points the marker at the same spot that FriendDetailClose and FriendRecestPopClose use for a
	/// non-zero cd.
	/// </summary>
	public void FriendRequestOpen() {
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, 340f, 0f ), TutorialMarker.eDirection.Down);
	}
	/// <summary>
	/// Locks every global button except Back. cd 0 passes true for all three SetButtonActive flags,
	/// and any other cd passes false for the second.
	/// </summary>
	public void FriendDetailOpen(int cd) {
		MarkerMove(menuRoot.global.transform, new Vector3( -230f, -410f, 0f ), TutorialMarker.eDirection.Down);
		menuRoot.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.Back);
		if (cd == 0) {
			menuRoot.global.SetButtonActive(true, true, true);
		} else {
			menuRoot.global.SetButtonActive(true, false, true);
		}
	}
	/// <summary>
	/// Passing None removes the Back exception that FriendDetailOpen set. A non-zero cd also hides
	/// the back button and puts the marker at y 340 instead of 400.
	/// </summary>
	public void FriendDetailClose(int cd) {
		menuRoot.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.None);
		if (cd == 0) {
			MarkerMove(menuRoot.global.transform, new Vector3( 0f, 400f, 0f ), TutorialMarker.eDirection.Down);
		} else {
			MarkerMove(menuRoot.global.transform, new Vector3( 0f, 340f, 0f ), TutorialMarker.eDirection.Down);
			menuRoot.global.SetBackButton(false);
		}
	}

	/// <summary>
	/// Each of these popup handlers moves the marker to the spot where the next tap is expected.
	/// </summary>
	public void FriendRecestPopOpen() {
		MarkerMove(menuRoot.global.transform, new Vector3( 135f, -180f, 0f ), TutorialMarker.eDirection.Down);
	}
	/// <summary>
	/// The new marker is hidden and destroyed at once by ActiveMarker(false), so the step ends with
	/// no marker shown.
	/// </summary>
	public void FriendRecestPopOK() {
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, -180f, 0f ), TutorialMarker.eDirection.Down);
		ActiveMarker(false);
	}
	public void FriendRecestPopClose() {
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, 340f, 0f ), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// Locks the global buttons and waits for a two-page popup. Its closeEndCallback locks the menu
	/// and raises obj to frontDepth; the marker is placed after the popup coroutine has finished.
	/// </summary>
	public IEnumerator Gacha(GameObject obj) {

		menuRoot.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.None);

		string[] stringArray = {
			GetText("Tuto_Menu_Gacha_Message_1"),
			GetText("Tuto_Menu_Gacha_Message_2"),
		};
		yield return StartCoroutine(PopupMessage(GetText("Tuto_Menu_Gacha_Title")
			, stringArray
			, callNext: null
			, callBack: null
			, closeEndCallback: () => {
				menuRoot.Lock();
				SetPanel(obj, frontDepth);
			}
			, back: true
			, type: TutorialManager.eWindowPosType.Center));

		MarkerMove(menuRoot.global.transform, new Vector3( 0f, -105f, 0f ), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// SetPanel makes sure a UIPanel exists, so the Destroy that follows always removes the panel
	/// that raised obj in Gacha.
	/// </summary>
	public void GachaConfirmation(GameObject obj) {
		UIPanel panel = SetPanel(obj, 0);
		Destroy(panel);
	}

	/// <summary>
	/// Called on a successful draw; moves progress to GachaResult.
	/// </summary>
	public void GachaSuccess() {
		TutorialManager.Instance.SetTutorialProgress(TutorialManager.eDegreeOfProgress.GachaResult, false);
	}
	/// <summary>
	/// Points at the result screen and leaves only the Back button unlocked.
	/// </summary>
	public void GachaResult() {
		MarkerMove(menuRoot.global.transform, new Vector3( -230f, -410f, 0f ), TutorialMarker.eDirection.Down);
		menuRoot.global.LockGlobalTypeExcepting ( MenuGlobal.eGlobalButton.Back ) ;
	}

	/// <summary>
	/// The marker is removed while the two closing pages are shown, then placed again, and only the
	/// Guardian global button is left unlocked.
	/// </summary>
	public IEnumerator GachaResultEnd() {
		ActiveMarker(false);

		string[] stringArray = { GetText("Tuto_Menu_Gacha_End_1"), GetText("Tuto_Menu_Gacha_End_2"), };
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu_Gacha_Title"), stringArray, TutorialManager.eWindowPosType.Center, true));
		MarkerMove(menuRoot.global.transform, new Vector3( 20f, -450f, 0f ), TutorialMarker.eDirection.Down);

		menuRoot.global.LockGlobalTypeExcepting ( MenuGlobal.eGlobalButton.Guardian ) ;
	}

	/// <summary>
	/// Sets Reinforcement progress, raises the button and disables its collider so it cannot be
	/// pressed under the popup. The popup is not awaited, so the coroutine ends after one frame.
	/// Its closeEndCallback re-enables the collider and attaches the marker 85 units above the
	/// button as the button's child.
	/// </summary>
	public IEnumerator Reinforcement(GameObject button) {
		TutorialManager.Instance.SetTutorialProgress(TutorialManager.eDegreeOfProgress.Reinforcement, false);
		menuRoot.global.LockGlobalTypeExcepting ( MenuGlobal.eGlobalButton.None ) ;
		SetPanel(button, frontDepth);
		SetColliderActive(button, false);
		ActiveMarker(false);

		string[] stringArray = { GetText("Tuto_Menu_Reinforcement_Start"),};
		StartCoroutine(PopupMessage(GetText("Tuto_Menu_Reinforcement_Start_Title")
			, stringArray
			, callNext: null
			, callBack: null
			, closeEndCallback: () => {
				SetColliderActive(button, true);
				MarkerMove(button.transform, new Vector3( 0f, 85f, 0f ), TutorialMarker.eDirection.Down);
			}
			, back: true
			, type: TutorialManager.eWindowPosType.Center));
		yield return null;
	}
	/// <summary>
	/// Locks the global buttons and points at the base list.
	/// </summary>
	public void Reinforcement_BaseList() {
		menuRoot.global.LockGlobalTypeExcepting ( MenuGlobal.eGlobalButton.None ) ;
		MarkerMove(menuRoot.global.transform, new Vector3( -256f, 350f, 0f ), TutorialMarker.eDirection.Down);
	}
	/// <summary>
	/// Chooses the x position from isMuyokuRight (-240 if true, -120 if not) and clears
	/// isMaterialTouch, so the next Reinforcement_MaterialSellect call moves the marker again.
	/// </summary>
	public void Reinforcement_MaterialList(bool isMuyokuRight) {
		if (isMuyokuRight) {
			MarkerMove(menuRoot.global.transform, new Vector3( -240f, 345f, 0f ), TutorialMarker.eDirection.Down);
		}
		else {
			MarkerMove(menuRoot.global.transform, new Vector3( -120f, 345f, 0f ), TutorialMarker.eDirection.Down);
		}
		isMaterialTouch = false;
	}
	/// <summary>
	/// Set by Reinforcement_MaterialSellect and cleared by Reinforcement_MaterialList, so the
	/// material pointer moves once per list visit.
	/// </summary>
	bool isMaterialTouch;
	/// <summary>
	/// Returns true and moves the marker only on the first call after Reinforcement_MaterialList;
	/// later calls return false and change nothing.
	/// </summary>
	public bool Reinforcement_MaterialSellect() {
		if (isMaterialTouch) {
			return false;
		}
		MarkerMove(menuRoot.global.transform, new Vector3( 145f, -325f, 0f ), TutorialMarker.eDirection.Down);

		isMaterialTouch = true;
		return isMaterialTouch;
	}
	public void Reinforcement_Detail() {
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, -10f, 0f ), TutorialMarker.eDirection.Down);
	}
	/// <summary>
	/// Uses the same marker position as Reinforcement_MaterialSellect.
	/// </summary>
	public void Reingorcement_Wait() {
		MarkerMove(menuRoot.global.transform, new Vector3 (145f, -325f, 0f), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// Called when the reinforcement request succeeds: advances one step and removes the marker.
	/// </summary>
	public void Reinfarcement_Api_Success() {
		tutoMng.SetTutorialProgressNext();
		ActiveMarker(false);
	}

	/// <summary>
	/// After the two closing pages, closeEndCallback opens the menu through OnMenuClicked and sets
	/// progress to QuestSelect.
	/// </summary>
	public IEnumerator ReinfarcementEnd(){
		string[] stringArray = { GetText("Tuto_Menu_Reinforcement_End_1"), GetText("Tuto_Menu_Reinforcement_End_2"), };
		yield return StartCoroutine(PopupMessage(GetText("Tuto_Menu_Reinforcement_Start_Title")
			, stringArray
			, callNext: null
			, callBack: null
			, closeEndCallback: () => {
				menuRoot.global.OnMenuClicked();
				tutoMng.SetTutorialProgress(TutorialManager.eDegreeOfProgress.QuestSelect, false);
			}
			, back: true
			, type: TutorialManager.eWindowPosType.Center));
	}
	/// <summary>
	/// Raises obj without giving it its own panel. A "Dummy" container on obj's layer is created
	/// under obj's parent and given depth frontDepth, then obj is moved into it with its local
	/// position kept. The menu is then locked and the marker placed.
	/// </summary>
	public void ReinfarcementEndOpenMenu(GameObject obj) {
		GameObject dum = new GameObject("Dummy");
		Util.Attach(obj.transform.parent, dum.transform);
		dum.layer = obj.layer;
		SetPanel(dum, frontDepth);
		Vector3 vec = obj.transform.localPosition;
		Util.Attach(dum, obj);
		obj.transform.localPosition = vec;
		menuRoot.Lock();

		MarkerMove(menuRoot.global.transform, new Vector3( -200f, 265f, 0f ), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// Resets the three global button flags to true, locks the global buttons and centres the
	/// marker.
	/// </summary>
	public void QuestSellect() {
		menuRoot.global.SetButtonActive(true, true, true);
		menuRoot.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.None);
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, 0f, 0f ), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// Removes the marker, then waits for RequestMypage to call back. That request is made only
	/// during QuestSelect; in any other step end stays false and the loop keeps waiting.
	/// </summary>
	public IEnumerator SupportSellect() {
		bool end = false;
		ActiveMarker(false);
		
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.QuestSelect)) {
			menuRoot.global.RequestMypage(() => {
				end = true;
			}, true);
		}

		while (!end) {
			yield return null;
		}

		string[] stringArray = { GetText("Tuto_Menu_SupportSellect_1"), GetText("Tuto_Menu_SupportSellect_2"), };
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu_SupportSellect_Title"), stringArray, TutorialManager.eWindowPosType.Center, true));
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, 400f, 0f ), TutorialMarker.eDirection.Down);
	}

	/// <summary>
	/// Moves StartButton under the global root and keeps its world position. MarkerMove has just
	/// set the marker panel to 6111, so the button gets 6111 - 10 = 6101 and draws under the
	/// marker.
	/// </summary>
	public void QuestStart(GameObject StartButton) {
		MarkerMove(menuRoot.global.transform, new Vector3( 0f, -280f, 0f ), TutorialMarker.eDirection.Down);
		menuRoot.Lock();

		Vector3 tra = StartButton.transform.position;
		Util.Attach(menuRoot.global.transform, StartButton.transform);
		StartButton.transform.position = tra;
		SetPanel(StartButton, inductionMarker.GetComponent<UIPanel>().depth - 10);
		StartButton.SetActive(false);
		StartButton.SetActive(true);
	}
	/// <summary>
	/// Reads the collider directly, so a button without a BoxCollider2D throws, unlike
	/// SetColliderActive.
	/// </summary>
	public void QuestStartClick(GameObject button, bool active = false) {
		button.GetComponent<BoxCollider2D>().enabled = active;
	}

	/// <summary>
	/// Hides marker and frame, and advances progress only during a quest-select step.
	/// </summary>
	public void QuestStartApiSuccess() {
		ActiveMarker(false);
		FrameActive(false);
		if (isNowQuestSellect()) {
			TutorialManager.Instance.SetTutorialProgressNext();
		}
	}
	/// <summary>
	/// Advances progress only when the story that ended was one of the pre-quest (odd-numbered)
	/// ones.
	/// </summary>
	public void QuestBeforeStoryEnd() {
		if (isNowBefStory()) {
			TutorialManager.Instance.SetTutorialProgressNext();
		}
	}
	/// <summary>
	/// Finds the step by mst_id from quest_start and sets the quest name and storyId. When a start
	/// scenario exists and isStoryPlay is true, Battle loads and progress advances from the story
	/// callback. Otherwise Battle loads at once without advancing.
	/// </summary>
	public void QuestStartStory( bool isStoryPlay = true ) {

		ulong stepId = Global.quest_start.mst_quest_step_id;
		mst_quest_step stepMst = Global.master<mst_quest_step>().list.Single( s => s.mst_id == stepId ) ;
		mst_quest a = Global.master<mst_quest>().list.Single( s => s.mst_quest_id == stepMst.mst_quest_id ) ;
		Global.quest_name = a.quest_name ;
		Global.storyId = stepMst.start_scenario_id;

		// This tests start_scenario_id, which storyId holds. An empty start scenario skips the
		// story.
		if (stepMst.start_scenario_id != string.Empty  &&  isStoryPlay) {
			this.StorySet(() => {
				App.LoadLevel("Battle");
				TutorialManager.Instance.SetTutorialProgressNext();
			});
		}
		else {
			App.LoadLevel("Battle");
		}
	}
	/// <summary>
	/// Plays the step's end scenario, if any, before MenuQuestResult, without changing progress.
	/// </summary>
	public void QuestEndStory() {
		ulong stepId = Global.quest_result.quest_result_data.mst_quest_step_id;
		mst_quest_step stepMst = Global.master<mst_quest_step>().list.Single( s => s.mst_id == stepId ) ;

		Global.storyId = stepMst.end_scenario_id;
		if (stepMst.end_scenario_id != string.Empty) {
			this.StorySet(() => {
				App.LoadLevel("MenuQuestResult");
			});
		}
		else {
			App.LoadLevel("MenuQuestResult");
		}
	}


	/// <summary>
	/// Static entry point for the feature tutorials; it returns quietly when no TutorialManager
	/// exists. obj is passed on unchanged, and what each index must hold depends on the tutorial it
	/// reaches. Coroutine tutorials are started on MenuTutorial.Instance.
	/// </summary>
	static public void secondTutoRun(TutorialManager.eDegreeOfProgressSecond prog, params object[] obj) {
		if (!TutorialManager.isInstance) {
			return;
		}

		switch (prog) {
			case TutorialManager.eDegreeOfProgressSecond.Mypage:
				MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.MypageTutp(obj));
				break;
			case TutorialManager.eDegreeOfProgressSecond.Reinforcement:
				MenuTutorial.Instance.ReinforcementTuto(obj);
				break;
			case TutorialManager.eDegreeOfProgressSecond.Evolution:
				MenuTutorial.Instance.EvolutionTuto(obj);
				break;
			case TutorialManager.eDegreeOfProgressSecond.Ability:
				MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.AbilityTuto(obj));
				break;
			case TutorialManager.eDegreeOfProgressSecond.ItemSet:
				MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.ItemSetTuto(obj));
				break;
			case TutorialManager.eDegreeOfProgressSecond.Jewel:
				MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.JewelTuto(obj));
				break;
			case TutorialManager.eDegreeOfProgressSecond.Kingdom:
				MenuTutorial.Instance.KingdomTuto(obj);
				break;
			case TutorialManager.eDegreeOfProgressSecond.Organization:
				MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.OrganizationTuto(obj));
				break;
			case TutorialManager.eDegreeOfProgressSecond.Material:
				MenuTutorial.Instance.MaterialTuto(obj);
				break;
			default:
				break;
		}
	}


	/// <summary>
	/// Handles up to three mypage hints in order, each behind its own isCheckProgress2 check and
	/// marked done before its popup shows. The first needs obj[0], the kingdom hint needs obj[1],
	/// and the ability hint needs the user level to reach Configuration.RESTRICT_ABLITY_RANK.
	/// </summary>
	IEnumerator MypageTutp(object[] obj) {

		if (TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Mypage)) {

			TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Mypage);

			GameObject help = obj[0] as GameObject;
			// Saved because SetPanel forces the object active; it is restored after the popup.
			bool active = help.activeSelf;
			UIPanel panel = SetPanel(help, frontDepth);
			SetColliderActive(help, false);

			// 矢印指示
			MarkerMove(menuRoot.global.transform, new Vector3( 280f, 0f, 0f ), TutorialMarker.eDirection.Down, false);

			string[] stringArray = { GetText("Tuto_Menu2_Mypage_Message"), };
			yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Mypage_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));

			ActiveMarker(false);

			Destroy(panel);
			SetColliderActive(help, true);
			help.SetActive(active);
		}

		if (TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.MypageKingdom)) {

			// Shown only once the first stage of the single SingleNormal world is cleared; Single
			// throws unless exactly one such world exists.
			if (menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.SingleNormal).stage_list[0].clear_flag) {

				TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.MypageKingdom);

				GameObject kingdom = obj[1] as GameObject;
				UIPanel panel = SetPanel(kingdom, frontDepth);
				SetColliderActive(kingdom, false);

				// 矢印指示
				MarkerMove(menuRoot.global.transform, new Vector3( 280f, 0f, 0f ), TutorialMarker.eDirection.Down, false);

				string[] stringArray = { GetText("Tuto_Menu2_Mypage_Kingdom"), };
				yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Mypage_Kingdom_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));

				ActiveMarker(false);

				Destroy(panel);
				SetColliderActive(kingdom, true);
			}
		}

		if (TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.MypageAbility)) {

			if (menuRoot.global.mypage.user_data.lv >= Configuration.RESTRICT_ABLITY_RANK ) {
				TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.MypageAbility);

				MarkerMove(menuRoot.global.transform, new Vector3( -140f, 80f, 0f ), TutorialMarker.eDirection.Down);

				string[] stringArray = { GetText("Tuto_Menu2_Mypage_Ability"), };
				yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Mypage_Ability_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, false));

				ActiveMarker(false);
			}
		}
	}



	void ReinforcementTuto(object[] obj) {

		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Reinforcement)) {
			return;
		}

		// Placeholder values. The real panels and old depths are captured at index 2 and used at
		// index 5, so index 2 must run before index 5 does.
		UIPanel panel0 = new UIPanel();
		int oldDepth1 = 0;
		UIPanel panel1 = new UIPanel();
		int oldDepth2 = 0;
		UIPanel panel2 = new UIPanel();
		UIPanel panel4 = new UIPanel();

		// Disables every child of obj[2] (buttons and colliders) for the whole popup; callBack
		// turns them back on.
		for (int i=0; i<(obj[2] as GameObject).transform.childCount; i++) {
			Debug.Log((obj[2] as GameObject).transform.GetChild(i).gameObject.name);
			UIButton button = (obj[2] as GameObject).transform.GetChild(i).gameObject.GetComponent<UIButton>();
			if (button != null) {
				button.enabled = false;
			}

			SetColliderActive((obj[2] as GameObject).transform.GetChild(i).gameObject, false);
		}
		SetColliderActive(obj[3] as GameObject, false);
		SetColliderActive(obj[4] as GameObject, false);

		string[] stringArray = {
			GetText("Tuto_Menu2_Reinforcement_Message_1"),
			GetText("Tuto_Menu2_Reinforcement_Message_2"),
			GetText("Tuto_Menu2_Reinforcement_Message_3"),
			GetText("Tuto_Menu2_Reinforcement_Message_4"),
			GetText("Tuto_Menu2_Reinforcement_Message_5"),
			GetText("Tuto_Menu2_Reinforcement_Message_6"),
			GetText("Tuto_Menu2_Reinforcement_Message_7"),
			GetText("Tuto_Menu2_Reinforcement_Message_8"),
			GetText("Tuto_Menu2_Reinforcement_Message_9"),
		};
		// Nine pages, not awaited. callNext(i) runs as page i+1 appears. At 2, obj[0], obj[1] and
		// obj[2] go to 6100, 6101 and 6103 with their old depths saved. At 4, obj[3] becomes
		// touchable and a swipe marker shows. At 5, the raised panels are undone. At 7 and 8,
		// obj[4] is raised, then released and made touchable.
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu_Reinforcement_Start_Title")
			, stringArray
			, callNext: (int index) => {
			switch (index) {
				case 1:break;
				case 2:
					this.FrameSet(menuRoot.global.transform, new Vector3( 78f, 308f, 0f ), new Vector2( 170f, 50f ), GetText("Tuto_Menu2_Reinforcement_Lv"), TutorialFrame.eDirection.Up);
					panel0 = SetPanel(obj[0] as GameObject, frontDepth);
					oldDepth1 = GetPanelDepth(obj[1] as GameObject);
					panel1 = SetPanel(obj[1] as GameObject, frontDepth+1);
					oldDepth2 = GetPanelDepth(obj[2] as GameObject);
					panel2 = SetPanel(obj[2] as GameObject, frontDepth+3);
				break;
				case 3:
					this.FrameSet(menuRoot.global.transform, new Vector3( 130f, 308f, 0f ), new Vector2( 60f, 50f ), GetText("Tuto_Menu2_Reinforcement_LvMax"), TutorialFrame.eDirection.Up);
				break;
				case 4:
					SetColliderActive(obj[3] as GameObject, true);
					MarkerMove(menuRoot.global.transform, new Vector3( 190f, -30f, 0f ), TutorialMarker.eDirection.Up, false, false);
					inductionMarker.StartSwipe(TutorialMarker.eDirection.Left);
					this.FrameSet(menuRoot.global.transform, new Vector3( 145f, 176f, 0f ), new Vector2( 345f, 310f ), string.Empty, TutorialFrame.eDirection.None);
				break;
				case 5:
					ActiveMarker(false);
					FrameActive(false);
					Destroy(panel0);
					// Restores the depths saved at index 2 rather than removing the panels.
					this.SetPanel(panel1.gameObject, oldDepth1);
					this.SetPanel(panel2.gameObject, oldDepth2);
				break;
				case 6:
				break;
				case 7:
					panel4 = SetPanel(obj[4] as GameObject, frontDepth);
					MarkerMove(menuRoot.global.transform, new Vector3( -90f, 60f, 0f ), TutorialMarker.eDirection.Down, false, true);
					inductionMarker.StartTouch(TutorialMarker.eDirection.Down, touchTextActive: false);
				break;
				case 8:
					Destroy(panel4);
					ActiveMarker(false);
					SetColliderActive(obj[4] as GameObject, true);
				break;
				default:
				break;
			}
		}
		, callBack: () => {
			// このチュートリアルの終了
			TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Reinforcement);

			// マテリアルリストの無効化解除
			for (int i=0; i<(obj[2] as GameObject).transform.childCount; i++) {
				SetColliderActive((obj[2] as GameObject).transform.GetChild(i).gameObject, true);

				UIButton button = (obj[2] as GameObject).transform.GetChild(i).gameObject.GetComponent<UIButton>();
				if (button != null) {
					button.enabled = true;
				}
			}
		}
		, back: true
		, type: TutorialManager.eWindowPosType.Bottom));
	}

	/// <summary>
	/// obj[5] and obj[6] are compared by their ToString text with false.ToString(), so boxed bools
	/// work. When obj[5] is false, a level alert shows; when obj[6] is false, a material alert
	/// shows. Neither alert marks Evolution done, so it shows again the next time. Only the full
	/// six-page branch marks it done, in callBack.
	/// </summary>
	void EvolutionTuto(object[] obj) {
		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Evolution)) {
			return;
		}
		if (obj[5].ToString() == false.ToString()) {
			UIPanel panel = SetPanel(obj[4] as GameObject, frontDepth);
			// Only the first child of obj[4] loses its collider while the alert is up; callBack
			// restores it.
			SetColliderActive((obj[4] as GameObject).transform.GetChild(0).gameObject, false);

			string[] stringArray = {
				GetText("Tuto_Menu2_Evolution_AlertLv_1"),
				GetText("Tuto_Menu2_Evolution_AlertLv_2"),
			};
			this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Evolution_Title")
				, stringArray
				, callNext:(int index) => {
					switch (index) {
					case 0:break;
					case 1:break;
				}
				}
				, callBack: () => {
					Destroy(panel);
					SetColliderActive((obj[4] as GameObject).transform.GetChild(0).gameObject, true);
				}));
		}
		else if (obj[6].ToString() == false.ToString()) {
			string[] stringArray = {
				GetText("Tuto_Menu2_Evolution_AlertMaterial_1"),
				GetText("Tuto_Menu2_Evolution_AlertMaterial_2"),
			};
			this.tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Evolution_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));
		}
		else {
			UIPanel panel0 = new UIPanel();
			int oldDepth1 = 0;
			UIPanel panel1 = new UIPanel();
			int oldDepth2 = 0;
			UIPanel panel2 = new UIPanel();
			UIPanel panel4 = SetPanel(obj[4] as GameObject, frontDepth);

			SetColliderActive((obj[4] as GameObject).transform.GetChild(0).gameObject, false);
			SetColliderActive(obj[3] as GameObject, false);
			for (int i=0; i<(obj[2] as GameObject).transform.childCount; i++) {
				UIButton button = (obj[2] as GameObject).transform.GetChild(i).gameObject.GetComponent<UIButton>();
				if (button != null) {
					button.enabled = false;
				}
					
				SetColliderActive((obj[2] as GameObject).transform.GetChild(i).gameObject, false);
			}

			string[] stringArray = {
				GetText("Tuto_Menu2_Evolution_Message_1"),
				GetText("Tuto_Menu2_Evolution_Message_2"),
				GetText("Tuto_Menu2_Evolution_Message_3"),
				GetText("Tuto_Menu2_Evolution_Message_4"),
				GetText("Tuto_Menu2_Evolution_Message_5"),
				GetText("Tuto_Menu2_Evolution_Message_6"),
			};
			// callNext(2) raises obj[0], obj[1] and obj[2] the same way ReinforcementTuto does. At
			// 3 and 4, frames show; at 5, depths, panels and colliders are restored. The colliders
			// of obj[2]'s children come back in callBack.
			this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Evolution_Title")
				, stringArray
				, callNext: (int index) => {
					switch (index) {
					case 1:break;
					case 2:
						panel0 = SetPanel(obj[0] as GameObject, frontDepth);
						oldDepth1 = GetPanelDepth(obj[1] as GameObject);
						panel1 = SetPanel(obj[1] as GameObject, frontDepth + 1);
						oldDepth2 = GetPanelDepth(obj[2] as GameObject);
						panel2 = SetPanel(obj[2] as GameObject, frontDepth + 3);
					break;
					case 3:
						FrameSet(menuRoot.global.transform, new Vector3( 93f, 308f, 0f ), new Vector2( 50f, 50f ), GetText("Tuto_Menu2_Evolution_AfterLv"), TutorialFrame.eDirection.Up);
					break;
					case 4:
						FrameSet(menuRoot.global.transform, new Vector3( -35f, 75f, 0f ), new Vector2( 70f, 125f ), GetText("Tuto_Menu2_Evolution_Num"), TutorialFrame.eDirection.Up);
					break;
					case 5:
						ActiveMarker(false);
						FrameActive(false);
						Destroy(panel0);
						SetPanel(panel1.gameObject, oldDepth1);
						SetPanel(panel2.gameObject, oldDepth2);
						Destroy(panel4);
						SetColliderActive(obj[3] as GameObject, true);
						SetColliderActive(obj[2] as GameObject, true);
						SetColliderActive((obj[4] as GameObject).transform.GetChild(0).gameObject, true);
					break;
					default:
					break;
				}
				}
				, callBack: () => {
					// このチュートリアルの終了
					TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Evolution);

					for (int i=0; i<(obj[2] as GameObject).transform.childCount; i++) {
						SetColliderActive((obj[2] as GameObject).transform.GetChild(i).gameObject, true);
						UIButton button = (obj[2] as GameObject).transform.GetChild(i).gameObject.GetComponent<UIButton>();
						if (button != null) {
							button.enabled = true;
						}
					}
				}
				, back: true
				, type: TutorialManager.eWindowPosType.Bottom));
		}
	}

	/// <summary>
	/// Runs only when the Jewel tutorial is pending and the mypage jewel list has at least one
	/// entry. It is marked done only after the popup finishes.
	/// </summary>
	IEnumerator JewelTuto(object[] obj) {

		List<Data_jewel> list = menuRoot.global.mypage.jewel_list;

		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Jewel)  ||  list.Count <= 0) {
			yield break;
		}

		string[] stringArray = {
			GetText("Tuto_Menu2_Jwewl_Message_1"),
			GetText("Tuto_Menu2_Jwewl_Message_2"),
		};
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Jewel_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));

		TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Jewel);
	}


	/// <summary>
	/// Raises obj[0] for the first pages. At index 3, its panel is removed and obj[1] and obj[2]
	/// move under the popup window with their world positions kept. callBack puts both under obj[0]
	/// and restores the positions saved at index 3.
	/// </summary>
	void KingdomTuto(object[] obj) {

		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Kingdom)) {
			return;
		}

		UIPanel panel0 = SetPanel(obj[0] as GameObject, frontDepth);

		Vector3 vec1 = new Vector3();
		Vector3 vec2 = new Vector3();

		string[] stringArray = {
			GetText("Tuto_Menu2_Kingdom_Message_1"),
			GetText("Tuto_Menu2_Kingdom_Message_2"),
			GetText("Tuto_Menu2_Kingdom_Message_3"),
			GetText("Tuto_Menu2_Kingdom_Message_4"),
			GetText("Tuto_Menu2_Kingdom_Message_5"),
		};
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Kingdom_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 1:break;
					case 2:break;
					case 3:
						Destroy(panel0);
						vec1 = (obj[1] as GameObject).transform.position;
						vec2 = (obj[2] as GameObject).transform.position;
						Util.Attach(popupMessage.transform, (obj[1] as GameObject).transform);
						Util.Attach(popupMessage.transform, (obj[2] as GameObject).transform);
						(obj[1] as GameObject).transform.position = vec1;
						(obj[2] as GameObject).transform.position = vec2;
					break;
					case 4:break;
					default:break;
				}

		}, callBack: () => {
			Util.Attach((obj[0] as GameObject).transform, (obj[1] as GameObject).transform);
			Util.Attach((obj[0] as GameObject).transform, (obj[2] as GameObject).transform);
			(obj[1] as GameObject).transform.position = vec1;
			(obj[2] as GameObject).transform.position = vec2;
			// このチュートリアルの終了
			TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Kingdom);
		}
		, back: true
		, type: TutorialManager.eWindowPosType.Bottom));
	}
	/// <summary>
	/// Every entry but the last is a GameObject moved under the popup window. StartCoroutine runs
	/// PopupMessage up to its first yield, so popupMessage is already set when the loop below runs.
	/// callBack returns each entry to the parent and world position recorded for it.
	/// </summary>
	void MaterialTuto(object[] obj) {
		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Material)) {
			return;
		}

		List<Vector3> vecList = new List<Vector3>();
		List<Transform> parent = new List<Transform>();
		UIPanel panel = null;

		string[] stringArray = {
			GetText("Tuto_Menu2_Material_Message_1"),
			GetText("Tuto_Menu2_Material_Message_2"),
		};
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Material_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 0:break;
					case 1:
						panel = SetPanel(obj[4] as GameObject, frontDepth);
						FrameSet(menuRoot.global.transform, new Vector3( 0f, -90f, 0f ), new Vector2( 320f, 80f ), string.Empty, TutorialFrame.eDirection.None);
					break;
					default:
					break;
				}
			}, callBack: () => {
			// Uses the same index range as the loop below, so parent[i] and vecList[i] line up
			// with obj[i].
			for (int i=0; i<obj.Count()-1; i++) {
				GameObject add = (obj[i] as GameObject);
				Util.Attach(parent[i].transform, add.transform);
				add.transform.position = vecList[i];
			}
			FrameActive(false);
			Destroy(panel);
			TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Material);
		}
		, back: true
		, type: TutorialManager.eWindowPosType.Bottom));

		// With 6 entries, obj[0] to obj[4] are moved and toggled off and on so they redraw under
		// the popup, and obj[5] is left in place.
		for (int i=0; i<obj.Count()-1; i++) {
			GameObject add = (obj[i] as GameObject);
			vecList.Add(add.transform.position);
			parent.Add(add.transform.parent);

			Util.Attach(popupMessage.transform, add.transform);
			add.transform.position = vecList[i];
			add.SetActive(false);
			add.SetActive(true);
		}
	}

	/// <summary>
	/// Shows six pages and marks Ability done only after the popup has finished.
	/// </summary>
	IEnumerator AbilityTuto(object[] obj) {

		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Ability)) {
			yield break;
		}

		string[] stringArray = {
			GetText("Tuto_Menu2_Ability_Message_1"),
			GetText("Tuto_Menu2_Ability_Message_2"),
			GetText("Tuto_Menu2_Ability_Message_3"),
			GetText("Tuto_Menu2_Ability_Message_4"),
			GetText("Tuto_Menu2_Ability_Message_5"),
			GetText("Tuto_Menu2_Ability_Message_6"),
		};
		yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_Ability_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));

		TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Ability);
	}

	/// <summary>
	/// Acts only while ItemSet is pending. On the first call two extra pages are shown first. The
	/// marker is then created without a touch animation, restarted with effect off and given panel
	/// depth 99, not the usual 6111.
	/// </summary>
	public IEnumerator ItemSetDic(bool isFirst) {
		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.ItemSet)) {
			yield break;
		}
		if (isFirst) {
			string[] stringArray = {
				GetText("Tuto_Menu2_ItemSet_Message_3"),
				GetText("Tuto_Menu2_ItemSet_Message_4"),
			};
			yield return tutoMng.StartCoroutine(tutoMng.DispPopUpMessageWindow(GetText("Tuto_Menu2_ItemSet_Title"), stringArray, TutorialManager.eWindowPosType.Bottom, true));
		}
		MarkerMove(menuRoot.global.transform, new Vector3( 200f, 0f, 0f ), TutorialMarker.eDirection.Down, true, false);
		inductionMarker.StartTouch(TutorialMarker.eDirection.Down, touchTextActive: true, effect: false);
		SetPanel(InductionMarker.gameObject, 99);
	}
	/// <summary>
	/// True while ItemSetTuto's popup is running; it is set at the start and cleared in that
	/// popup's callBack.
	/// </summary>
	public bool isItemSet;

	/// <summary>
	/// obj[0] is the item to highlight and may be null, obj[1] is raised, and obj[2] must carry a
	/// UIScrollView, which stays disabled until callBack. A non-null item is wrapped in a "Dummy"
	/// panel at frontDepth, as in ReinfarcementEndOpenMenu. ItemSet is marked done only after the
	/// awaited popup ends.
	/// </summary>
	IEnumerator ItemSetTuto(object[] obj) {
		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.ItemSet)) {
			yield break;
		}
		isItemSet = true;

		GameObject item = obj[0] as GameObject;
		Vector3 position = new Vector3();
		Transform parent = null;

		UIPanel panel = SetPanel(obj[1] as GameObject, frontDepth);

		UIScrollView scroll = (obj[2] as GameObject).GetComponent<UIScrollView>();
		scroll.enabled = false;

		if (item != null) {

			GameObject dum = new GameObject("Dummy");
			dum.layer = item.layer;

			position = item.transform.localPosition;
			parent = item.transform.parent;
			
			Util.Attach(parent, dum.transform);
			Util.Attach(dum, item);
			item.transform.localPosition = position;

			SetPanel(dum, frontDepth);

			MarkerMove(menuRoot.global.transform, new Vector3( -250f, 0f, 0f ), TutorialMarker.eDirection.Up, false);
		}

		string[] stringArray = {
			GetText("Tuto_Menu2_ItemSet_Message_1"),
			GetText("Tuto_Menu2_ItemSet_Message_2"),
		};
		yield return StartCoroutine(PopupMessage(GetText("Tuto_Menu2_ItemSet_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 1:
						if (item != null) {
							// On the second page, the marker is rebuilt without a touch animation
							// and switched to its press animation.
							MarkerMove(menuRoot.global.transform, new Vector3( -250f, 0f, 0f ), TutorialMarker.eDirection.Up, false, false);
							inductionMarker.Press(TutorialMarker.eDirection.Up);
						}
					break;
					default:
					break;
			}
			}
			, callBack: () => {
				if (item != null) {
					// The item's local position inside the dummy equals its old local position, so
					// re-reading it keeps the item where it was under its original parent.
					position = item.transform.localPosition;
					Util.Attach(parent, item.transform);
					item.transform.localPosition = position;
					item.SetActive(false);
					item.SetActive(true);
				}

				ObjectActive(false);
				Destroy(panel);

				scroll.enabled = true;

				isItemSet = false;
			}
			, back: true
			, type: TutorialManager.eWindowPosType.Bottom));

		TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.ItemSet);
	}

	/// <summary>
	/// Shared by OrganizationTuto, OrganizationTuto2 and ReturnOrganization. OrganizationTuto sets
	/// it, ReturnOrganization clears it to end OrganizationTuto's wait, and OrganizationTuto2 only
	/// acts while it is true.
	/// </summary>
	public bool isOrganization;

	/// <summary>
	/// obj[0] is the guest button, obj[1] is raised with all its active child BoxCollider2Ds off,
	/// and obj[2] is a List&lt;GameObject&gt; whose members get depth-1 panels. A first three-page
	/// popup leads to obj[0]; the coroutine then relocks the menu every frame until
	/// ReturnOrganization clears isOrganization. A second popup follows, and Organization is marked
	/// done only in its closeEndCallback.
	/// </summary>
	IEnumerator OrganizationTuto(object[] obj) {
		if (!TutorialManager.isCheckProgress2(TutorialManager.eDegreeOfProgressSecond.Organization)) {
			yield break;
		}
		isOrganization = true;

		int oldDepth1 = GetPanelDepth(obj[1] as GameObject);
		SetPanel(obj[1] as GameObject, frontDepth);
		// Kept so the second popup's closeEndCallback can re-enable exactly these colliders.
		BoxCollider2D[] collid = (obj[1] as GameObject).GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D col in collid) {
			col.enabled = false;
		}

		List<GameObject> paramList = obj[2] as List<GameObject>;
		List<UIPanel> panelList = new List<UIPanel>();
		foreach (GameObject param in paramList) {
			panelList.Add(SetPanel(param, 1));
		}


		string[] stringArray = {
			GetText("Tuto_Menu2_Organization_Message_1"),
			GetText("Tuto_Menu2_Organization_Message_2"),
			GetText("Tuto_Menu2_Organization_Message_3"),
		};
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Organization_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 0:break;
					case 1:
						FrameSet(menuRoot.global.transform, new Vector3( 0f, 160f, 0f ), new Vector2( 550f, 250f ), string.Empty, TutorialFrame.eDirection.None);
					break;
					case 2:
						MarkerMove(menuRoot.global.transform, new Vector3( 0f, 45f, 0f ), TutorialMarker.eDirection.Up, false, false);
						inductionMarker.StartSwipe(TutorialMarker.eDirection.Left);
					break;
					default:
					break;
			}
			}
			, callBack: () => {
				ActiveMarker(false);
				FrameActive(false);
			}
			, closeEndCallback: () => {
				menuRoot.Lock();
				SetPanel(obj[0] as GameObject, frontDepth);
				MarkerMove(menuRoot.global.transform, new Vector3( 0f, -275f, 0f ), TutorialMarker.eDirection.Down, false);
			}
			, back: true
			, type: TutorialManager.eWindowPosType.Bottom));

		// ゲストボタン押されたか
		while (isOrganization) {
			yield return null;
			menuRoot.Lock();
		}

		ObjectActive(false);

		// Drops the guest button to depth 1 once the guest step is over.
		SetPanel(obj[0] as GameObject, 1);
		int cnt = 0;
		while (cnt >= 100) {
			yield return null;
			menuRoot.Lock();
			cnt++;
		}

		stringArray = new string[]{
			GetText("Tuto_Menu2_Organization_Message_9"),
			GetText("Tuto_Menu2_Organization_Message_10"),
		};
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_SubGuardian_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 0:break;
					case 1:
					FrameSet(menuRoot.global.transform, new Vector3( 0f, 81f, 0f ), new Vector2( 500f, 50f ), string.Empty, TutorialFrame.eDirection.None);
					break;
					default:
					break;
				}
			}
			, closeEndCallback: () => {
					// Undoes the setup from the start of OrganizationTuto: list panels removed,
					// colliders back on, obj[1] back at its saved depth.
					foreach (UIPanel part in panelList) {
						Destroy(part);
					}
					foreach (BoxCollider2D col in collid) {
						col.enabled = true;
					}

					SetPanel(obj[1] as GameObject, oldDepth1);
					ObjectActive(false);
					TutorialManager.Instance.SetSecondTutorialProgress(TutorialManager.eDegreeOfProgressSecond.Organization);
			}
			, callBack: null
			, back: true
			, type: TutorialManager.eWindowPosType.Bottom));
	}
	/// <summary>
	/// Called when the guest button is pressed: removes the button's raised panel and clears marker
	/// and frame.
	/// </summary>
	public void OnOrganiationClicked(GameObject button) {
		UIPanel panel = SetPanel(button, 0);
		Destroy(panel);
		ObjectActive(false);
	}

	/// <summary>
	/// Does nothing unless OrganizationTuto has set isOrganization. obj[0] is raised with its child
	/// colliders off and the menu is locked. Over five pages, obj[1]'s MenuCardList first item is
	/// raised with scrolling stopped (index 1), then released (index 2). callBack hands off to
	/// obj[2], whose click removes its panel and the marker.
	/// </summary>
	public void OrganizationTuto2(params object[] obj) {
		if (!isOrganization) {
			return;
		}

		UIPanel panel = SetPanel(obj[0] as GameObject, frontDepth);

		UIPanel panel1 = new UIPanel();
		BoxCollider2D[] colliders = (obj[0] as GameObject).GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D col in colliders) {
			// SetColliderActive affects the first BoxCollider2D on each collider's object, which
			// is that collider when the object has only one.
			SetColliderActive(col.gameObject, false);
		}
		FrameSet(menuRoot.global.transform, new Vector3( 150f, 80f, 0f ), new Vector2( 280f, 50f ), string.Empty, TutorialFrame.eDirection.None);

		menuRoot.Lock();

		string[] stringArray = {
			GetText("Tuto_Menu2_Organization_Message_4"),
			GetText("Tuto_Menu2_Organization_Message_5"),
			GetText("Tuto_Menu2_Organization_Message_6"),
			GetText("Tuto_Menu2_Organization_Message_7"),
			GetText("Tuto_Menu2_Organization_Message_8"),
		};
		this.StartCoroutine(PopupMessage(GetText("Tuto_Menu2_Organization_Title")
			, stringArray
			, callNext: (int index) => {
				switch (index) {
					case 0:break;
					case 1:
						FrameActive(false);
						BoxCollider2D[] colliders2 = (obj[1] as GameObject).GetComponentsInChildren<BoxCollider2D>();
						foreach (BoxCollider2D col in colliders2) {
							SetColliderActive(col.gameObject, false);
						}

						// Raises only the card list's listOne object; index 2 removes this panel
						// and turns scrolling back on.
						panel1 = SetPanel((obj[1] as GameObject).GetComponent<MenuCardList>().listOne, frontDepth);
						(obj[1] as GameObject).GetComponent<MenuCardList>().scroll.enabled = false;
						MarkerMove(menuRoot.global.transform, new Vector3( -180f, -5f, 0f ), TutorialMarker.eDirection.Left, false);
					break;
					case 2:
						FrameSet(menuRoot.global.transform, new Vector3( 0f, 165f, 0f ), new Vector2( 630f, 200f ), string.Empty, TutorialFrame.eDirection.None);
						MarkerMove(menuRoot.global.transform, new Vector3( -120, 170f, 0f ), TutorialMarker.eDirection.Left, false);
						Destroy(panel1);
						(obj[1] as GameObject).GetComponent<MenuCardList>().scroll.enabled = true;
					break;
					case 3:
						ActiveMarker(false);
						FrameSet(menuRoot.global.transform, new Vector3( -190f, 178f, 0f ), new Vector2( 125f, 170f ), string.Empty, TutorialFrame.eDirection.None);
					break;
					case 4:break;
					default:
					break;
			}
			}
			, callBack: () => {
				Destroy(panel);
				ObjectActive(false);
				MarkerMove(menuRoot.global.transform, new Vector3( 160f, -300, 0f ), TutorialMarker.eDirection.Down, false);
				UIPanel panel2 = SetPanel(obj[2] as GameObject, frontDepth);
				UIEventTrigger trigger = (obj[2] as GameObject).GetComponent<UIEventTrigger>();
				if (trigger == null) {
					trigger = (obj[2] as GameObject).AddComponent<UIEventTrigger>();
				}
				// The click handler is added to obj[2]'s UIEventTrigger, which is created if
				// missing, so pressing obj[2] clears the marker and frame and drops its raised
				// panel.
				EventDelegate.Add(trigger.onClick, () => {
					ObjectActive(false);
					Destroy(panel2);
				});

		}
		, closeEndCallback: () => {
			menuRoot.Lock();
		}
		, back: true
		, type: TutorialManager.eWindowPosType.Bottom));
	}

	/// <summary>
	/// Lets OrganizationTuto leave its wait loop on its next frame and stops OrganizationTuto2 from
	/// acting.
	/// </summary>
	public void ReturnOrganization() {
		isOrganization = false;
	}
}
