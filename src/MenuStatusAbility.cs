/*
 * Shows one ability's level and point gauges and lets the player spend points on it one at a time,
 * then saves the new total to the server. MenuStatusAbilityMain calls InitAbility with a
 * Data_ability. InitAbility loads the master rows for that action_cd, picks the row for the next
 * level, and hands off to LvUpdata for the labels. Each plus press goes through
 * mStatus.CustomButtonSet and raises nowPoint locally. LvUp starts once nowPoint reaches the next
 * row's total_abp. The back, exit and detail paths all run ApiAbility before leaving, so points
 * added by a plus press are sent first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using MiniJSON;

/// <summary>
/// メニュー/ステータス/™アビリティ™切り替え後
/// </summary>
public class MenuStatusAbility : MonoBehaviour
{
	/// <summary>
	/// ----上部ラベル情報
	/// </summary>
	//====================ここから====================
	[SerializeField][Header("--上部の図情報")]
	UILabel abilityLabel;		//アビリティのレベル

	[SerializeField]
	UISprite abilityNameSprite;		  //アビリティのロゴ

	[SerializeField]
	UISprite abilityPtSprite;		  //アビリティの割り振りゲージ

	[SerializeField]
	UISprite abilityLvSprite;		  //アビリティのレベルゲージ
	//====================ここまで======================

//------------------------------------------------------

	/// <summary>
	/// ----下部ラベル情報
	/// </summary>
	//================ここから=========================
	[SerializeField][Header("--下部のテキスト情報")]
	UILabel ptLabel;				//「次のレベルまで :」

	[SerializeField]
	UILabel ptValue;				//「次のレベルまでの必要ポイント :」

	[SerializeField]
	UILabel lvLabel;				//「Lv + 1で付与されるアビリティ :」

	[SerializeField]
	UILabel nextLabel;				//「次のレベルで付与されるアビリティの説明」

	[SerializeField]
	UILabel lockLabel;				//「プラスボタンを押せない」時、「アビリティを割り振る位置へ」

	[SerializeField]
	UISprite lockSprite;			//プラスボタンを押すことができない時のビジュアル

	//================ここまで=========================

//----------------------------------------------------

	/// <summary>
	/// 遷移のための情報
	/// </summary>
	//===========ここから===================
	[SerializeField][Header("--遷移のための情報")]
	MenuStatus mStatus;		// ステータスメニューへ

	[SerializeField]
	MenuStatusAbilityMain mBack;  //戻る用

	[SerializeField]
	MenuStatusDetail mNext;		  //詳細ボタンを押した時

	[SerializeField]
	ParticleSystem particle;	  //レベルアップ演出
						
	//===========ここまで===================
	
	float nowPoint;		//ポイントの更新を見るため
	float nextPoint;		//次のレベルアップに必要なポイント

	int Lv;					//レベルを見るため
	Data_ability dAbility;	//引数として渡された変数
	mst_ability nextmAbility;	//次の変数

	/// <summary>
	/// True when the master has no row for Lv+1. In that case nextmAbility holds the current
	/// level's row and LvUpdata blanks the lower labels.
	/// </summary>
	bool Max;		//最大値用フラグ

	/// <summary>
	/// Indexed by action_cd, with entry 0 empty so that codes 1–8 line up. The first letter picks
	/// the gauge sprites and the whole lowercased text picks the name sprite.
	/// </summary>
	string[] actionName;    //アビリティのロゴ文字列継続ける用

	string nowActionName;	//アビリティのテキスト表示

	/// <summary>
	/// Label colors indexed by action_cd, in the same layout as actionName.
	/// </summary>
	Color[] actionColor ={				// アビリティ背景色固定ようとーーーーーー
		new Color(),
		new Color(1,0,0,1),
		new Color(1,1,0,1),
		new Color(36/255f,0.48f,255/255f,1),
		new Color(149/255f,96/255f,255/255f,1),
		new Color(255/255f,0.51f,0,01),
		new Color(0,255/255f,0,01),
		new Color(156/255f,255/255f,0,01),
		new Color(255/255f,39/255f,242/255f,1),};	//ーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーー

//=========================================================

	void Awake()
	{
		// The order must match the action_cd values 1–8, which index this array and actionColor.
		actionName = new string[]{
			string.Empty,
			Global.GetText("Ability_Attack_Romanization"),
			Global.GetText("Ability_Break_Romanization"),
			Global.GetText("Ability_Defense_Romanization"),
			Global.GetText("Ability_Jamming_Romanization"),
			Global.GetText("Ability_Enhance_Romanization"),
			Global.GetText("Ability_Heal_Romanization"),
			Global.GetText("Ability_Rapid_Romanization"),
			Global.GetText("Ability_Magic_Romanization")};
	}

	void Start()
	{
	}
	
	/// <summary>
	/// Registers CallBack and OnExit with MenuStatus, so leaving this screen first passes through
	/// ApiAbility.
	/// </summary>
	public void OnEnable()
	{
		//エフェクトセット
		effectObj1.SetActive( true );
		effectObj2.SetActive( true );

		//戻るためのボタンを設定
		mStatus.BackButtonSet( this.gameObject , MenuStatus.Menu.ABILITYMAIN , CallBack, OnExit);
	}

	void Update()
	{
	}

	//アビリティ、ポイントがくれば、画面に反映させる
	public void InitAbility(Data_ability _ability)
	{
		dAbility = new Data_ability();		//確認用に作ってるんで、なくても大丈夫
		dAbility = _ability;
		// Lv and nowPoint are working copies. nowPoint grows with each plus press and is the value
		// ApiAbility sends.
		Lv = (int)dAbility.lv;

		//代入用
		nowPoint = (float)dAbility.total_abp;

		//アビリティのマスターデータを*指定のアビリティのみ*に囲ってます
		var mAData = Global.master<mst_ability>().list.Where(a=>(int)a.action_cd == (int)dAbility.action_cd).ToList();		

		//アビリティが構成されてる数を*求めます*
		float lvCount =mAData.Count;
			
		//アビリティレベルバーを埋める
		abilityLvSprite.fillAmount = (float)Lv / lvCount;

		// action_cd must fall within actionColor's 0–8 range, as it must for actionName below.
		abilityLabel.color = actionColor[(int)dAbility.action_cd];

		//レベルアップに必要なアビリティを入れてます！
		nextmAbility = mAData
			.Where( a => a.lv == Lv+1 ).SingleOrDefault();

		//nextmAbilityにデータが格納不可能、つまり、Lvが最大であるかを調べます（)^^）
		if( nextmAbility != null ){
			// Points still needed. For example, a next-level total_abp of 30 with nowPoint 22
			// leaves 8.
			nextPoint = (float)nextmAbility.total_abp - nowPoint;
			lockLabel.text = Global.GetText("Ability_Allocation");
			Max = false;
		}else{
			//表示用の変数、、Lv+1はnullなので、Lvの最大が入るようにします＊
			nextmAbility = mAData
				.Where( a => a.lv == Lv ).SingleOrDefault();

			lockLabel.text = Global.GetText("Ability_CanNot_PowerUp");
			Max = true;
		}

		//最大値だった場合はロックで止めて、違う場合はロック画像を外す
		lockSprite.gameObject.SetActive( Max );

		//取得したポイントが0の場合は、「プラスボタンを押すことができない」を表示させる
		if( mStatus.nowPt <= 0 )
		{
			// When MenuStatus has no points left, this overrides the label text and shows the
			// lock, whether or not Max is set.
			lockLabel.text = Global.GetText("Ability_Pt_Nothing");
			lockSprite.gameObject.SetActive( true );
		}

		Debug.Log( actionName != null );

		//割り振りアビリティゲージ情報
		string aName = actionName[ (int)dAbility.action_cd ];
		string c;

		//レベルに従って、割り振りゲージの埋めを変えていく
		//UISprite変更
		c = aName.ElementAt(0).ToString();
		// The gauge sprite names take the lowercased first letter of the romanized name, so a name
		// starting with A gives ability_gauge_point_a.
		abilityPtSprite.spriteName = "ability_gauge_point_" + c.ToLower();
		abilityLvSprite.spriteName = "ability_gauge_level_" + c.ToLower();
		
		//アビリティの名前を変更していく
		abilityNameSprite.spriteName = aName.ToLower() + "_np";

		// 表示の大きさを調整
		var data = abilityNameSprite.GetAtlasSprite();
		// Sizes the name sprite to twice its atlas size. The local position is saved and restored
		// around SetRect.
		if( data != null )
		{
			UIRect ui = abilityNameSprite.GetComponent<UIRect>();
			Vector3 pos = ui.transform.localPosition;
			ui.SetRect( 0, 0, data.width*2, data.height*2 );
			ui.transform.localPosition = pos;
		}

		// Requires dAbility, Lv, nowPoint, nextmAbility and Max to be set above.
		LvUpdata();
		
	}

	/// <summary>
	/// Refreshes the point gauge and the text from Lv, nowPoint and nextmAbility. It is called
	/// after InitAbility and again from LvUp.
	/// </summary>
	public void LvUpdata()
	{
		//アビリティの割り振りゲージをセット
		abilityPtSprite.fillAmount = calcFillAmountPoint();

		//次のレベルに到着したときと、調整用の変数に入れる
		nowActionName = UtilText.GetText("Common_Lv", "Lv") + Lv.ToString();
		abilityLabel.text = nowActionName;

		//このままだと足りないのでここで計算しなおし
		nextPoint = (float)nextmAbility.total_abp - nowPoint;

		if( Max)
		{
			ptLabel.text = Global.GetText("Ability_Lv_Max");
			ptValue.text = string.Empty;
			lvLabel.text = string.Empty;
			nextLabel.text = string.Empty;
		}else{
			//アビリティのレベルが最大になるまで*続けます*
			ptLabel.text = UtilText.GetText("Common_Next_Level") + " : ";
			ptValue.text = nextPoint + Global.GetText("Common_Point");
			lvLabel.text = Global.GetText("Common_Lv") +(Lv+1).ToString() + Global.GetText("Ability_Get_Next_Ability"); 
			nextLabel.text = nextmAbility.description;

		}
	}

	//1つのポイント増減に於ける、ゲージの*量(･o･;)* 比率を求めるだけ
	float calcFillAmountPoint()
	{
		//過去レベルのポイント取得
		float n = dAbility.lv != 0 ? (float)dAbility.mst.total_abp : 0;

		//過去レベルのポイント差分と現在のLvの差分から*ゲージの量(･o･;)*を求める
		float d = (float)nextmAbility.total_abp - n;
		// Fraction of the current level's span already filled. With the current row at 20, the
		// next at 30 and nowPoint at 25: (25-20)/(30-20) = 0.5. n is 0 at level 0. Equal totals
		// give a full gauge instead of dividing by zero.
		float g = d != 0 ? ( nowPoint - n ) / d : 1f;

		//*UIに反映)^o^(
		return g;
	}

	//Lvを元に．．．
	float calcFillAmountLv()
	{
		//アビリティに属するものを取得する
		var mAData = Global.master<mst_ability>().list.Where( a=> a.action_cd == dAbility.action_cd ).ToList();

		//アビリティのレベルが*量(･o･;)*を計算する
		float c = (float)(Lv+1) / mAData.Count;
		
		//*c*返すで＼(^^)／
		return c;
	}

	//＋ボタンを押した時の処理
	bool addFlag = false;
	public void OnClickStrength()
	{
		// Marks that ApiAbility has a total to send. It is set even if CustomButtonSet refuses the
		// press.
		addFlag = true;

		//CustomButtonSetはMenuStatusに仕掛けられてる
		//ボタンのタッピング制御などをもう済ませています
		//(ClickType番号)以上押せないようにしています
		if( mStatus.CustomButtonSet( 1 ))
		{
			//nowPointにポイントを加算
			nowPoint++;

			//割り振りゲージを更新する
			StartCoroutine(fillAmountCoroutine(abilityPtSprite, calcFillAmountPoint(),0.25f));

			//nextPointの値を更新する
			nextPoint = (float)nextmAbility.total_abp - nowPoint;
			// The gauge animates toward the new ratio while the text updates immediately.
			ptLabel.text = UtilText.GetText("Common_Next_Level") + " : ";
			ptValue.text = nextPoint + Global.GetText("Common_Point");

			SoundManager.PlaySE( (int)SEType.PUSH_PLUS );

			//↑↑をやってから、データーを見てレベルが上がるかを判断してビジュアルをセットしていく

			//レベルアップ！
			if( nowPoint >= (float)nextmAbility.total_abp )
			{
				// Reaching the next row's total starts LvUp and locks the menu root until LvUp
				// unlocks it.
				ptLabel.text = "[ffff00]" + Global.GetText("PopUp_LvUp");
				ptValue.text = string.Empty;
				StartCoroutine("LvUp");
				mStatus.menuRoot.Lock();
			}
			
		}else{
			//ポイント表示更新
			lockLabel.text = Global.GetText("Ability_Pt_Nothing");
			// CustomButtonSet refused the press, so the no-points message appears both on the lock
			// label and in a popup.
			lockSprite.gameObject.SetActive(true);
			PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), lockLabel.text, null);
		}
	}

	//アビリティのレベルが上がった時の処理
	IEnumerator LvUp()
	{
		// Sends the new total right away and drains the point gauge while the level gauge rises.
		// It waits for both the particle and the request before rebuilding the screen.
		mStatus.menuRoot.Lock();
		particle.Play();

		// Cleared by the ApiAbility callback; the loop below waits on it.
		bool apiFlag = true;
		ApiAbility( () => {
			apiFlag = false;
		});

		yield return new WaitForSeconds( 0.5f );
		
		SoundManager.PlaySE( (int)SEType.SET_ABI );
		
		var speed = 0.5f;

		abilityPtSprite.invert = false;
		StartCoroutine(fillAmountCoroutine(abilityPtSprite, 0f, speed));
		// Lv still holds the old level here, so calcFillAmountLv's Lv+1 gives the new level's
		// share. The level gauge runs half a second longer than the point gauge.
		StartCoroutine(fillAmountCoroutine(abilityLvSprite, calcFillAmountLv(), speed + 0.5f));

		yield return new WaitForSeconds( speed );
		abilityPtSprite.invert = true;
		while (particle.isPlaying || apiFlag ){
			yield return null;
		}

		mStatus.menuRoot.Unlock();
		// By now ApiAbility has replaced dAbility with the server's record, so InitAbility reads
		// the new level, total and next row.
		InitAbility(dAbility);	//レベル最新化テスト
		LvUpdata();

		PopupAlert.CreateOk(Global.GetText("PopUp_LvUp"),Global.GetText("Ability_Lv_Up"), null );
		mStatus.menuRoot.Unlock();

		yield break;
	}

	/// <summary>
	/// Sends nowPoint as this ability's total, then runs call. When addFlag is false, call runs at
	/// once and no request is made.
	/// </summary>
	private void ApiAbility(Action call = null)
	{
		if( addFlag == false )
		{
			if(call != null)
			{
				call();
			}
			
			return;
		}

		Dictionary<string, object> abiDic = new Dictionary<string, object>();
		
		abiDic.Add( "action_cd" ,dAbility.action_cd);
		// total_abp is the absolute total, not the number of points added during this visit.
		abiDic.Add( "total_abp"	,nowPoint );

		List<object> abiList = new List<object>();
		
		abiList.Add(abiDic);

		Hashtable param = new Hashtable();
		param[ "usr_user_id" ]     = Global.user.id;
		// The one-entry list is serialized to a JSON string and sent as a single parameter.
		param[ "ability_set_list"] = Json.Serialize( abiList );
		Api.Request( "ability/set", param,
			(result) => {
				DataBase database = new DataBase( result );
				Data_user uData = new Data_user(database.getValue<object>("user_data"));
				var dAbilityList = database.CreateList<Data_ability>("ability_list");

				//戻り用データの格納用
				mStatus.menuRoot.global.mypage.UpdateData( database ,Api_mypage.eUpdateType.Ability_list);
				mStatus.menuRoot.global.mypage.UpdateData( database ,Api_mypage.eUpdateType.User_data);

				// MenuStatus receives the fresh lists, which MenuStatusAbilityMain reads on its
				// next OnEnable.
				mStatus.dAbilityList = dAbilityList;
				mStatus.uData = uData;

				// Single requires exactly one returned ability with this action_cd.
				dAbility = dAbilityList.Single(a => a.action_cd == dAbility.action_cd);

				if( call != null ) 
				{
					call();
				}

				// Cleared inside the response callback, after call has run.
				addFlag = false;
			});
	}

	/// <summary>
	/// Saves points added by a plus press before switching screens, so MenuStatusDetail receives
	/// the server's dAbility.
	/// </summary>
	public void OnClickDetail()
	{
		SoundManager.PlaySE( (int)SEType.PAGE_NEXT );

		//エフェクトオフ
		effectObj1.SetActive( false );
		effectObj2.SetActive( false );

		//可読性UP
		ApiAbility( ()=>	{
		// 画面切り替え
			mStatus.ChangeMenu( 
				this.gameObject, 
				MenuStatus.Menu.DETAIL,
				null
				);

			//詳細画面の初期化処理を走らせる
			mNext.InitAbility(dAbility, actionName[(int)dAbility.action_cd] , abilityLabel.color); 
		});
	}

	//戻るためのcallback
	public void CallBack( System.Action act )
	{
		// act runs only after ApiAbility finishes, so going back waits for the save.
		ApiAbility ( () => {
			//戻るの処理（ステータス画面）
			act();
		});
	}

	//ホームへ戻るためのsCallback
	public void OnExit( System.Action act )
	{
		ApiAbility ( () =>{
			act();
		});
	}

	//ゲージを伸ばすやつ
	IEnumerator fillAmountCoroutine( UISprite sprite, float end , float speed)
	{
		// Lerps fillAmount from its current value to end over speed seconds. For example, with
		// speed 0.5, going from 0.2 to 1 reaches 0.6 at 0.25 s. The final assignment snaps to end
		// despite frame overshoot.
		float mAllTime = speed;
		float mTime    = speed;
		float start = sprite.fillAmount;

		while(mTime > 0)
		{
			mTime -= Time.deltaTime;
			sprite.fillAmount = Mathf.Lerp( start, end, (mAllTime - mTime) / mAllTime);

			yield return null;
		}
		sprite.fillAmount = end;
	}

	/// <summary>
	/// Star effects, turned on in OnEnable and off when opening the detail screen.
	/// </summary>
	[SerializeField][Header("--星エフェクト")]
	GameObject effectObj1;
	[SerializeField]
	GameObject effectObj2;
}
