/*
 * Serves as the guardian menu hub, where each click handler is first screened by IsButtonPush,
 * then plays a sound effect and asks menuRoot to load another menu, several of them with a
 * GuardianListPattern parameter. Start waits for mypage, registers the menu, sets the header and
 * back button, and during the gacha-result or reinforcement tutorial hands the reinforcement
 * button to the tutorial coroutine. The isButtonPush flag is set by an accepted click and cleared
 * in Update, so clicks are locked only briefly. New flags on cards are cleared when the menu is
 * re-enabled after setup and when it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class MenuGuardianMenuList : MenuBehaviour
{
	[Header("---グローバルヘッダの下と位置を合わせるObject")]
	[SerializeField] Transform tsMenuTop;

	[Header("---チュートリアルで使う強化のボタン")]
	[SerializeField] GameObject ReinforcementButton;

	// ボタン連打防止フラグ
	private bool isButtonPush;

	// 初期化フラグ
	private bool isInitEnd;

	// 編成
	public void OnOrganizationClicked()
	{

		if (IsButtonPush()) { return; }
		// SE
		SoundManager.PlaySE(6);

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianOrganization");
	}

	// 強化
	public void OnReinforcementClicked()
	{
		// During the reinforcement tutorial this is the only button let through, and it is
		// disabled after the first tap that goes through so the tutorial cannot be entered twice.
		bool isNowProgressReinforcement = TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement);

		// Passing true marks this as the one click the reinforcement tutorial may let through,
		// unless a tutorial popup is open.
		if (IsButtonPush(isNowProgressReinforcement)) { return; }

		// クリックしたらボタンを押せないようにする
		if (isNowProgressReinforcement)
		{
			ReinforcementButton.GetComponent<UIButton>().enabled = false;
		}

		// SE
		SoundManager.PlaySE(6);

		// パラメーター
		var param = new Hashtable();
		param["GuardianListPattern"] = GuardianListPattern.Reinforcement_BaseList;

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianListReturn", param);
	}

	// 宝珠
	public void OnJewelClicked()
	{
		if (IsButtonPush()) { return; }
		// SE
		SoundManager.PlaySE(6);

		// パラメーター
		var param = new Hashtable();
		param["GuardianListPattern"] = GuardianListPattern.Jewel;

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianListReturn", param);
	}

	// リストへ戻るボタン
	public void OnListReturnClicked()
	{
		if (IsButtonPush()) { return; }
		// SE
		SoundManager.PlaySE(6);

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianListReturn");
	}

	// 進化ボタン
	public void OnEvolutionButton()
	{
		if (IsButtonPush()) { return; }
		// SE
		SoundManager.PlaySE(6);

		// パラメーター
		var param = new Hashtable();
		param["GuardianListPattern"] = GuardianListPattern.Evolution_list;

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianListReturn", param);
	}

	// 図鑑ボタン
	public void OnPictorialBookClicked()
	{
		if (IsButtonPush()) { return; }
		// SE
		SoundManager.PlaySE(6);

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianPictorialBook");
	}

	// 終了コールバック
	public void ExitCallback(Action _end)
	{
		// Hides the title before running the caller's continuation, which may be null.
		menuRoot.global.DrawTitle(false, String.Empty);

		if (_end != null)
		{
			_end();
		}
	}

	// 初期化
	protected new void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Start is a coroutine so it can poll each frame until mypage exists; base.Start and all setup
	/// run only after that.
	/// </summary>
	IEnumerator Start()
	{
		//Mypageの準備ができるまで待つ
		while (menuRoot.global.mypage == null) { yield return null; }
		base.Start();

		// BGM
		SoundManager.PlayBGM(1013);

		// 終了コールバック設定
		exitCallback = ExitCallback;

		// 自分を登録
		menuRoot.PushMenu(this, null, true);

		// ヘッダー表示
		header = UtilText.GetText("Guardian_TitleBar");
		menuRoot.global.SetHeader(header);

		// 表示位置
		menuRoot.SetPosY(tsMenuTop, menuRoot.global.pointTop2);

		menuRoot.global.SetBackButton(true);

		// コンポジットイベント発生判定
		UtilGetTime getTime = new UtilGetTime();
		getTime.CompositeCampaignCheck();

		// Set only after setup, so the first OnEnable, which Unity calls before Start, skips
		// FileDelete.
		isInitEnd = true;

		// チュートリアル進行中
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.GachaResult)
			|| TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement))
		{
			// The coroutine runs on the MenuTutorial singleton, so it keeps running when this menu
			// is disabled.
			SingletonMonoBehaviour<MenuTutorial>.Instance.StartCoroutine(SingletonMonoBehaviour<MenuTutorial>.Instance.Reinforcement(ReinforcementButton));
		}
	}

	void Update()
	{
		// ボタン
		if (isButtonPush)
		{
			// Cleared on the next Update, so an accepted click blocks further clicks for about one
			// frame.
			isButtonPush = false;
		}
	}

	// 開かれたとき
	void OnEnable()
	{
		// Runs on every enable, including the first, to restore the back button once the menu is
		// fully shown.
		StartCoroutine(Wait());

		// 初回起動時以外はスキップ
		if (!isInitEnd) return;

		FileDelete();
	}

	// フェードアウト完了まで待つ
	IEnumerator Wait()
	{
		// A local x scale below 1 is taken as the opening transition still running.
		while (transform.localScale.x < 1f)
		{
			yield return null;
		}

		// ルートが存在したら更新
		if (menuRoot.global != null)
		{
			menuRoot.global.SetBackButton(true);
		}
	}

	// システム側でメニューが破棄されとき
	void OnDestroy()
	{
		FileDelete();

		// リソースの解除
		Resources.UnloadUnusedAssets();
		// Replaces the BGM started in Start.
		SoundManager.PlayBGM(1);
	}

	/// <summary>
	/// 新着用のファイルを削除
	/// </summary>
	private void FileDelete()
	{
		// New
		if (!menuRoot.global.mypage.card_list.Any(n => n.new_flag))
		{
			return;
		}

		// 中身があったら削除
		// newフラグを削除
		var DataNew = new UtilNewFlagControl();
		DataNew.Delete();
		// In-memory flags are cleared to match the deleted data, so the next call finds no new
		// card and returns early.
		menuRoot.global.mypage.card_list.Where(n => n.new_flag).ToList().ForEach(n =>
		{
			n.new_flag = false;
		});
	}

	/// <summary>
	/// Returns true to block a click. Outside the reinforcement tutorial, only a click already
	/// accepted since the last Update blocks. During that tutorial every click is blocked unless
	/// the caller passes true and no tutorial popup is open. An accepted click sets isButtonPush.
	/// </summary>
	bool IsButtonPush(bool tutoPassing_ = false)
	{
		if (isButtonPush == true)
		{
			return true;
		}

		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Reinforcement))
		{
			if (tutoPassing_ == false || TutorialManager.isPopupOpen())
			{
				return true;
			}
		}

		isButtonPush = true;
		return false;
	}
}
