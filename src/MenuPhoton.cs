/*
 * Wraps PhotonNetwork for multiplayer rooms as a scene singleton. Connect, Disconnect, CreateRoom,
 * JoinRoom and LeaveRoom each store one pending callback, start the Photon operation, and
 * increment the Loading counter. The matching Photon message handler decrements the counter,
 * invokes the callback, then clears it. Connection is two-step: OnConnectedToMaster joins a lobby
 * and OnJoinedLobby reports success. Team state travels as the room property team_status_cd,
 * stored as an integer string.
 */
using Priratix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

// Photon
public class MenuPhoton : Photon.MonoBehaviour
{
	// インスタンス
	public static MenuPhoton Instance { get; private set; }

	// 画面を閉じる時に呼ばれないので、自分で切る必要あり。シーンにユニークがないため。

	// Photon接続処理のコールバック用
	private Action<bool> mConnectCallback = null;
	// Photon切断処理のコールバック用
	private Action mDisconnectCallback = null;
	// Photonルーム作成のコールバック用
	private Action<bool> mRoomCallback = null;
	// Photonルーム退室のコールバック用
	private Action mLeaveCallback = null;

	// 自動切断
	public bool autoDisconnect {
		get;
		set;
	}

	// マルチルーム画面
	public MenuMultiRoom multiRoom {
		get;
		set;
	}

	// Awake
	private void Awake()
	{
		// The first instance becomes Instance; any later one destroys itself immediately.
		if(Instance == null) {
			Instance = this;
		}
		else {
			DestroyImmediate(gameObject);
		}
		// Defaults to true, so destroying this object drops a live connection unless a caller
		// turns it off.
		this.autoDisconnect = true;
	}

	// 破棄
	private void OnDestroy()
	{
		if(this.autoDisconnect)
		{
			if(PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
		}
	}
	
	// ルーム
	public Room room {
        get{ return PhotonNetwork.room; }
	}

	// ルーム入室判定
	public bool inRoom
	{
		get
		{
			// Checks the room object first, then asks PhotonNetwork whether the client is inside
			// it.
			if(this.room == null)
				return false;
			return PhotonNetwork.inRoom;
		}
	}

	// プレイヤーリスト
	public PhotonPlayer[] playerList {
        get{ return PhotonNetwork.playerList; }
	}

	// プレイヤー
	public PhotonPlayer player {
        get{ return PhotonNetwork.player; }
	}
	
	// マスター判定
	public bool isMaster {
        get{ return PhotonNetwork.isMasterClient; }
	}

	// マスター名
	public string masterName {
		get;
		private set;
	}

	// コールバックをリセット
	public void Reset()
	{
		this.mConnectCallback = null;
		this.mDisconnectCallback = null;
		this.mRoomCallback = null;
		this.mLeaveCallback = null;
	}

	// 接続
	public void Connect(Api_mypage mypage, Action<bool> callback)
	{
		// 接続先が必要
		string masterAddress = string.Empty;

		// 接続のコールバックを保持
		this.mConnectCallback = callback;

		// Picks the master address by server code; only the development server enables full Photon
		// logging.
		switch(Global.server_cd) {
		case ServerCd.Develop:
			masterAddress = "203.0.113.10"; // 開発環境
			PhotonNetwork.logLevel = PhotonLogLevel.Full;
			break;
		case ServerCd.Staging:
			masterAddress = "203.0.113.10"; // 検証環境
			break;
		case ServerCd.Release:
			masterAddress = "203.0.113.20";// 本番
			break;
		}

		// プレイヤー名をユーザー名
		PhotonNetwork.playerName = Global.user.id.ToString();
		
		// プレイヤ カスタムプロパティ
		var player = PhotonNetwork.player;
		// Player properties are rewritten on every Connect, including when already connected. User
		// name, level, deck number, first card level, card and jewel ids, ready flag and comment
		// are published.
		var ht = player.customProperties;
		ht[Priratix.PlayerProperties.user_name.ToString()] = mypage.user_data.user_name;
		ht[Priratix.PlayerProperties.lv.ToString()] = mypage.user_data.lv.ToString();
		ht[Priratix.PlayerProperties.deck_no.ToString()] = mypage.user_data.deck_no.ToString();
		ht[Priratix.PlayerProperties.card_lv.ToString()] = mypage.deck.card[0].lv.ToString();
		// Card and jewel ids are comma-joined, with empty slots written as "0". For example, three
		// slots with the middle one empty give "12,0,34".
		ht[Priratix.PlayerProperties.mst_card_ids.ToString()] = string.Join(",", mypage.deck.card.Select(c => c==null ? "0":c.mst_card_id.ToString()).ToArray());
		ht[Priratix.PlayerProperties.mst_jewel_ids.ToString()] = string.Join(",", mypage.deck.card.Select(c => c==null ? "0":c.mst_jewel_id.ToString()).ToArray());
		ht[Priratix.PlayerProperties.ready.ToString()] = "0";
		ht[Priratix.PlayerProperties.comment.ToString()] = mypage.user_data.user_comment;
		player.SetCustomProperties(ht);

		// 接続してなければ
		if(!PhotonNetwork.connected) {
			// Balanced by SubCount in OnJoinedLobby or OnFailedToConnectToPhoton.
			Loading.AddCount();
			// Photon接続設定
			PhotonNetwork.autoJoinLobby = false;
			// 識別ID設定
			PhotonNetwork.AuthValues = new AuthenticationValues();
			PhotonNetwork.AuthValues.SetAuthPostData ("YOUR_AUTH_POST_DATA");
			// マスター接続開始
			PhotonNetwork.ConnectToMaster(masterAddress, 5055, string.Empty, Configuration.appVersion);
		}
		else {
			// Already connected: reports success synchronously without touching the lobby.
			this.mConnectCallback(true);
			this.mConnectCallback = null;
		}
	}

	// 接続済み
	private void OnConnectedToMaster()
	{
        // Each server code gets its own lobby name.
        TypedLobby _lobby = new TypedLobby(Global.server_cd.ToString(), LobbyType.Default);
        PhotonNetwork.JoinLobby(_lobby);
	}

	// ロビー入室完了
	private void OnJoinedLobby()
	{
		Loading.SubCount();

		// ルーム退室時に呼ばれる
		if(this.mLeaveCallback != null) {
			// The leave callback fires here rather than in OnLeftRoom, so LeaveRoom completes only
			// once the lobby has been joined again through OnConnectedToMaster.
			this.mLeaveCallback();
			this.mLeaveCallback = null;
		}

		// 接続のコールバック
		if(this.mConnectCallback != null) {
			this.mConnectCallback(true);
			this.mConnectCallback = null;
		}
	}
	
	// 接続失敗
	private void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Loading.SubCount();
		// The connect callback receives false only after the user closes the alert.
		Alert("OnFailedToConnectToPhoton: "+cause.ToString(), idx =>
              {
                this.mConnectCallback (false);
                this.mConnectCallback = null;
		});
	}

	// 切断
	public void Disconnect(Action callback)
	{
		this.mDisconnectCallback = callback;

		if(!PhotonNetwork.connected) {
			// Nothing to close, so the callback runs immediately without a loading count.
			this.mDisconnectCallback();
			this.mDisconnectCallback = null;
			return;
		}

		Loading.AddCount();
		PhotonNetwork.Disconnect();
	}

	// 切断成功
	private void OnDisconnectedFromPhoton()
	{
		Loading.SubCount();
		if(this.mDisconnectCallback != null) {
			this.mDisconnectCallback();
			this.mDisconnectCallback = null;
		}

		// The object destroys itself once disconnected.
		DestroyImmediate(gameObject);
	}
	
	// もう一人のプレイヤーが離れた
	private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		// ルームマスターが退室したら解散。
		if(this.masterName.Equals(otherPlayer.name)) {
			// masterName was recorded when the room was joined; if that player leaves, the room is
			// marked Disbanded.
			this.SetTeamStatus(TeamStatus.Disbanded);
		}
	}

	// ルーム作成
	public void CreateRoom(Data_quest quest, Data_team team, string keyword, Action<bool> callback)
	{
		// ルーム作成のコールバック保持
		this.mRoomCallback = callback;

		// Balanced by SubCount in OnJoinedRoom or OnPhotonCreateRoomFailed.
		Loading.AddCount();
		
		// ルームオプション
		RoomOptions roomOptions = new RoomOptions(){
			isVisible = true, // ルームを一覧に表示
			isOpen = true, // 入室可能
			maxPlayers = (byte)team.max_slot, // 最大数
		};

		// カスタムルームプロパティ
		var customProperties = new ExitGames.Client.Photon.Hashtable();
		// Stores the team's initial status as an integer string, which is the form GetTeamStatus
		// parses.
		customProperties.Add(Priratix.RoomProperties.team_status_cd.ToString(), ((int)team.team_status_cd).ToString());
		roomOptions.customRoomProperties = customProperties;
		
		// ルーム作成
		PhotonNetwork.CreateRoom(team.trn_team_id.ToString(), roomOptions, null);
	}

	// ルーム入室
	public void JoinRoom(UInt64 teamId, Action<bool> callback)
	{
		// ルーム作成のコールバック保持
		this.mRoomCallback = callback;
		
		// The room name is the team id, the same string CreateRoom uses.
		Loading.AddCount();

		// 部屋名はチームID
		PhotonNetwork.JoinRoom(teamId.ToString());
	}

	// ルーム入室成功
	private void OnJoinedRoom()
	{
		Loading.SubCount();
		// Kept for OnPhotonPlayerDisconnected to detect the master leaving.
		this.masterName = PhotonNetwork.masterClient.name;

		// コールバック呼び出し
		if(this.mRoomCallback != null) {
			this.mRoomCallback(true);
			this.mRoomCallback = null;
		}
	}
	
	// ルーム作成失敗
	private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		string msg = "OnPhotonCreateRoomFailed: ";
		if(codeAndMsg != null && codeAndMsg.Length >= 2) {
			// Photon supplies the code at index 0 and the message at index 1, giving
			// "message(code)".
			msg += codeAndMsg[1].ToString()+"("+codeAndMsg[0].ToString()+")";
		}
		Loading.SubCount();
		Alert(msg, idx => 
              {
                this.mRoomCallback (false);
                this.mRoomCallback = null; 
		});
	}

	// ルーム入室失敗
	private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		string msg = "OnPhotonJoinRoomFailed: ";
		if(codeAndMsg != null && codeAndMsg.Length >= 2) {
			msg += codeAndMsg[1].ToString()+"("+codeAndMsg[0].ToString()+")";
		}
		Loading.SubCount();
		Alert(msg, idx => 
              {
                this.mRoomCallback (false);
                this.mRoomCallback = null; 
		});
	}

	// ルーム退室
	public void LeaveRoom(Action callback)
	{
		// コールバック保持
		this.mLeaveCallback = callback;
		
		// 入室してたら
		if(this.inRoom) {
			// Completion arrives via OnJoinedLobby, which calls the stored leave callback.
			Loading.AddCount();
			PhotonNetwork.LeaveRoom();
		}
		else {
			this.mLeaveCallback();
			this.mLeaveCallback = null;
		}
	}

	// ルーム退室時に呼ばれる
	private void OnLeftRoom()
	{
	}

	// どっかで失敗
	private void OnConnectionFail(DisconnectCause cause)
	{
		// After the alert the my-page is loaded with "reset" set to true, which makes MenuMypage
		// reset the menu stack.
		Loading.SubCount();
		Alert("OnConnectionFail: "+cause.ToString(), idx =>
              {
                //ルーム作成失敗、ルーム参加失敗、Disconnectされた時にマイページに戻る
                var data = new Hashtable();
                data ["reset"] = true;
                SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuMypage", data);
		});
	}

	// スタンプ送信
	public void SendStamp(string stamp)
	{
		// SE再生
		SoundManager.PlaySE(SEID.PUSH1);
		
		// スタンプを表示
		this.photonView.RPC("RecvStamp", PhotonTargets.Others, player.name, stamp);
		// The RPC targets other players only, so the sender shows its own stamp locally.
		if(this.multiRoom != null) {
			this.multiRoom.SetStamp(player.name, stamp);
		}
	}

	// スタンプ受信
	[RPC]
	public void RecvStamp(string name, string stamp)
	{
		// スタンプを表示
		if(this.multiRoom != null) {
			this.multiRoom.SetStamp(name, stamp);
		}
	}

	// 解散/出撃/帰還
	public void SetTeamStatus(TeamStatus status)
	{
		// Writes the status as an integer string into the room properties shared with all players.
		var ht = this.room.customProperties;
		ht[Priratix.RoomProperties.team_status_cd.ToString()] = ((int)status).ToString();
		this.room.SetCustomProperties(ht);
	}
	public TeamStatus GetTeamStatus()
	{
		var ht = this.room.customProperties;
		// Reverses SetTeamStatus. For example, a stored "2" returns (TeamStatus)2.
		int status = int.Parse((string)ht[Priratix.RoomProperties.team_status_cd.ToString()]);
		return (TeamStatus)status;
	}

	// エラー表示
	void Alert(string errorMsg, Action<int> callback)
	{
		// The passed message is replaced by the localized generic error text, so the popup shows
		// only that text.
		errorMsg = Global.GetText("PopUp_Photon_Error");
		PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), errorMsg, callback );
	}
}
