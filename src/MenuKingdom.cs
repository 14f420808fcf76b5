using UnityEngine;
using System.Collections;

/// <summary>
/// プレハブ
/// </summary>
public class MenuKingdom : MenuKingdomBehaviour {

	/// <summary>
	/// ボタンが押されたか
	/// </summary>
	private bool isButtonPush = false;

	#region -- プロパティ --

	/// <summary>
	/// 購入が完了しているか
	/// </summary>
	public override bool buildCompleteCheck {
		get {
			return true;
		}
	}

	#endregion

	// Use this for initialization
	void Awake () {
		base.Awake();
		// The kingdom music starts on entry; leaving the kingdom puts back track 1.
		SoundManager.PlayBGM(1012);
	}
	
	void Start () {
		base.Start();
		header = UtilText.GetText("Kingdom_Top_Bar");
		menuRoot.global.SetHeader(header);
	}
	
	// Update is called once per frame
	void Update () {
		if (isButtonPush == true) {
			isButtonPush = false;
		}
	}

	/// <summary>
	/// 無効になったら呼ばれる
	/// </summary>
	void OnDisable () {
	}

	/// <summary>
	/// 破棄されるたら呼ばれる
	/// </summary>
	void OnDestroy() {
		SoundManager.PlayBGM(1);
	}
	
	/// <summary>
	/// ボタンのタッチ制御を行う
	/// </summary>
	/// <returns><c>true</c>, if button push is 操作キャンセル, <c>false</c> otherwise.</returns>
	bool IsButtonPush()
	{
		// One-frame guard against double taps; Update clears it.
		if( isButtonPush == true )	return true;
		isButtonPush = true;
		return false;
	}
	
	/// <summary>
	/// 王国拡張
	/// </summary>
	public void OnKingdomReconstructionClicked() {
		if (IsButtonPush()) {
			return;
		}
		SoundManager.PlaySE(6,false);
		LoadKingdomMenu("MenuKingdomReconstruction", null);
	}
	
	/// <summary>
	/// アイテム精錬
	/// </summary>
	public void OnItemCreateClicked() {
		if (IsButtonPush()) {
			return;
		}
		SoundManager.PlaySE(6,false);
		Hashtable lastData = new Hashtable();
		// The workshop panel is placed one below the shared kingdom panel.
		lastData["depth"] = ((MenuKingdomCommon.Instance.GetComponent<UIPanel>().depth) - 1);
		LoadKingdomMenu("MenuItemCreate", lastData);
	}

	/// <summary>
	/// ジュエル精錬クリックイベント
	/// </summary>
	public void OnJewelCreateClicked () {
		if (IsButtonPush()) {
			return;
		}
		SoundManager.PlaySE(6,false);
		Hashtable lastData = new Hashtable();
		lastData["depth"] = ((MenuKingdomCommon.Instance.GetComponent<UIPanel>().depth) - 1);
		LoadKingdomMenu("MenuJewelCreate", lastData);
	}

	/// <summary>
	/// 素材集め
	/// </summary>
	public void OnMaterialCollectClicked () {
		if (IsButtonPush()) {
			return;
		}
		SoundManager.PlaySE(6,false);
		LoadKingdomMenu("MenuMaterialCollect", null);
	}
	
	/// <summary>
	/// 倉庫へ
	/// </summary>
	public void OnStorageButton() {
		if (IsButtonPush()) {
			return;
		}
		SoundManager.PlaySE(6,false);
		LoadKingdomMenu("MenuWarehouseTop", null);
	}

}
