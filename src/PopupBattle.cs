/*
 * In-battle pause popup with three panels: the menu (wave progress, quest name, gains), sound
 * settings, and give-up confirmation. The panels share one title and two bottom buttons, and each
 * Init method reassigns those buttons' actions through mCallRight and mCallLeft. For single-player
 * quests, Initialize stops the battle clock and stores a restore action in mCallBack. CallBack
 * runs that action at most once, from closeEnd, OnDestroy or the give-up path. ChangeActive hides
 * the current panel, shows the next one and runs its initializer.
 */
using Photon;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupBattle:Popup
{
	public enum eQuestType
	{
		single = 0,
		Multi	,
	}

	[Header( "---バックの黒背景" )]
	[SerializeField]UISprite mBackSingle;
	[SerializeField]UISprite mBackMulti;

	[Header( "共通部分" )]
	[SerializeField]UILabel mTitle;
	[SerializeField]UILabel mRightButtonLabel;
	[SerializeField]UILabel mLeftButtonLabel;
	[SerializeField]UIButton rightButton;
	[SerializeField]UIButton leftButton;

	[Header( "基本メニュー系" )]
	[SerializeField]GameObject mMenuRoot;
	[Header( "---wave表示ゲージ" )]
	[SerializeField]UtilGauge mGauge;
	[SerializeField]UILabel mWave;
	[Header( "---クエスト名表示" )]
	[SerializeField]UILabel mQuestName;
	[SerializeField]UILabel mStopLabel;
	[Header( "---ジルマナトレジャー" )]
	[SerializeField]UILabel mtraZillLabel;
	[SerializeField]UILabel mtraManaLabel;
	[SerializeField]UILabel mtraTreasureLabel;

	[Header( "サウンド設定系" )]
	[SerializeField]GameObject mSoundRoot;
	[Header( "---音量設定" )]
	[SerializeField]UtilGauge mMusic;
	[SerializeField]UtilGauge mSe;
	[SerializeField]UtilGauge mVoice;
	[Header( "---音量ラベル" )]
	[SerializeField]UILabel mMusicLabel;
	[SerializeField]UILabel mSeLabel;
	[SerializeField]UILabel mVoiceLabel;

	[Header( "ギブアップ系" )]
	[SerializeField]GameObject mGiveupRoot;
	[Header( "---ジルマナトレジャー" )]
	[SerializeField]UILabel mgivZillLabel;
	[SerializeField]UILabel mgivManaLabel;
	[SerializeField]UILabel mgivTreasureLabel;


	[Header( "---シングルとマルチで分けるもの" )]
	[SerializeField]GameObject multiText;
	[SerializeField]Transform itemRoot;


	private float prevBGMVolume;
	private float prevSEVolume;
	private float prevVoiceVolume;

	private eQuestType mType = eQuestType.single;

	//-----
	private Action mCallBack;
	private Action mCallRight;
	private Action mCallLeft;

	/// <summary>
	/// Set in openEnd; closing waits for it, and the Set coroutine stops refreshing once it is
	/// true.
	/// </summary>
	private bool mPopend = false;
	private GameObject nowActive;

	//--------------
	private bool isSingle=false;
	/// <summary>
	/// Set once closing starts, after which both bottom buttons and the close button do nothing.
	/// </summary>
	private bool isTouch=false;

	private string whitBTeName = "btn_normal_inactive01";
	private string redBTName = "btn_normal_inactive03";

	/// <summary>
	/// A root separate from PopupAlert's, although both are named UI Root(Popup).
	/// </summary>
	static GameObject sRoot = null;

	/// <summary>
	/// Destroys the root and with it every battle popup under it; OnDestroy then restores battle
	/// time.
	/// </summary>
	public static void Delete()
	{
		if(sRoot !=null)
		{
			Destroy(sRoot);
		}
	}

	void OnDestroy()
	{
		// Restores battle time even when the popup is destroyed without closing, as through
		// Delete.
		CallBack();
	}

	public static PopupBattle Create( eQuestType _type )
	{
		if(null == sRoot)
		{
			var prefab = Resources.Load("UI/UI Root",typeof(GameObject)); 
			sRoot = Instantiate(prefab) as GameObject;
			sRoot.name = "UI Root(Popup)";
			UnityEngine.Object.DontDestroyOnLoad(sRoot);
		}
		var path = "Popup/PopupBattle";

		var resource = Resources.Load(path,typeof(GameObject)); 
		var obj = Instantiate(resource) as GameObject;

		Util.Attach(sRoot,obj);
		var instance = obj.GetComponent<PopupBattle>();
		instance.Initialize( _type );

		//効果音再生
		SoundManager.PlaySE(( uint )SoundEffect.Decision);

		return instance;
	}

	public void Open()
	{
		OnOpen();
	}




	protected override void openEnd()
	{
		base.openEnd();
		mPopend = true;
	}

	void Update()
	{
		if( mSoundRoot.activeSelf )
		{
			// Each slider value is written to the user's settings only when it changes, but the
			// labels refresh and SetVolume runs every frame while the sound panel is visible. Only
			// SoundSetOK saves the values.
			if( prevBGMVolume != mMusic.nowNum )
			{
				prevBGMVolume = mMusic.nowNum;	
				Global.user.bgmVolume = ( uint )prevBGMVolume;
			}
			mMusicLabel.text = ( ( int )mMusic.nowNum ).ToString();
			
			if( prevSEVolume != mSe.nowNum )
			{
				prevSEVolume = mSe.nowNum;
				Global.user.seVolume = ( uint )prevSEVolume;
				
			}
			mSeLabel.text = ( ( int )mSe.nowNum ).ToString();
			
			if( prevVoiceVolume != mVoice.nowNum )
			{
				prevVoiceVolume = mVoice.nowNum;
				Global.user.voiceVolume = ( uint )prevVoiceVolume;
			}
			mVoiceLabel.text = ( ( int )mVoice.nowNum ).ToString();
			SoundManager.SetVolume();

		}
	}
	void Initialize( eQuestType _type )
	{
		mMenuRoot.SetActive( true );
		mSoundRoot.SetActive( false );

		isSingle=_type == PopupBattle.eQuestType.single;

		// バック
		mBackSingle.color = new Color( 0.0f, 0.0f, 0.0f, isSingle ? mBackSingle.color.a : 0.01f );
		// For multi quests, mBackSingle drops to alpha 0.01 above and mBackMulti is shown instead.
		mBackMulti.enabled = !isSingle;

		//ストップラベル表示
		mStopLabel.gameObject.SetActive(isSingle);

		if (isSingle)
		{
			BattleTimeManager btime = SingletonMonoBehaviour<BattleTimeManager>.Instance;

			// The current rates are captured before zeroing so the closure can put them back;
			// until CallBack runs, the single-player battle stays frozen.
			float mrate = btime.GetMasterTimeRate();
			float srate = btime.GetTimeScale();

			btime.SetMasterTimeRate(0);
			btime.SetTimeScale(0);

			// Only single-player quests get a restore action, so a multi-player battle keeps
			// running behind the popup.
			mCallBack = () => {
				
				btime.SetMasterTimeRate(mrate);
				btime.SetTimeScale(srate);
			};
		}

		Open();

		InitMenu();
		nowActive = mMenuRoot;

		// Reapplies InitMenu every frame until the open animation ends.
		this.StartCoroutine(Set());
	}

	IEnumerator Set()
	{
		while( !mPopend )
		{
			InitMenu();
			yield return null;
		}
	}

	void InitMenu()
	{
		mTitle.text = UtilText.GetText("Popup_Battle_QuestInformation","クエスト情報");
		float num = 0;
		// One enemy team shows 1/1 with a gauge of 1. Otherwise the gauge has count-1 steps and
		// the label is stageNum+1: with 3 teams and stageNum 1, the gauge is 2 with value 1 and
		// the label reads 2/3.
		if (SingletonMonoBehaviour<BattleManager>.Instance.questData.enemy_team.Count == 1 )
		{
			mGauge.Initialize( SingletonMonoBehaviour<BattleManager>.Instance.questData.enemy_team.Count, 0 );
			num = 1;
			mWave.text = num.ToString() + UtilText.GetText("Common_Slash","/") + SingletonMonoBehaviour<BattleManager>.Instance.questData.enemy_team.Count.ToString();
		}
		else
		{
			mGauge.Initialize( SingletonMonoBehaviour<BattleManager>.Instance.questData.enemy_team.Count -1 , 0 );
			num = SingletonMonoBehaviour<BattleManager>.Instance.stageNum;
			mWave.text = (num + 1).ToString() + UtilText.GetText("Common_Slash","/") + SingletonMonoBehaviour<BattleManager>.Instance.questData.enemy_team.Count.ToString();
		}
		mGauge.SetValue( num + 0.0001f );

		mQuestName.text = UtilText.GetText("Popup_Battle_QuestName","クエスト名：") + Global.quest_name;

		// On the menu panel, the right button leads to give-up and the left button to sound
		// settings.
		mCallRight = () => 
		{
			ChangeActive( mGiveupRoot,InitGiveUp );
		};
		mCallLeft = () =>
		{
			ChangeActive( mSoundRoot, InitSound );
		};
		ButtonSet(UtilText.GetText("Popup_Battle_Giveup","ギブアップ"),UtilText.GetText("SubMenu_Config","設定"), whitBTeName, whitBTeName );



		mtraZillLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_zill.ToString();
		mtraManaLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_mana.ToString();
		mtraTreasureLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_treasure_data.Count.ToString();
	}

	void InitSound()
	{
		mTitle.text = UtilText.GetText("Congig_Volume_Title" ,"サウンド選択");

		mMusic.Initialize( 10, 0 );
		mSe.Initialize( 10, 0 );
		mVoice.Initialize( 10, 0 );
		mMusic.SetValue( ( float )Global.user.bgmVolume );
		mSe.SetValue( ( float )Global.user.seVolume );
		mVoice.SetValue( ( float )Global.user.voiceVolume );

		// Seeded from the loaded values so Update doesn't treat the first frame as a change.
		prevBGMVolume = mMusic.nowNum;
		prevSEVolume = mSe.nowNum;
		prevVoiceVolume = mVoice.nowNum;

		mMusicLabel.text = ( ( int )mMusic.nowNum ).ToString();
		mSeLabel.text = ( ( int )mSe.nowNum ).ToString();
		mVoiceLabel.text = ( ( int )mVoice.nowNum ).ToString();

		mCallRight = SoundSetOK;
		mCallLeft = () =>
		{
			ChangeActive( mMenuRoot, InitMenu );
		};
		ButtonSet(UtilText.GetText("Common_Decision","決定"),UtilText.GetText("PopUp_Common_Cancel" ,"キャンセル"), whitBTeName, whitBTeName  );
	}

	void InitGiveUp()
	{
		mTitle.text = UtilText.GetText("Popup_Battle_Giveup","ギブアップ"); 

		mgivZillLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_zill.ToString();
		mgivManaLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_mana.ToString();
		mgivTreasureLabel.text = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.get_treasure_data.Count.ToString();

		mCallRight = GiveUp;
		mCallLeft = () =>
		{
			ChangeActive( mMenuRoot, InitMenu );
		};

		// Single-player quests hide the multi-player text and move the item block to the origin.
		if( isSingle )
		{
			multiText.SetActive( false );
			itemRoot.localPosition = Vector3.zero;
		}
		// The Yes button on the right gets the red sprite and white text; No gets the white sprite
		// and black text.
		ButtonSet(UtilText.GetText("PopUp_Yes","はい"),UtilText.GetText("PopUp_No","いいえ"), redBTName	, whitBTeName, false, true );
	}

	private void ButtonSet(string right,string left, string rightSp, string leftSp, bool isRightBlack = true, bool isLeftBlack = true)
	{
		// NGUI colour tags prefixed to the label text: black or white.
		string rb = isRightBlack ? "[000000]" : "[FFFFFF]";
		string lb = isLeftBlack ? "[000000]" : "[FFFFFF]";
		mRightButtonLabel.text = rb + right;
		mLeftButtonLabel.text = lb + left;
		rightButton.normalSprite = rightSp;
		leftButton.normalSprite = leftSp;
	}
	public void OnClickRightButton()
	{
		// The side buttons are blocked only by isTouch, not by mPopend.
		if(isTouch){return;}

		mCallRight();
	}

	public void OnClickLeftButton()
	{
		if(isTouch){return;}
		mCallLeft();
	}

	public void OnClickClose()
	{
		// Closing is allowed only after the open animation has finished, and only once.
		if(isTouch || !mPopend){return;}
		isTouch =true;

		SoundManager.PlaySE(( uint )SoundEffect.Cancel);

		OnClose();
	}

	/// <summary> ギブアップ </summary>
	void GiveUp()
	{
		if( Global.user.isExists )
		{
			Hashtable hash = new Hashtable();
			hash[ "usr_user_id" ] = Global.user.id;
			hash[ "mst_quest_step_id" ] = Global.quest_start.mst_quest_step_id;
			hash[ "finish_cd" ] = ( int )QuestFinishCode.Giveup;
			hash[ "quest_result" ] = SingletonMonoBehaviour<BattleManager>.Instance.quest_result.ToJson();

			// The destination is chosen before the request: the entrance menu if Photon is
			// connected, otherwise the stage menu.
			var menu = BattleManager.photon.isConnected ? "MenuEntrance" : "MenuStage";

			// On response the steps run in this order: stop players, stop BGM, stop recording,
			// delete save data, send the retire event, restore time, then disconnect and, once
			// disconnected, load the menu and destroy the popup root.
			Api.Request( "quest/giveUp", hash, ( result ) =>
			{
				SingletonMonoBehaviour<BattlePlayerManager>.Instance.End();

				SoundManager.StopBGM();

				//画面の録画を停止
				SingletonMonoBehaviour<BattleManager>.Instance.StopRecoding();

				//セーブデータが残っていれば削除
				BattleManager.DeleteSaveData();

				FoxManager.SendEvent( FoxManager.eFoxEvent.GameRetire );

				CallBack();

				BattleManager.photon.Disconnect( () =>
				{
					SoundManager.PlayBGM( ( uint )BGMID.Multi );
					App.LoadLevel( menu );

					Destroy( sRoot );
				} );
			} );
		}
		else
		{
			// Without user data, no request is sent; time is restored and the game loads
			// MenuMypage directly.
			CallBack();
			SoundManager.StopBGM();

			//セーブが無い場合はエントランスに飛ぶと死ぬ
			App.LoadLevel( "MenuMypage" );
		}
	}

	/// <summary> サウンド設定は決定 </summary>
	void SoundSetOK()
	{
		Global.user.bgmVolume = ( uint )mMusic.nowNum;
		Global.user.seVolume = ( uint )mSe.nowNum;
		Global.user.voiceVolume = ( uint )mVoice.nowNum;
		SoundManager.SetVolume();
		Global.user.Save();

		ChangeActive( mMenuRoot, InitMenu );
	}

	void ChangeActive( GameObject next, Action init )
	{
		// nowActive must already be set, which Initialize does by setting it to mMenuRoot.
		nowActive.SetActive( false );
		next.SetActive( true );
		nowActive = next;
		init();
	}

	protected override void closeEnd()
	{
		base.closeEnd();
		CallBack();
	}

	void CallBack()
	{
		if( mCallBack != null )
		{
			mCallBack();
			// Cleared so that later calls from closeEnd or OnDestroy do nothing.
			mCallBack = null;
		}
	}
}
