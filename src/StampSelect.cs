/*
 * A popup that shows an atlas's stamp sprites in pages of MAX_NUM, moved by horizontal swipes or
 * prev and next buttons, with one indicator icon per page. Create builds a separate UI root and
 * the popup. Start loads the atlas, clones the page and icon templates and fills each page. Update
 * turns swipes that begin on the popup's own colliders into page changes. Picking a stamp closes
 * the popup, and closeEnd hands the sprite name to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StampSelect : Popup
{
	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	UIGrid grid;

	[SerializeField]
	UIGrid iconGrid;

	[SerializeField]
	StampSelectPage page;

	[SerializeField]
	UISprite pageIcon;

	private UIAtlas mAtlas;
	//1呼び出しにつき1回破棄される可能性があるため、使いまわししない
	private ulong mKey;

	private List<UISprite> mPageIconList;
	private Action<string> mSelectedCallback;
	private Action mCloseCallBack;
	private string mSelected;
	private int mIdx = 0;

	/// <summary>
	/// A non-null static sRoot makes Create return null until OnDestroy clears it, so only one
	/// popup exists at a time. mIdx starts at -1 so the first OnCenter marks page 0's icon.
	/// </summary>
	public static StampSelect Create (Action<string> callback, Action closeCallback = null)
	{
		if( null != sRoot ){
			return null;
		}
		
		GameObject res = Resources.Load("UI/UI Root", typeof(GameObject)) as GameObject;
		sRoot = Instantiate(res) as GameObject;
		sRoot.name = "UI Root(Stamp)";


		var prefab = Resources.Load("Stamp/StampSelect", typeof(GameObject));
		GameObject w = Instantiate (prefab) as GameObject;
		Util.Attach(sRoot, w);

		StampSelect select = w.GetComponent<StampSelect>();
		select.mSelectedCallback = callback;
		select.mCloseCallBack = closeCallback;
		select.mSelected = string.Empty;
		select.mIdx = -1;

		return select;
	}

	private static GameObject sRoot;

	const int MAX_NUM = 12;

	IEnumerator Start()
	{
		root.transform.localScale = new Vector3(0, 0, 1);

		mPageIconList = new List<UISprite>();

		// mKey is zeroed in Awake, so each instance loads the atlas once and keeps the key for
		// OnDestroy to unload.
		if (0ul == mKey) {
			yield return StartCoroutine(
				ResourcesLoad.LoadStamp("StampAtlas", 
					(key, atlas) => {
						mKey = key;
						mAtlas = atlas;
					}));
		}

		// Ceiling division: 25 sprites give (25 + 11) / 12 = 3 pages, the last holding 25 - 24 = 1
		// sprite via the Min below.
		pageNum = (mAtlas.spriteList.Count + MAX_NUM - 1) / MAX_NUM;
		for (int i=0; i<pageNum; i++) {
			// Page 0 and its icon use the serialized templates themselves; later pages and icons
			// are clones attached to the grids.
			StampSelectPage ptmp = page;
			UISprite picon = pageIcon;
			if (0 != i) {
				ptmp = Instantiate(page) as StampSelectPage;
				Util.Attach(grid.transform, ptmp.transform);
				picon = Instantiate(pageIcon) as UISprite;
				Util.Attach(iconGrid.transform, picon.transform);
			}
			mPageIconList.Add(picon);
		}

		for (int i=0; i<pageNum; i++) {
			StampSelectPage ptmp = grid.GetChild(i).GetComponent<StampSelectPage>();
			int index = i * MAX_NUM;
			int count = Mathf.Min(MAX_NUM, mAtlas.spriteList.Count - index);
			ptmp.Initialize(i, mAtlas, mAtlas.spriteList.GetRange(index, count));
			// swaipObjDic maps a page index to its page object so swipes can center on it.
			if (!swaipObjDic.ContainsKey(i)) {
				swaipObjDic.Add(i, ptmp.gameObject);
			}
		}
		iconGrid.Reposition();
		grid.Reposition();
		scrollView.ResetPosition();

		if( null != scrollView.centerOnChild ){
			scrollView.centerOnChild.onCenter += OnCenter;
		}
		// Called directly so pageIndex and the icons are set before any centering event.
		OnCenter(grid.GetChild(0).gameObject);

		mPageIconList[0].spriteName = "control_badge_active01";


		// Drag scrolling is off; pages move only through the swipe handling in Update and the prev
		// and next buttons.
		foreach (UIDragScrollView uiDrag in GetComponentsInChildren<UIDragScrollView>()) {
			uiDrag.enabled = false;
		}
		checkColliderList = GetComponentsInChildren<UnityEngine.Collider2D>();
		OnOpen ();

		yield break;
	}

	protected override void openEnd()
	{
		// initEnd gates all input handling and the one-time scroll placement in Update.
		initEnd = true;
	}

	private UnityEngine.Collider2D[] checkColliderList;
	bool isDrag = false;

	private Vector2 startPos = Vector2.zero;
	private int pageIndex = 0;
	private int pageNum = 0;

	private Dictionary<int, GameObject> swaipObjDic = new Dictionary<int, GameObject>();

	private Camera mainCamera;
	bool flag = false, initEnd = false;

	void Awake()
	{
		UICamera uicam = GameObject.FindObjectOfType<UICamera>();
		mainCamera = uicam.GetComponent<Camera>();
		mKey = 0ul;
	}
	/// <summary>
	/// タッチプラットフォームか？.
	/// </summary>
	/// <returns>The platform.</returns>
	bool IsTouchPlatform()
	{
		if( App.platform == RuntimePlatform.Android || RuntimePlatform.IPhonePlayer == App.platform ){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 入力検知.
	/// </summary>
	/// <returns><c>true</c>, if tap check was ised, <c>false</c> otherwise.</returns>
	bool IsTapCheck()
	{
		if (IsTouchPlatform ()) {
			if (0 < Input.touchCount) {
				return Input.touches [0].phase == TouchPhase.Began;
			}
		} else {
			return Input.GetMouseButtonDown (0);
		}

		return false; 
	}
	
	/// <summary>
	/// The is tap up check.
	/// </summary>
	/// <returns><c>true</c>, if tap up check was ised, <c>false</c> otherwise.</returns>
	bool IsTapUpCheck()
	{
		if (IsTouchPlatform ()) {
			if (0 < Input.touchCount) {
				return Input.touches [0].phase == TouchPhase.Ended || Input.touches [0].phase == TouchPhase.Canceled;
			}
		} else {
			return Input.GetMouseButtonUp (0);
		}

		return false; 
	}
	
	/// <summary>
	/// タッチ位置を取得.
	/// </summary>
	/// <returns>The touch position.</returns>
	Vector3 GetTouchPosition()
	{
		if (IsTouchPlatform ()) {
			return new Vector3 (Input.touches [0].position.x, Input.touches [0].position.y, 0);
		} 
		
		return Input.mousePosition;
	}

	void Update()
	{
		// Once after opening, the scroll view is moved to page mIdx (x = -cellWidth * mIdx) and
		// the clip region is shifted by the opposite amount so the visible area follows it.
		if( scrollView.canMoveHorizontally ){
			if( !flag && initEnd ){
				Vector3 sclpos = scrollView.gameObject.transform.localPosition;
				sclpos.x = -grid.cellWidth * mIdx;
				scrollView.gameObject.transform.localPosition = sclpos;

				//クリッピングも一緒に移動
				Vector4 final_Clip = scrollView.gameObject.GetComponent<UIPanel> ().finalClipRegion;
				final_Clip.x = -sclpos.x;
				scrollView.gameObject.GetComponent<UIPanel> ().baseClipRegion = final_Clip;
				flag = true;
			}
		}

		if( initEnd ){
			if (IsTapCheck ()) {
				
				//メニューを開いて居たら処理を終了する
				if (SingletonMonoBehaviour<MenuUIRoot>.isInstance && SingletonMonoBehaviour<MenuUIRoot>.Instance.global.popupMenuPropaty.isOpen) {
					return;
				}
				
				if (null == mainCamera) {
					return;
				}
				
				// A drag starts only if a collider hit at the tap's world point has the same name
				// as one of the popup's own colliders.
				var tapPos = mainCamera.ScreenToWorldPoint (GetTouchPosition ());
				var touchPos = new Vector2 (tapPos.x, tapPos.y);
				UnityEngine.Collider2D[] hits = UnityEngine.Physics2D.OverlapPointAll (touchPos);
				
				if (null != hits && null != checkColliderList) {
					RaycastHit2D[] r2d = Physics2D.RaycastAll (touchPos, Vector2.zero);
					
					for (int i = 0; i < checkColliderList.Length; i++) {
						for (int j = 0; j < r2d.Length; j++) {
							if (checkColliderList [i].name == r2d [j].collider.name) {
								startPos = GetTouchPosition ();
								isDrag = true;
								break;
							}
						}
					}
				}
			}
			
			if (isDrag) {
				float touchDis = GetTouchPosition ().x - startPos.x;

				// A horizontal move over 40 screen units changes one page: rightward goes back,
				// leftward forward. isDrag is cleared first, so one swipe moves at most one page;
				// at either end pageIndex is clamped and nothing is centered, e.g. with 3 pages a
				// left swipe on page 2 stays there.
				if( System.Math.Abs(touchDis) > 40 ){
					
					isDrag = false;						
					bool isCenterOn = false;
					if (0 < touchDis) {
						isCenterOn = true;
						--pageIndex;

						if (pageIndex < 0) {
							pageIndex = 0;
							return;
						}

					} else if (0 > touchDis) {
						isCenterOn = true;
						++pageIndex;
						
						if (pageIndex > pageNum-1) {
							pageIndex = pageNum-1;
							return;
						}
					}

					if( isCenterOn ){
						scrollView.centerOnChild.CenterOn (swaipObjDic [pageIndex].transform);
					}
				}
			}
			
			if (IsTapUpCheck ()) {
				isDrag = false;
			}
		}
	}

	void OnDisable()
	{
		isDrag = false;
	}

	protected override void closeEnd()
	{
		// The selected name is reported before the close callback; it is empty when closing
		// without a selection.
		if (null != mSelectedCallback) {
			mSelectedCallback (mSelected);
		}
		if (null != mCloseCallBack) {
			mCloseCallBack ();
		}
	}

	void OnDestroy()
	{
		// Releases the atlas by its key and destroys the shared root, which lets Create build a
		// new popup.
		if (0ul != mKey) {
			ResourcesLoad.Unload (mKey);
			mKey = 0ul;
		}
		if( null != sRoot ){
			GameObject.Destroy (sRoot);
			sRoot = null;
		}
	}

	public void OnCenter(GameObject gobj)
	{
		StampSelectPage page = gobj.GetComponent<StampSelectPage>();
		if( null == page ){
			return;
		}
		// pageIndex used by swipes follows the centered page; the page icons change only when it differs.
		pageIndex = page.idx;
		if (mIdx != page.idx) {
			for (int i = 0; i < mPageIconList.Count; i++) {
				if (i == page.idx) {
					mPageIconList [i].spriteName = "control_badge_active01";
				} else {
					mPageIconList [i].spriteName = "control_badge_inactive01";
				}
			}
			mIdx = page.idx;
		}
	}

	public void OnCancelClicked()
	{
		SoundManager.PlaySE( 7u );
		Cancel();
	}

	public void OnSelect(string selected)
	{
		if (!initEnd)
			return;

		mSelected = selected;
		SoundManager.PlaySE( 16u );

		scrollView.gameObject.SetActive (false);
		OnClose();
	}

	public void OnPrevClicked()
	{
		if (!initEnd)
			return;
		
		// Both buttons step one page from mIdx and stop at the first and last grid child.
		if (mIdx - 1 < 0) {
			return;
		}
		
		UICenterOnChild centerOnChild = grid.gameObject.GetComponent<UICenterOnChild>();
		Transform tr = grid.GetChild(mIdx - 1);
		centerOnChild.CenterOn(tr);
		
		SoundManager.PlaySE( 5u );
	}
	
	public void OnNextClicked()
	{
		if (!initEnd)
			return;
		
		if (mIdx + 1 > grid.transform.childCount-1) {
			return;
		}

		UICenterOnChild centerOnChild = grid.gameObject.GetComponent<UICenterOnChild>();
		Transform tr = grid.GetChild(mIdx + 1);
		centerOnChild.CenterOn(tr);
		
		SoundManager.PlaySE( 5u );
	}
	
	public void Cancel(bool isCloseCallback = true)
	{
		scrollView.gameObject.SetActive (false);
		// Clearing the selection callback means a cancel never reports a stamp; passing false also
		// drops the close callback.
		mSelectedCallback = null;
		if (!isCloseCallback) {
			mCloseCallBack = null;
		}
		OnClose();
	}
}
