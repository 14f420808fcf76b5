/*
 * Base class for stacked kingdom menus that share one MenuKingdomCommon object, which carries the
 * NPC character, the background and the panel depth. Start pushes the menu and takes the shared
 * object from the data passed by the previous menu. When nothing was passed, the menu loads the
 * common menu itself. LoadKingdomMenu hands the shared object on to the next menu. The exit and
 * pop callbacks reparent it and, when returning to a kingdom menu, reapply that menu's NPC message
 * and background.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スタック式王国メニューのベースメニュー
/// </summary>
public class MenuKingdomBehaviour : MenuBehaviour {

	/// <summary>
	/// 王国共通のComponent
	/// </summary>
	/// <value>The kingdom common.</value>
	protected MenuKingdomCommon kingdomCommon { get; set; }
	
	/// <summary>
	/// ＮＰＣメッセージ情報
	/// </summary>
	/// <value>The npc message.</value>
	protected MenuNpcMessage npcMessage { get; set; }

	/// <summary>
	/// 背景Texture
	/// </summary>
	[HeaderAttribute("---背景Texture")]
	[SerializeField]
	private Texture _textureBackground;

	#region -- プロパティ --

	/// <summary>
	/// NPCメッセージが表示されている時間
	/// </summary>
	/// <value>The npc message disp time.</value>
	public virtual float npcMessageDispTime {
		get {
			return 0.0f;
		}
	}

	/// <summary>
	/// 建設が完了しているか
	/// </summary>
	/// <value><c>true</c> if build complete check; otherwise, <c>false</c>.</value>
	public virtual bool buildCompleteCheck {
		get {
			return false;
		}
	}

	/// <summary>
	/// 背景画像を返す
	/// </summary>
	/// <value>The texture background.</value>
	public Texture textureBackground {
		get{
			return this._textureBackground;
		}
	}

	#endregion

	/// <summary>
	/// True when a previous kingdom menu passed the shared object in, so popping this menu returns
	/// to another kingdom menu.
	/// </summary>
	private bool isBackMenuKingdom;

	protected void Awake () {
		base.Awake();
		npcMessage = GetComponent<MenuNpcMessage>();
	}

	protected void Start () {
		base.Start();
		menuRoot.PushMenu(this, PushCallback);
		kingdomCommon = menuRoot.LastData ("MenuKingdomCommon") as MenuKingdomCommon;
		// Without a passed object, the common menu is loaded with this menu in its data. Otherwise
		// the shared object takes this panel's depth and background, and the NPC message is shown.
		if (kingdomCommon == null) {
			Hashtable lastData = new Hashtable();
			lastData.Add("MenuKingdomBehaviour", this);
			menuRoot.LoadMenu("MenuKingdomCommon", lastData);
			this.isBackMenuKingdom = false;
		} else {
			this.isBackMenuKingdom = true;
			kingdomCommon.SetPanelDepth(panel.depth);
			kingdomCommon.SetTextureBackground(textureBackground);
			SetNpcMessage();
		}
		homeCallback = ExitCallback;
		exitCallback = ExitCallback;
		insMenuCallback = this.InsMenuCallback;
	}
	
	void OnDestroy() {
		kingdomCommon = null;
	}

	/// <summary>
	/// ＮＰＣメッセージのセットを行う
	/// </summary>
	public void SetNpcMessage () {
		// Menus without a MenuNpcMessage component clear the NPC message.
		if (npcMessage != null) {
			kingdomCommon.npcCharacter.SetMessage (npcMessage.GetMessageData (), npcMessageDispTime);

		} else {
			kingdomCommon.npcCharacter.SetMessage (null, 0f);
		}
	}

	public void SetKingdomCommon (MenuKingdomCommon kingdomCommon) {
		kingdomCommon.SetPanelDepth(panel.depth);
		this.kingdomCommon = kingdomCommon;
	}

	/// <summary>
	/// 建設が完了したら呼ばれる
	/// </summary>
	public virtual void BuildComplete () {}

	/// <summary>
	/// スタックプッシュのコールバック
	/// </summary>
	public virtual void PushCallback () {
		// Moves the shared object under this menu's parent and starts its ConnectionEnd coroutine.
		kingdomCommon.SetParent(this.transform.parent);
		StartCoroutine(kingdomCommon.ConnectionEnd());
	}

	/// <summary>
	/// 戻るボタンのコールバック
	/// </summary>
	/// <param name="_end">End.</param>
	public virtual void ExitCallback (System.Action _end) {
		kingdomCommon.SetParent(this.transform);
		if (_end != null) {
			_end();
		}
	}

	/// <summary>
	/// スタックポップのコールバック
	/// </summary>
	/// <param name="_end">End.</param>
	public virtual void InsMenuCallback (System.Action _end) {
		// Returning to a kingdom menu reparents the shared object under this menu's parent;
		// otherwise ExitCallback parents it under this menu. After the pop, the menu then on top
		// is used as a MenuKingdomBehaviour whose NPC message and background are reapplied.
		if (isBackMenuKingdom) {
			kingdomCommon.SetParent(this.transform.parent);
			if (_end != null) {
				_end();
			}
		} else {
			ExitCallback(_end);
		}
		menuRoot.PopMenu();
		if (isBackMenuKingdom) {
			var menuKindom = menuRoot.menuStack.Peek() as MenuKingdomBehaviour;
			menuKindom.SetNpcMessage();
			kingdomCommon.SetTextureBackground(menuKindom.textureBackground);
		}
	}
	
	/// <summary>
	/// 王国メニューをロードする 
	/// </summary>
	/// <param name="menuScene">Menu scene.</param>
	/// <param name="lastData">Last data.</param>
	public void LoadKingdomMenu(string menuScene, Hashtable lastData) {
		// A null lastData is replaced so the shared object is always passed under the
		// MenuKingdomCommon key, which the next menu's Start reads.
		if (lastData == null) {
			lastData = new Hashtable();
		}
		lastData["MenuKingdomCommon"] = this.kingdomCommon;
		menuRoot.LoadMenu(menuScene, lastData);
		this.kingdomCommon.SetParent(this.transform.parent);
	}
}
