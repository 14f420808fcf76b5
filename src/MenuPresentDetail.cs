/*
 * Shows a present's details in a popup with a configurable set of buttons and reports which button
 * closed it. Either Open overload sizes the background, fills the title and message and, for a
 * present with contents, a thumbnail whose icon comes from the background's atlas or from an atlas
 * loaded by the SetTexture coroutine; it then sets panel depths and configures buttons through
 * SetupButton. Each button handler records an ePresentButtonType and starts closing through the
 * Popup base, and closeEnd clears the present and passes that type with the stored index to the
 * caller's callback. A guard flag cleared in Update lets only the first button press in a frame
 * through.
 */
using UnityEngine;
using System;
using System.Collections;

public class MenuPresentDetail : Popup
{
	/// <summary>
	/// 使用するボタンの種類
	/// </summary>
	public enum eButtonType
	{
		NONE = 0,
		Left,
		Center,
		Right,
	}
	
	/// <summary>
	/// Chooses which buttons SetupButton shows; NONE leaves the current visibility as it is.
	/// </summary>
	public enum eOpenType
	{
		NONE = 0,
		ONEC,		//基本的にこれで対応
		DOUBLE,		//左右に２つ並ぶボタン
		TRIPLE,		//左中右に３つ並ぶボタン
	}
	
	/// <summary>
	/// The result handed to the caller's callback, recorded by the button handlers.
	/// </summary>
	public enum ePresentButtonType
	{
		NONE = 0,
		Delete,
		Protection,
		Close,
	}
	[Header("---プレゼントタイトル")]
	[SerializeField] private UILabel presentTitleLabel;
	[Header("---詳細文(スクロール加味)")]
	[SerializeField] private UILabel	  messageText;
	[SerializeField, Header("詳細文表示用UIScrollView")]
	private UIScrollView messageScrollView;	
	[Header("---閉じるボタン")]
	[SerializeField] private UIButton   closeButton;
	[Header("---閉じるボタンのラベル")]
	[SerializeField] private UILabel    closeLabel;	
	[Header("---左側に表示するボタン")]
	[SerializeField] private UIButton   leftButton;
	[Header("---左側に表示するボタンのラベル")]
	[SerializeField] private UILabel    leftLabel;
	[Header("---真ん中に表示するボタン")]
	[SerializeField] private UIButton   centerButton;
	[SerializeField, Header("---真ん中に表示するボタンのラベル")]
	private UILabel    centerLabel;
	[SerializeField, Header("---右側に表示するボタン")]
	private UIButton   rightButton;
	[SerializeField, Header("---右側に表示するボタンのラベル")]
	private UILabel    rightLabel;
	[SerializeField, Header("---ポップアップの背景")]
	private UISprite   background;

	[SerializeField, Header("---プレゼントボックス取得物表示関連")]
	private GameObject thumbnailGroup;	//カード・装備、プレゼントの種別を画像のように表示するグループ
	[SerializeField] private UISprite   iconSprite;			//カード・装備、プレゼント画像
	[SerializeField] private UILabel    getItemName;		//取得物の名称
	[SerializeField] private UILabel    getCount;			//取得物の数

	/// <summary>
	/// Set by the first handled press and cleared in Update and in SetupButton, so further presses
	/// in the same frame are ignored.
	/// </summary>
	private bool isPuttonPush;				//ボタン判定(連打禁止)
	/// <summary>
	/// Read by closeEnd and passed to the callback.
	/// </summary>
	private ePresentButtonType ePBType;		//選択されているボタン判定
	/// <summary>
	/// Set by the present Open overload, read by SetTexture and GetItemTitleName, and cleared in
	/// closeEnd.
	/// </summary>
	private Data_present dataPresent;
	/// <summary>
	/// Non-null only when the database held an add_card_list entry; SetTexture then builds the card
	/// from this data instead of from the present id.
	/// </summary>
	private Data_card    cardData;

	/// <summary>
	/// Collects texture names to load; used only for present types whose icon needs a
	/// runtime-loaded atlas.
	/// </summary>
	private MultiAtlas multiAtlas  = new MultiAtlas();

	private Action<ePresentButtonType, int> buttonCallback;		//戻り値を返すコールバック設定

	/// <summary>
	/// Write-only helpers that show or hide whole button GameObjects.
	/// </summary>
	private bool CloseBtActive{ set { closeButton.gameObject.SetActive(value); }}
	private bool LeftBtActive{ set { leftButton.gameObject.SetActive(value); }}
	private bool CenterBtActive{ set { centerButton.gameObject.SetActive(value); }}
	private bool RightBtActive{ set { rightButton.gameObject.SetActive(value); }}
	/// <summary>
	/// Supplied by the caller and returned unchanged through the callback.
	/// </summary>
	private int dataIndex { get; set; }

	void Start()
	{
	}

	void Update()
	{

		// Clears the press guard once per frame.
		if(isPuttonPush) isPuttonPush = false;
	}

	/// <summary>
	/// Messageを表示する量に応じて行送りを制御
	/// </summary>
	private void ScrollSetting()
	{
		//messageがラベルを使っている可能性もあるのでチェックして使用
		//  取得物がある場合は加味したサイズを返す
		int messageHeight = string.IsNullOrEmpty(messageText.text) ? 0 : messageText.height;
		int thumbHeight	  = thumbnailGroup.activeSelf ? thumbnailGroup.GetComponent<UIWidget>().height : 0;
		
		//詳細文表示量の変更(行送りの制御)
		int messeageTotalHeight = messageHeight + thumbHeight;
		// An empty message or an inactive thumbnail adds nothing. For example a 200-pixel message
		// plus a 150-pixel thumbnail gives 350, which exceeds a 300-pixel panel and pins the
		// content to the top, while a 250-pixel total stays centered.
		if(messageScrollView.panel.height < messeageTotalHeight) 
		{
			messageScrollView.contentPivot = UIWidget.Pivot.Top;		//上寄せ表示
		}
		else
		{
			messageScrollView.contentPivot = UIWidget.Pivot.Center;		//中央寄せ表示
		}
	}

	/// <summary>
	/// プレゼント詳細ウィンドウオープンメソッド
	/// </summary>
	/// <param name="_menu">メニュー</param>
	/// <param name="_openSize">ウィンドウサイズ</param>
	/// <param name="_openType">ウィンドウオープン時のボタン形態</param>
	/// <param name="_message">詳細</param>
	/// <param name="_callback">注視後どのボタンが押されたかのコールバック</param>
	public void Open(MenuPresentBox _menu, Vector2 _openSize, eOpenType _openType
	               , string _message, Action<ePresentButtonType, int> _callback)
	{
		//ポップアップサイズの調整
		background.SetDimensions((int)_openSize.x, (int)_openSize.y);
		
		// The message label is disabled just below and enabled again in openEnd.
		OnOpen();

		buttonCallback  = _callback;		//コールバック登録
		// This overload shows a fixed completion title and no thumbnail, and after SetupButton it
		// gives the close button an OK label that replaces the one ONEC sets.
		presentTitleLabel.text  = UtilText.GetText("Common_Complete", "完了！");
		messageText.text  = _message;
		messageText.enabled = false;
		thumbnailGroup.SetActive(false);
		// Runs after the thumbnail is hidden, so only the message height is counted.
		ScrollSetting();

		// 全体の表示順序の調整
		GetComponent<UIPanel>().depth = _menu.menuRoot.global.GetComponent<UIPanel>().depth + 2;
		messageScrollView.panel.depth = GetComponent<UIPanel>().depth + 1;
		
		// 押せないボタンをアクティブにして押せるボタンを非アクティブにする
		SetupButton(_openType);
		
		// 共通で使う場所
		closeLabel.text = UtilText.GetText("PopUp_Ok", "OK");

	}

	/// <summary>
	/// プレゼント詳細ウィンドウオープンメソッド
	/// </summary>
	/// <param name="_menu">メニュー</param>
	/// <param name="_openSize">ウィンドウサイズ</param>
	/// <param name="_openType">ウィンドウオープン時のボタン形態</param>
	/// <param name="_present">プレゼントのデータ</param>
	/// <param name="_db">json</param>
	/// <param name="_callback">注視後どのボタンが押されたかのコールバック</param>
	public void Open(MenuPresentBox _menu, Vector2 _openSize, eOpenType _openType
	               , Data_present _present, DataBase _db, int _index, Action<ePresentButtonType, int> _callback)
	{
		//ポップアップサイズの調整
		background.SetDimensions((int)_openSize.x, (int)_openSize.y);
		
		OnOpen();
		// Index and callback are stored before any early return below, so closeEnd can still
		// report them.
		dataIndex = _index;
		buttonCallback  = _callback;		//コールバック登録
		//固有情報表示用	取得物の中で表示出来そうなものを抽出して表示
		thumbnailGroup.SetActive(false);	//一旦不可視
		// Cleared first so data from an earlier opening does not carry over when _present is null.
		dataPresent = null;
		cardData = null;
		if(_present != null) {
			dataPresent				= _present;
			presentTitleLabel.text	= _present.title;
			messageText.text		= _present.message;
			messageText.enabled		= false;
		}
		// A present code of None means there is no item to show, so the thumbnail stays hidden.
		if(_present != null && _present.present_cd != (uint)ePresentCD.None)
		{
			thumbnailGroup.SetActive(true);		//取得物アリ!
			var itemName = GetItemName((ePresentCD)_present.present_cd, _present.present_id);
			// When the database has add_card_list, the first card in it supplies the card data
			// while the atlas is still loaded by item name.
			if(_db != null && _db.Contains("add_card_list")){		//Card時はSpriteではなくCardデータを生成
				cardData = _db.CreateList<Data_card>("add_card_list", null)[0];
				// Returning here skips the item texts, scroll setting, depth and button setup
				// below.
				if(cardData == null) return;
				multiAtlas.AddName(_present.present_cd, itemName);
				multiAtlas.CreateRecipeAtlases(0, 0);
				StartCoroutine(SetTexture(_menu, itemName));
			}else if(IsCreateAtlas((ePresentCD)_present.present_cd)){
				multiAtlas.AddName(_present.present_cd, itemName);
				multiAtlas.CreateRecipeAtlases(0, 0);
				StartCoroutine(SetTexture(_menu, itemName));
			}else{
				// Other types use a sprite from the background's atlas named by GetItemName; Ore
				// and Fp give fixed sprite names, while Zill and Mana give an empty one.
				iconSprite.atlas     = background.atlas;	//同じ系統のatlasからSpriteの指定
				iconSprite.spriteName = itemName;
			}
			getItemName.text = GetItemTitleName();
			getCount.text	 = _present.present_count.ToString();
		}
		ScrollSetting();

		// 全体の表示順序の調整
		GetComponent<UIPanel>().depth = _menu.menuRoot.global.GetComponent<UIPanel>().depth + 2;
		messageScrollView.panel.depth = GetComponent<UIPanel>().depth + 1;

		// 押せないボタンをアクティブにして押せるボタンを非アクティブにする
		SetupButton(_openType, _present);

	}

	/// <summary>
	/// ウィンドウオープン時の表示設定(規定外のため仮想メソッドとして使用)
	/// </summary>
	protected override void openEnd()
	{
		// Enables the message that Open and the button handlers disable.
		messageText.enabled = true;
	}

	//プレゼントの種別に応じて表示情報の取得更新描画を行う
	private IEnumerator SetTexture(MenuBehaviour _menu, string _name)
	{
		// Loading is started without waiting on it; the loops below poll for its result.
		StartCoroutine(multiAtlas.AddTexture(_menu));
		// Atlas is polled each frame until GetAtlas returns one; the sprite
		// wait then polls each frame until the sprite is loaded.
		UIAtlas atlas = multiAtlas.GetAtlas(dataPresent.present_cd, _name);
		while(atlas == null) { yield return null; atlas = multiAtlas.GetAtlas(dataPresent.present_cd, _name); }
		while(atlas.GetSprite(_name) == null) yield return null;
		
		// 読み込み成功時の処理
		if(dataPresent.present_cd != (uint)ePresentCD.Card) {
			iconSprite.enabled    = true;
			iconSprite.atlas      = atlas;				//アトラスを指定
			iconSprite.spriteName = _name;
			// Jewel icons are sized 64x64, all other atlas icons 96x96.
			if(dataPresent.present_cd == (uint)ePresentCD.Jewel) {
				iconSprite.SetDimensions(64, 64);
			} else {
				iconSprite.SetDimensions(96, 96);
			}
		} else {
			// For cards the icon sprite is hidden and an instantiated card prefab is attached
			// under the icon's transform.
			iconSprite.enabled = false;
			GameObject go = Resources.Load("Menu/Card") as GameObject;
			// If the prefab cannot be loaded, the icon just stays hidden.
			if(go == null) yield break;
			GameObject instObj = Instantiate(go) as GameObject;
			go = null;
			Util.Attach(iconSprite.transform, instObj.transform);
			MenuCardData menuCard = instObj.GetComponent<MenuCardData>();
			// Without card data from the database, the card is built from the present's id.
			if(cardData == null) {
				menuCard.Init((ulong)dataPresent.present_id, eSortType.Level, atlas, _name
					, null, null, false);
			}else{
				menuCard.Init(cardData, eSortType.Level, atlas, _name
					, null, null, false);
			}
			// Status, rarity and new markers are turned off on the displayed card.
			menuCard.statusLabelEnable = false;
			menuCard.raritySpriteEnable(false);
            menuCard.newSpriteEnable(false);
        }
	}

	/// <summary>
	/// ウィンドウオープン時の表示設定
	/// </summary>
	/// <param name="_openType">ウィンドウオープン時のボタン形態</param>
	private void SetupButton(eOpenType _openType)
	{
		// 押せないボタンをアクティブにして押せるボタンを非アクティブにする
		SetupButton(_openType, null);
		
	}

	/// <summary>
	/// ウィンドウオープン時の表示設定
	/// </summary>
	/// <param name="_openType">ウィンドウオープン時のボタン形態</param>
	private void SetupButton(eOpenType _openType, Data_present _present)
	{
		switch(_openType)
		{
		case eOpenType.ONEC:
			// Only the close button shows, labeled with the receive text.
			LeftBtActive = false;
			RightBtActive = false;
			CenterBtActive = false;
			CloseBtActive = true;
			closeLabel.text = UtilText.GetText("Present_Get", "受け取る");
			break;
			
		case eOpenType.DOUBLE:
			// Left and right buttons are shown; no handlers or labels are attached in this case.
			LeftBtActive = true;
			RightBtActive = true;
			CenterBtActive = false;
			CloseBtActive = false;
			break;
			
		case eOpenType.TRIPLE:
			// もともと無かったデリゲートを明示的に追加する
			LeftBtActive = true;
			RightBtActive = true;
			CenterBtActive = true;
			CloseBtActive = false;

			if (_present != null)
			{
				// プロテクトされていたら削除ボタンを押せなくする
				if (!_present.protect_flag)
				{
					// In NGUI the true argument makes the delegate one-shot, so it is removed
					// after firing once; the handlers are therefore added again on every opening.
					EventDelegate.Add(leftButton.onClick, OnDeleteClicked, true);
				}
				// A protected present gets a disabled delete button with no delete handler; with a
				// null present the button's enabled state is left as it was.
				leftButton.isEnabled = !_present.protect_flag;
			}
			EventDelegate.Add(centerButton.onClick, OnProtectionClicked, true);
			EventDelegate.Add(rightButton.onClick, OnCloseClicked, true);
			
			SetButtonLabel(eButtonType.Left, UtilText.GetText("Present_Delete", "削除"));
			SetButtonLabel(eButtonType.Center, UtilText.GetText("Present_Protect", "保護"));
			SetButtonLabel(eButtonType.Right, UtilText.GetText("PopUp_Common_Cancel", "Cancel"));
			break;
			
		default:
			break;
		}
		
		// Resets the guard so the first press after opening is accepted.
		isPuttonPush = false;	//ウィンドウ開き際のボタン有効制御
	}

	//ボタンの文字列表示の付加
	public void SetButtonLabel(eButtonType _eType, string _message)
	{
		// NONE and any other value change no label.
		switch(_eType)
		{
		case eButtonType.Left:
			leftLabel.text = _message;
			break;
			
		case eButtonType.Center:
			centerLabel.text = _message;
			break;
			
		case eButtonType.Right:
			rightLabel.text = _message;
			break;
			
		default:
			break;
		}
	}

	//---private area---
	private bool IsCreateAtlas(ePresentCD _ePresentCd)
	{
		switch (_ePresentCd)
		{
			case ePresentCD.Card:
			case ePresentCD.Jewel:
			case ePresentCD.Material:
			case ePresentCD.Item:
				return true;
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Returns the sprite or texture name for the icon; types without an icon return an empty
	/// string.
	/// </summary>
	private string GetItemName(ePresentCD _ePresentCd, ulong _mst_id)
	{
		switch (_ePresentCd)
		{
			case ePresentCD.Card:
				return GuardiansUtil.GetTexCardName(_mst_id);
			case ePresentCD.Item:
				return GuardiansUtil.GetTexItemName(_mst_id);
			case ePresentCD.Jewel:
				return GuardiansUtil.GetTexJewelName(_mst_id);
			case ePresentCD.Material:
				return GuardiansUtil.GetTexMaterialName(_mst_id);
			case ePresentCD.Ore:
				return "item_icon_01_";
			case ePresentCD.Mana:
				return string.Empty;
			case ePresentCD.Zill:
				return string.Empty;
			case ePresentCD.Fp:
				return "item_icon_02_";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Needs dataPresent to be set; item types look up their master row by present_id, and currency
	/// types use localized text.
	/// </summary>
	private string GetItemTitleName()
	{
		switch ((ePresentCD) dataPresent.present_cd)
		{
			case ePresentCD.Card:
				return Global.master<mst_card>()[dataPresent.present_id].card_name;
			case ePresentCD.Item:
				return Global.master<mst_item>()[dataPresent.present_id].item_name;
			case ePresentCD.Jewel:
				return Global.master<mst_jewel>()[dataPresent.present_id].jewel_name;
			case ePresentCD.Material:
				return Global.master<mst_material>()[dataPresent.present_id].material_name;
			case ePresentCD.Ore:
				return UtilText.GetText("Common_Orb","ライン鉱石");
			case ePresentCD.Zill:
				return UtilText.GetText("Quest_Result_Zill","ジル");
			case ePresentCD.Mana:
				return UtilText.GetText("Quest_Result_Mana","ソウル");
			case ePresentCD.Fp:
				return UtilText.GetText("Quest_Result_FriendPoint","フレンドポイント");
			default:
				return string.Empty;
		}
	}
	
	//---UI callback---
	/// <summary>
	/// いずれかのボタンが押されているかのチェック
	/// </summary>
	private bool IsButtonPush()
	{
		// 押されている
		if(isPuttonPush) return true;
		
		// フラグを立てて押されていない状態にする
		isPuttonPush = true;
		// The first call in a frame returns false and arms the guard; later calls before Update
		// clears it return true.
		return false;
	}
	
	/// <summary>
	/// 左側に配置されているボタンを押した時のコールバック
	/// </summary>
	public void OnDeleteClicked()
	{
		// Ignored when another press was already handled this frame.
		if (IsButtonPush()) return;
		
		// 決定音を再生
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.decide_se01 );
		messageText.enabled = false;
		// closeEnd passes this value to the callback.
		ePBType = ePresentButtonType.Delete;
		
		// 閉じる
		OnClose();
	}
	
	/// <summary>
	/// 真ん中に配置されているボタンを押した時のコールバック
	/// </summary>
	public void OnProtectionClicked()
	{
		if (IsButtonPush()) return;
		
		// 決定音を再生
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.decide_se01 );
		messageText.enabled = false;
		// Reported to the caller as Protection; the popup closes either way.
		ePBType = ePresentButtonType.Protection;
		
		// 閉じる
		OnClose();
	}
	
	/// <summary>
	/// 右側に配置されているボタンを押した時も呼ばれる関数
	/// </summary>
	public void OnCloseClicked()
	{
		if (IsButtonPush()) return;
		
		// 取消音を再生
		SoundManager.PlaySE( (uint)DALVEVIKSoundDefine.cri_bgm_guardians_se_player_menu.cancel_se01 );
		messageText.enabled = false;
		// Reported to the caller as Close; closeEnd then clears dataPresent and invokes the
		// callback with this value and dataIndex.
		ePBType = ePresentButtonType.Close;
		
		// 閉じる
		OnClose();
	}

	/// <summary>
	/// ポップアップが閉じる時のコールバック
	/// </summary>
	protected override void closeEnd()
	{
		// データを初期化
		dataPresent = null;

		// デリゲートに押したボタンを渡す
		buttonCallback(ePBType, dataIndex);
	}
}
