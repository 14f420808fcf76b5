/*
 * Turns abstract action names into named animation clips on a BattleModelControl and plays them.
 * The playerMotion table maps each action name to one or more action codes and a reverse flag.
 * Each code becomes a clip name from the model name, code, weapon type and combo. PlayMotion looks
 * up the action and picks a speed from the attack, counter or damage settings. It then runs a
 * coroutine on the model control that plays the clips in order and, when an end callback is given,
 * waits for each clip and calls the callback at the end. Initialize must run first so the model
 * control and model name are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleMotionControl : MonoBehaviour
{


    //==============================================================
    // 定数定義
    //==============================================================
    //==============================================================
    // 構造体定義
    //==============================================================
    [System.Serializable]
    public struct sMotionData
    {
        /// <summary>
        /// Matched by exact string against the names callers pass to PlayMotion and the other
        /// lookups.
        /// </summary>
        public string actionName;
        /// <summary>
        /// Played in array order; "Forward" and "Back" play a move clip followed by a landing clip.
        /// </summary>
        public Configuration.eActionCd[] actionCd;
        /// <summary>
        /// When true, every clip of the action is played backwards at speed 1.0; "Countinue" reuses
        /// the dead clip this way.
        /// </summary>
        public bool reverseFlag;

        // コンストラクタ
        public sMotionData(string actName, Configuration.eActionCd[] action, bool reverse = false)
        {
            actionName = actName;
            actionCd = action;
            reverseFlag = reverse;
        }
    }

    [System.Serializable]
    public struct sMotionSpeed
    {
        /// <summary>
        /// Compared against the weapon type byte through the enum's integer value.
        /// </summary>
        public Configuration.eWeaponCd weaponCd;	// 武器のカテゴリセグメントCD
        /// <summary>
        /// Index 0 is combo step 1; GetMotionSpeed subtracts one from the combo count to pick an
        /// entry.
        /// </summary>
        public float[] motionSpeed;					// モーションの再生速度(連撃数分)

        // コンストラクタ
        public sMotionSpeed(Configuration.eWeaponCd _weaponCd, float[] speed)
        {
            weaponCd = _weaponCd;
            motionSpeed = speed;
        }
    }

    //==============================================================
    // クラス内クラス定義
    //==============================================================
    //==============================================================
    // 変数定義
    //==============================================================
    private IEnumerator waitIEnr = null;				// モーション再生用コルーチンの参照を覚えておく変数
    /// <summary>
    /// Holds the latest PlayMotion's callback. The coroutine checks it each step to decide between
    /// queueing the clips and waiting on each one.
    /// </summary>
    private System.Action endCallback = null;           // モーション終了時に呼ぶ関数
    /// <summary>
    /// Set only when PlayMotion finds the action, and kept after the motion ends.
    /// </summary>
    private string nowActionName = "";					// 今何の行動を取っているか
    public sMotionData[] playerMotion = new sMotionData[]{
		//　　　　　    再生モーション名,		        アクションコード,								         リバースフラグ
			new sMotionData("Idle",			new Configuration.eActionCd[1]{ Configuration.eActionCd.idle }),
			new sMotionData("Attack",		new Configuration.eActionCd[1]{ Configuration.eActionCd.atk }),
			new sMotionData("AttackLoop",	new Configuration.eActionCd[1]{ Configuration.eActionCd.atkloop }),
			new sMotionData("Forward",		new Configuration.eActionCd[2]{ Configuration.eActionCd.forward, Configuration.eActionCd.fdlanding }),
			new sMotionData("Back",			new Configuration.eActionCd[2]{ Configuration.eActionCd.back, Configuration.eActionCd.bklanding }),
			new sMotionData("Skill",		new Configuration.eActionCd[1]{ Configuration.eActionCd.skill }),
			new sMotionData("Guard",		new Configuration.eActionCd[1]{ Configuration.eActionCd.def }),
			new sMotionData("Damage",		new Configuration.eActionCd[1]{ Configuration.eActionCd.damage }),
			new sMotionData("Bounce",		new Configuration.eActionCd[1]{ Configuration.eActionCd.bounce }),
			new sMotionData("Counter",		new Configuration.eActionCd[1]{ Configuration.eActionCd.counter }),
			new sMotionData("Dead",			new Configuration.eActionCd[1]{ Configuration.eActionCd.dead }),
			new sMotionData("Countinue",	new Configuration.eActionCd[1]{ Configuration.eActionCd.dead }, true),
			new sMotionData("Win",			new Configuration.eActionCd[1]{ Configuration.eActionCd.win }),
			new sMotionData("Run",			new Configuration.eActionCd[1]{ Configuration.eActionCd.run }),
			new sMotionData("StandUp",			new Configuration.eActionCd[1]{ Configuration.eActionCd.standup }),
	};

    // モーションの再生速度リスト
    public sMotionSpeed[] motionSpeeds = new sMotionSpeed[]{
		//				武器のカテゴリ		　			モーションの再生速度(連撃数分)(要素数が振れないとエラー発生)
			new sMotionSpeed(Configuration.eWeaponCd.Sword,				new float[]{1.0f, 1.0f, 1.0f}), 
			new sMotionSpeed(Configuration.eWeaponCd.Axe, 				new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Spear, 			new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Longsword, 		new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Bow, 				new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Shield, 			new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Cane, 				new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Enhance, 			new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Jamming, 			new float[]{1.0f, 1.0f, 1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.heal, 				new float[]{1.0f, 1.0f, 1.0f}),
	};

    // モーションの再生速度リスト
    private sMotionSpeed[] counterMotionSpeeds = new sMotionSpeed[]{
		//				武器のカテゴリ		　			モーションの再生速度
			new sMotionSpeed(Configuration.eWeaponCd.Sword,				new float[]{1.8f}), 
			new sMotionSpeed(Configuration.eWeaponCd.Axe, 				new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Spear, 			new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Longsword, 		new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Bow, 				new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Shield, 			new float[]{1.1f}),
			new sMotionSpeed(Configuration.eWeaponCd.Cane, 				new float[]{1.0f}),
            new sMotionSpeed(Configuration.eWeaponCd.Enhance, 			new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.Jamming, 			new float[]{1.0f}),
			new sMotionSpeed(Configuration.eWeaponCd.heal, 				new float[]{1.0f}),
	};

    /// <summary>
    /// Used for every "Damage" motion, whatever the weapon.
    /// </summary>
    private float damageMotionSpeed = 1.3f;

    private BattleModelControl modelCtr = null; 		// モデルのコントロール
    private string modelName = "";                      // モデルの名前

    //==============================================================
    // プロパティ定義
    //==============================================================

    //=============================================================================
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="modelControl"></param>
    /// <param name="model_name"></param>
    public void Initialize(BattleModelControl modelControl, string model_name)
    {
        modelCtr = modelControl;
        modelName = model_name;
        nowActionName = string.Empty;
    }

    //=============================================================================
    /// <summary>
    /// プレイヤーモーションの再生名を作る
    /// </summary>
    /// <param name="animCd"></param>
    /// <param name="weaponType"></param>
    public string CreatePlayerAnimationName(Configuration.eActionCd animCd, byte weaponType, int motionCombo)
    {
        // Example: model name "hero", action atk, weapon type 2, combo 1 give "hero_atk_02_01".
        // Combo 0 still gives "_00".
        string animName = modelName + "_" + animCd.ToString() + "_" + weaponType.ToString("00") + "_" + motionCombo.ToString("00");
        return animName;
    }

    //=============================================================================
    /// <summary>
    /// エネミーモーションの再生名を作る
    /// </summary>
    /// <param name="animCd"></param>
    /// <param name="motionCombo"></param>
    private string CreateEnemyAnimationName(Configuration.eActionCd animCd, int motionCombo = 0)
    {
        // Combo 0 leaves the suffix off. Example: "boss_dead" for combo 0, "boss_atk_03" for combo
        // 3.
        string combo = string.Empty;
        if (motionCombo != 0)
        {
            combo = "_" + motionCombo.ToString("00");
        }

        string animName = this.modelName + "_" + animCd.ToString() + combo;
        return animName;
    }

    #region 【行動参照用メソッド】基本は再生するか否かの判定をここで行い、再生の内容は再生用メソッドに丸投げ

    //=============================================================================
    // コルーチンメソッド ここから
    //=============================================================================
    //=============================================================================
    /// <summary>
    /// モーションを再生するコルーチン(終了判定+再生)
    /// </summary>
    /// <param name="animName"></param>
    /// <param name="reverseFlag"></param>
    /// <returns></returns>
    private IEnumerator PlayMotionCoroutine(string[] animName, bool reverseFlag, float animSpeed)
    {
        int cnt = 0;

        while (cnt < animName.Length)
        {
            // Without an end callback, all clips are started in one frame. The first plays now and
            // the rest are queued behind it, so the coroutine finishes at once.
            if (endCallback == null)
            {
                if (reverseFlag == false)
                {
                    if (cnt == 0)
                    {
                        modelCtr.PlayAnimation(animName[cnt], animSpeed);
                    }
                    else
                    {
                        modelCtr.PlayQueuedAnimation(animName[cnt], animSpeed);
                    }
                }
                else
                {
                    if (cnt == 0)
                    {
                        modelCtr.ReversePlayAnimation(animName[cnt]);
                    }
                    else
                    {
                        modelCtr.ReversePlayQueuedAnim(animName[cnt]);
                    }
                }
            }
            else
            {
                // With an end callback, each clip is started on its own and the loop waits frame
                // by frame until it stops. The callback then fires only after the last clip.
                if (reverseFlag == false)
                {
                    modelCtr.PlayAnimation(animName[cnt], animSpeed);
                }
                else
                {
                    modelCtr.ReversePlayAnimation(animName[cnt]);
                }

                // For the guard knock-back name, this waits on the knock-back flag rather than on
                // a clip.
                while (modelCtr.CheckIsPlayingAnim(animName[cnt]))
                {
                    yield return null;
                }
            }

            cnt++;
        }

        // Reached only after every clip has been handled. When the coroutine is stopped by a newer
        // PlayMotion, it never gets here.
        if (endCallback != null)
        {
            endCallback();
        }
    }

    //=============================================================================
    /// <summary>
    /// プレイヤーモーションを再生する
    /// </summary>
    /// <param name="animEndCallback">モーション終了時に呼ばれる関数</param>
    /// <param name="actionName">再生モーションのアクション名</param>
    /// <param name="weaponType">再生に使用する武器の種類</param>
    /// <param name="motionCombo">連撃数</param>
    public void PlayMotion(System.Action animEndCallback, string actionName, byte weaponType, int motionCombo = 0)
    {
        // Stored before the lookup, so an unknown action still gets its callback, called straight
        // away further down.
        this.endCallback = animEndCallback;

        // 新規変数 *キャストは null を許容します
        sMotionData? _motionList;								// 行動ごとに再生するアニメーション名を格納した配列
        _motionList = null;
        _motionList = GetMotionList(actionName);

        {
            if (_motionList != null)
            {
                this.nowActionName = actionName;

                // One clip name per action code, all with the same weapon type and combo.
                string[] motionName = new string[_motionList.Value.actionCd.Length]; // モーション調整で使用するモーションの名前を取る
                for (int i = 0; i < _motionList.Value.actionCd.Length; i++)
                {
                    motionName[i] = this.CreatePlayerAnimationName(_motionList.Value.actionCd[i], weaponType, motionCombo);
                }

                // 既にコルーチンが動いていたら消す
                if (waitIEnr != null)
                {
                    // The running coroutine was started on modelCtr, so it must be stopped there.
                    // An interrupted motion's callback is lost, because endCallback already holds
                    // the new one.
                    modelCtr.StopCoroutine(this.waitIEnr);
                    waitIEnr = null;
                }

                float animSpeed = 1.0f;
                animSpeed = this.GetAnimSpeed(actionName, weaponType, motionCombo);
                waitIEnr = PlayMotionCoroutine(motionName, _motionList.Value.reverseFlag, animSpeed);
                // Started on the model control, so the coroutine's life follows that object, not
                // this one.
                modelCtr.StartCoroutine(waitIEnr);
            }
            else
            {
                if (endCallback != null)
                {
                    endCallback();
                }
            }
        }
    }

    //=============================================================================
    /// <summary>
    /// モーションの再生速度を取得する
    /// </summary>
    /// <param name="weaponType"></param>
    /// <param name="motionCombo"></param>
    /// <returns></returns>
    public float GetAnimSpeed(string actionName, byte weaponType, int motionCombo = 0)
    {
        // Actions other than Attack, Counter and Damage play at 1.0.
        float animSpeed = 1.0f;

        // 攻撃モーションなら
        if (actionName == "Attack")
        {
            animSpeed = this.GetMotionSpeed(weaponType, motionCombo);
        }
        // ガードカウンターならば
        else if (actionName == "Counter")
        {
            animSpeed = this.GetCounterMotionSpeed(weaponType);
        }
        // ダメージならば
        else if (actionName == "Damage")
        {
            animSpeed = this.damageMotionSpeed;
        }

        return animSpeed;
    }


    private float GetMotionSpeed(byte weaponType, int motionCombo)
    {
        float speed = 1.0f;

        // Example: Sword, combo 2 gives listNo 1 and speed 1.0; combo 0 falls back to listNo 0. A
        // weapon type missing from the table keeps 1.0.
        for (int i = 0; i < motionSpeeds.Length; i++)
        {
            // モーションの再生速度リストから一致する武器カテゴリのcdを見つける
            if ((int)this.motionSpeeds[i].weaponCd == weaponType)
            {
                // モーションのコンボ段数は1から始まるので配列の添え字に合わせて-1を行う
                int listNo = motionCombo - 1;
                // 連撃数が指定されていない場合は、0段目を代わりに使用する
                if (listNo < 0)
                {
                    listNo = 0;
                }

                // 再生速度を返す
                speed = this.motionSpeeds[i].motionSpeed[listNo];
                break;
            }
        }

        return speed;
    }

    private float GetCounterMotionSpeed(byte weaponType)
    {
        float speed = 1.0f;

        // Only the first entry of each weapon's counter array is read; Sword gives 1.8 and Shield
        // 1.1.
        for (int i = 0; i < this.counterMotionSpeeds.Length; i++)
        {
            // モーションの再生速度リストから一致する武器カテゴリのcdを見つける
            if ((int)this.counterMotionSpeeds[i].weaponCd == weaponType)
            {
                // 再生速度を返す
                speed = this.counterMotionSpeeds[i].motionSpeed[0];
                break;
            }
        }

        return speed;
    }

    //=============================================================================
    /// <summary>
    /// モーションを再生するか判定する
    /// </summary>
    /// <param name="actionName"></param>
    /// <returns></returns>
    public bool CheckPlayMotion(string actionName)
    {
        // Compares with the last action PlayMotion started, not with whether its clips are still
        // playing.
        if (actionName == this.nowActionName)
        {
            // 今再生しているモーションと一緒
            return true;
        }

        // 今再生しているモーションと異なる
        return false;
    }

    //=============================================================================
    /// <summary>
    /// モーションの再生速度を変更する
    /// </summary>
    /// <param name="animSpeed"></param>
    /// <param name="actionName"></param>
    /// <param name="weaponType"></param>
    /// <param name="motionCombo"></param>
    public void ChangeAnimSpeed(float animSpeed, string actionName, byte weaponType, int motionCombo = 0)
    {
        sMotionData? _motionList;							// 行動ごとに再生するアニメーション名を格納した配列
        _motionList = null;
        _motionList = GetMotionList(actionName);

        if (_motionList != null)
        {
            // Each clip of the action gets the new speed, with names rebuilt the same way
            // PlayMotion builds them.
            for (int i = 0; i < _motionList.Value.actionCd.Length; i++)
            {
                string motionName = this.CreatePlayerAnimationName(_motionList.Value.actionCd[i], weaponType, motionCombo);
                modelCtr.ChangeAnimSpeed(motionName, animSpeed);
            }
        }
    }

    public float GetMotionTime(string actionName, byte weaponType, int motionCombo = 0)
    {
        sMotionData? _motionList = GetMotionList(actionName);
        float motionTime = 0.0f;

        if (_motionList != null)
        {
            // Sums every clip's length. Example: "Forward" adds the forward clip and the landing
            // clip. An unknown action gives 0.
            for (int i = 0; i < _motionList.Value.actionCd.Length; i++)
            {
                string motionName = this.CreatePlayerAnimationName(_motionList.Value.actionCd[i], weaponType, motionCombo);
                motionTime += modelCtr.GetAnimTime(motionName);
            }
        }

        return motionTime;
    }

    //=============================================================================
    /// <summary>
    /// 再生リストを返す
    /// </summary>
    /// <param name="actionName"></param>
    /// <returns></returns>
    private sMotionData? GetMotionList(string actionName)
    {
        // 新規変数 *キャストは null を許容します
        sMotionData? _motionList;
        _motionList = null;
        // The loop doesn't stop at a match, so if two entries share a name the later one is used.
        foreach (sMotionData sMotion in playerMotion)
        {
            if (actionName == sMotion.actionName)
            {
                _motionList = sMotion;
            }
        }

        return _motionList;
    }

    //========================================================================
    //											モデルやランダム表示
    //========================================================================
    #endregion Sample

}
