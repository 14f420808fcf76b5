/*
 * Keeps the battle's enemy list and drives it. InitializeLoad builds the list through a factory
 * coroutine, fills a table of loaded enemy counts per category, and picks a starting target.
 * ActionUpdate runs each frame: it counts down the attack stagger timers, updates each living
 * enemy, and makes enemies advance once after SetDeadFlag marks a death. Player-side code calls
 * the other methods to pick targets, freeze or restore the enemies' time rate for skills and armor
 * breaks, and save or restore enemy state by list position. BattleStart or BattleResumeStart must
 * run before ActionUpdate or CheckSimultaneousAttack, because only they create the stagger timer
 * list.
 */
using Elements;
using Message;
using Network;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BattleEnemyManager : SingletonMonoBehaviour<BattleEnemyManager> {
    /// <summary>
    /// MAX and NOW are keys inside each category's count table: MAX is how many enemies were loaded
    /// and NOW is how many were alive at the last recount. CATEGORY_ALL is the outer key for the
    /// totals across all categories.
    /// </summary>
    public const string COUNT_MAX = "MAX";
    public const string COUNT_NOW = "NOW";
    public const string CATEGORY_ALL = "ALL";
    //
    public List<BattleEnemy>   battleEnemyList;
    //
    private BattleEnemy targetEnemy;
    //
    private List<float> attackTimeStock;
	//
	private	Dictionary<string, Dictionary<string, int> >	enemyAliveDict;
    //
    private int explodeCount;
    //
    public BattleEnemy getTargetEnemy {
        get { return targetEnemy; }
    }
    //
    public bool deadFlag {
        get;
        set;
    }

    /// <summary>初期化</summary>
    void Awake()
    {
        base.Awake();
    }

    /// <summary>初期化</summary>
    protected   void    Start() {
    }

    /// <summary>毎フレーム毎の更新</summary>
    public  void    ActionUpdate( bool waitFlag=false ) {
        // Each entry is a countdown added by CheckSimultaneousAttack. The loop walks backwards so
        // that RemoveAt does not shift entries it has not reached yet.
        if( attackTimeStock.Count != 0 ) {
            for( int j = attackTimeStock.Count-1; j >= 0; j-- ) {
                attackTimeStock[j] -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
                if( attackTimeStock[j] <= 0 ) {
                    attackTimeStock.RemoveAt(j);
                }
            }
        }
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            if( i.IsDead() )
                continue;
            i.ActionUpdate( waitFlag );
        }
        // Deaths only raise the flag, so enemies advance ranks once per frame however many died in
        // it.
        if( deadFlag ) {
            CheckMoveRanks();
            deadFlag = false;
        }
    }

    /// <summary>初期化読み込み</summary>
    public  IEnumerator InitializeLoad( List<mst_apear_enemy> enemyList, bool bossFlag ) {
        deadFlag = false;
        battleEnemyList = new List<BattleEnemy>();
        // The factory fills the list asynchronously. battleEnemyList stays empty until the
        // callback below replaces it with the factory's result.
        yield return StartCoroutine( SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateBattleEnemyList(
            enemyList, bossFlag,
            ( List<BattleEnemy> battleEnemy ) => {
				//ランクを計算
				int frontRankNum = 0;
                int backRankNum = 0;
                int centerRankNum = 0;
				// The table is rebuilt from scratch on every load, so counts never carry over from
				// an earlier wave.
				enemyAliveDict              = new Dictionary<string, Dictionary<string, int> >();
				foreach( BattleEnemy unit in battleEnemy ) {
					// Only Front and Rear units are counted here. A unit with any other placement
					// counts toward neither rank.
					if( unit.placement == BattleEnemy.ePlacement.Front )	frontRankNum++;
					else if( unit.placement == BattleEnemy.ePlacement.Rear )	backRankNum++;

					//敵の情報を格納
					Dictionary<string, int>	enemyInfoDict;
					int		count;
					//総数
					if( enemyAliveDict.ContainsKey(CATEGORY_ALL) ) {
						enemyInfoDict			= enemyAliveDict[CATEGORY_ALL];
					}
					else {
						enemyInfoDict			= new Dictionary<string, int>();
						enemyAliveDict.Add (CATEGORY_ALL,   enemyInfoDict );
					}
					// MAX is bumped once per unit, so three loaded enemies leave ALL→MAX = 3.
					count               = 0;
					if( enemyInfoDict.ContainsKey(COUNT_MAX) ) {
						count           = enemyInfoDict[COUNT_MAX];
					}
					count++;
					enemyInfoDict[COUNT_MAX]    = count;

					//種類ごと
					enemyInfoDict           = null;
					count                   = 0;
					// The category key is category_cd written as a decimal string.
					// CheckAliveEnemys later looks each enemy up by that same string.
					int categoryId          = unit.category_cd;
					if( enemyAliveDict.ContainsKey(categoryId.ToString()) ) {
						enemyInfoDict   = enemyAliveDict[categoryId.ToString()];
					}
					else {
						enemyInfoDict   = new Dictionary<string, int>();
						enemyAliveDict.Add (categoryId.ToString(),  enemyInfoDict );
					}
					if( enemyInfoDict.ContainsKey(COUNT_MAX) ) {
						count           = enemyInfoDict[COUNT_MAX];
					}
					count++;
					enemyInfoDict[COUNT_MAX]    = count;
				}
				battleEnemyList = battleEnemy;

                // The rear count is used only when there is no front unit. The result is the
                // middle index: 5 front units give CeilToInt(2.5) = 3, minus 1 = index 2; 4 front
                // units give 2 − 1 = index 1.
                if( frontRankNum != 0 ) {   centerRankNum = frontRankNum;   }
                else {                      centerRankNum = backRankNum;    }
                centerRankNum = Mathf.CeilToInt( centerRankNum / 2.0f );
                centerRankNum--;
                targetEnemy = battleEnemyList[ centerRankNum ];
            }
            )
        );
    }

	/// <summary>photon初期化</summary>
	public	void	InitializePhoton() {
		foreach( BattleEnemy unit in battleEnemyList ) {
			unit.InitPhoton();
		}
    }

    /// <summary> 初期化 </summary>
    public  void    Init() {
        ActiveUI( false );
    }

    /// <summary>
    /// プロダクションを開始
    /// </summary>
    public  IEnumerator StartProduction( bool isBoss ) {
        // count holds how many entrance animations are still running. Each completion callback
        // lowers it, and the loop at the end waits for it to reach zero.
        int count = 0;
        foreach( BattleEnemy unit in battleEnemyList ) {
            if( unit == null ) continue;
            if( unit.CheckMode( BattleChara.eMode.Dead ) ) continue;
            // Each living enemy starts 0.1 seconds after the previous one, so the entrances play
            // one after another.
            yield return new WaitForSeconds(0.1f);
            count++;
            unit.StartProduction( () => {
                count--;
            } );
            if(!isBoss)
            {
                // Boss entrances play without this sound effect.
                SoundManager.PlaySE(32u, false);
            }
        }

        // The do-while always yields at least one frame, even when no enemy was started.
        do {
            yield return null;
        } while( count > 0 );
    }

    /// <summary>
    /// プロダクションを再開
    /// </summary>
    public  IEnumerator ResumeProduction( bool isBoss ) {
        // Same counting scheme as StartProduction, but all enemies resume in the same frame with
        // no spacing.
        int count = 0;
        foreach( BattleEnemy unit in battleEnemyList ) {
            if( unit == null ) continue;
            if( unit.CheckMode( BattleChara.eMode.Dead ) ) continue;
            count++;
            unit.ResumeProduction( () => {
                count--;
            } );
            if(!isBoss)
            {
                SoundManager.PlaySE(32u, false);
            }
        }

        do {
            yield return null;
        } while( count > 0 );
    }

    /// <summary>バトルを開始する</summary>
    public  void    BattleStart() {
        // The stagger list is created here, so any timers left from an earlier battle are dropped.
        attackTimeStock = new List<float>();

        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            i.BattleStart();
        }
    }

    /// <summary>プロダクションを再開を終えてバトルを開始する</summary>
    public  void    BattleResumeStart() {
        attackTimeStock = new List<float>();

        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            i.BattleResumeStart();
        }
    }

    //=========================================================>
    /// <summary>生きているかをチェックする</summary>
    public  bool    CheckEnemyDead() {
        // Returns true once every non-null enemy reports IsDead, which is also the result for an
        // empty list. CheckEnemyDeadEnd instead waits for the Dead mode, i.e. for the death motion
        // to finish.
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            if( !i.IsDead() ) {
                return false;
            }
        }
        return true;
    }

    /// <summary>終了モーションが終わったかチェックする</summary>
    public  bool    CheckEnemyDeadEnd() {
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            if( !i.CheckMode( BattleChara.eMode.Dead ) ) {
                return false;
            }
        }
        return true;
    }

    /// <summary> 敵がアクションしているかをチェックする </summary>
    public  bool    CheckEnemyAction() {
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            // Returns true as soon as one enemy is in a mode other than Idle, Dead, Move or
            // Attack.
            if( !i.CheckMode( BattleChara.eMode.Idle )
                && !i.CheckMode( BattleChara.eMode.Dead )
                && !i.CheckMode( BattleChara.eMode.Move )
                && !i.CheckMode( BattleChara.eMode.Attack )
            ) {
                return true;
            }
 
        }
        return false;
    }

    //=========================================================>
    /// <summary>プレイヤーのダメージ対象リストを取得する</summary>
    public  List<BattleEnemy>    CalcDamageTarget( bool all, Configuration.eAttackRange attackRange ) {
        // Single target: the selected target is used if it is alive, and its range is not checked.
        // Otherwise the living, in-range enemy with the lowest HP is used. all: every living
        // in-range enemy, in list order.
        if( battleEnemyList == null )   return null;

        List<BattleEnemy>   enemyList   = new List<BattleEnemy>();
        // そのまま代入すると直接操作されるので、ディープコピーより下の処理です。
        List<BattleEnemy> damageTargetList  = new List<BattleEnemy>( battleEnemyList );

        if( !all ) {
            //選択された敵を追加する
            if( targetEnemy != null ) {
                if( !targetEnemy.IsDead() ) {
                    enemyList.Add( targetEnemy );
                }
            }
            if( enemyList.Count == 0 ) {
                // hpが少ない順に並び変える
                damageTargetList.Sort(
                    delegate( BattleEnemy e1, BattleEnemy e2 ) {
                        // The sort puts lower HP first. Comparing HP 120 with HP 40 gives 80 (>
                        // 0), so the 40-HP enemy sorts ahead.
                        return (int)( e1.nowHP - e2.nowHP );
                    }
                );
            }
        }

        if( enemyList.Count == 0 ) {
            foreach( BattleEnemy i in damageTargetList ) {
                if( i == null ) continue;
                if( i.IsDead() )                continue;
                if( !i.CheckArrivesAttack( attackRange ) )   continue;
                enemyList.Add( i );
                // A single-target attack keeps only the first match.
                if( !all )  break;
            }
        }
        
        return enemyList;
    }

    /// <summary> ダメージ対象リストをキャラとして取得する </summary>
    /// <param name="all">全体攻撃フラグ</param>
    /// <param name="attackRange">攻撃距離</param>
    public  List<BattleChara>    CalcDamageTargetChara( bool all, Configuration.eAttackRange attackRange ) {
        if( battleEnemyList == null )   return null;
        List<BattleEnemy> calcEnemyList = CalcDamageTarget( all, attackRange );
        // Every BattleEnemy is a BattleChara, so the conversion only upcasts the same objects into
        // a new list.
        List<BattleChara> damageTargetChara = calcEnemyList.ConvertAll<BattleChara>( delegate( BattleEnemy x ) {
                return x;
            });
        return damageTargetChara;
    }

    /// <summary> 敵の遠近間合いを表す </summary>
    public  void    CheckAttackTarget( Configuration.eAttackRange attackRange ) {
        if( battleEnemyList == null )   return;
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            // Every non-null enemy is updated: it is shown as selectable only when it is alive and
            // reachable with the given range.
            if( i.IsDead() || !i.CheckArrivesAttack( attackRange ) ) {
                i.SelectTarget( false );
            }
            else {
                i.SelectTarget( true );
            }
        }
    }

    /// <summary> ターゲットをセットする </summary>
    public  void    SetTarget( BattleEnemy enemy ) {
        // A target out of reach of the player's current attack range is ignored, and the previous
        // target stays selected.
        if( enemy.CheckArrivesAttack( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.GetNowAttackRange() ) ) {
            if( targetEnemy != null ) {
                targetEnemy.SelectTarget(false);
                targetEnemy = null;
            }
            targetEnemy = enemy;
            targetEnemy.SelectTarget(true);
            SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.SetTartget( targetEnemy );
        }
    }

    /// <summary> 敵のリストを返す </summary>
    public  List<BattleEnemy> GetEnemyList() {
        // Builds a new list each call, so callers can change it without touching battleEnemyList.
        // Null and dead enemies are left out.
        if( battleEnemyList == null )   return null;
        List<BattleEnemy>   enemyList   = new List<BattleEnemy>();
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            if( i.IsDead() )
                continue;
            enemyList.Add( i );
        }
        return enemyList;
    }

    /// <summary> UIの表示切替 </summary>
    public  void    ActiveUI( bool active ) {
        // Dead enemies are skipped and keep whatever UI state they had when they died.
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            if( i.IsDead() )
                continue;
            i.ActiveUI( active );
        }
    }

    /// <summary> モンスターのリソースを削除する </summary>
    public  void    Delete() {
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            i.Delete();
        }
    }

    /// <summary> タイム倍率(敵用)を変更する </summary>
    public  void    SetTimeRate( float value ) {
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            i.SetTimeRate( value );
        }
    }

    /// <summary> 自爆スキル発動後のアクション </summary>
    public  void    BossExplosion( Action callback ) {
        // Every non-null enemy explodes, dead ones included. Each completion callback lowers
        // explodeCount, and BossExplosionWait runs the callback once it reaches zero.
        explodeCount = 0;
        foreach( BattleEnemy i in battleEnemyList ) {
            if( i == null ) continue;
            explodeCount++;
            i.BossExplosion(
                () => {
                    explodeCount--;
                }
            );
        }
        // StartCoroutine runs the coroutine up to its first yield straight away, so when nothing
        // is pending the callback fires inside this call.
        StartCoroutine( BossExplosionWait( callback ) );
    }

    ///<summary> 爆発処理の待ち </summary>
    IEnumerator BossExplosionWait( Action callback ) {
        while( explodeCount > 0 ) yield return null;
        if( callback != null ) callback();
    }

    /// <summary> プレイヤーのスキル中の処理 </summary>
    public  void    StartPlayerSkill() {
        // A time rate of 0 freezes enemy movement for as long as the player's skill lasts.
        SetTimeRate( 0.0f );
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.PlayerSkillStart();
        }        
    }

    /// <summary> プレイヤーのスキル後の処理 </summary>
    public  void    EndPlayerSkill() {
        //アーマーブレイクの時は通常は動かさないが
        //ボスモーションの関係で通しで一度動かす
        if( !SingletonMonoBehaviour<BattleManager>.Instance.isArmorBreak ) {
            // During an armor break the rate stays at 0 and PlayerSkillEnd is not called. The
            // placement and count checks below run in both cases.
            SetTimeRate( 1.0f );
            List<BattleEnemy>   enemyList = GetEnemyList();
            foreach( BattleEnemy i in enemyList ) {
                //スキルの後の処理を呼ぶ
                i.PlayerSkillEnd();
            }
        }
        // Placement is checked before the recount, so a dead target is replaced before the counts
        // are passed to each enemy.
        CheckLivingPlacement();
        CheckAliveEnemys();
    }

    /// <summary> 通常アーマーブレイク時の初期化 </summary>
    public  void    InitArmorBreak() {
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.InitCommonArmorBreak();
        }
    }

    /// <summary> 通常アーマーブレイク時の処理 </summary>
    public  void    StartArmorBreak() {
        // All living enemies are frozen at rate 0 before the break starts on them.
        SetTimeRate( 0.0f );
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.StartCommonArmorBreak();
        }
    }

    /// <summary> 演出シーン </summary>
    public  void    ProductionArmorBreak() {
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.ProductionCommonArmorBreak();
        }
    }

    /// <summary> アーマーブレイク後の状態復帰 </summary>
    public  void    ResetArmorBreak() {
        StartCoroutine( ResetBreak() );
    }

    /// <summary> 状態復帰の遅延 </summary>
    IEnumerator ResetBreak() {
        // Offline, the reset waits while the player is in Skill mode. The do-while always yields
        // one frame first, online too.
        if( BattleManager.photon.isConnected == false ) {
            //通常戦でのアーマーブレイクの時は
            //スキルが終わるまで全体の動きを止める
            do {
                yield return null;
            } while( SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.nowState == BattleChara.eMode.Skill );
        }
        //アーマーブレイクしていたらここでヌける
        if( SingletonMonoBehaviour<BattleManager>.Instance.isArmorBreak ) yield break;
        // Reached only when the armor break has ended. Otherwise the coroutine has already exited,
        // leaving the enemies frozen.
        SetTimeRate( 1.0f );
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.ResetArmorBreak();
        }
    }

    /// <summary> 同時攻撃のチェック </summary>
    public  float    CheckSimultaneousAttack() {
        // Each attack is delayed by 0.3 seconds per pending entry. It then adds an entry lasting
        // that delay plus 0.3. Three quick calls return 0, 0.3 and 0.6 and add entries of 0.3, 0.6
        // and 0.9; the delays shrink again as ActionUpdate expires the entries.
        float   att = 0.0f;
        if( attackTimeStock.Count != 0 ) {
            att = attackTimeStock.Count * 0.3f;
        }
        attackTimeStock.Add( att + 0.3f );
        return att;
    }

    //=========================================================>
    /// <summary> フリックによるターゲットの変更 </summary>
    public  BattleEnemy    ChangeFlickTarget( TouchInput.eFlickDir flickDir, BattleEnemy nowTarget, Configuration.eAttackRange attackRange ) {
        // Any direction other than Right or Left leaves moveValue at 0. The loop then lands on
        // nowNum at once and the target is kept.
        int moveValue   = 0;
        if( flickDir == TouchInput.eFlickDir.Right )        moveValue++;    //右フリックをしたら＋１
        else if( flickDir == TouchInput.eFlickDir.Left )    moveValue--;    //左フリックをしたら-１

        bool    loop        = false;
        // nowTarget.number is used as nowTarget's index in battleEnemyList.
        int     nowNum      = nowTarget.number;
        int     calcNum     = nowNum;
        int     enemyCount  = battleEnemyList.Count;
        BattleEnemy changetTarget = nowTarget;
        
        bool    frontFlag   = true;
        // frontFlag stays true only when no front-rank enemy is alive. In that case the range
        // check below is skipped.
        foreach( BattleEnemy unit in battleEnemyList ) {
            //前衛が死んでいなかったら
            if( unit.IsDead() == false && unit.placement == BattleEnemy.ePlacement.Front ) {
                frontFlag = false;
            }
        }
        
        do {
            calcNum += moveValue;
            // The index wraps around both ends. With 4 enemies, flicking right from index 3 moves
            // to 0, and flicking left from 0 moves to 3.
            if( calcNum >= enemyCount ) {
                calcNum = 0;
            }
            else if( calcNum < 0 ) {
                calcNum = enemyCount - 1;
            }
            //一周したらループを抜ける
            if( calcNum == nowNum ) {
                loop = true;
            }
            else {
                if( battleEnemyList[ calcNum ] == null )            continue;
                if( battleEnemyList[ calcNum ].IsDead() )           continue;
                // An enemy out of range is skipped only while some front-rank enemy is still
                // alive.
                if( battleEnemyList[ calcNum ].CheckArrivesAttack( attackRange ) == false && frontFlag == false )  continue;
                changetTarget = battleEnemyList[ calcNum ];
                nowTarget.SelectTarget( false );
                changetTarget.SelectTarget( true );
                //選択可能なアクターが見つかったらループを抜ける
                loop = true;
            }
        } while( loop == false );
        // If a full loop finds no valid enemy, changetTarget is still nowTarget, so the target is
        // unchanged.
        targetEnemy = changetTarget;
        return changetTarget;
    }

    /// <summary> 移動フラグを設定する </summary>
    public  void    SetDeadFlag( bool flag ) {
        deadFlag = flag;
    }

    /// <summary> 敵の移動 </summary>
    public  void    CheckMoveRanks() {
        List<BattleEnemy>   enemyList = GetEnemyList();
        foreach( BattleEnemy i in enemyList ) {
            i.CheckAdvance();
        }
    }

    /// <summary> 移動処理の当たり判定 </summary>
    public  bool    CalcHitRect( int listNumber, Rect rect ) {
        List<BattleEnemy>   enemyList = GetEnemyList();
        bool    result  = false;
        foreach( BattleEnemy i in enemyList ) {
            // The caller's own enemy is skipped by its number. The result is true if any other
            // living enemy's CalcHitRectX reports a hit with rect.
            if( i.number != listNumber ) {
                bool hitResult  = i.CalcHitRectX( rect );
                if( hitResult ) {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary> 敵が生きているかのチェック </summary>
    public  void    CheckLivingPlacement() {
        List<BattleEnemy>   enemyList = GetEnemyList();
        bool    isFrontRank = false;
        foreach( BattleEnemy i in enemyList ) {
            // When no living front-rank enemy is left, every living enemy is told to move up a
            // rank.
            if( i.placement == BattleEnemy.ePlacement.Front )    isFrontRank = true;
        }
        if( isFrontRank == false ) {
            foreach( BattleEnemy i in enemyList ) {
                i.TurnOnMoveRanks();
            }
        }
        // もしターゲットしている敵が死んだら選択フラグを失うので、
        // もう一度、ターゲット変更する
        if( SingletonMonoBehaviour<BattleEnemyManager>.Instance.getTargetEnemy.IsDead() ) {
            // The player's own flick handling picks the replacement, searching to the right from
            // the dead target.
            SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.ChangeFlickTarget( TouchInput.eFlickDir.Right );
        }
    }

    /// <summary> 敵の生存確認(敵の種類カウントまで) </summary>
    public  void    CheckAliveEnemys() {
		//現在数をリセットしてから数え直す
		foreach( Dictionary<string, int>	unit in enemyAliveDict.Values ) {
			// Only tables that already have a NOW key are reset to 0. A category that has never
			// had a recount has no NOW key until one of its enemies is counted below.
			if( unit.ContainsKey (COUNT_NOW) ) {
				unit[COUNT_NOW] = 0;
			}
		}		

		//存在するかを調べて残り数を調べる
        foreach( BattleEnemy battleEnemy in battleEnemyList ) {
			// Living enemies only. Their category keys must already exist from InitializeLoad,
			// because the indexer below throws for a missing key.
			if( battleEnemy.IsDead() ) continue;
			//敵の情報を格納
			Dictionary<string, int>	enemyInfoDict;
			int		count;
			//総数
			enemyInfoDict			= enemyAliveDict[CATEGORY_ALL];
            count               = 0;
			if( enemyInfoDict.ContainsKey(COUNT_NOW) ) {
				count				= enemyInfoDict[COUNT_NOW];
			}
			count++;
			enemyInfoDict[COUNT_NOW]	= count;
			//種類ごと
            enemyInfoDict           = null;
            count                   = 0;
            int categoryId          = battleEnemy.category_cd;
            // The same key format as in InitializeLoad: category_cd as a decimal string.
            enemyInfoDict           = enemyAliveDict[categoryId.ToString()];
			if( enemyInfoDict.ContainsKey(COUNT_NOW) ) {
				count				= enemyInfoDict[COUNT_NOW];
			}
			count++;
			enemyInfoDict[COUNT_NOW]	= count;
		}

		//カウントの数と再確認
        foreach( BattleEnemy battleEnemy in battleEnemyList ) {
			if( battleEnemy.IsDead() ) continue;
            // The recount is finished before this loop, so every enemy sees the same final NOW
            // values in the whole table.
            battleEnemy.CheckDeadCount( enemyAliveDict );
		}
	}

    #region 復帰処理

    /// <summary> 保存データの作成 </summary>
    public  Dictionary<string, object>  Save() {
        // One entry is written per list slot, with null for empty slots, so positions stay aligned
        // for Resume.
        Dictionary<string, object>  data    = new Dictionary<string, object>();
        List<object>    list = new List<object>();
        for( int i = 0; i < battleEnemyList.Count; i++ ) {
            if( battleEnemyList[i] != null ) {
                list.Add( battleEnemyList[i].Save() );
            }
            else {
                list.Add( null );
            }
        }
        data.Add( "enemyList", list );
        return data;
    }

    /// <summary> 敵の状態を復帰させる </summary>
    public  void    Resume( System.Object json ) {
        DataBase    data = new DataBase( json );
        var list = data.getValue<List<System.Object>>( "enemyList" );
        // Saved entries go back to enemies by position, and null entries are skipped.
        // battleEnemyList must already hold at least as many enemies as there are saved entries.
        for( int i = 0; i < list.Count; i++ ) {
            if( list[i] != null ) {
                battleEnemyList[i].Resume( list[i] );
            }
        }
    }

    /// <summary>
    /// 敵の攻撃不可フラグを設定する
    /// </summary>
    public void changeDisableAttack(bool flag)
    {
        // Applies to every list entry, including dead ones, and none is skipped for being null.
        foreach (BattleEnemy e in battleEnemyList)
        {
            e.disableAttack = flag;
        }
    }
    #endregion
}
