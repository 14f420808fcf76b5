/*
 * A debug singleton that lives across scenes, holds battle debug switches, and offers a shortcut
 * that starts a quest on the server and reports it finished as if every enemy were defeated.
 * BattleCarried sends quest/start, stores the reply in Global.quest_start, then launches
 * DebugQuestResult. DebugQuestResult builds a result from that reply's enemy data, sends
 * quest/result, closes the menu root if present and loads the MenuQuestResult scene. Update calls
 * the two display helpers on a two-finger touch or a Z key press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity adds a DebugManager to the same GameObject if it is missing.
/// </summary>
[RequireComponent(typeof(DebugManager))]
public class GuardiansDebugManager : SingletonMonoBehaviour<GuardiansDebugManager>
{

	/// <summary>
	/// Starts true and is set true again for the first instance in Awake.
	/// </summary>
	public bool enemyAttackFlag = true;		// 敵の攻撃可能フラグ
	public bool cameraMoveFlag = true;		// カメラの移動フラグ

	/* バトルデバッグ用 */
	// ステータス操作用
	public bool				pStatusCFlag;			// プレイヤーの倍率制限解除フラグ
	// デバッグ窓開く
	public bool				pWeaponStateFlag;		// プレイヤーの武器ステートWindow登録用Flag
	public bool				eWeaponStateFlag;		// エネミーの武器ステートWindow登録用Flag
	// まわりの再流動select
	public DebugCtrlDornevia.eFluctuationType	fluctuationType;

	/*
	 * Awakeメソッド
	 */
	void Awake()
	{
		// Captured before base.Awake so that the block below runs only for the instance that first
		// registers as the singleton.
		bool isAlready = isInstance;
		base.Awake();
		if (isAlready == false && isInstance == true)
		{
			DontDestroyOnLoad(this);

			// 初期化処理
			enemyAttackFlag = true;
		}
	}

	/*
	 * Starメソッド
	 */
	void Start()
	{
		DebugManager debug = DebugManager.Instance;
	}


	/*
	 * 更新
	 */
	void Update()
	{
		// GetKeyDown below fires only on the frame Z goes down.
		if (InputManager.IsTouch(TouchInfo.Finger2))
		{
			// 2指タッチでFPS表示のON/OFF
			DispFPS();
			// ビルド日時表示のON/OFF
			DispBuildTime();
		}

		// キーボードでの操作
		if (Input.GetKeyDown(KeyCode.Z))
		{
			// ZキーでFPS表示のON/OFF
			DispFPS();
			// ビルド日時表示のON/OFF
			DispBuildTime();
		}
	}

	/*
	 * デバッグ表示.
	 */
	void DispFPS()
	{
		if (DebugManager.IsEnableState(DebugManager.eState.EnableDebug_DispFps))
		{
		}
	}

	/*
	 * デバッグ表示.
	 */
	void DispBuildTime()
	{
        if (DebugManager.IsEnableState(DebugManager.eState.EnableDebug_DispBuildTime))
        {
        }
    }

	// クエストステップを直接リクエストしてバトルに入る
	public IEnumerator BattleCarried(Data_supporter _support, Data_quest_step _step)
	{
		bool endFlag = false;
		Api_mypage mypage = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage;

		// サーバーに送るハッシュ
		System.Collections.Hashtable befhash = new System.Collections.Hashtable();
		befhash["usr_user_id"]        = Global.user.id;
		// The first deck in the mypage list is always used; an empty deck list throws here.
		befhash["deck_no"]            = mypage.deck_list[0].deck_no;
		befhash["mst_quest_step_id"]  = _step.mst_quest_step_id;
		befhash["helper_usr_user_id"] = _support.usr_user_id;
		// Request returns before the reply arrives; the loop below polls endFlag each frame and
		// never ends if the callback never runs.
		Api.Request("quest/start", befhash,
			delegate(object result)
			{
				Global.quest_start = new Api_quest_start(result);
				Global.team_data = null;
				endFlag = true;
			}
		);
		while(!endFlag) yield return null;


		// Started as a separate coroutine and not awaited, so BattleCarried finishes right after
		// this line.
		StartCoroutine( DebugQuestResult() );
	}


	/*
	 * クエスト結果情報のリクエストと表示
	 */
	private IEnumerator DebugQuestResult()
	{
		bool endFlag = false;
		Req_quest_result quest_result = new Req_quest_result();
		Req_use_item_list use_item_list = new Req_use_item_list();

		quest_result.continue_count = 0;								// コンティニュー回数

		// 敵討伐数情報作成
		Dictionary<ulong, Req_quest_result.Data_defeat_enemy> enemyDic = new Dictionary<ulong, Req_quest_result.Data_defeat_enemy>();

		uint zill = 0;
		uint mana = 0;
		uint exp = 0;
		// Walks every enemy in every team of the started quest and treats each one as defeated.
		foreach(var team in Global.quest_start.enemy_team)
		{
			foreach(var data in team.enemy_list)
			{
				// Counts kills per mst_enemy_id: enemies A, A, B give A a count of 2 and B a count
				// of 1.
				if(enemyDic.ContainsKey(data.mst_enemy_id))
				{
					// 辞書に持っていたら、加算
					enemyDic[data.mst_enemy_id].defeat_count++;
				}
				else
				{
					// 辞書になかったら、新規追加
					Req_quest_result.Data_defeat_enemy req = new Req_quest_result.Data_defeat_enemy();
					req.defeat_count = 1;
					req.mst_enemy_id = data.mst_enemy_id;

					enemyDic.Add(data.mst_enemy_id, req);
				}
				// 獲得ゼル、マナ、経験値
				zill += data.get_zill;
				mana += data.get_mana;
				exp += data.get_exp;

				// Enemies with a non-zero drop rarity add their unique id as a collected treasure.
				if(data.drop_rarity_cd != 0)
				{
					quest_result.AddGetTreasure(data.enemy_unique_id);
				}
			}
		}
		foreach(Req_quest_result.Data_defeat_enemy data in enemyDic.Values)
		{
			quest_result.defeat_enemy_data.Add(data);
		}

		quest_result.get_zill = zill;
		quest_result.get_mana = mana;
		quest_result.get_exp = exp;



		// サーバーに送る
		System.Collections.Hashtable afthash = new System.Collections.Hashtable();
		afthash["usr_user_id"] = Global.user.id;
		afthash["mst_quest_step_id"] = Global.quest_start.mst_quest_step_id;
		afthash["quest_result"] = quest_result.ToJson();
		// The item list is sent as built, with nothing added to it.
		afthash["use_item_list"] = use_item_list.ToJson();
		Api.Request("quest/result", afthash,
			delegate(object result)
			{
				Global.quest_result = new Api_quest_result(result);
				// The menu root is asked to exit only if it exists; the wait loop below then holds
				// the scene load until its instance is gone.
				if (SingletonMonoBehaviour<MenuUIRoot>.isInstance)
                {
                    SingletonMonoBehaviour<MenuUIRoot>.Instance.Exit();
                }
                endFlag = true;
			}
		);
		while(!endFlag) yield return null;

		// メニューシーンが登録されていたら待つ
		// ※アドベント対応
		while (SingletonMonoBehaviour<MenuUIRoot>.isInstance == true)
		{
			yield return null;
		}

		// ロード
		App.LoadLevel("MenuQuestResult");
	}
}
