/*
 * Shows the level and point gauges for every ability on the selection screen and opens
 * MenuStatusAbility for the one tapped. Each OnEnable reads mStatus.dAbilityList, which
 * MenuStatusAbility refreshes after saving, and redraws every row. On the first showing, point
 * gauges animate from zero through fillAmountCoroutine. Once an ability has been opened,
 * fillAnimationFlag makes later redraws set them directly. Label arrays, sprite arrays and master
 * rows are matched through action_cd values 1–8.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アビリティ左上選択画面
/// </summary>
public class MenuStatusAbilityMain : MonoBehaviour
{
	/// <summary>
	/// 上部ラベル情報
	/// </summary>
	//===============ここから===========
	[SerializeField][Header("--上部のラベル情報")]
	UILabel[]		abilityLabel;

	[SerializeField][Header("--上部の図情報")]
	UISprite[]		abilityPtSprite;
		
	[SerializeField]
	UISprite[]		abilityLvSprite;
	//===============ここまで============
	

	/// <summary>
	/// 遷移のための情報
	/// </summary>
	//========================ここから=============
	[SerializeField][Header("--遷移のための情報")]
	MenuStatus mStatus;				//ステータスメニューへ
	
	[SerializeField]
	MenuStatusAbility mNext;		//アビリティボタンを押した時	
	//========================ここまで=============
	
	/// <summary>
	/// 星を落とすやつ
	/// </summary>
	//======ここから====================
	[SerializeField][Header("--星エフェクト")]
	GameObject effectObj1;

	[SerializeField]
	GameObject effectObj2;
	//======ここまで====================


	//=================================
	//あびりてぃリスト
	List<Data_ability> dAbilityList;
	//=================================
	
	void Awake()
	{
	}

	/// <summary>
	/// Set once an ability is opened and never cleared, so only showings before that animate.
	/// </summary>
	bool fillAnimationFlag = false;

	public void OnEnable()
	{
		//エフェクトセット
		effectObj1.SetActive( true );
		effectObj2.SetActive( true );

		//戻りボタンセット
		mStatus.BackButtonSet( null, MenuStatus.Menu.ABILITYMAIN, null, null );

		//アビリティデータがない時は処理終わる。
		if(mStatus.dAbilityList == null )
		{
			// Without data, the labels and gauges keep whatever they last showed.
			return;
		}

		dAbilityList = mStatus.dAbilityList;
	
		InitAbilityMain();
	}

	void Start()
	{
		MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.Ability);
	}

	void Update()
	{

	}

	public void InitAbilityMain( )
	{
		dAbilityList = new List<Data_ability>();
		dAbilityList = mStatus.dAbilityList;

		Func<eButtonClickState,string> GetLevelText = ( action ) => {
			Data_ability data = dAbilityList.SingleOrDefault( a=> a.action_cd == (byte)action );
			if( data == null )
			{
				// Empty text for abilities the player has no record for.
				return string.Empty;
			}else{
				return Global.GetText("Common_Lv") + data.lv.ToString();
			}
		};

		Func<eButtonClickState,float> calcFillAmount = ( action ) => 
		{	
			var d = dAbilityList.SingleOrDefault(a=>a.action_cd == (byte)action);
			if( d == null)
			{
				return 0f;
			}
			//過去レベルのポイント取得
			float n = d.lv != 0 ? (float)d.mst.total_abp : 0;
			//アビリティに属するものを取得する
			var mAData = Global.master<mst_ability>().list.Where( a=> a.action_cd == (int)action ).ToList();
			    //UIに反映
			var m = mAData.Where(a => (uint)a.lv == d.lv + 1).SingleOrDefault();
			if( m == null ) m = mAData.Where (a => a.lv == d.lv).SingleOrDefault();
			// Same ratio as the ability screen: points past the current level's total, divided by
			// that level's span. At max level the current row stands in, and equal totals give 1.
			if( (float)m.total_abp == n ) return 1f;
			float c = ( (float)d.total_abp - n ) / ( (float)m.total_abp - n );
			
			return c;
		};

		//Lv値で計算
		Func<eButtonClickState,float> calcLvFillAmount = ( action ) => 
		{
			Data_ability data = dAbilityList.SingleOrDefault(a=>a.action_cd == (byte)action);
			if( data == null )
			{
				return 0f;
			}

			//アビリティに属するものを取得する
			var mAData = Global.master<mst_ability>().list.Where( a=> a.action_cd == (byte)action ).ToList();
		    //UIに反映
			return (float)data.lv / mAData.Count;
		};
		
		// i runs from 0 to 7 for codes 1 to 8. The arrays are indexed by code minus one, so each
		// needs eight entries.
		for( int i = 0 ; i < (int)eButtonClickState.max-1 ; i ++ ){
			var actionState = (eButtonClickState)( i+1 );
			//アビリティのテキスト表示
			abilityLabel[i].text = GetLevelText(actionState);
		
			//アビリティのレベルゲージ
			abilityLvSprite[i].fillAmount = calcLvFillAmount(actionState);
						
			//アビリティの割り振りゲージ
			if(!fillAnimationFlag)
			{
				StartCoroutine(fillAmountCoroutine( (byte)actionState ));
			}else{
				abilityPtSprite[i].fillAmount = calcFillAmount(actionState);
			}
		}
	}

	/// <summary>
	/// Empties the sprite, waits 0.2 s, then fills it to the point ratio over 0.5 s.
	/// </summary>
	IEnumerator fillAmountCoroutine( byte action )
	{
		if(fillAnimationFlag) yield break;

		UISprite sprite = abilityPtSprite[action-1];
		sprite.fillAmount = 0;
		yield return new WaitForSeconds( 0.2f );

		//アビリティデータの検索

		var ability = dAbilityList.SingleOrDefault( a => a.action_cd == action );

		if( ability == null )
		{
			yield break;
		}

		//ポイント格納
		float nowPoint = (float)ability.total_abp;
		//次に必要なポイント格納
		var actMst = Global.master<mst_ability>().list.Where( a=> a.action_cd == action ).ToList();
		mst_ability nextMst = actMst.SingleOrDefault( a=> a.lv == (ability.lv+1));
		if( nextMst == null ){
			// Unlike the lookup above, Single requires a master row for the current level.
			nextMst = actMst.Single( a=> a.lv == ability.lv );
		}

		float allTime =  0.5f ;
		float mTime    = allTime;
		int start      = 0;
		float end      = calcFillAmount( ability, nowPoint, nextMst );

		while( mTime > 0 )
		{
			mTime -= Time.deltaTime;
			sprite.fillAmount = Mathf.Lerp( (float)start, end, (allTime - mTime) / allTime);
			yield return null;
		}

		sprite.fillAmount = end;
	}

	/// <summary>
	/// For example, a current level total of 10, a next total of 30 and nowPoint 16 give
	/// (16-10)/(30-10) = 0.3. Reaching exactly the next total returns 1.
	/// </summary>
	float calcFillAmount( Data_ability ability, float nowPoint, mst_ability nextMst )
	{
		//過去レベルのポイント取得
		float n = ability.lv != 0 ? (float)ability.mst.total_abp : 0f;

		if( nowPoint == (float)nextMst.total_abp)
		{
			return 1f;
		}

		//過去レベルのポイント差分と現在のLvの差分からゲージの量を求める
		float g = ( nowPoint - n ) / ( (float)nextMst.total_abp - n );
		
		//UIに反映
		return g;
	}



	//アビリティボタンを押した時の初期化
	public void OnClickAbility()
	{
		// The pressed button's name must carry the action_cd after the first underscore; a name
		// like Ability_3 gives code 3, and byte.Parse throws otherwise.
		SoundManager.PlaySE((int)SEType.PAGE_NEXT);

		//阿比リティ０１から適当に取得
		byte buttonId = byte.Parse(UIButton.current.name.Split('_')[1]);

		//アビリティのデータ検索
		Data_ability ability = dAbilityList.SingleOrDefault(a=>a.action_cd == buttonId );

		//注意用コード
		if( ability == null )
		{
			// Shown when the player has no record for that ability; the screen does not change.
			PopupAlert.CreateOk( "テスト注意", "もう少々お待ちください" , null );
			return;
		}

		//アビリティデータを渡し、割り振るために初期化処理を走らせる
		mNext.InitAbility(ability);


		// Later OnEnable redraws set the point gauges directly instead of animating them.
		fillAnimationFlag = true;

		// 画面切り替え
		mStatus.ChangeMenu( 
			this.gameObject, 
			MenuStatus.Menu.ABILITY,
			null
			);

		//エフェクトオフ
		effectObj1.SetActive( false );
		effectObj2.SetActive( false );
	}

	/// <summary>
	/// Values match action_cd and the order of actionName in MenuStatusAbility. max bounds the loop
	/// in InitAbilityMain.
	/// </summary>
	enum eButtonClickState
	{
		Attack		=1,
		Break 		=2,
		Defence 	=3,
		Jamming		=4,
		Enhance		=5,
		Heal		=6,
		Rapid		=7,
		Magic		=8,
		max 		=9,
	}
}
