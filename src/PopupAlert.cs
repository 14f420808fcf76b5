/*
 * Builds a modal alert from the Popup/PopupAlert prefab under a shared root that survives scene
 * loads, lays out one button per option, and reports the pressed button's index to a callback
 * after the close animation. Each static factory turns labels into ButtonOption values and passes
 * them to Create. Create instantiates the prefab and calls Initialize, which starts the open
 * tween. Buttons are disabled until openEnd and disabled again on the first click, so only one
 * choice is taken. A static count of live instances stacks panel depths and backs isAlert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アラートポップアップ
/// </summary>
public class PopupAlert : Popup
{
	/// <summary>
	/// Ok = 1 and Ng = 2 match the indices Initialize gives to the first and second buttons.
	/// </summary>
	public enum eButton { Ok = 1, Ng = 2 }
	public class ButtonOption
	{
		public string name;
	}

	/// <summary> ボタン領域 </summary>
	private static readonly float BTN_RANGE = 580.0f;

	[SerializeField]
	private UILabel message;
	[SerializeField]
	private Transform buttonRoot;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UISprite window;

	private UIPanel mPanel;

	/// <summary> ポップアップが閉じた時に呼ばれるコールバック </summary>
	private Action<int> mCallback;
	/// <summary> 選択したボタンのインデックス </summary>
	private int mSelectId;
	/// <summary> 生成したボタンの一覧 </summary>
	private List<PopupAlertButton> mButtonList;

	/// <summary> ポップアップの再生中であるかどうか </summary>
	public static bool isAlert
	{
		get
		{
			return 0 < sCnt;
		}
	}

	/// <summary>
	/// Rises in Awake and falls in OnDestroy, but only for instances that have a UIPanel.
	/// </summary>
	private static int sCnt = 0;
	private static GameObject sRoot;

	/// <summary> ポップアップアラートを生成 </summary>
	private static PopupAlert Create( string msg, string _title, Action<int> callback, ButtonOption btn1, params ButtonOption[] btns )
	{
		// The root is created once and reused; Unity's overloaded null check also makes it rebuild
		// after the root has been destroyed.
		if( null == sRoot )
		{
			var prefab = Resources.Load( "UI/UI Root", typeof( GameObject ) );
			sRoot = Instantiate( prefab ) as GameObject;
			sRoot.name = "UI Root(Popup)";
			UnityEngine.Object.DontDestroyOnLoad( sRoot );
		}

		var path = "Popup/PopupAlert";

		var resource = Resources.Load( path, typeof( GameObject ) );
		var obj = Instantiate( resource ) as GameObject;
		Util.Attach( sRoot, obj );

		var instance = obj.GetComponent<PopupAlert>();
		instance.Initialize( msg, _title, callback, btn1, btns );
		return instance;
	}

	/// <summary> OKボタンのポップアップを生成 </summary>
	public static PopupAlert CreateOk( string _title, string msg, Action<int> callback = null )
	{
		return CreateOk( _title, msg, callback, UtilText.GetText( "PopUp_Ok" ,"OK") );
	}

	/// <summary> OKボタンのポップアップを生成(項目の呼び方を設定できる) </summary>
	public static PopupAlert CreateOk( string _title, string msg, Action<int> callback, string okName )
	{
		PopupAlert instance = null;

		var okOption = new ButtonOption();
		okOption.name = okName;
		instance = Create( msg, _title, callback, okOption );

		return instance;
	}

	/// <summary> YesNoボタンのポップアップを生成 </summary>
	public static PopupAlert CreateOkNg( string _title, string msg, Action<int> callback )
	{
		return CreateOkNg(_title, msg, callback,UtilText.GetText( "Common_Decision","決定"),UtilText.GetText( "PopUp_Common_Cancel" ,"キャンセル"));
	}

	/// <summary> YesNoボタンのポップアップを生成 </summary>
	public static PopupAlert CreateOkNg( string _title, string msg, Action<int> callback,string yesName )
	{
		return CreateOkNg(_title, msg, callback, yesName, UtilText.GetText( "PopUp_Common_Cancel" ,"キャンセル"));
	}

	/// <summary> YesNoボタンのポップアップを生成</summary>
	public static PopupAlert CreateOkNg( string _title, string msg, Action<int> callback, string yesName, string noName)
	{
		PopupAlert instance = null;

		var yesOption = new ButtonOption();
		yesOption.name = yesName;
		var noOption = new ButtonOption();
		noOption.name = noName;
		instance = Create( msg, _title, callback, yesOption, noOption );

		return instance;
	}

	public static PopupAlert CreateMamyPop( string _title,string msg, Action<int> callback,string[] buttonName )
	{
		PopupAlert instance = null;

		var yesOption = new ButtonOption();
		// The first name becomes btn1 (index 1) and the rest fill options (indices 2 and up):
		// {"A","B","C"} gives A=1, B=2, C=3. An empty array makes the length -1, and the
		// allocation throws.
		ButtonOption[] options = new ButtonOption[buttonName.Length-1];

		for(int i=0 ; i< buttonName.Length;i++)
		{
			var Option = new ButtonOption();
			Option.name = buttonName[i];
			if (i <= 0)
			{
				yesOption = Option;
			}
			else
			{
				options[i-1] = Option;
			}
		}

		instance = Create(msg, _title, callback, yesOption, options );

		return instance;
	}

	private void Awake()
	{
		mCallback = null;
		mSelectId = -1;
		mButtonList = new List<PopupAlertButton>();
		mPanel = GetComponent<UIPanel>();
		if( null != mPanel )
		{
			// Each new alert draws above those already open; with one alert open, the next gets
			// depth 2201.
			mPanel.depth = 2200 + sCnt;
			sCnt++;
		}
	}

	private void OnDestroy()
	{
		if( null != mPanel )
		{
			sCnt--;
		}
	}

	private void Initialize( string msg, string _title, Action<int> callback, ButtonOption btn1, params ButtonOption[] btns )
	{
		message.text = msg;
		title.text = _title;
		mCallback = callback;

		// - BUTTON
		Action<string, int> setButton = ( btnlabel, idx ) =>
		{
			var prefab = Resources.Load( "Popup/PopupAlertButton", typeof( GameObject ) );
			var obj = Instantiate( prefab ) as GameObject;
			PopupAlertButton btnComp = obj.GetComponent<PopupAlertButton>();
			Util.Attach( buttonRoot, btnComp.transform );

			btnComp.Create( btnlabel, OnClick, idx );

			mButtonList.Add( btnComp );
		};

		// A null btn1 still creates a button with index 1 and an empty label.
		setButton(btn1 != null ? btn1.name : string.Empty, 1);
		for(int i = 0; i < btns.Length; i++)
		{
			setButton(btns[i].name,i + 2);
		}

		// - 位置調整
		for( int i = 0; i < mButtonList.Count; ++i )
		{
			// BTN_RANGE is split into equal slots and each button sits at the middle of its slot,
			// starting at the positive end: two buttons get x = 145 and -145, three get about
			// 193.3, 0 and -193.3.
			var range = BTN_RANGE / mButtonList.Count;
			var pos = BTN_RANGE / 2.0f - range * i - range / 2.0f;
			var t = mButtonList[i].transform;
			var p = t.localPosition;
			p.x = pos;
			t.localPosition = p;
			// Buttons stay disabled until openEnd, so no click can land while the open tween runs.
			mButtonList[i].SetEnabled( false );
		}

		OnOpen();
	}

	/// <summary>
	/// ボタンを押した時に呼ばれる
	/// </summary>
	/// <param name="id"></param>
	public void OnClick( int id )
	{
		// SE
		if( 1 == id )
		{
			// Index 1 plays the decision sound and any other index plays the cancel sound.
			SoundManager.PlaySE( ( uint )SoundEffect.Decision );
		}
		else
		{
			SoundManager.PlaySE( ( uint )SoundEffect.Cancel );
		}

		// Kept for closeEnd; if the popup closes without a click, the callback receives -1.
		mSelectId = id;
		for( int i = 0; i < mButtonList.Count; ++i )
		{
			mButtonList[i].SetEnabled( false );
		}

		OnClose();
	}

	protected override void openEnd()
	{
		for( int i = 0; i < mButtonList.Count; ++i )
		{
			mButtonList[i].SetEnabled( true );
		}
	}

	protected override void closeEnd()
	{
		if( null != mCallback )
		{
			// Runs from the base close path before the game object is destroyed.
			mCallback( mSelectId );
		}
	}
}
