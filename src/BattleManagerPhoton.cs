/*
 * Bridges one co-op battle to Photon: it reports connection and room state, stores team and player
 * status in custom properties, and sends each player and enemy action to the other clients as
 * paired Send/Recv RPCs. Send methods do nothing while offline. They write ulong ids as decimal
 * strings and byte arrays as comma-joined strings. Recv methods parse these back and find the
 * local BattleTeamPlayer or living BattleEnemy, dropping the message when none matches. It also
 * keeps a shared unison window: every contribution reaches all clients, the owner counts the timer
 * down and streams it to the others, and each client finishes or resets the unison.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// The members use photonView from Photon.MonoBehaviour, so this object needs a PhotonView both for
/// the RPC calls and for OnPhotonSerializeView to run.
/// </summary>
public class BattleManagerPhoton : Photon.MonoBehaviour {
    /// <summary>
    /// Stored by Disconnect and run by OnDisconnectedFromPhoton, or run at once by Disconnect when
    /// there is no connection.
    /// </summary>
    System.Action mDisconnectCallback = null;

    //===============================================
    //
    //				各種パラメータ
    //
    //===============================================
    public bool isConnected { get { return PhotonNetwork.connected; } }
    /// <summary>
    /// Each of these getters reads PhotonNetwork on every access, so they always show the current
    /// session and keep no copy of it.
    /// </summary>
    public Room room { get { return PhotonNetwork.room; } }
    public PhotonPlayer[] playerList { get { return PhotonNetwork.playerList; } }
    public PhotonPlayer player { get { return PhotonNetwork.player; } }
    public bool isMaster { get { return PhotonNetwork.isMasterClient; } }

    //===============================================
    //
    //				ユニゾン
    //
    //===============================================
    public float unisonTime { get; private set; }
    /// <summary>
    /// Number of unison contributions in the current window. SendUnisonCombo targets all clients,
    /// so it includes this client's own contribution.
    /// </summary>
    public int unisonCombo { get; private set; }
    /// <summary>
    /// Running sum of the atk values of all contributions, kept until UnisonReset.
    /// </summary>
    public long unisonAtk { get; private set; }
    /// <summary>
    /// Master card ids in arrival order. Each index matches the same index in unisonAttrList,
    /// because both lists grow together in UnisonCombo.
    /// </summary>
    public List<ulong> unisonCardList { get; private set; }
    public List<byte> unisonAttrList { get; private set; }
    /// <summary>
    /// True only when every player in the room contributed before the window closed; a timeout that
    /// still reached two contributions runs UnisonExec(false).
    /// </summary>
    public bool isEnableUnisonEx { get; private set; }
    /// <summary>
    /// Set by the first contribution and cleared by UnisonExec or UnisonReset. While it is true,
    /// Update counts down and checks for expiry.
    /// </summary>
    public bool isUnison { get; private set; }

    //===============================================
    //
    //			MonoBehaviourのメソッド
    //
    //===============================================
    void Start() {
        // The lists are created here. UnisonCombo and UnisonReset use them, so neither may run
        // before Start.
        mDisconnectCallback = null;

        // Every unison field starts empty, which matches the state UnisonReset leaves behind.
        unisonTime = 0f;
        unisonCombo = 0;
        unisonAtk = 0;
        unisonCardList = new List<ulong>();
        unisonAttrList = new List<byte>();
        isEnableUnisonEx = false;
        isUnison = false;
    }

    void Update() {
        // While offline the countdown and the expiry check both stop, so an open window stays
        // frozen.
        if(!isConnected)
            return;

        // Only the view owner advances the timer, using BattleTimeManager's delta. Other clients
        // get the same value from the stream, so the timers do not drift apart.
        if(photonView.isMine) {
            // 自分
            if (isUnison) {
                unisonTime -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
            }
        }

        // This check runs on every client against the synced timer, so each one ends the window by
        // itself. Example: two contributions and the timer reaches 0 gives UnisonExec(false); one
        // contribution gives UnisonReset.
        if (isUnison && unisonTime <= 0f) {
            // コンボ数2以上ならユニゾン
            if (2 <= unisonCombo) {
                UnisonExec(false);
            } else {
                UnisonReset();
            }
            isUnison = false;
        }
    }

    /// <summary>
    /// unisonTime is the only streamed value. The write side and the read side must keep the same
    /// count and order of SendNext and ReceiveNext calls.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if(stream.isWriting) {
            // 送信
            stream.SendNext(unisonTime);
        }
        else {
            // 受信
            unisonTime = (float)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// 通信切断完了
    /// </summary>
    void OnDisconnectedFromPhoton() {
        // Balances the Loading.AddCount made in Disconnect before the callback runs.
        Loading.SubCount();

        if(null != mDisconnectCallback)
            mDisconnectCallback();
    }

    /// <summary>
    /// 通信切断
    /// </summary>
    /// <param name="callback"></param>
    public void Disconnect(Action callback) {
        // The callback is stored before the connection check, so it fires exactly once on either
        // path.
        mDisconnectCallback = callback;
        // When already disconnected, the callback runs synchronously and the loading counter is
        // never touched.
        if(!PhotonNetwork.connected) {
            if(null != mDisconnectCallback)
                mDisconnectCallback();
            return;
        }
        // The loading counter goes up here and comes back down in OnDisconnectedFromPhoton when
        // Photon reports that the disconnect has finished.
        Loading.AddCount();

        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// マッチング中に接続が切れる
    /// </summary>
    /// <param name="cause"></param>
    void OnConnectionFail(DisconnectCause cause) {
        // The same alert is shown whatever the DisconnectCause is.
        var message = Global.GetText ("PopUp_Photon_Error");
        // Only after the player taps OK does the game stop the BGM and load the MenuMypage scene.
        PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), message, (idx) => {
            // bgmを止める
            SoundManager.StopBGM (false);
            App.LoadLevel("MenuMypage");
        });
    }

    /// <summary>
    /// 切断されたプレイヤ
    /// </summary>
    /// <param name="otherPlayer"></param>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        var list = SingletonMonoBehaviour<BattlePlayerManager>.Instance;
        // Finds the leaving player by comparing the team player's photon name with the Photon
        // player's name.
        BattleTeamPlayer player = list.teamPlayers.FirstOrDefault(p => p.photon.name.Equals(otherPlayer.name));
        // Nothing happens when the leaver has no matching team player.
        if(null != player) {
            // プレイヤ削除
            list.teamPlayers.Remove(player);
            Destroy(player.gameObject);
        }
    }

    //==========================================================
    //
    //			ルームカスタムプロパティ
    //
    //==========================================================
    /// <summary>
    /// チーム情報（ステータス）の設定
    /// </summary>
    /// <param name="status"></param>
    public void SetTeamStatus(Priratix.TeamStatus status) {
        // Offline this does nothing, and the room property keeps its last value.
        if(!isConnected)
            return;
        // Changes the room's property table and sends the whole table back through
        // SetCustomProperties.
        var props = room.customProperties;
        // The enum goes through byte and then into a decimal string. Example: a status with
        // underlying value 3 is stored as "3". GetTeamStatus relies on this string form.
        props[Priratix.RoomProperties.team_status_cd.ToString()] = ((byte)status).ToString();
        room.SetCustomProperties(props);
    }

    /// <summary>
    /// チーム情報（ステータス）の取得
    /// </summary>
    /// <returns></returns>
    public Priratix.TeamStatus GetTeamStatus() {
        // When disconnected, Disbanded is returned without reading the room.
        if(!isConnected)
            return Priratix.TeamStatus.Disbanded;
        var props = room.customProperties;
        // The stored value is cast to string and parsed with int.Parse, so it throws if the key
        // was never set or holds something other than a numeric string.
        int val = int.Parse ((string)props[Priratix.RoomProperties.team_status_cd.ToString()]);
        return (Priratix.TeamStatus)val;
    }

    //==========================================================
    //
    //			プレイヤー
    //
    //==========================================================
    /// <summary>
    /// プレイヤ情報（ステータス）の設定
    /// </summary>
    /// <param name="status"></param>
    public void SetPlayerStatus(Priratix.PlayerStatus status) {
        if(!isConnected)
            return;
        var props = player.customProperties;
        // Unlike the team status, the player status is stored as a plain int and not as a string.
        props[Priratix.PlayerProperties.status_cd.ToString()] = (int)status;
        player.SetCustomProperties(props);
    }

    /// <summary>
    /// HP
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="hp"></param>
    public void SendPlayerHP(ulong userId, int hp) {
        if(!isConnected)
            return;
        // PhotonTargets.Others leaves out the sender, so the caller must apply the change to its
        // own copy.
        photonView.RPC("RecvPlayerHP", PhotonTargets.Others, new object[] {
            userId.ToString(),
            hp
        });
    }
    /// <summary>
    /// userId arrives as the decimal string made by the Send method and is matched through
    /// GetMultiPlayer.
    /// </summary>
    [RPC]
    public void RecvPlayerHP(string userId, int hp) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            // hp is cast to uint and passed as both SetHP arguments. A negative hp would wrap to a
            // very large unsigned value.
            player.SetHP((uint)hp, (uint)hp);
        }
    }
    
    /// <summary>
    /// ダメージ
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="newHP"></param>
    /// <param name="damage"></param>
    /// <param name="atkAttr">攻撃属性</param>
    /// <param name="defAttr">防御属性</param>
    public void SendPlayerDamage(ulong userId, long newHP, long damage, byte atkAttr, byte defAttr) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerDamage", PhotonTargets.Others, new object[] {
            userId.ToString(),
            newHP,
            damage,
            atkAttr,
            defAttr
        });
    }
    [RPC]
    public void RecvPlayerDamage(string userId, long newHP, long damage, byte atkAttr, byte defAttr) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.DamageHit(damage, atkAttr, defAttr);
        }
    }
    
    /// <summary>
    /// 回復
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="newHP"></param>
    /// <param name="recovery"></param>
    public void SendPlayerRecovery(ulong userId, long newHP, long recovery) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerRecovery", PhotonTargets.Others, new object[] {
            userId.ToString(),
            newHP,
            recovery
        });
    }
    [RPC]
    public void RecvPlayerRecovery(string userId, long newHP, long recovery) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.RecoveryHP(recovery);
        }
    }

    /// <summary>
    /// 回復の計算
    /// </summary>
    /// <param name="pplayer"></param>
    /// <param name="recovery"></param>
    public void SendPlayerCalcRecovery(PhotonPlayer pplayer, long recovery) {
        if(!isConnected)
            return;
        // Sent to one chosen client, not to all the others, so only that client applies the
        // recovery.
        photonView.RPC("RecvPlayerCalcRecovery", pplayer, new object[] {
            recovery
        });
    }
    [RPC]
    public void RecvPlayerCalcRecovery(long recovery) {
        // No id lookup: the receiver always applies the recovery to its own myPlayer.
        var player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
        player.RecoveryHP(recovery);
    }
    
    /// <summary>
    /// 継続
    /// </summary>
    /// <param name="userId"></param>
    public void SendPlayerContinue(ulong userId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerContinue", PhotonTargets.Others, new object[] {
            userId.ToString()
        });
    }
    [RPC]
    public void RecvPlayerContinue(string userId) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.Continue();
        }
    }

    /// <summary>
    /// 攻撃
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="cardNo"></param>
    /// <param name="motionCombo"></param>
    /// <param name="enemyUniqueIds"></param>
    /// <param name="move"></param>
    /// <param name="offset">座標変更指定</param>
    public void SendPlayerAttack(ulong userId, byte cardNo, int motionCombo, ulong[] enemyUniqueIds, bool move, float offset) {
        if(!isConnected)
            return;
        // Enemy ids are joined by commas. Example: [12, 40] becomes "12,40", and an empty array
        // becomes "".
        var enemyIds = string.Join(",", enemyUniqueIds.Select(e => e.ToString()).ToArray());
        photonView.RPC("RecvPlayerAttack", PhotonTargets.Others, new object[] {
            userId.ToString(),
            cardNo,
            motionCombo,
            enemyIds,
            move,
            offset
        });
    }
    [RPC]
    private void RecvPlayerAttack(string userId, byte cardNo, int motionCombo, string enemyUniqueIds, bool move, float offset) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            // RemoveEmptyEntries turns an empty string into zero ids, so an attack without targets
            // still plays, with an empty list.
            var ids = enemyUniqueIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // An inner join of the ids with the local enemy list on unique_id, kept in the order
            // of the ids. Ids with no local enemy are dropped. Dead enemies are not filtered out
            // here, unlike in GetMultiEnemy.
            List<BattleChara> targetList = ids.Join(SingletonMonoBehaviour<BattleEnemyManager>.Instance.GetEnemyList(), (id) => ulong.Parse(id), (enemy) => enemy.unique_id, (id, enemy) => enemy as BattleChara).ToList();
            player.Attack(cardNo, motionCombo, targetList, move, offset);
        }
    }
    
    /// <summary>
    /// ガード
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="cardNo"></param>
    /// <param name="isGuard"></param>
    public void SendPlayerGuard(ulong userId, byte cardNo, bool isGuard) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerGuard", PhotonTargets.Others, new object[] {
            userId.ToString(),
            cardNo,
            isGuard
        });
    }
    [RPC]
    public void RecvPlayerGuard(string userId, byte cardNo, bool isGuard) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.Guard(cardNo, isGuard);
        }
    }
    
    /// <summary>
    /// バック
    /// </summary>
    /// <param name="userId"></param>
    public void SendPlayerBack(ulong userId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerBack", PhotonTargets.Others, new object[] {
            userId.ToString()
        });
    }
    [RPC]
    private void RecvPlayerBack(string userId) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.Back();
        }
    }

    /// <summary>
    /// 立ち位置に戻る
    /// </summary>
    /// <param name="userId"></param>
    public void SendPlayerIdle(ulong userId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerIdle", PhotonTargets.Others, new object[] {
            userId.ToString()
        });
    }
    [RPC]
    private void RecvPlayerIdle(string userId) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.Idle();
        }
    }
    
    /// <summary>
    /// スキル
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="cardNo"></param>
    public void SendPlayerSkill(ulong userId, int cardNo) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerSkill", PhotonTargets.Others, new object[] {
            userId.ToString(),
            cardNo
        });
    }
    [RPC]
    private void RecvPlayerSkill(string userId, int cardNo) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            // The card number travels as an int and is narrowed to byte here. Values above 255
            // would wrap.
            player.UseSkill((byte)cardNo);
        }
    }
    
    /// <summary>
    /// 変調の付与
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="stateType"></param>
    /// <param name="JudgeMax"></param>
    /// <param name="effect"></param>
    /// <param name="targetAttr"></param>
    /// <param name="targetWeaponCd"></param>
    public void SendPlayerAddChangeInState(ulong userId, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, BattleChangeInState.eMakerState makerType, float JudgeMax, float abilityAppend, float effect, byte[] targetAttr, byte[] targetWeaponCd) {
        if(!isConnected)
            return;
        // The enum values are sent as ints and the byte arrays as comma-joined strings. Example:
        // targetAttr {1, 3} becomes "1,3".
        photonView.RPC("RecvPlayerAddChangeInState", PhotonTargets.Others, new object[] {
            userId.ToString(),
            (int)stateType,
            (int)judgeType,
            (int)makerType,
            JudgeMax,
            effect,
            abilityAppend,
            string.Join(",", targetAttr.Select(t => t.ToString()).ToArray()),
            string.Join(",", targetWeaponCd.Select(t => t.ToString()).ToArray())
        });
    }
    [RPC]
    public void RecvPlayerAddChangeInState(string userId, int stateType, int judgeType, int makerType, float JudgeMax, float abilityAppend, float effect, string targetAttr, string targetWeaponCd) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.AddChangeInState((BattleChangeInState.eChangeInState)stateType, (BattleChangeInState.eLimitJudge)judgeType, (BattleChangeInState.eMakerState)makerType,
                                    JudgeMax, effect, abilityAppend,
            	                    targetAttr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray(),
                                    targetWeaponCd.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray());
        }
    }
    
    /// <summary>
    /// 変調の付与
    /// </summary>
    /// <param name="pplayer"></param>
    /// <param name="stateType"></param>
    /// <param name="JudgeMax"></param>
    /// <param name="effect"></param>
    /// <param name="targetAttr"></param>
    /// <param name="targetWeaponCd"></param>
    public void SendPlayerCalcChangeInState(PhotonPlayer pplayer, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, BattleChangeInState.eMakerState makerType, float JudgeMax, float abilityAppend, float effect, byte[] targetAttr, byte[] targetWeaponCd) {
        if(!isConnected)
            return;
        // Sent to one chosen client, with the same field order and encoding as
        // SendPlayerAddChangeInState but without a user id.
        photonView.RPC("RecvPlayerCalcChangeInState", pplayer, new object[] {
            (int)stateType,
            (int)judgeType,
            (int)makerType,
            JudgeMax,
            effect,
            abilityAppend,
            string.Join(",", targetAttr.Select(t => t.ToString()).ToArray()),
            string.Join(",", targetWeaponCd.Select(t => t.ToString()).ToArray())
        });
    }
    [RPC]
    public void RecvPlayerCalcChangeInState(int stateType, int judgeType, int makerType, float JudgeMax, float abilityAppend, float effect, string targetAttr, string targetWeaponCd) {
        // Applies the state to this client's own myPlayer, whoever sent it.
        var player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
        player.AddChangeInState((BattleChangeInState.eChangeInState)stateType, (BattleChangeInState.eLimitJudge)judgeType, (BattleChangeInState.eMakerState)makerType,
                                JudgeMax, effect, abilityAppend,
            	                targetAttr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray(),
                                targetWeaponCd.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray());
    }
    
    /// <summary>
    /// 変調の解除
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="stateType"></param>
    public void SendPlayerRemoveChangeInState(ulong userId, BattleChangeInState.eChangeInState stateType) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerRemoveChangeInState", PhotonTargets.Others, new object[] {
            userId.ToString(),
            (int)stateType
        });
    }
    [RPC]
    public void RecvPlayerRemoveChangeInState(string userId, int stateType) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            // The int is cast back to eChangeInState and the state is removed from the matched
            // player.
            player.RemoveChangeInState((BattleChangeInState.eChangeInState)stateType);
        }
    }
    
    /// <summary>
    /// クリーン
    /// </summary>
    /// <param name="userId"></param>
    public void SendPlayerCleanState(ulong userId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerCleanState", PhotonTargets.Others, new object[] {
            userId.ToString()
        });
    }
    [RPC]
    public void RecvPlayerCleanState(string userId) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            player.CleanState();
        }
    }
    
    /// <summary>
    /// VT表示切替
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="isVT"></param>
    public void SendPlayerVT(ulong userId, bool isVT) {
        if(!isConnected)
            return;
        photonView.RPC("RecvPlayerVT", PhotonTargets.Others, new object[] {
            userId.ToString(),
            isVT
        });
    }
    [RPC]
    public void RecvPlayerVT(string userId, bool isVT) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            if(isVT)
                player.StartViolation();
            else
                player.EndViolation();
        }
    }

    //==========================================================
    //
    //			エネミー
    //
    //==========================================================
    /// <summary>
    /// ターゲット（自分の心証）
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="aimUserId"></param>
    public void SendEnemyAim(ulong enemyUniqueId, ulong aimUserId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyAim", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            aimUserId.ToString()
        });
    }
    [RPC]
    public void RecvEnemyAim(string enemyUniqueId, string aimUserId) {
        // GetMultiEnemy returns null for a missing or dead enemy, so messages about dead enemies
        // are dropped on every enemy RPC.
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            // aimUserId is parsed back from the decimal string the sender wrote.
            enemy.SetAimId(ulong.Parse(aimUserId), false);
        }
    }

    /// <summary>
    /// 攻撃予備動作
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    public void SendEnemyAttack(ulong enemyUniqueId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyAttack", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString()
        });
    }
    [RPC]
    public void RecvEnemyAttack(string enemyUniqueId) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.OnSwing();
        }
    }
    
    /// <summary>
    /// 攻撃ヒット
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="pplayer"></param>
    /// <param name="effectName"></param>
    public void SendEnemyAttackHit(ulong enemyUniqueId, PhotonPlayer pplayer, string effectName) {
        if(!isConnected)
            return;
        // Only the client of the given Photon player receives this hit.
        photonView.RPC("RecvEnemyAttackHit", pplayer, new object[] {
            enemyUniqueId.ToString(),
            effectName
        });
    }
    [RPC]
    public void RecvEnemyAttackHit(string enemyUniqueId, string effectName) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        // Plays the hit on the local copy of the enemy and passes the effect name through
        // unchanged.
        if (null != enemy) {
            enemy.AttackHit(effectName);
        }
    }
    
    /// <summary>
    /// ガード
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    public void SendEnemyGuard(ulong enemyUniqueId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyGuard", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString()
        });
    }
    [RPC]
    public void RecvEnemyGuard(string enemyUniqueId) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.OnGuard();
        }
    }

    /// <summary>
    /// ガードCT強制リセット
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    public void SendEnemyForcedResetGuard(ulong enemyUniqueId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyForcedResetGuard", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString()
        });
    }
    [RPC]
    public void RecvEnemyForcedResetGuard(string enemyUniqueId) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.ForcedResetGuard(false);
        }
    }

    /// <summary>
    /// ダメージ
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="damage"></param>
    /// <param name="atkAttr">攻撃属性</param>
    /// <param name="defAttr">防御属性</param>
    public void SendEnemyDamage(ulong enemyUniqueId, long damage, byte atkAttr, byte defAttr) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyDamage", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            damage,
            atkAttr,
            defAttr
        });
    }
    [RPC]
    private void RecvEnemyDamage(string enemyUniqueId, long damage, byte atkAttr, byte defAttr) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            // Applies the sent damage number with both attributes to the local copy of the living
            // enemy.
            enemy.DamageHit(damage, atkAttr, defAttr, false);
        }
    }
    
    /// <summary>
    /// のけ反り
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="flinchState"></param>
    public void SendEnemyKnockBack(ulong enemyUniqueId, int flinchState) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyKnockBack", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            flinchState
        });
    }
    [RPC]
    private void RecvEnemyKnockBack(string enemyUniqueId, int flinchState) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            // The int is cast back to BattleEnemy.eFlinchState, so sender and receiver must use
            // the same enum values.
            enemy.OnKnockBack((BattleEnemy.eFlinchState)flinchState, false);
        }
    }

    /// <summary>
    /// 回復
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="newHP"></param>
    /// <param name="recovery"></param>
    public void SendEnemyRecovery(ulong enemyUniqueId, long newHP, long recovery) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyRecovery", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            newHP,
            recovery
        });
    }
    [RPC]
    public void RecvEnemyRecovery(string enemyUniqueId, long newHP, long recovery) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.RecoveryHP(recovery, false);
        }
    }
    
    /// <summary>
    /// ブレイクゲージ増減
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="breakPoint"></param>
    public void SendEnemyAddBreakPoint(ulong enemyUniqueId, float breakPoint, float addPercent = 0f) {
        // addPercent defaults to 0 and is always sent, so the receiver's three-parameter signature
        // always matches.
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyAddBreakPoint", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            breakPoint,
            addPercent
        });
    }
    [RPC]
    private void RecvEnemyAddBreakPoint(string enemyUniqueId, float breakPoint, float addPercent) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.AddBreakPoint(breakPoint, addPercent);
        }
    }
    
    /// <summary>
    /// スキル
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    public void SendEnemySkill(ulong enemyUniqueId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemySkill", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString()
        });
    }
    [RPC]
    private void RecvEnemySkill(string enemyUniqueId) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.OnSkill();
        }
    }

    /// <summary>
    /// クリーン
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    public void SendEnemyCleanState(ulong enemyUniqueId) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyCleanState", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
        });
    }
    [RPC]
    public void RecvEnemyCleanState(string enemyUniqueId) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.CleanState(false);
        }
    }
    
    /// <summary>
    /// 変調の付与
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="stateType"></param>
    /// <param name="JudgeMax"></param>
    /// <param name="effect"></param>
    /// <param name="targetAttr"></param>
    /// <param name="targetWeaponCd"></param>
    public void SendEnemyAddChangeInState(ulong enemyUniqueId, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, BattleChangeInState.eMakerState makerType, float JudgeMax, float abilityAppend, float effect, byte[] targetAttr, byte[] targetWeaponCd) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyAddChangeInState", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            (int)stateType,
            (int)judgeType,
            (int)makerType,
            JudgeMax,
            effect,
            abilityAppend,
            string.Join(",", targetAttr.Select(t => t.ToString()).ToArray()),
            string.Join(",", targetWeaponCd.Select(t => t.ToString()).ToArray())
        });
    }
    [RPC]
    public void RecvEnemyAddChangeInState(string enemyUniqueId, int stateType, int judgeType, int makerType, float JudgeMax, float abilityAppend, float effect, string targetAttr, string targetWeaponCd) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            // Uses the same parameter swap as the player version: effect is sent before
            // abilityAppend, and the receiver's parameter order puts them back in the sender's
            // order before calling AddChangeInState.
            enemy.AddChangeInState((BattleChangeInState.eChangeInState)stateType, (BattleChangeInState.eLimitJudge)judgeType, (BattleChangeInState.eMakerState)makerType,
                                   JudgeMax, effect, abilityAppend,
                                   targetAttr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray(), targetWeaponCd.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => byte.Parse(t)).ToArray(),
                                   false);
        }
    }
    
    /// <summary>
    /// 変調の解除
    /// </summary>
    /// <param name="enemyUniqueId"></param>
    /// <param name="stateType"></param>
    public void SendEnemyRemoveChangeInState(ulong enemyUniqueId, BattleChangeInState.eChangeInState stateType) {
        if(!isConnected)
            return;
        photonView.RPC("RecvEnemyRemoveChangeInState", PhotonTargets.Others, new object[] {
            enemyUniqueId.ToString(),
            (int)stateType
        });
    }
    [RPC]
    public void RecvEnemyRemoveChangeInState(string enemyUniqueId, int stateType) {
        var enemy = GetMultiEnemy (enemyUniqueId);
        if (null != enemy) {
            enemy.RemoveChangeInState((BattleChangeInState.eChangeInState)stateType, false);
        }
    }

    //==========================================================
    //
    //			スタンプ
    //
    //==========================================================
    /// <summary>
    /// スタンプ
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="stamp"></param>
    public void SendStamp(ulong userId, string stamp) {
        if(!isConnected)
            return;
        // The sound plays only on the sender. RecvStamp adds the stamp feed without playing it.
        SoundManager.PlaySE(5u, false);
        photonView.RPC("RecvStamp", PhotonTargets.Others, new object[] {
            userId.ToString(),
            stamp
        });
    }
    [RPC]
    public void RecvStamp(string userId, string stamp) {
        var player = GetMultiPlayer (userId);
        if (null != player) {
            var param = new System.Collections.Hashtable();
            param["stamp"] = stamp;
            // Vertical centre for the stamp. Example: max_slot 4 and a status bar y of 20 give -80
            // * 2 / 2 - 20 = -100.
            param["center"] = -80f * (Global.team_data.max_slot - 2) / 2 - player.statusBar.transform.localPosition.y;
            player.AddFeed (BattleActiveFeed.Mode.Stamp, param);
        }
    }

    /// <summary>
    /// コンボ継続
    /// </summary>
    /// <param name="addNum"></param>
    public void SendCombo(int addNum) {
        if(!isConnected)
            return;
        // Only the other clients add the count. The sender must add its own.
        photonView.RPC("RecvCombo", PhotonTargets.Others, new object[] {
            addNum
        });
    }
    [RPC]
    public void RecvCombo(int addNum) {
        // The combo is added to the shared rush system and is not tied to any player.
        SingletonMonoBehaviour<BattlePlayerManager>.Instance.rushSystem.AddRush(addNum);
    }

    /// <summary>
    /// ユニゾンコンボ
    /// </summary>
    /// <param name="userId">自身のID</param>
    /// <param name="mstCardId"></param>
    public void SendUnisonCombo(ulong userId, ulong mstCardId, long atk, byte attr) {
        if(!isConnected)
            return;
        // PhotonTargets.All sends the call back to the sender too. The RPC is the only path into
        // UnisonCombo, so every client, this one included, adds the same contribution.
        photonView.RPC("RecvUnisonCombo", PhotonTargets.All, new object[] {
            userId.ToString(),
            mstCardId.ToString(),
            atk,
            attr
        });
    }
    [RPC]
    public void RecvUnisonCombo(string userId, string mstCardId, long atk, byte attr) {
        // Both ids arrive as decimal strings and are parsed back to ulong before the combo is
        // counted.
        UnisonCombo(ulong.Parse(userId), ulong.Parse(mstCardId), atk, attr);
    }
    
    //==========================================================
    //
    //			ゲット
    //
    //==========================================================
    BattleTeamPlayer GetMultiPlayer(string userId) {
        List<BattleTeamPlayer> list = SingletonMonoBehaviour<BattlePlayerManager>.Instance.teamPlayers;
        // Matches the photon name against the decimal id string, so a lookup only works when each
        // team player's photon name equals the user id that the Send methods turn into a string.
        BattleTeamPlayer player = list.FirstOrDefault(p => userId.Equals(p.photon.name));
        return player;
    }
    
    /// <summary>
    /// Returns null when the id is unknown or the enemy is dead, so callers only act on living
    /// enemies.
    /// </summary>
    BattleEnemy GetMultiEnemy(string uniqueId) {
        // ulong.Parse throws on an id string that is not numeric.
        ulong id = ulong.Parse (uniqueId);
        var enemy = SingletonMonoBehaviour<BattleEnemyManager>.Instance.GetEnemyList().FirstOrDefault(e => e.unique_id == id);
        if (null != enemy && enemy.IsDead ()) {
            enemy = null;
        }
        return enemy;
    }

    //==========================================================
    //
    //			ユニゾン
    //
    //==========================================================
    void UnisonCombo(ulong userId, ulong mstCardId, long atk, byte attr) {
        var teamPlayers = SingletonMonoBehaviour<BattlePlayerManager>.Instance.teamPlayers;
        // Every contribution adds to the count, sum and lists, and sets the window back to a full
        // 16 seconds.
        unisonCombo++;
        unisonAtk += atk;
        unisonCardList.Add (mstCardId);
        unisonAttrList.Add (attr);
        unisonTime = 16f;
        // 1人目
        if (unisonCombo == 1) {
            // 他プレイヤーにユニゾンPT表示
            var param = new System.Collections.Hashtable();
            // The feed gets the fresh 16-second value. Later refreshes of unisonTime do not change
            // this parameter.
            param["time"] = unisonTime;
            foreach (var player in teamPlayers) {
                if (player.user_id != userId) {
                    player.AddFeed (BattleActiveFeed.Mode.UnisonTime, param);
                }
            }

            isUnison = true;
        }

        // コンボ数2以上ならユニゾン
        if (2 <= unisonCombo && unisonCombo >= PhotonNetwork.playerList.Length) {
            UnisonExec (true);
        } else {
            // 攻撃したプレイヤの頭上にユニゾンコンボ表示
            var player = teamPlayers.FirstOrDefault(p => p.user_id == userId);
            if (null != player) {
                var param = new System.Collections.Hashtable();
                param["attr"] = attr;
                param["combo"] = unisonCombo;
                player.AddFeed (BattleActiveFeed.Mode.UnisonCombo, param);
            }
        }
    }

    void UnisonExec(bool isEnableEx) {
        // Puts the battle into unison skill mode. The count, attack sum and lists stay as they
        // are; only UnisonReset clears them.
        SingletonMonoBehaviour<BattleManager>.Instance.battleMode = BattleManager.eMode.UnisonSkill;
        // Zeroing the time and clearing isUnison keeps Update from running the expiry branch again
        // for this window.
        unisonTime = 0f;
        isEnableUnisonEx = isEnableEx;
        isUnison = false;
    }

    /// <summary>
    /// Returns every unison field to its Start state and ends the unison on the local player. It is
    /// public, so other code can close a window after the skill has run.
    /// </summary>
    public void UnisonReset() {
        unisonTime = 0f;
        unisonCombo = 0;
        unisonAtk = 0;
        unisonCardList.Clear ();
        unisonAttrList.Clear ();
        isEnableUnisonEx = false;
        isUnison = false;
        var player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
        // Only this client's own player gets EndUnison. Each client runs this for itself when its
        // synced timer runs out.
        player.EndUnison ();
    }
}
