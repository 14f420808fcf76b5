using UnityEngine;

public class Configuration {
	/// <summary> 定数 属性の数(属性相性に使う) </summary>
	public enum eAttrCd {
		/// <summary>
		/// The order matches the rows of ATTR_COLOR and ATTR_AFFINITY, which are indexed by this
		/// value.
		/// </summary>
		Blank, Fire, Water, Wind, Light, Dark, Metal, Gold, None
	};

	public enum eActionCd {
		forward, back, atk, def, idle, damage, dead, win, skill
		, run
		, backrun
		, atkloop
		, fdlanding
		, bklanding
        , stag
        , stiff
        , bounce
        , counter
        , standup
	}

	public enum eWeaponCd {
		None
        , Sword
        , Axe
        , Spear
        , Longsword
        , Bow
        , AttackShield
        , Shield
        , Cane
		, Enhance
		, Jamming
        , heal
        , Max
	};

	public enum eFriendCd {
		Drifter = 0,
		Follow = 1,
		Follower = 2,
		Friend = 3,
	}
	public enum eGuardianArts { None, WeaponType }

    public enum eSkillStatus {
        Disable = 0, AllRange = 1, FrontOnly = 2, RearOnly = 3,
    }

    public enum eAttrAffinityType {
        Same = 0, Weakness = 1, Tolerance = 2,
    }

    public enum eCardActionCd {
        None = 0,
        Attack, Break, Defense, Jam, Enhance, Heal, Rapid, Magic, Strengthen, Evolution, Sell, SkillStren,
        Max,
    }

    // 武器の距離
    public enum eAttackRange {
        Short,
        Long,
        Boss_one,
        Boss_two,
        Middle,
    }

    public enum eFluctuationType {     // 攻防時の揺らぎに使用 Normal = 通常, One = 1, Min = 下限値 Max = 上限値
		Normal, One, Min, Max
    };


	/// <summary>
	/// 各属性ごとの反映色.
	/// </summary>
	public static readonly Color32[] ATTR_COLOR = new Color32[]{
		new Color32(255, 255, 255, 255),	// ノーマル：白
		new Color32(255, 0, 0, 255),		// 炎　：赤
		new Color32(0, 255, 255, 255),		// 水　：青
		new Color32(0, 255, 127, 255),		// 風　：緑
		new Color32(255, 255, 0, 255),		// 光　：黄色
		new Color32(255, 0, 255, 255),		// 闇　：マゼンタ
		new Color32(255, 255, 255, 255),	// 金属：白
		new Color32(255, 255, 255, 255),	// 黄金：白
		new Color32(255, 255, 255, 255),
	};

	/// <summary>
	/// One row per attribute; Fire's row holds Wind and Water, Water's holds Fire and Wind, Wind's
	/// holds Water and Fire, so the three form a cycle, while Light and Dark each name only the
	/// other.
	/// </summary>
	public static readonly eAttrCd[,] ATTR_AFFINITY = new eAttrCd[,] {
		{ eAttrCd.Blank	, eAttrCd.Blank },									// ブランク
		{ eAttrCd.Wind	, eAttrCd.Water },									// 火
		{ eAttrCd.Fire	, eAttrCd.Wind	},									// 水
		{ eAttrCd.Water	, eAttrCd.Fire	},									// 風
		{ eAttrCd.Dark	, eAttrCd.Blank },									// 光
		{ eAttrCd.Light	, eAttrCd.Blank },									// 闇
		{ eAttrCd.Blank	, eAttrCd.Blank },									// 金属
		{ eAttrCd.Blank	, eAttrCd.Blank },
		{ eAttrCd.Blank	, eAttrCd.Blank },
	};
	/// <summary>
	/// Indexed by eWeaponCd and one entry shorter than it; Max has no entry.
	/// </summary>
	public static readonly uint[] WEAPON_SE = new uint[]{
		0,			// None
		19,			// 片手剣
		20,			// 両刃剣
		17,			// 槍
		16,			// チェーンソー
		18,			// 弓
		21,			// 攻撃用盾
		22,			// 盾
		23,			// 杖
		23,			// 回復
		23,			// 妨害
		23,			// 回復
	};

	/// <summary> 定数 UI用基準サイズ </summary>
	public static readonly float WIDTH = 640.0f;
	/// <summary> 定数 UI用基準サイズ </summary>
	public static readonly float HEIGHT = 1136.0f;
	
    /// <summary> 揺らぎ下限値 </summary>
    public static readonly float FLUCTUATION_MIN = 0.95f;
    /// <summary> 揺らぎ上限値 </summary>
    public static readonly float FLUCTUATION_MAX = 1.05f;
	/// <summary> スキルカード使用時の距離 </summary>
	public static readonly float USE_CARD_DISTANCE = 100.0f;
    /// <summary> アニメーションフレームレート </summary>
    public static readonly float ANIMATION_FRAMERATE = 30.0f;
    /// <summary> ブレイクタイムの必要値に与える累乗の値 </summary>
    public static readonly float BREAK_TIME_POW_COEFFICNT = 0.5f;
    /// <summary> ブレイクタイムに与える係数 </summary>
    public static readonly float BREAK_TIME_COEFFICNT = 4.5f;
	/// <summary> ブレイクタイムの最大時間 </summary>
    public static readonly float BREAK_MAX_TIME = 60.0f;
	/// <summary> ガード時のノックバックの文字列 </summary>
    public static readonly string GURAD_KNOCK_BACK_STR = "GuardKnockBack";
    /// <summary> 前後判定の境界線 </summary>
    public static readonly float FORWARD_BORDERLINE = 5.0f;
	/// <summary> 前後判定の線の位置 </summary>
    public static readonly float FORWARD_LINE = 0.0f;

    /// <summary> ガード時の最大ダメージ Max1.0f </summary>
    public static readonly float PLAYER_GUARD_DAMAGE_CUT = 0.5f;
    /// <summary> ガード時の最大ダメージ Max1.0f </summary>
    public static readonly float PLAYER_GUARD_DAMAGE_CUT_JG = 0.25f;    // ジャストガー
    /// <summary> ガード時の最大技ダメージ Max1.0f </summary>
    public static readonly float PLAYER_GUARD_SKILLDAMAGE_CUT = 0.5f;
    /// <summary> ガード時の最大技ダメージ Max1.0f </summary>
    public static readonly float PLAYER_GUARD_SKILLDAMAGE_CUT_JG = 0.25f;    // ジャストガード

	/// <summary> ブレイク量の上限 </summary>
    public static readonly int RUSH_MAX = 9999;
    /// <summary> スキルポイントの基準値 </summary>
    public static readonly int SKILL_ONE_VALUE = 100;
    /// <summary> １本目のブレイクゲージが満タンになる値 </summary>
    public static readonly int SKILL_GAUGE_MAX = 1000;
    /// <summary> 枠の画像の四角の場所すべて合わせた長さ </summary>
    public static readonly float SKILL_TEXTURE_UVMAX = 1024.0f;
    /// <summary> 枠の画像の次の四角を描写するのに足す値 </summary>
    public static readonly float SKILL_TEXTURE_UVDIFF = 0.1f;
	/// <summary> 勇者のエナジー回復量 </summary>
    public static readonly float ENERGY_RECIVERY_AMOUNT = 20.0f;
    /// <summary> 勇者のガード時の最大ダメージ </summary>
    public static readonly float ENEMY_GUARD_DAMAGE_CUT = 0.5f;
    /// <summary> 勇者のガード時の最大技ダメージ </summary>
    public static readonly float ENEMY_GUARD_SKILLDAMAGE_CUT = 0.75f;
    /// <summary> コンボの最大倍率 </summary>
    public static readonly float COMBO_COEFFICIENT_MAX = 3.0f;
    /// <summary> 連続攻撃の最大数 </summary>
    public static readonly int CONTINUOUS_ATTACK_MOTION_MAX = 3;
	/// <ruby> 行動の最大数設定 </ruby>
	public static readonly int RESTRICT_ABLITY_RANK = 12;
	/// <summary> 攻撃後の全体行動時間等 一定時間ごとに動くクラスのリミットを参照して飛ばす行動 </summary>
	public static readonly float[,] ATTACK_REJECT_TIME_LIST = {
		{ 0f, 0f, 0f }, 			// @
		{0.555f, 0.648f, 0.740f}, 	// 1
		{0.444f, 0.03f, 0.620f}, 	// 2
		{0.240f, 0.363f, 0.439f}, 	// 3
		{0.156f, 0.173f, 0.14f}, 	// 4
		{0.466f, 0.466f, 0.466f}, 	// 5

		{ 0f, 0f, 0f }, 			// @
		{0.431f, 0.549f, 0.686f}, 	// 7
		{0.595f, 0.714f, 0.928f}, 	// 8
		{0.595f, 0.714f, 0.928f}, 	// 9
		{0.595f, 0.714f, 0.928f}, 	// 10
		{0.595f, 0.714f, 0.928f}, 	// 11
	};

	/// <summary> 攻撃後の全体行動時間等 一定時間ごとに動くクラスのリミットを参照して飛ばす行動 </summary>
	public static readonly float[,] ATTACK_ACCEPT_TIME_LIST = {
		{ 0f, 0f, 0f }, 		// @
		{0.9f, 0.75f, 0.55f}, 	// 1
		{0.9f, 0.75f, 0.55f}, 	// 2
		{0.75f, 0.55f, 0.400f},	// 3
		{0.75f, 0.55f, 0.400f},	// 4
		{0.9f, 0.75f, 0.55f}, 	// 5

		{ 0f, 0f, 0f }, 		// @
		{0.90f, 0.75f, 0.55f}, 	// 7
		{0.9f, 0.75f, 0.55f}, 	// 8
		{0.9f, 0.75f, 0.55f}, 	// 9
		{0.9f, 0.75f, 0.55f}, 	// 10
		{0.9f, 0.75f, 0.55f}, 	// 11
	};

    /// <summary>
    /// The per-motion tables below hold twelve entries, rows 0 and 6 all zero, and the
    /// two-dimensional ones take three columns per row.
    /// </summary>
    public static readonly float DAMAGE_MAX_TIME = 1.2f;
    public static readonly float DAMAGE_MOTION_TIME = 0.94f;
    /// <summary>受付時間はUnitControllerで読んでいるので気をつけて書いてくだされ</summary>
    public static readonly float[] DAMAGE_REJECT_TIME = {
        0.0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f,
        0.0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f,
    };
    public static readonly float BOUNCE_MAX_TIME = 1.16f;
    /// <summary>受付時間はUnitControllerで読んでいるので気をつけて書いてくだされ</summary>
    public static readonly float[] BOUNCE_REJECT_TIME = {
        0.5f, 0.3f, 0.3f, 0.3f, 0.3f, 0.0f,
        0.0f, 0.3f, 0.0f, 0.0f, 0.0f, 0.0f,
    };
    /// <summary>受付時間はUnitControllerで読んでいるので気をつけて書いてくだされ</summary>
    public static readonly float[] COUNTER_REJECT_TIME = {
        0.0f, 0.45f, 0.45f, 0.45f, 0.45f, 0.45f,
        0.0f, 0.45f, 0.45f, 0.45f, 0.45f, 0.45f,
    };
	/// <summary> 攻撃時に上がるスキルポイントの量 </summary>
    public static readonly int[,] ADD_SKILL_POINT = {
        {0, 0, 0}, {140, 165, 180}, {125, 150, 165}, {80, 100, 125}, {50, 50, 50}, {135, 130, 130},
        {0, 0, 0}, {90, 120, 160}, {145, 155, 195}, {145, 155, 195}, {145, 155, 195}, {145, 155, 195},
    };
	/// <summary> 攻撃時に上がるブレイクポイントの量 </summary>
    public static readonly uint[,] ADD_BREAK_POINT = {
        {0, 0, 0}, {1, 1, 2}, {3, 3, 6}, {2, 2, 4}, {0, 0, 1}, {0, 0, 1},
        {0, 0, 0}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1},
    };
	/// <summary> 攻撃時にリセットされるガードの確率 </summary>
    public static readonly int[] FORCED_RESET_GUARD_PROB = {
        0, 0, 50, 40, 0, 0,
        0, 0, 0, 0, 0, 0,
    };
    /// <summary>
    /// Same row layout as ADD_SKILL_POINT: twelve rows, three columns each.
    /// </summary>
    public static readonly int[,] ADD_CHAIN_POINT = {
        {0, 0, 0}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 2}, {2, 2, 4},
        {0, 0, 0}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1}, {1, 1, 1},
    };

    /// <summary> カード選択枠 10 個 </summary>
	public static readonly int CARD_SELECT_MAX = 10;
	/// <summary> 進化素材 5個 </summary>
	public static readonly int EVOLUTION_MATERIAL_MAX = 5;

    public static readonly string CARD_BLANK_NAME = "blank_card";



	/// <summary> 所持オーブ枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_ORE = 9999;
	/// <summary> 所持ゼニ枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_ZILL = 999999999;
	/// <summary> 所持マナ枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_MANA = 999999999;
	/// <summary> 所持FP枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_FP = 999999999;
	/// <summary> 所持経験値枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_EXP = 999999999;
	/// <summary> 所持ABP枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_ABP = 99999;
	/// <summary> 所持アイテム枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_ITEM = 999;
	/// <summary> 所持素材枠 OverFlow Max 	</summary>
	public static readonly uint MAX_POSSESSION_MATERIAL = 999;
	/// <summary> 所持ジェム枠 OverFlow Max </summary>
	public static readonly uint MAX_POSSESSION_JEWEL = 99;



	/// <summary> お知らせトップURL</summary>
	public static readonly string WEB_INFO_INDEX = "web/info/index";
	/// <summary> 利用規約</summary>
	public static readonly string WEB_AGREEMENT = "web/contract/agreement";
	/// <summary> 著作権について</summary>
	public static readonly string WEB_COPYRIGHT = "web/contract/copyright";
	/// <summary> アプリケーション・プライバシーポリシー</summary>
	public static readonly string WEB_PRIVACY_POLICY = "web/contract/privacy";
	/// <summary> 特定商取引法に基づく表記</summary>
	public static readonly string WEB_SETTLEMENT = "web/contract/tokusyo";
	/// <summary> 資金決済法に基づく表記</summary>
	public static readonly string WEB_BUSINESS = "web/contract/shikin";
	/// <summary> ヘルプ・FAQトップ</summary>
	public static readonly string WEB_HELP_INDEX = "web/help/index";
    /// <summary> ガチャリスト</summary>
    public static readonly string WEB_GACHA_LIST = "web/gacha";
	/// <summary> 友達招待のトップ </summary>
	public static readonly string WEB_FRIEND_INVITAION = "web/friend";


	/// <summary> 売却時に最大まで選択できる数 </summary>
	public static readonly uint MAX_SELL_SELECT = 10;
    /// <summary> 限界突破の回数の最大 </summary>
    public static readonly uint MAX_LIMITBREAK_COUNT = 4;
    /// <summary> 限界突破での更新値 </summary>
    public static readonly uint LIMITBREAK_UP_LEVEL = 5;
    /// <summary> ガーディアンの最大レベル </summary>
    public static readonly uint MAX_LEVEL = 99;
	/// <summary> 最大レア度 </summary>
	public static readonly uint MAX_RARITY = 6;
	/// <summary> 浮動小数点の誤差 </summary>
	public static readonly float VALUE_AN_ERROR = 0.01f;	// 細かな誤差が気になるので 細かくした


	/// <summary> アプリバージョン </summary>
	public static string appVersion { get { return "1.0.1"; } }
	/// <summary> デバイス種別 </summary>
	public static int deviceCd { get { return Util.GetOSType(); } }
}
