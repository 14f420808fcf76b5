/*
 * Chooses random battle voice lines per game event from static id lists. CreateVoiceList must run
 * before any Play_ method, since the lists are built there. It selects ids using the starting
 * quest step, the highest cleared story step, the first enemy's type and whether a listed card is
 * in the deck. Play_ methods for frequent events first pass a 3-second gap and a random roll.
 * PlayRandom then avoids either of the last two ids played. All methods share the last-voice
 * history.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleVoice {

	private static List<uint> QuestStartList;					// クエスト開始時
	private static List<uint> WaveIntervalList;					// ウェーブ始まり
	private static List<uint> BossStartList;					// ボス登場時
	private static List<uint> PlayerAttackList;					// 攻撃時
	private static List<uint> PlayerDamageList;					// ダメージを受けた時
	private static List<uint> PlayerGuardList;					// ガードに成功した時
	private static List<uint> PlayerJustCounterList;			// ジャストカウンター成功時
	private static List<uint> PlayerSkillList;					// スキル・VT時
	private static List<uint> PlayerDeadList;					// プレイヤー死亡時
	private static List<uint> ContinueList;						// コンテ終了時
	private static List<uint> EnemyDeadList;					// 敵死亡時
	private static List<uint> WinList;							// クエストクリア時

	// デッキにいたら戦闘台詞に愛POSTを差し込む特別なストーリー
	private static ulong HIKAEME_QUEST_STEP_ID = 1008;			// ヒカエメ

	// デッキにムヨクがいたら戦闘台説に参加POSTを差し込む特別なストーリー
	private static ulong MUYOKU_SIGURD_QUEST_STEP_ID = 2011;	// シグルドの望郷

	// デッキにシグルドがいたら戦闘時・勝利時の台詞を変更するストーリー
	private static List<ulong> SIGURD_SIGURD_QUEST_STEP_LIST = new List<ulong>(){2011,2017,3014,3021,3022};
	// ムヨクのIDリスト
	private static List<ulong> MUYOKU_IDS = new List<ulong>(){1000001,1000002};

	/// <summary>
	/// The last two ids played and the time of the last play, shared by every Play_ method.
	/// </summary>
	private static uint	lastVoiceId1 = 0;
	private static uint	lastVoiceId2 = 0;
	private static float	lastVoiceTime = 0;

	// 戦闘台詞リスト作成
	public static void CreateVoiceList() {

		int enemyType = EnemyType();		// 1:アルマータ 2:アルマータ以外の特定の敵 99:それ以外の敵

		ulong startQuestId = Global.quest_start.mst_quest_step_id;
		ulong maxClearQuestId = Global.max_clear_story_quest_step_id;

		// In this branch most lists are assigned the same QuestStartList object, so adding to or
		// removing from one changes all of them.
		if ( SIGURD_SIGURD_QUEST_STEP_LIST.Contains( startQuestId ) ) {
			// シグルドを含むストーリー
			QuestStartList = new List<uint>() {
				6501,
				6502,
				6505,
				6507,
				6508,
				6509
			};
			if ( enemyType == 1 ) {
				// Adding an id twice doubles its pick weight: with six base ids, 6504 is drawn
				// with chance 2/8.
				QuestStartList.Add(6504);
				QuestStartList.Add(6504);
			} else if ( enemyType == 2 ) {
				QuestStartList.Add(6506);
			}
			WaveIntervalList = QuestStartList;

			BossStartList = new List<uint>() {
				6503
			};

			PlayerAttackList = QuestStartList;
			PlayerDamageList = QuestStartList;
			PlayerGuardList = QuestStartList;
			PlayerJustCounterList = QuestStartList;
			PlayerSkillList = QuestStartList;
			PlayerDeadList = new List<uint>() {
				6019
			};
			ContinueList = QuestStartList;
			EnemyDeadList = QuestStartList;

			WinList = new List<uint>() {
				6507,
				6509,
				6510
			};

		} else {
			// その他
			QuestStartList = new List<uint>() {
				6007,
				6021,
				6031,
				6037,
				6041
			};
			// Enemy type 1 and type 99 each add a doubled id; type 2 adds none.
			if ( enemyType == 1 ) {
				QuestStartList.Add(6006);
				QuestStartList.Add(6006);
			} else if ( enemyType == 2 ) {
				// 無し
			} else {
				QuestStartList.Add(6010);
				QuestStartList.Add(6010);
			}

			WaveIntervalList = new List<uint>() {
				6007,
				6009,
				6011,
				6012,
				6025,
				6038
			};
			if ( enemyType == 1 ) {
				// 無し
			} else if ( enemyType == 2 ) {
				WaveIntervalList.Add(6031);
			} else {
				WaveIntervalList.Add(6024);			// ２種類
				WaveIntervalList.Add(6027);			// ２種類
			}

			BossStartList = new List<uint>() {
				6002,
				6011,
				6023,
				6033,
				6037,
				6041
			};

			PlayerAttackList = new List<uint>() {
				6001,
				6013,
				6017,
				6030
			};
			// Clearing step 2011 or later adds 6036 to the attack lines.
			if ( maxClearQuestId >= MUYOKU_SIGURD_QUEST_STEP_ID ) {
				// 参加ＳＰ
				PlayerAttackList.Add(6036);
			}

			PlayerDamageList = new List<uint>() {
				6008,
				6018,
				6022,
				6026,
				6028,
				6029,
				6030
			};

			PlayerGuardList = new List<uint>() {
				6012,
				6029,
				6030
			};

			PlayerJustCounterList = new List<uint>() {
				6012,
				6030,
				6039
			};

			// The skill list switches to the other id set once step 2011 has been cleared.
			if ( maxClearQuestId < MUYOKU_SIGURD_QUEST_STEP_ID ) {
				PlayerSkillList = new List<uint>() {
					6001,
					6036,
					6039
				};
			} else {
				PlayerSkillList = new List<uint>() {
					6501,
					6502,
					6505,
					6507,
					6508,
					6509
				};
				if ( enemyType == 1 ) {
					PlayerSkillList.Add(6504);
					PlayerSkillList.Add(6504);
				} else if ( enemyType == 2 ) {
					PlayerSkillList.Add(6506);
				} else {
					// 無し
				}
			}

			PlayerDeadList = new List<uint>() {
				6005,
				6016,
				6019,
				6020,
				6021,
				6032
			};

			ContinueList = new List<uint>() {
				6003,
				6007,
				6037,
				6038,
				6039
			};

			EnemyDeadList = new List<uint>() {
				6004,
				6014,
				6017
			};

			WinList = new List<uint>() {
				6003,
				6004,
				6013,
				6014,
				6017,
				6034,
				6042
			};
			if ( MuyokuInDeck() ) {
				WinList.Add(6040);
			}

			// クエスト進捗が愛POST開放前だったら使用しない
			if ( maxClearQuestId < HIKAEME_QUEST_STEP_ID ) {
				removeLoveVoice( ref QuestStartList );
				removeLoveVoice( ref WaveIntervalList );
				removeLoveVoice( ref BossStartList );
				removeLoveVoice( ref PlayerAttackList );
				removeLoveVoice( ref PlayerDamageList );
				removeLoveVoice( ref PlayerGuardList );
				removeLoveVoice( ref PlayerJustCounterList );
				removeLoveVoice( ref PlayerSkillList );
				removeLoveVoice( ref PlayerDeadList );
				removeLoveVoice( ref ContinueList );
				removeLoveVoice( ref EnemyDeadList );
				removeLoveVoice( ref WinList );
			}
		}
	}

	private static bool MuyokuInDeck() {
		
		foreach ( BattleCard card in SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.battleCards ) {
			
			// Empty slots and cards without data are skipped.
			if ( card == null || card.data_card == null ) continue;
			
			if ( MUYOKU_IDS.Contains( card.data_card.mst_card_id ) ) {
				return true;
			}
		}
		return false;
	}

	private static int EnemyType() {
	
		// Only the first enemy in the list decides the type, so the list must not be empty when
		// this runs.
		ulong enemyId = SingletonMonoBehaviour<BattleEnemyManager>.Instance.battleEnemyList[0].mst_enemy_id;
		mst_enemy enemy = Global.master<mst_enemy>()[enemyId];

		if ( enemy.enemy_name.Contains( "アルマータ" ) ) {
			return 1;
		} else {

			string modelName = enemy.model_name;
			
			// Names shorter than 5 characters give 99; otherwise characters 3 and 4 are parsed as
			// a number, e.g. "09" gives 9 and type 2, and non-digit characters make int.Parse
			// throw.
			if ( modelName.Length < 5 ) return 99;
			
			int modelNum = int.Parse( modelName.Substring( 3,2) );
			if ( modelNum == 9 || modelNum == 10 || modelNum == 50 || modelNum == 51 ) {
				return 2;
			}

			return 99;
		}
	}
	
	// 愛ＰＯＳＴ関連のボイスをリストから除外する
	private static void removeLoveVoice( ref List<uint> voiceList ) {

		// Remove drops only the first match; in the lists built above each of these ids appears at
		// most once.
		voiceList.Remove(6003);
		voiceList.Remove(6013);
		voiceList.Remove(6014);
		voiceList.Remove(6021);
		voiceList.Remove(6034);
		voiceList.Remove(6040);
	}
	
	// クエスト戦闘開始
	public static void Play_QuestStart() {
		PlayRandom( QuestStartList );
	}
	
	// ウェーブ開始
	public static void Play_WaveInterval() {
		PlayRandom( WaveIntervalList );
	}
	
	// ボス開始
	public static void Play_BossStart() {
		PlayRandom( BossStartList );
	}
	
	// 自分のカード攻撃時（1：なし、50：あり）
	public static void Play_PlayerAttack() {
		if ( !ValidInterval() ) return;
		// Random.Range(1,100) returns 1..99, so within 7.5 s of the last voice a line plays only
		// with chance 5/99; after that it always plays once the 3 s gap has passed.
		if ( lastVoiceTime + 7.5f > Time.time && Random.Range(1,100) > 5 ) return;
		PlayRandom( PlayerAttackList );
	}
	
	// ダメージを受けた時（1：なし、20：あり）
	public static void Play_PlayerDamage() {
		if ( !ValidInterval() ) return;
		// Within 5 s of the last voice the chance is 10/99; the guard and just-counter lines below
		// use the same rule.
		if ( lastVoiceTime + 5.0f > Time.time && Random.Range(1,100) > 10 ) return;
		PlayRandom( PlayerDamageList );
	}
	
	// ガード成功（1：なし、20：あり）
	public static void Play_PlayerGuard() {
		if ( !ValidInterval() ) return;
		if ( lastVoiceTime + 5.0f > Time.time && Random.Range(1,100) > 10 ) return;
		PlayRandom( PlayerGuardList );
	}
	
	// ジャストカウンター成功（1：なし、10：あり）
	public static void Play_PlayerJustCounter() {
		if ( !ValidInterval() ) return;
		if ( lastVoiceTime + 5.0f > Time.time && Random.Range(1,100) > 10 ) return;
		PlayRandom( PlayerJustCounterList );
	}
	
	// VT or スキル発動
	public static void Play_PlayerSkill() {
		PlayRandom( PlayerSkillList );
	}
	
	// プレイヤー死亡
	public static void Play_PlayerDead() {
		PlayRandom( PlayerDeadList );
	}
	
	// コンティニュー選択時
	public static void Play_Continue() {
		PlayRandom( ContinueList );
	}
	
	// 敵撃破時
	public static void Play_EnemyDead() {
		if ( !ValidInterval() ) return;
		// Plays with chance 25/99 regardless of time since the last voice, provided the 3 s gap
		// has passed.
		if ( Random.Range(1,100) > 25 ) return;
		PlayRandom( EnemyDeadList );
	}

	// 最終敵撃破時
	public static void Play_LastEnemyDead() {
		if ( !ValidInterval() ) return;
		if ( Random.Range(1,100) > 33 ) return;
		PlayRandom( EnemyDeadList );
	}

	// クエスト勝利時
	public static void Play_Win() {
		PlayRandom( WinList );
	}

	// ３秒以内に呼ばれていないかどうか
	private static bool ValidInterval() {
		// Every play through PlayRandom updates lastVoiceTime, including the ungated events.
		if ( lastVoiceTime + 3 > Time.time ) return false;
		return true;
	}
	
	// リストの中から選んで再生（同じ台詞は１、２回以内には選ばない）
	private static void PlayRandom( List<uint> list ) {

		// Up to six random draws; if each hits one of the last two ids, nothing plays. A one-id
		// list whose id was just played stays silent until two other lines have played. An empty
		// list throws on indexing.
		int retryCount = 6;

		for ( int i = 0; i < retryCount; i++ ) {

			uint voiceId = list[ Random.Range( 0, list.Count ) ];

			if ( lastVoiceId1 != voiceId && lastVoiceId2 != voiceId ) {
				SoundManager.PlaySE( voiceId, false );
				// Shifts the history so the two most recent ids are always remembered.
				lastVoiceId2 = lastVoiceId1;
				lastVoiceId1 = voiceId;
				lastVoiceTime = Time.time;
				return;
			}
		}
	}
}
