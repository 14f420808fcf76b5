/*
 * Shows a warning popup, optionally with a scrolling row of cards, and reports the player's yes/no
 * choice through a callback. Open stores the cards, atlas and callback, and reparents the popup
 * under the menu. It then picks one of two layouts: card list with the message lower down, or text
 * only with the accessory group shown. Once the opening finishes, openEnd builds the card widgets
 * over several frames. closeEnd destroys them and passes isOk to the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MaterialTest;

/// <summary> 
/// レア度が高いガーディアンを合成に使った際の警告ポップアップ
/// </summary>
public class RarityWarningPopup : Popup
{
	[Header("---警告用本文")]
	[SerializeField] private UILabel message;

	/// <summary>
	/// 警告用本文の設定
	/// </summary>
	public string setMessage
	{
		set
		{
			message.text = value;
		}
	}
	
	[Header("---OKボタン")]
	[SerializeField] private UIButton okButton;
	
	/// <summary>
	/// OKボタンの文章
	/// </summary>
	public string okButtonLabel
	{
		set
		{
			// Writes to the first UILabel found under the OK button.
			this.okButton.GetComponentInChildren<UILabel>().text = value;
		}
	}
	
	[Header("---文章のみの時に表示するアクセサリーグループ")]
	[SerializeField] private GameObject accessaryGroup;
	
	
	[Header("---タイトル")]
	[SerializeField] private UILabel title;
	
	/// <summary>
	/// タイトルの名前の設定
	/// </summary>
	public string setTitle
	{
		set
		{
			this.title.text = value;	
		}	
	}
	
	
	/// <summary>
	/// 文章のみですか
	/// </summary>
	private bool isAccessaryActive
	{
		set
		{
			this.accessaryGroup.SetActive(value);
		}
	
	}
	
	[Header("---星4以上のカード配列")]
	[SerializeField] private GameObject rarityOverCardPrefab;
	
	/// <summary>
	/// A null or empty array selects the text-only layout, both in Open and in openEnd.
	/// </summary>
	private Data_card[] cardArray;
	
	/// <summary>
	/// Recreated on every Open, filled by CreateCardData, and destroyed and nulled in closeEnd.
	/// </summary>
	private List<MenuCardData> cardList;
	
	/// <summary>
	/// キャッシュ用のアトラス
	/// </summary>
	private CardAtlas cardAtlas;
	
	[Header("--カード表示用のスクロールビュー")]
	[SerializeField] private UIScrollView scrollView;
	
	/// <summary>
	/// Only assigned when cards exist, which is also the only case where CreateCardData runs and
	/// uses it.
	/// </summary>
	private UIGrid grid;
	
	/// <summary>
	/// このポップアップは「はい」だったか
	/// </summary>
	private bool isOk;
	
	/// <summary>
	/// 終了後呼ばれるコールバック
	/// </summary>
	private Action<bool> finishCallback;
	
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	/// <param name='_menuGlobal'>MenuGlobalスクリプト
	/// <param name='_cardArray'>表示用カード配列
	/// <param name='_cardAtlas'>カードアトラス管理スクリプト(MenuGuardianManegement.csに定義されている物)
	/// <param name='_title'>画面のタイトル名
	/// <param name='_finishCallback'>ポップアップの最後に呼ばれるコールバック
	public void Open (MenuBehaviour _menuGlobal ,Data_card[] _cardArray, CardAtlas _cardAtlas, string _title,  Action<bool> _finishCallback )
	{
		this.cardList = new List<MenuCardData>();
		this.finishCallback = _finishCallback;
		this.cardAtlas = _cardAtlas;
		this.cardArray = _cardArray;
		this.setTitle = _title;
		
		//親を親に変更
		Util.Attach( _menuGlobal.transform, this.transform );
		
		//はい・いいえの質問の場合は、カードを非表示にしてメッセージの位置を移動する
		if( this.cardArray != null && this.cardArray.Length > 0 )
		{
			this.message.gameObject.transform.localPosition = new Vector3( 0.0f , -137.0f, 0.0f );
			// One panel depth above the menu, so the card scroll view draws over the menu.
			this.scrollView.panel.depth = _menuGlobal.panel.depth + 1;
			this.grid = this.scrollView.GetComponentInChildren<UIGrid>();
			this.isAccessaryActive = false;
		}
		else 
		{
			this.message.gameObject.transform.localPosition = new Vector3( 0.0f , 60.0f, 0.0f );
			this.isAccessaryActive = true;
		}
		
		
		
		this.OnOpen();
	}
	
	/// <summary>
	/// レア度が高いガーディアンをスクロールビューに入れる
	/// </summary>
	protected override void openEnd ()
	{
		if( this.cardArray != null && this.cardArray.Length > 0 )
		{
			//トゥイーン中の重さが辛いので、コルーチンでずらしてます
			this.StartCoroutine( this.CreateCardData());
		}
	}
	
	private IEnumerator CreateCardData()
	{
		GameObject obj = null;
		
		MenuCardData data = null;
		
		string name = string.Empty;
		
		// At most ten cards are shown. An array of 3 stops at i = 3; an array of 15 shows only the
		// first ten.
		for(sbyte i = 0; i < 10; ++i )
		{
			if( i >= this.cardArray.Length ) 
			{
				break;
			}
			
			obj = GameObject.Instantiate( this.rarityOverCardPrefab) as GameObject;
		
			Util.Attach( this.grid.transform, obj.transform );
			
			data = obj.GetComponent< MenuCardData >();
			
			// The texture name is both the atlas lookup key and the name passed to Init.
			name = GuardiansUtil.GetTexCardName( this.cardArray[i] );
			
			data.Init( this.cardArray[i], eSortType.Element, this.cardAtlas.GetAtlas( name ), name, null, null, false );
		
			//NEW表示はなし
			data.newSpriteEnable( false );
			
			cardList.Add( data);
			
			//再配置し直す
			this.grid.Reposition();
			// The grid is re-laid out after each card so the list grows visibly as cards arrive.
			this.scrollView.ResetPosition();
			
			// Waits one frame per card, spreading the instantiation cost across frames.
			yield return null;
			
		}
		
		obj = null;
		
		data = null;
		
		name = string.Empty;

	}
	
	
	/// <summary>
	/// ポップアップ終了時に呼ばれる
	/// </summary>
	protected override void closeEnd ()
	{
		
		if( this.cardList != null ) 
		{
			foreach( MenuCardData data in this.cardList )
			{
				// Destroyed immediately, so the cards are gone before the callback below runs.
				GameObject.DestroyImmediate( data.gameObject);
			}
			
			this.cardList.Clear();
			this.cardList.TrimExcess();
			// Open creates a fresh list, so nulling it here is enough to reset.
			this.cardList = null;
		}
		
		//終了時に呼ばれるコールバック
		if( this.finishCallback != null )
		{
			this.finishCallback( this.isOk );
		}
	}
	
	/// <summary>
	/// はいボタンが押された
	/// </summary>
	public void OnOkClicked()
	{
		SoundManager.PlaySE(6);
		
		this.OnClose();
		
		this.isOk = true;
	}
	
	/// <summary>
	/// いいえボタンが押された 
	/// </summary>
	public void OnCancelClicked()
	{
		SoundManager.PlaySE(7);
		
		this.OnClose();
		
		this.isOk = false;
	}
}
