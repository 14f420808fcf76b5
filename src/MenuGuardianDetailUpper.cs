/*
 * Drives the upper half of a card detail screen: a card image group plus status, skill and jewel
 * pages that load from Resources on first use and sit side by side for horizontal swiping. The
 * Setup coroutines fill the card group and the pages over several frames, register the pages under
 * keys 0 to 2, and then set isSetupEnd, which gates both swiping and card taps. Drags step a page
 * index and center that page, and the centering callback relights the badges from the page's name.
 * Tapping the card toggles an expanded view, and an iTween routine fades the favorite message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニュー背景上層.
/// </summary>
public class MenuGuardianDetailUpper : MonoBehaviour
{
	private GuardianDetailStatus _statusGroup;
	public GuardianDetailStatus statusGroup
	{
		get
		{
			// Loads and instantiates the prefab only on the first read and reuses it afterwards.
			// Because Unity's == treats a destroyed object as null, a destroyed page is rebuilt on
			// the next read.
			if (_statusGroup == null) {
				GameObject obj = Resources.Load<GameObject> ("Menu/0_StatusGroup");
				GameObject item = Instantiate (obj) as GameObject;
				obj = null;
				if (item == null) {
					return null;
				}

				Util.Attach (center.transform, item.transform);
				// The pages sit left to right at x -330, 14 and 349 under the centering object.
				// Their prefab names begin with 0_, 1_ and 2_, and OnCenter reads that digit back
				// from the clone's name.
				item.transform.localPosition = new Vector3 (-330.0f, 0.0f);
				_statusGroup = item.GetComponent<GuardianDetailStatus> ();
			}

			return _statusGroup;
		}
	}

	private GuardianDetailSkill _skillGroup;
	private GuardianDetailSkill skillGroup
	{
		get
		{
			if (_skillGroup == null) {
				GameObject obj = Resources.Load<GameObject> ("Menu/1_SkillGroup");
				GameObject item = Instantiate (obj) as GameObject;
				obj = null;
				if (item == null) {
					return null;
				}
				
				Util.Attach (center.transform, item.transform);
				item.transform.localPosition = new Vector3 (14.0f, 0.0f);
				_skillGroup = item.GetComponent<GuardianDetailSkill> ();
			}
			
			return _skillGroup;
		}
	}

	private GuardianDetailJewel _jewelGroup;
	private GuardianDetailJewel jewelGroup
	{
		get
		{
			if (_jewelGroup == null) {
				GameObject obj = Resources.Load<GameObject> ("Menu/2_JewelGroup");
				GameObject item = Instantiate (obj) as GameObject;
				obj = null;
				if (item == null) {
					return null;
				}
				
				Util.Attach (center.transform, item.transform);
				item.transform.localPosition = new Vector3 (349.0f, 0.0f);
				_jewelGroup = item.GetComponent<GuardianDetailJewel> ();
			}
			
			return _jewelGroup;
		}
	}

	[SerializeField] private UIScrollView scrollView;
	private bool scrollViewActive
	{
		set
		{
			scrollView.gameObject.SetActive( value );
		}
	}

	[SerializeField] private GameObject navigationGroup;

	private GuardianDetailCardGroup _cardGroup;
	public GuardianDetailCardGroup cardGroup
	{
		get
		{
			if( _cardGroup == null )
			{
	            // Attached under this object rather than the centering object, so the card image
	            // is not a swipe page; it is activated as soon as it is created.
	            GameObject obj = Resources.Load( "Menu/DetailCardGroup" ) as GameObject;
	            GameObject item = Instantiate(obj) as GameObject;
				item.SetActive( true );
	            Util.Attach( transform, item.transform );
				_cardGroup = item.GetComponent<GuardianDetailCardGroup>();
	            obj = null;
			}

			return _cardGroup;
		}
	}

	[SerializeField] private UISprite[] navigationIconArray;
	[SerializeField] private UITable table;
	[SerializeField] private UICenterOnChild center;
	private int navigationIndex = 0;

	[SerializeField,Header("---お気に入り用画像")]private UISprite favoriteIcon;
	[SerializeField,Header("---お気に入り通知")]private UILabel favoriteLabel;

	[SerializeField,Header("---お気に入りボタン用UI Panel")]private UIPanel favoritePanel;

	public UnityEngine.GameObject scrollObj{get{return scrollView.gameObject;}}

	[SerializeField] private UIEventTrigger eventTrigger;
	private System.Action<bool> clickedCallback;
	private bool isFavoriteFade = false;
	private bool isSetupEnd = false;

	public bool changeFavoriteIcon
	{
		set
		{
			favoriteIcon.spriteName = value ? "guard_lock 1" : "guard_unlock";
			string _name = value
				? UtilText.GetText("Guardian_Favorite_Lock","ロックしました")
				: UtilText.GetText("Guardian_Favorite_Unlock","ロックはずしました");
			favoriteLabel.text = _name;
		}
	}

	public bool toggleActive
	{
		set
		{
			favoriteIcon.gameObject.SetActive( value );
		}
	}

	public UnityEngine.GameObject dragObj{get{return eventTrigger.gameObject;}}

	public bool IsActive
	{
		get{return(this.gameObject.activeSelf);}
		set{this.gameObject.SetActive(value);}
	}

	public bool IsExpansion
	{
		get
		{
			if (cardGroup != null) {
				return cardGroup.IsExpansion;
			}

			return false;
		}
		set
		{
			if( cardGroup != null )
			{
				cardGroup.IsExpansion = value;
			}
		}
	}

	private void Awake()
	{
		center.onCenter = OnCenter;

		EventDelegate.Add (eventTrigger.onPress, OnPress);
		EventDelegate.Add (eventTrigger.onRelease, OnRelease);
		EventDelegate.Add (eventTrigger.onDrag, OnDrag);
	}

	public void CreateChildObject()
	{
		// Reads the draw pattern last stored under eDrawPattern as a boxed int; when none is
		// stored, nothing is built.
		var _ePattern = SingletonMonoBehaviour<MenuUIRoot>.Instance.LastData("eDrawPattern");
		if(_ePattern == null) return;
		MenuGuardianDetail.eDrawPattern pattern = (MenuGuardianDetail.eDrawPattern)(int)_ePattern;
		if( pattern == MenuGuardianDetail.eDrawPattern.Jewel  )
		{
			scrollView.contentPivot = UIWidget.Pivot.Right; 
			OnCenter (jewelGroup.gameObject);
		}

		// Reading each property forces its page to load, so all three pages exist before the
		// scroll view is reset.
		statusGroup.gameObject.SetActive (true);
		skillGroup.gameObject.SetActive (true);
		jewelGroup.gameObject.SetActive (true);

		scrollView.ResetPosition();

		cardGroup.gameObject.SetActive(true);

		// The ContainsKey checks let this method and both Setup overloads register the same pages
		// without a duplicate-key error.
		if(!swaipObjDic.ContainsKey(0))swaipObjDic.Add (0, statusGroup.gameObject);
		if(!swaipObjDic.ContainsKey(1))swaipObjDic.Add (1, skillGroup.gameObject);
		if(!swaipObjDic.ContainsKey(2))swaipObjDic.Add (2, jewelGroup.gameObject);
	}

	private void Start()
	{
	}

	public void SetCardFrameData( mst_card _mst_card ,uint _limitBreakCnt, MenuGuardianDetail.eDrawPattern _eDrawPattern)
	{
		cardGroup.SetupFrame (_mst_card,_limitBreakCnt, _eDrawPattern);
	}

	private void Update()
	{
		// Runs every frame: while the property popup is open, the favorite panel's depth drops
		// from 1002 to 999.
		if( SingletonMonoBehaviour<MenuUIRoot>.Instance.global.popupMenuPropaty.isOpen )
		{
			favoritePanel.depth = 999;
		}
		else
		{
			favoritePanel.depth = 1002;
		}
	}

	private void OnDestroy()
	{
		if( center != null )
		{
			center.onCenter = null;
		}

		EventDelegate.Remove (eventTrigger.onPress, OnPress);
		EventDelegate.Remove (eventTrigger.onRelease, OnRelease);
		EventDelegate.Remove (eventTrigger.onDrag, OnDrag);

		swaipObjDic.Clear();
	}

	/// <summary>
	/// Fills the card group and pages for a master card id with no owned card, spreading the work
	/// over several frames, with the favorite toggle hidden. Swipes and card taps stay off until
	/// isSetupEnd is set at the end.
	/// </summary>
	public IEnumerator Setup( ulong _mst_card_id, eGuardianDetailPattern _ePattren, MenuGuardianDetail.eDrawPattern _eDrawPattern, System.Action<bool> _clickedCallback )
	{
		toggleActive = false;

		clickedCallback = _clickedCallback;

		EventDelegate.Add (cardGroup.cardButton.onClick, OnGuardianTexClicked);

		cardGroup.IsExpansion = false;

		mst_card mst = Global.master<mst_card>()[ _mst_card_id ];

		cardGroup.Setup( mst, false, _eDrawPattern );
		
		yield return null;

		statusGroup.Setup( _mst_card_id, 0, _ePattren );
		table.Reposition();
		scrollView.ResetPosition();

		yield return null;
		skillGroup.Setup(_mst_card_id);
		jewelGroup.Setup (0);
		
		if( _eDrawPattern == MenuGuardianDetail.eDrawPattern.Jewel  )
		{
			// For the Jewel pattern, swiping starts on the last page, and the view is pivoted
			// right and centered on the jewel page.
			pageIndex = 2;

			scrollView.contentPivot = UIWidget.Pivot.Right; 
			OnCenter (jewelGroup.gameObject);
		}

		table.Reposition();
		scrollView.ResetPosition();

		yield return null;

		Resources.UnloadUnusedAssets();
		
		if(!swaipObjDic.ContainsKey(0))swaipObjDic.Add (0, statusGroup.gameObject);
		if(!swaipObjDic.ContainsKey(1))swaipObjDic.Add (1, skillGroup.gameObject);
		if(!swaipObjDic.ContainsKey(2))swaipObjDic.Add (2, jewelGroup.gameObject);

		isSetupEnd = true;
	}

	/// <summary>
	/// Follows the same flow for an owned card. A null card ends at once and leaves isSetupEnd
	/// unchanged, and the favorite toggle shows only in the Edit pattern outside an evolution
	/// preview.
	/// </summary>
	public IEnumerator Setup( Data_card _card, eGuardianDetailPattern _ePattren, MenuGuardianDetail.eDrawPattern _eDrawPattern, System.Action<bool> _clickedCallback, bool _isEvolution, System.Action<Hashtable> _menuLoadScene )
	{
		if( _card == null )
		{
			yield break;
		}

		changeFavoriteIcon = _card.favorite_flag;
		clickedCallback = _clickedCallback;

		if( _eDrawPattern == MenuGuardianDetail.eDrawPattern.Edit )
		{
			toggleActive = !_isEvolution;
		}
		else 
		{
			toggleActive = false;
		}

		EventDelegate.Add (cardGroup.cardButton.onClick, OnGuardianTexClicked);

		cardGroup.IsExpansion = false;
		
		cardGroup.Setup( _card.mst, _isEvolution, _eDrawPattern );
		
		yield return null;

		// Pages are filled nearest first: status, skill, jewel normally, and jewel, skill, status
		// when opening on the jewel page, with a half-second wait after the first page.
		if(_eDrawPattern != MenuGuardianDetail.eDrawPattern.Jewel)
		{
			statusGroup.Setup( _card, _ePattren, _isEvolution );
			table.Reposition();
			scrollView.ResetPosition();
			
			yield return new WaitForSeconds( 0.5f );
		
			if(_isEvolution)
			{
				// An evolution preview shows the evolved card's skill, using the current card's
				// skill level and rush value.
				skillGroup.Setup(_card.mst.evolution_mst_card_id, _card.skill_lv, (float)_card.skill_rush);
			}
			else
			{
				skillGroup.Setup(_card);
			}

			yield return null;

			jewelGroup.Setup(_card.mst_jewel_id);
		}
		else
		{
			pageIndex = 2;
			jewelGroup.Setup(_card.mst_jewel_id);

			scrollView.contentPivot = UIWidget.Pivot.Right; 
			OnCenter (jewelGroup.gameObject);
			
			table.Reposition();
			scrollView.ResetPosition();

			yield return new WaitForSeconds( 0.5f );

			if(_isEvolution)
			{
				skillGroup.Setup(_card.mst.evolution_mst_card_id, _card.skill_lv, (float)_card.skill_rush);
			}
			else
			{
				skillGroup.Setup(_card);
			}

			yield return null;

			statusGroup.Setup( _card, _ePattren, _isEvolution );
		}
		
		table.Reposition();
		scrollView.ResetPosition();

		yield return null;

		Resources.UnloadUnusedAssets();

		if(!swaipObjDic.ContainsKey(0))swaipObjDic.Add (0, statusGroup.gameObject);
		if(!swaipObjDic.ContainsKey(1))swaipObjDic.Add (1, skillGroup.gameObject);
		if(!swaipObjDic.ContainsKey(2))swaipObjDic.Add (2, jewelGroup.gameObject);

		isSetupEnd = true;
	}

	public void UpdateStatus( Data_card _card )
	{
		statusGroup.Setup(_card, eGuardianDetailPattern.Now );

		jewelGroup.Setup(_card.mst_jewel_id);
	}

	public void OnGuardianTexClicked()
	{
		// Ignored until the card animation has finished and setup is done. The sound is chosen
		// from the state before toggling: 7 when collapsing, 5 when expanding.
		if( !cardGroup.IsFinishAnim || !isSetupEnd )return;

		SoundManager.PlaySE( (uint)(cardGroup.IsExpansion ? 7 : 5) );

		cardGroup.IsExpansion = !cardGroup.IsExpansion;
		GuardianSpriteExpansion ();
	}

	public void GuardianSpriteExpansion()
	{
		// Nothing changes on screen when no callback was set. Otherwise the callback gets the new
		// state, and the scroll view and badges are hidden while the card is expanded.
		if( clickedCallback != null )
		{
			clickedCallback(cardGroup.IsExpansion);

			scrollViewActive = !cardGroup.IsExpansion;
			navigationGroup.SetActive( !cardGroup.IsExpansion );
			cardGroup.GuardianSpriteExpansion();
		}
	}

	public void FavoriteFadeOut()
	{
		// 点滅中だったら入る
		if( isFavoriteFade )
		{
			iTween.Stop( this.gameObject );

			// 点滅を終了させる
			iTween.tweens.Clear();
		}

		// 表示されたら初期化するように
		favoriteLabel.alpha = 1.0f;
		
		// Tweens a value from 4 to 0 over 4 seconds, ignoring time scale. ValuTo applies only
		// values below 1, so the label stays fully visible for about 3 seconds and then fades over
		// the last one: at 3.5 seconds the value 0.5 becomes the alpha.
		Hashtable tween = new Hashtable();
		tween.Add( "from", 4.0f );
		
		tween.Add( "to", 0.0f );
		
		tween.Add( "time", 4.0f );
		
		tween.Add( "looptype", iTween.LoopType.none );
		
		tween.Add( "easetype", iTween.EaseType.linear );
		
		tween.Add( "onupdate", "ValuTo" );
		tween.Add( "onupdatetarget", this.gameObject );

		tween.Add( "oncomplete", "Complete" );
		tween.Add( "oncompletetarget", this.gameObject );

		tween.Add ("ignoretimescale", true);
		
		iTween.ValueTo( this.gameObject, tween );
		
		isFavoriteFade = true;
	}

	public void ValuTo(float _value)
	{
		if( _value < 1.0f ){
			favoriteLabel.alpha = _value;
		}
	}

	public void Complete()
	{
		isFavoriteFade = false;
	}

	public Dictionary<int,GameObject> swaipObjDictionary {get{return swaipObjDic;}}
	private Dictionary<int,GameObject> swaipObjDic = new Dictionary<int, GameObject>();
	private Vector2 startPos = Vector2.zero;
	private bool isPress;
	/// <summary>
	/// The page that swipes step through, kept here separately from UICenterOnChild; Setup sets it
	/// to 2 for the Jewel pattern.
	/// </summary>
	private int pageIndex;

	/// <summary>
	/// 押下時イベント
	/// </summary>
	public void OnPress()
	{
		// Presses before setup is done are ignored, so a drag cannot look up pages that are not
		// registered yet.
		if( !isSetupEnd )return;

		startPos = new Vector2( Input.mousePosition.x, Input.mousePosition.y);
		isPress = true;
	}

	/// <summary>
	/// 押下終了イベント
	/// </summary>
	public void OnRelease()
	{
		isPress = false;
	}

	/// <summary>
	/// ドラッグイベント
	/// </summary>
	public void OnDrag()
	{
		if ( !isPress)
		{//押下してないならドラッグしない
			return;
		}

		float delta = Input.mousePosition.x - startPos.x;
		// A drag over 15 pixels moves one page: rightward to the previous page, leftward to the
		// next. Clearing isPress limits this to one page per press. At either end the index is
		// clamped back and nothing is centered, for example when dragging right on page 0.
		if (Math.Abs(delta) > 15.0f)
		{
			isPress = false; //ドラッグのときは離した際のイベントに流さない
			bool isActive = false;
			
			if (delta > 0)
			{
				isActive = true;
				pageIndex--;

				if( pageIndex < 0 )
				{
					pageIndex = 0;
					return;
				}
			}
			else if (delta < 0)
			{
				isActive = true;
				pageIndex++;

				if( pageIndex > 2) //ページの最大は3
				{
					pageIndex = 2;
					return;
				}
			}

			if( isActive )
			{ 
				this.scrollView.centerOnChild.CenterOn( swaipObjDic[pageIndex].transform );

			}
		}
	}

	public void OnCenter(GameObject _go)
	{
		if( _go == null )return;

		// The index is the name's text before its first underscore, so 2_JewelGroup(Clone) gives
		// 2; an unchanged index returns early.
		int index = int.Parse (_go.name.Split ('_') [0]);

		if( navigationIndex == index ){
			return;
		}

		navigationIndex = index;
		
		for (int i = 0; i < navigationIconArray.Length; i++) {
			navigationIconArray[i].spriteName = navigationIndex == i ? "control_badge_active01" : "control_badge_inactive01";
		}
	}
}
