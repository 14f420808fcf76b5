/*
 * Plays the battle automatically: a looping coroutine keeps the highest-damage usable card against
 * the current target equipped, then presses attack or skill with it, starting violation time
 * whenever the player reports it can. Init polls the player manager until the player and its card
 * list exist and then sets action. Timeline waits on that flag, so AutoPlayOn may be called before
 * Init finishes. Coroutines are started by name and recorded, so AutoPlayOff can stop them by
 * name. ChangeEquipCard moves autoMode between Normal and AllLock depending on whether any card is
 * usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleAutoPlayController : SingletonMonoBehaviour<BattleAutoPlayController>
{
	// 自動操作時の制御クラス

	BattlePlayer player;
	bool action;

	/// <summary>
	/// Names passed to StartCoroutine(string), kept so AutoPlayOff can stop each with
	/// StopCoroutine(string); a name is appended on every start, so entries repeat until
	/// AutoPlayOff clears the list.
	/// </summary>
	List<string> runCoroutinesNames;

	enum eMode
	{
		Stop,
		Normal,	//1
		AllLock,//2
		Wait,	//3
	}

	List<BattleCard> cards;
	BattleCard nowcard;
	eMode autoMode;
	BattleEnemy targetEnemy;

	float ACTION_WAIT_TIME = 0.5f;

	void Awake()
{
		// Read isInstance before base.Awake so the fields are reset only when this Awake is the
		// one that makes the singleton instance available.
		bool oldInstanceCheck = SingletonMonoBehaviour<BattleAutoPlayController>.isInstance;

		base.Awake();
		// 前に見つけていないというのは今回のインスタンスでまだ見つけてないという事
		if ( !oldInstanceCheck && SingletonMonoBehaviour<BattleAutoPlayController>.isInstance == true )
{
			// プレイヤーのバトル情報取得　一応ヌルにしてバグを防止しておく
			player = null;
			action = false;
			targetEnemy = null;
			runCoroutinesNames = new List<string>();
			autoMode = eMode.Stop;
		}
	}

	private void Start()
	{
		// 初期化config
		StartCoroutine( "Init" );
	}

	// バトル情報初期化
	IEnumerator Init()
	{
		// プレイヤーのバトル情報取得
		do
		{
			if ( ( SingletonMonoBehaviour<BattlePlayerManager>.Instance != null ) && ( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer != null ) )
			{
				// プレイヤーのバトル情報代入
				player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
			}
			// Polls every 0.2 seconds; the loop ends only once myPlayer has been assigned.
			yield return new WaitForSeconds( 0.2f );
		} while ( player == null );

		while ( player.battleCards == null )
		{
			yield return new WaitForSeconds( 0.1f );
		}
		
		// Works on a copy of the player's card list, so the damage sort in ChangeEquipCard
		// reorders this list and not the player's.
		cards = new List<BattleCard>( player.battleCards );
		// behavior bool on
		action = true;

	}

	public void AutoPlayOn()
	{
		autoMode = eMode.Normal;
		var methodName = "Timeline";
		runCoroutinesNames.Add (methodName);
		StartCoroutine( methodName );
	}

	public void AutoPlayOff()
	{
		autoMode = eMode.Stop;
		for(int i = 0; i < runCoroutinesNames.Count; i++){
			StopCoroutine ( runCoroutinesNames[i] );
		}
		runCoroutinesNames.Clear ();

	}

	IEnumerator Timeline()
	{
		// ループ入る前の空白時間消去
		while ( !action )
		{
			yield return new WaitForSeconds( 0.1f );
		}

		// ロック中で待機中などの時間取りたい場合false
		bool useSkillFlag = false;
		bool useVTFlag = false;

		// ループ入るより前に必ず抜刀状態にしておく
		ChangeEquipCard ();

		// Each pass handles the current mode; ChangeEquipCard can switch autoMode between Normal
		// and AllLock from inside either case.
		while ( true )
		{

			switch ( autoMode )
			{
				// ロックされている場合
				case eMode.AllLock:
					// Vt使用する場合
					useVTFlag = player.CheckUseViolationTime ();
					if ( useVTFlag )
					{
						player.StartViolationTime();
					}

					// すべてのカードがロックされている場合
					bool foundCard = ChangeEquipCard();
					// カードを見つけたら
					if ( foundCard )
					{
						autoMode = eMode.Normal;
					}else {
						// While every card is locked, this case retries once per second until
						// ChangeEquipCard finds one and sets Normal.
						yield return new WaitForSeconds( 1.0f );
					}
					break;

				case eMode.Normal:

				// Acts only when CheckEnemyDead and IsDead both return false; otherwise the pass
				// just waits ACTION_WAIT_TIME.
				if ( !SingletonMonoBehaviour<BattleEnemyManager>.Instance.CheckEnemyDead() && !player.IsDead() )
				{
					// Vt使用する場合
					useVTFlag = player.CheckUseViolationTime ();
					if ( useVTFlag )
					{
						player.StartViolationTime();
						ChangeEquipCard ();
					}

					// カードがまだ使用可能でない場合
					if ( !nowcard.CheckAvailable () )
					{
							// 新しく抜刀状態にできるカード探すメソッド
							// 全部のカードがロックされていたらえ防止にAllLockにする
							bool isUsableCard = ChangeEquipCard ();
							// ChangeEquipCard has already set AllLock here, so breaking out of the
							// switch sends the next pass to the AllLock case without the
							// ACTION_WAIT_TIME pause.
							if ( !isUsableCard ) break;
					}

					// 使用するカードで攻撃モード
					useSkillFlag = false;
					if ( nowcard.CheckAttackSkill () )
					{
						// スキル使用可能かチェック
						useSkillFlag = nowcard.CheckUseSkill ();
					}

					// スキル使わない
					if ( !useSkillFlag ){
							var methodName = "PushAttack";
							runCoroutinesNames.Add (methodName);
							// Yielding on StartCoroutine waits until PushAttack ends; PushAttack
							// and PushSkill end in the same frame they start.
							yield return StartCoroutine ( methodName );
					}else {
							var methodName = "PushSkill";
							runCoroutinesNames.Add (methodName);
							yield return StartCoroutine ( methodName );
					}

				}
					// Half-second gap between actions while in Normal mode.
					yield return new WaitForSeconds( ACTION_WAIT_TIME );
					break;
			}
		}
	}

	//カード攻撃
	IEnumerator PushAttack()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.OnAttackPress();
		yield break;
	}
	//スキル低報
	IEnumerator PushSkill()
	{
		if( player.CheckUseSkill() )
		{
			nowcard.UseSkillStart();
		}
		yield break;
	}

	// ボス変更時　ダメージが大きいカードの順番で選択
	bool ChangeEquipCard()
	{
		// ターゲット取得
		BattleEnemy checkTarget = player.GetTartget();
		
		// ターゲットがいなかった時　ターゲットの設定
		if ( targetEnemy != checkTarget )
		{
			targetEnemy = checkTarget;

			// ターゲットがいなかった時　ターゲットの設定
			long[] damages = new long[cards.Count];

			for( int i = 0; i < cards.Count; i++ ){
				int cardNo = cards[i].cardNo;
				if( cards[i].emptyFlag ){
					damages[cardNo] = 0;
				}else {
					damages[cardNo] = player.CalcAddEnemyDamage( cards[i], targetEnemy,1 );
				}
			}

			// Sorts by descending damage: with damages 300 for bc1 and 100 for bc2 the lambda
			// returns 100 - 300 = -200, so bc1 comes first.
			cards.Sort(	(BattleCard bc1, BattleCard bc2)=> {
				return (int)damages[bc2.cardNo] - (int)damages[bc1.cardNo];
			});
		}

		nowcard = null;
		// Selects the first non-empty available card in sorted order, which is the highest-damage
		// card currently usable.
		for ( int i = 0; i < cards.Count; i ++ ){

			if ( cards[i].emptyFlag ) continue;

			if ( nowcard == null && cards[i].CheckAvailable ()){
			 	nowcard = cards[i];
			}
		}
		if ( nowcard != null )
		{
			// カードが見つかった場合
			nowcard.Selected();

			return true;
			
		}else {
			// With no usable card, switching to AllLock makes Timeline stop attacking and poll
			// once per second.
			autoMode = eMode.AllLock;
			return false;
		}
	}

	//公開置き場

	public bool IsPlay(){
		// Stop and Wait both count as not playing.
		if ( autoMode == eMode.Normal || autoMode == eMode.AllLock){
			return true;
		}
		return false;
	}
}
