/*
 * Runs the story archive menu: one horizontally paged chapter per stage, each a vertical scroll
 * view of episode groups whose buttons start story playback. Start registers the menu and waits
 * for the player's world data. It then builds chapters world by world and stage by stage across
 * frames, and initEnd is set once a world's stages are done. After that, Update snaps to the
 * current page, turns horizontal swipes into page changes on pageIndex, and pulses the page
 * arrows. Chosen scenario ids are collected into storyIdList and played one after another by
 * reloading the Story scene, returning to this menu after the last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuStoriesArchive : MenuBehaviour
{
	[Header("---章タイトルラベル")]
	[SerializeField] private UILabel chapLabel;
	[SerializeField, Header("---矢印")] private UIPanel leftArrow;
	[SerializeField] private UIPanel rightArrow;
	
	[SerializeField, Header("---スクロールバー")]
	private UIPanel scrollBar;
	
	[SerializeField, Header("---各チャプター生成用")]
	private ChapterGroup chapterPrefab;
	[Header("---スクロールビュー")] [SerializeField] private UIScrollView scrollView;
	[SerializeField, Header("---リストアイテムの親オブジェクト(UITable)")]
	private UITable table;
	[Header("---各章のスクロールビュー生成用オブジェクト")]
	[SerializeField] private GameObject chapterScrollViewObj;
	[SerializeField] private UIDragScrollView scrollRect;
	
	private List<ChapterGroup> chapterList = new List<ChapterGroup>();
	
	private bool isCreate;
	
	/// <summary>
	/// This is the width of one chapter page. The paging view's x offset is -CELL_WIDTH times the
	/// page index.
	/// </summary>
	private const int CELL_WIDTH = 640;
	
	private Camera mainCamera;
	
	private int scrollDepth {
		set {
			scrollView.panel.depth = value;
		}
	}
	
	private bool isDrag;
	
	private Vector2 startPos = Vector2.zero;
	
	private bool flag;
	private bool initEnd;
	
	private List<string> storyIdList = new List<string>();
	
	private List<string> chapNameList = new List<string>();
	
	/// <summary>
	/// Index of the current chapter page, also used to pick the page's name from chapNameList. Each
	/// chapter adds its name and its table child together, in the same order.
	/// </summary>
	private int pageIndex;
	
	[SerializeField]
	private Collider2D checkCollider;
	
	private float time;
	
	void Awake() {
		base.Awake();
		UICamera tmpCamera = FindObjectOfType<UICamera>();
		mainCamera = tmpCamera.GetComponent<Camera>();
		
		// Starts at the last of the table children present at Awake. StageSetting later moves it
		// to the last chapter created.
		pageIndex = table.transform.childCount - 1;
		scrollBar.alpha = 0;
	}
	
	void Update()
	{
		// Runs once, guarded by flag, after setup. With pageIndex 2 the view sits at x -1280 and
		// its clip centre moves to 1280, so the same region stays visible while the view centres
		// on that child.
		if(scrollView.canMoveHorizontally && !flag && initEnd) {
			Vector3 localPos =  scrollView.gameObject.transform.localPosition;
			localPos.x = -CELL_WIDTH * pageIndex;
			scrollView.gameObject.transform.localPosition = localPos;
			
			Vector4 clipPos = scrollView.gameObject.GetComponent<UIPanel>().finalClipRegion;
			clipPos.x = -localPos.x;
			scrollView.gameObject.GetComponent<UIPanel>().baseClipRegion = clipPos;
			scrollView.centerOnChild.CenterOn(table.transform.GetChild(pageIndex));
			flag = true;
		}
		
		if(initEnd) {
			if(IsTapCheck()) {
				if(SingletonMonoBehaviour<MenuUIRoot>.Instance.global.popupMenuPropaty.isOpen) {
					return;
				}
				if(mainCamera == null) {
					return ;
				}
				Vector2 world2DPos; // オブジェクト座標変換後
				world2DPos = mainCamera.ScreenToWorldPoint(GetTouchPosition());
				
				if(checkCollider != null) {
					// The drag starts only when a 2D raycast at the tap point hits some collider.
					RaycastHit2D[] hits = Physics2D.RaycastAll(world2DPos, Vector2.zero);
					if(hits.Length > 0) {
						startPos = GetTouchPosition();
						isDrag = true;
					}
				}
			}
			
			if(isDrag) {
				float x = GetTouchPosition().x - startPos.x;
				float y = GetTouchPosition().y - startPos.y;
				
				// A swipe needs more than 40 pixels sideways and fewer than 10 vertically. Moving
				// right goes back a page and moving left goes forward. At either end the index is
				// clamped and the frame returns before the arrows are updated.
				if(System.Math.Abs(x) > 40 && System.Math.Abs(y) < 10){
					isDrag = false;
					bool won = false;
					if(x > 0){
						//右
						won = true;
						pageIndex--;
						if(pageIndex < 0)
						{
							pageIndex = 0;
							return;
						}
					}else if(x < 0){
						//左
						won = true;
						pageIndex++;
						if(pageIndex > table.transform.childCount - 1)
						{
							pageIndex = table.transform.childCount - 1;
							return;
						}
					}
					
					if(won && scrollView.centerOnChild != null)
					{
						Transform child = table.transform.GetChild(pageIndex);
						
						scrollView.centerOnChild.CenterOn(child);
						child.GetComponent<UIScrollView>().ResetPosition();
						
						// Restarts the scroll bar fade; OnScrollBarMoved stops any previous run.
						scrollBarCoroutine = StartCoroutine(OnScrollBarMoved());
					}
				}
			}
		
			if(IsTapUpCheck()) {
				isDrag = false;
			}
		
			// time cycles from 0 to 1 each second, and the arrows fade from 1 to 0 over the first
			// third. At 0.1 s alpha is 0.7, and from about 0.34 s it is 0.
			time = Mathf.Repeat(time + Time.deltaTime, 1);
			float m = Mathf.Max(1 - time * 3, 0);
			leftArrow.alpha = m;
			rightArrow.alpha = m;
		
			// The left arrow is hidden on the first page and the right arrow on the last. Both are
			// hidden when there is at most one chapter.
			if(pageIndex <= 0) {
				leftArrow.alpha = 0;
				if(chapNameList.Count <= 1) {
					rightArrow.alpha = 0;
				}
			} else if(pageIndex >= chapNameList.Count - 1) {
				rightArrow.alpha = 0;
			}
		}
	}
	
	IEnumerator Start ()
	{
		base.Start();
		menuRoot.PushMenu(this, null, true);
		Global.archive = true;
		
		header = UtilText.GetText("SubMenu_Story");
		menuRoot.global.SetHeader(header);
		
		insMenuCallback = BackStep;
		scrollDepth = panel.depth + 1;
		
		while (menuRoot.global.mypage == null) yield return null;
		
		menuRoot.global.SetBackButton(true);
		
		StartCoroutine(WorldSetting());
	}
	
	private bool isAllCreate;
	
	IEnumerator WorldSetting()
	{
		yield return StartCoroutine(WorldSetting(false));
	}
	
	/// <summary>
	/// Worlds are built in sort_no order, one after another. isCreate marks the whole pass as
	/// finished so that OnArchiveCreateTest accepts input again.
	/// </summary>
	IEnumerator WorldSetting(bool _isAllCreate)
	{
		List<Data_world> worldList = null;
		if(!_isAllCreate) {
			worldList = new List<Data_world>(menuRoot.global.mypage.world_list.Where(n => n.new_flag == false));
		} else {
			worldList = new List<Data_world>(menuRoot.global.mypage.world_list.ToArray());
		}
		
		worldList.Sort((x, y) => x.mst.sort_no.CompareTo(y.mst.sort_no));
		for(int i = 0; i < worldList.Count; i++) {
			yield return StartCoroutine(StageSetting(worldList[i], _isAllCreate));
		}
		isCreate = true;
	}
	
	IEnumerator StageSetting(Data_world _world, bool _isAllCreate)
	{
		List<Data_stage> stageList = null;
		
		if(!_isAllCreate) {
			stageList = new List<Data_stage>(_world.stage_list.Where(n => n.new_flag == false));
		} else {
			stageList = new List<Data_stage>(_world.stage_list.ToArray());
		}
	
		// In filtered mode a stage becomes a chapter only if it has a quest without the new flag
		// and some quest step with a scenario id. Full mode builds every stage. One frame passes
		// per stage.
		for(int i = 0; i < stageList.Count; i++) {
			if(!_isAllCreate) {
				if(stageList[i].quest_list.Any(n => n.new_flag == false) && IsScenarioId(stageList[i])) {
					CreateChapterObject(stageList[i]);
				}
			} else {
				CreateChapterObject(stageList[i], _isAllCreate);
			}
			yield return null;
		}
		
		// After each world, the current page moves to the newest chapter and its name is shown.
		if(null != scrollView.centerOnChild && chapNameList.Count > 0) {
			scrollView.centerOnChild.onCenter += OnCenter;
			pageIndex = chapNameList.Count - 1;
			chapLabel.text = chapNameList[pageIndex];
		}
		
		initEnd = true;
	}
	
	//エピソードが存在するかどうか
	private bool IsScenarioId(Data_stage _stage) {
		//クエストのシナリオが存在する場合はtrueを返す。
		for(int i=0; i < _stage.quest_list.Count; i++) {
			// Every quest is checked, including flagged ones, and a single step with either id is
			// enough.
			if(_stage.quest_list[i].quest_step_list.Any(n => n.mst.start_scenario_id != string.Empty || n.mst.end_scenario_id != string.Empty)) {
				return true;
			}
		}
		return false;
	}
	
	private void CreateChapterObject(Data_stage _stage) {
		CreateChapterObject(_stage, false);
	}
	
	private void CreateChapterObject(Data_stage _stage, bool _isAllCreate)
	{
		if(_stage == null || _stage.mst == null) {
			return;	
		}
		
		// The name is added before the objects are built so that its index matches the chapter's
		// position in the table.
		chapNameList.Add(_stage.mst.stage_name);
		
		GameObject obj = Instantiate(chapterScrollViewObj) as GameObject;
		if(obj == null) {
			return;
		}
		//生成場所指定
		Util.Attach(table.transform, obj.transform);
		obj.SetActive(true);
		// The drag area points at the newest chapter until OnCenter switches it to the centred
		// one.
		scrollRect.scrollView = obj.GetComponent<UIScrollView>();
		
		UIScrollView chapterScrollView = obj.GetComponent<UIScrollView>();
		
		GameObject groupObj = Instantiate(chapterPrefab.gameObject) as GameObject;
		if(groupObj == null) {
			return;	
		}
		
		//生成場所指定
		Util.Attach(chapterScrollView.transform, groupObj.transform);
		groupObj.transform.localPosition = new Vector3 (0, -30);
		groupObj.name = _stage.mst.stage_name;
		groupObj.SetActive(true);
		
		ChapterGroup chapterGroup = groupObj.GetComponent<ChapterGroup>();
		if(!_isAllCreate) {
			chapterGroup.Init(_stage);
		} else {
			chapterGroup.Reset(_stage);
		}
		chapterGroup.SetCallback(OnEpisodeStep, OnEpisode);
		chapterList.Add(chapterGroup);
		
		// Each new chapter resets its own scroll, repositions the table and resets the paging view
		// so the added page is laid out.
		chapterScrollView.ResetPosition();
		
		table.Reposition();
		scrollView.ResetPosition();
	}
	
	void OnDestroy() {
		Kill();
	}

	void Kill () {
		Kill (true);
	}
	
	/// <summary>
	/// Destroys the chapter groups. With _isDestroy false, the list stays available for the next
	/// build.
	/// </summary>
	void Kill (bool _isDestroy) {
		if(chapterList != null) {
			for(int i=0;i < chapterList.Count;i++) {
				DestroyImmediate(chapterList[i].gameObject);
			}
			chapterList.Clear();
			chapterList.TrimExcess();
			
			if(_isDestroy) {
				chapterList = null;
			}
		}
	}
	
	private Coroutine scrollBarCoroutine;
	private bool isScrollBarAnim;
	IEnumerator OnScrollBarMoved()
	{
		// scrollBarCoroutine still holds the previous run here. StartCoroutine runs this body up
		// to its first yield before the caller stores the new handle, so the older fade is the one
		// that gets stopped.
		if(isScrollBarAnim && scrollBarCoroutine != null) {
			StopCoroutine(scrollBarCoroutine);
		}
		
		isScrollBarAnim = true;
		
		float time = 0;
		// The fade-in resumes from the current alpha: 0.6 gives time 0.3, leaving 0.2 s until
		// full. The bar then holds for 1 s and fades out over 0.5 s.
		if(scrollBar.alpha > 0) {
			time = scrollBar.alpha * 0.5f;
		}
		while(time < 0.5f) {
			time += Time.deltaTime;
			scrollBar.alpha = time / 0.5f;
			yield return null;
		}
		
		time = 0;
		
		yield return new WaitForSeconds(1);
	
		while(time < 0.5f) {
			time += Time.deltaTime;
			scrollBar.alpha = 1 - time / 0.5f;
			yield return null;
		}
		
		scrollBarCoroutine = null;
		isScrollBarAnim = false;
	}

	public void OnCenter(GameObject obj)
	{
		// The label follows pageIndex as the swipe set it, not the centred object.
		chapLabel.text = chapNameList[pageIndex];
		scrollRect.scrollView = obj.GetComponent<UIScrollView>();
	}

	public void OnEpisodeStep(string _storyId)
	{
		storyIdList.Clear();
		storyIdList.Add(_storyId);
		storyIdList.TrimExcess();
		
		PlayingStory ();
	}

	public void OnEpisode(string[] _storyIds)
	{
		storyIdList.Clear();
		storyIdList.AddRange(_storyIds);
		storyIdList.TrimExcess();
		
		PlayingStory ();
	}

	private void PlayingStory ()
	{
		if (storyIdList == null || storyIdList.Count == 0) {
			return;
		}

		// The closure keeps num between Story callbacks. With three ids, the first plays now and
		// each callback loads the next. The third callback clears storyId and reloads this menu.
		var num = 0;
		Global.storyId = storyIdList [num];
		Story.SetCallback (() => {
			++num;
			if (storyIdList.Count > num) {
				Global.storyId = storyIdList [num];
				App.LoadLevel ("Story");
				SoundManager.PlayBGM (BGM.MAIN);
			}
			else {
				Global.storyId = string.Empty;
				Story.SetCallback (null);
				App.LoadLevel ("MenuStoryArchive");
				SoundManager.PlayBGM (BGM.MAIN);
			}
		});
		menuRoot.Exit (0);
		App.LoadLevel ("Story");
	}
	

	public void OnArchiveCreateTest() {
		if(!isCreate) {
			//作成中は押せない
			return;
		}
		SoundManager.PlaySE (SEID.TAP);
		isCreate = false;
		
		//開放済みクエストだけ読み込む
		isAllCreate = !isAllCreate;
		if(!isAllCreate) {
			Kill(false);
		}
		
		StartCoroutine(WorldSetting(isAllCreate));
	}
	
	public void OnTestClicked() {
		menuRoot.Exit(0);
		//初回ダウロード前のダミーストーリー
		Global.storyId = "999";
		Story.SetCallback(StoryCallback);
		App.LoadLevel("Story");
	}
	
	void StoryCallback() {
		App.LoadLevel("Title");
	}
	
	public void BackStep(System.Action _end) {
		Hashtable param = new Hashtable() {
			{"reset", true}
		};
		// Going back loads MenuMypage with a reset flag in its parameters.
		menuRoot.LoadMenu("MenuMypage", param);
	}
	
	private bool IsTouchPlatform ()
	{
		return
		(
			App.platform == RuntimePlatform.Android
			|| RuntimePlatform.IPhonePlayer == App.platform
		);
	}
	
	/// <summary>
	/// On touch platforms only the first touch counts; elsewhere the left mouse button is used.
	/// </summary>
	private bool IsTapCheck ()
	{
		if(IsTouchPlatform ()) {
			if(Input.touchCount > 0) {
				return Input.touches [0].phase == TouchPhase.Began;
			}
		} else {
			return Input.GetMouseButtonDown (0);
		}
		
		return false;
	}
	
	private bool IsTapUpCheck ()
	{
		if(IsTouchPlatform ()) {
			if(Input.touchCount > 0) {
				return Input.touches [0].phase == TouchPhase.Ended
				|| Input.touches [0].phase == TouchPhase.Canceled;
			}
		} else {
			return Input.GetMouseButtonUp (0);
		}

		return false;
	}
	
	/// <summary>
	/// On touch platforms this reads the first touch, so at least one touch must be active.
	/// </summary>
	private Vector3 GetTouchPosition ()
	{
		if(IsTouchPlatform ()) {
			return new Vector3(Input.touches [0].position.x, Input.touches [0].position.y, 0);
		}
		return Input.mousePosition; 
	}
}
