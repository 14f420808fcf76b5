/*
 * Shows one ability's gauges and a scrolling list of every master level for it, marking the ones
 * already reached. MenuStatusAbility calls InitAbility with the saved Data_ability, its romanized
 * name and its label color. InitAbility sets the gauges as the ability screen does, then starts
 * CreateListItem. That coroutine builds one MenuStatusDetailItem per master row through menuList
 * and slides the items in with staggered delays. count tracks how many times InitAbility has run,
 * so the scroll bar is reset on every visit after the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;


/// <summary>
/// 詳細ページ
/// </summary>
public class MenuStatusDetail : MonoBehaviour {
	
	/// <summary>
	/// 上部オブジェクト情報
	/// </summary>
	//=========================ここから=============================

	[SerializeField][Header("--上部の図情報")]
	UILabel abilityLabel;			//アビリティの.Lv値 

	[SerializeField]
	UISprite abilityNameSprite;		//アビリティの各識別の名前

	[SerializeField]
	UISprite abilityPtSprite;		//現在Lv値取得画像

	[SerializeField]
	UISprite abilityLvSprite;		//Lvを示す画像
	//=========================ここまで=============================


	/// <summary>
	/// 下部オブジェクト情報
	/// </summary>
	//=========================ここから=============================
	[SerializeField][Header("--下部のオブジェクト情報")]
	UIScrollView  scroll;			//スクロール用UI

	[SerializeField]
	UIScrollBar   scrollBar;		//反映用

	[SerializeField]
	UITable table;					//UI要素の位置決め

	[SerializeField]
	MenuList		menuList; 		//リストの宣言、、

	[SerializeField]
	MenuStatusDetailItem itemObj;	//アイテム

	[SerializeField]
	Transform 	Top;				//listセットよう//↓//
	[SerializeField]
	Transform 	Bottom;			

	[SerializeField]
	Transform barTop;				//リストのtop
	
	[ SerializeField]
	Transform barBottom;			//リストのBottom
	
	[SerializeField]
	Transform menuListTransform;
	
	[SerializeField]
	UIPanel panel;					//スクロールパネル

	//=========================ここまで=============================

	/// <summary>
	/// 遷移情報
	/// </summary>
	//=======================ここから=============================
	[SerializeField][Header("--遷移のための情報")]
	MenuStatus mStatus;			//ステータスメニューへ


	[SerializeField]
	MenuStatusAbility mBack;	//戻るボタン
	//=======================ここまで=============================


	Color nameColor = new Color(191 / 255f, 191 / 255f, 191 / 255f, 1f);
	//色格納
	
	Data_ability ability;		//指定のアビリティ格納

	int count;				 	//作り直し回数数える用


	void Awake()
	{
		
	}

	void Start()
	{
	}

	/// <summary>
	/// The back button returns to the ability screen, and the scroll view restarts from its top on
	/// every showing.
	/// </summary>
	void OnEnable()
	{
		//ステータスメニューへ
		mStatus.BackButtonSet( this.gameObject, MenuStatus.Menu.ABILITY, null, null );
		
		//スクロール置き先最初から   
		scroll.ResetPosition();
	}
		

	void OnDisable()
	{

	}


	void Update()
	{

	}

	//初期化処理
	public void InitAbility(Data_ability _ability, string _nowAbirityName, Color _nowAbirityCollor)
	{
		ability = _ability;
		
		//アビリティのマスターデータをすべて入れる(リミットをかける)
		var mAData = Global.master<mst_ability>().list.Where( a => a.action_cd == ability.action_cd ).ToList();


		//過去レベルのポイント取得
		float n = ability.lv != 0 ? (float)ability.mst.total_abp : 0;

		//次のレベルまで取得
		var m = mAData.Where( a => a.lv == ability.lv + 1 ).SingleOrDefault();
		//次のレベルがない時
		if( m == null ) m = mAData.Where( a => a.lv == ability.lv ).SingleOrDefault();

		//過去レベルのポイント差分と現在のLvの差分からゲージの量を求める
		float d = (float)m.total_abp - n;
		// Same point ratio as the ability screen. A zero span, where both totals match, gives a
		// full gauge.
		float g = d != 0 ? ( (float)ability.total_abp - n ) / d : 1f;

		//UIに反映
		abilityPtSprite.fillAmount = g;

		//アビリティの色をセット
		abilityLabel.color = _nowAbirityCollor;
		
		//アビリティのレベルをセット
		
		abilityLabel.text = UtilText.GetText("Common_Lv", "Lv") + _ability.lv;

		//レベルに従って、割り振りゲージの埋めを変えていく
		//UISprite変更
		string n2 = _nowAbirityName.ElementAt(0).ToString();
		abilityPtSprite.spriteName = "ability_gauge_point_" + n2.ToLower();
		abilityLvSprite.spriteName = "ability_gauge_level_" + n2.ToLower();
		
		//アビリティの名前を変更していく
		abilityNameSprite.spriteName = _nowAbirityName.ToLower() + "_np";

		// 表示の大きさを調整
		var data = abilityNameSprite.GetAtlasSprite();
		if( data != null )
		{
			UIRect ui = abilityNameSprite.GetComponent<UIRect>();
			Vector3 pos = ui.transform.localPosition;
			ui.SetRect( 0, 0, data.width*2, data.height*2 );
			ui.transform.localPosition = pos;
		}

		//アビリティのレベルゲージ
		float lvCount = mAData.Count;

		// Reached level over the number of master rows. For example, level 3 of 10 rows gives 0.3.
		abilityLvSprite.fillAmount = (float)ability.lv / lvCount;
		

		// count is raised after the coroutine starts. The coroutine waits a frame, so it sees the
		// new value.
		StartCoroutine(CreateListItem(_nowAbirityName));
		count++;
	}


	//表示用処理
	IEnumerator CreateListItem(string _nowName)
	{
		yield return null;

		
		var mstList = new List<mst_ability>();

		mstList = Global.master<mst_ability>().list.Where(a=>a.action_cd == ability.action_cd ).ToList();

		// Bottom falls back to the shared pointBottom2 when it is not assigned in the inspector.
		// The callback fills the item at index cnt from the master row at that index.
		menuList.Initialize<MenuStatusDetailItem>(mStatus, Top ,Bottom != null ? Bottom : mStatus.menuRoot.global.pointBottom2 ,itemObj, mstList.Count,
				( item, cnt ) => 
				{
					//作成したmst_abilityville.リストを最初から
					mst_ability mAbility = mstList[cnt];
					
					//現在のレベルが、各レベルの値を超えたら、true.超えなかったらfalse.
					bool flag = ability.lv >= mAbility.lv ? true : false;
					// flag marks levels at or below the current level; those rows show the Master
					// text.
					item.InitItem(mAbility, flag, _nowName , nameColor);
				}, barTop != null ? barTop : null ,barBottom != null ? barBottom : null, true);

		float delay = 0.0f;
		foreach ( var item in menuList.list ) {
			// Each item starts Configuration.WIDTH to the right and moves in over 0.5 s, 0.05 s
			// after the one before it.
			iTween.MoveFrom( item.gameObject, iTween.Hash( "x", Configuration.WIDTH, "time", 0.5f, "islocal", true, "delay", delay ) );
			delay += 0.05f;
		}
		//データを送られた時に表示位置調整
		if( count != 1){
			// Every visit after the first resets the scroll bar, while the first keeps its
			// starting position.
			scrollBar.value = 0;
		}
		scroll.gameObject.transform.localPosition = new Vector3( menuList.transform.localPosition.x , 0 ,  menuList.transform.localPosition.z);
	}
	
}



/// <summary>
/// 各項目パーツのスクリプト
/// </summary>
public class MenuStatusDetailItem : MenuListItem {

	[SerializeField]
	UILabel named;

	[SerializeField]
	UILabel level;

	[SerializeField]
	UILabel effect;

	[SerializeField]
	UILabel get;

	/// <summary>
	/// Fills one row for a master level. The get label, showing the Master text, appears only when
	/// flag says the level has been reached.
	/// </summary>
	public void InitItem( mst_ability mst, bool flag, string abiName , Color color)
	{
		//名前、、、、
		named.color = color;
		named.text = abiName + " : ";
		
		//Lv
		level.text = Global.GetText("Common_Lv") + mst.lv;
		
		//アビリティテキスト
		effect.text = mst.description;

		//获得済みかを判定して色を変える
		get.gameObject.SetActive( flag );
		if ( get.gameObject.activeSelf ) {
			get.text = UtilText.GetText("Common_Master", "Master");
		}
	}
}
