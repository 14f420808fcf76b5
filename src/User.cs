/*
 * Holds the player's account data and sound settings and persists them to a binary "save" file
 * under Util.GetDocumentPath() through FileManager. Save writes and Load reads the same fields in
 * the same order, while ore and regulation_cd are never stored. Load creates a default file when
 * none exists, and either error callback resets the in-memory values with Init before reporting
 * false.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// ユーザーデータ情報を管理するクラス
/// </summary>
public class User
{
    /// <summary>ユーザーデータの保存パス</summary>
    private string SAVE_FILE { get { return Path.Combine(Util.GetDocumentPath(), "save"); } }
    /// <summary>音量ボリュームの最大値</summary>
    public uint MAX_VOLUME { get { return 10; } }

    /// <summary>ユーザーID</summary>
    public ulong id { get; set; }
    /// <summary>紹介コード</summary>
    public ulong invitation_code { get; set; }
    /// <summary>ユーザー名</summary>
    public string name { get; set; }
    /// <summary>ログイン認証ハッシュ</summary>
    public string loginHash { get; set; }
    /// <summary>マスターバージョン</summary>
    public uint mstVersion { get; set; }
    /// <summary>BGMボリューム</summary>
    public uint bgmVolume { get; set; }
    /// <summary>SEボリューム</summary>
    public uint seVolume { get; set; }
    /// <summary>ボイスボリューム</summary>
    public uint voiceVolume { get; set; }

    public uint pushFlag { get; set; }

    public uint ore { get; set; }
    public byte regulation_cd { get; set; }

    /// <summary>既に新規アカウントを作っているか</summary>
    public bool isExists { get { return id != 0 && !string.IsNullOrEmpty(loginHash); } }
    

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public User()
    {
        Init();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
    {
        id = 0;
        invitation_code = 0;
        name = string.Empty;
        loginHash = string.Empty;
        mstVersion = 0;
        bgmVolume = MAX_VOLUME;
        seVolume = MAX_VOLUME;
        voiceVolume = MAX_VOLUME;
        // Push notifications default to on (1). ore is not set here, so a new instance keeps 0.
        pushFlag = 1;
        regulation_cd = 0;
    }

	/// <summary>
	/// ユーザー情報のリセット
	/// ※pushFlagは残す
	/// </summary>
	public void ResetUserOnly()
	{
		// Loading first brings mstVersion and pushFlag in from the file; neither is reset below,
		// so both survive the synchronous Save. If no file exists, Load writes the defaults before
		// the clearing runs.
		Load (false, null);
		id = 0;
		invitation_code = 0;
		name = string.Empty;
		loginHash = string.Empty;
		bgmVolume = MAX_VOLUME;
		seVolume = MAX_VOLUME;
		voiceVolume = MAX_VOLUME;
        regulation_cd = 0;
		Save (false, null);
	}

    /// <summary>
    /// ユーザー情報のリセット
    /// </summary>
    public void Reset()
    {
        // Only deletes the file and resets memory; no new file is written until Save or Load runs.
        if (FileManager.IsFileExists(SAVE_FILE))
            FileManager.DeleteFile(SAVE_FILE);

        Init();
    }

    /// <summary>
    /// セーブ処理（アプリが止まるようであれば非同期でなく、同期的に行う）
    /// </summary>
    public void Save(bool isAsync = false, System.Action<bool> callback = null)
    {
        // The write order must match Load's read order exactly; BinaryWriter writes each string
        // with a length prefix and each number at its fixed width.
        FileManager.WriteBinary(SAVE_FILE, (bw) =>
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(loginHash);
            bw.Write(mstVersion);
            bw.Write(bgmVolume);
            bw.Write(seVolume);
            bw.Write(voiceVolume);
            bw.Write(pushFlag);
            bw.Write(invitation_code);
        },
        (error) =>
        {
            // A failed write also resets the in-memory values to defaults before callback(false).
            Init();
            if (callback != null)
                callback(false);
        },
        () =>
        {
            if (callback != null)
                callback(true);
        }, isAsync);
    }

    /// <summary>
    /// ロード処理
    /// </summary>
    public void Load(bool isAsync = false, System.Action<bool> callback = null)
    {
        // With no file present, defaults are written synchronously and the callback receives that
        // save's result, whatever isAsync was.
        if (!FileManager.IsFileExists(SAVE_FILE))
        {
            Reset();
            Save(false, callback);
            return;
        }

        FileManager.ReadBinary(SAVE_FILE, (br) =>
        {
            // Reads mirror Save's order. A shorter file makes BinaryReader throw
            // EndOfStreamException partway through, after some fields have already been assigned.
            id              = br.ReadUInt64();
            name            = br.ReadString();
            loginHash       = br.ReadString();
            mstVersion      = br.ReadUInt32();
            bgmVolume       = br.ReadUInt32();
            seVolume        = br.ReadUInt32();
            voiceVolume     = br.ReadUInt32();
            pushFlag        = br.ReadUInt32();
            invitation_code = br.ReadUInt64();
        },
        (error) =>
        {
            // A failed read replaces any partly read values with defaults before callback(false).
            Init();
            if (callback != null)
                callback(false);
        },
        () =>
        {
            if (callback != null)
                callback(true);
        }, isAsync);
    }

}
