/*
 * Shows one guardian's image inside a card frame that is created on first use, and animates it
 * between its framed size and an enlarged view. SetupFrame shows the blank texture, initializes
 * the frame and saves the default position and height for the draw pattern. Setup then loads the
 * card's own texture after the blank one and a short delay. GuardianSpriteExpansion reads
 * IsExpansion, moves and resizes the texture, scales the frame and calls GuardainTexScale on each
 * tween step to fade the background and frame. AnimFinish then sets the tap collider and panel
 * order, and OnDestroy releases the loaded texture keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Master;

/// <summary>
/// 選択したガーディアンの詳細画面
/// </summary>
public class GuardianDetailCardGroup : MonoBehaviour {

	[Header("---ガーディアン画像")]
	[SerializeField] private UITexture	guardianTexture;

	[Header("---カードのボタン")]
	[SerializeField] private UIButton _cardButton;

	[Header("---カードフレーム")]
	[SerializeField] private GameObject detailCardFramePrefab;
	/// <summary>
	/// Created on the first read of detailCardFrame and reused after that.
	/// </summary>
	private GuardianDetailCardFrame _detailCardFrame;

	[Header("---背景(グレーアウト)")]
	[SerializeField] private UISprite grayOutBG;

	[Header("---カードタップ判定用コライダー")]
	[SerializeField] private BoxCollider2D collider2D;
	
	private UIPanel panel;
	private bool isExpansion;
	/// <summary>
	/// Default texture position and height, saved by SetupFrame. The shrink tween returns to them,
	/// and GuardainTexScale uses height for the fade.
	/// </summary>
	private Vector2 pos;
	private int height;
	readonly float DefaultDetailSpriteX = -160.0f;
	readonly float DefaultDetailSpriteY = -197.0f;
	readonly float DefaultEtcSpriteX = -161.0f;
	readonly float DefaultEtcSpriteY = -182.0f;
	readonly float ExpansionSpriteY = -400.0f;
	readonly int ExpansionHeight = 800;
	/// <summary>
	/// Saved in Awake so that AnimFinish can restore the size after the enlarged view.
	/// </summary>
	Vector2 colliderSize = Vector2.zero;

	/// <summary>
	/// False while an expand or shrink tween runs. GuardianSpriteExpansion clears it and AnimFinish
	/// sets it again.
	/// </summary>
	bool isFinishAnim = true;
	public bool IsFinishAnim {
		get{ return isFinishAnim; }
	}

	[Header("---デフォルト時のフレーム画像サイズ (詳細専用)")]
	[SerializeField] private int DefaultDetailInitHeight = 360;

	[Header("---デフォルト時のフレーム画像サイズ(それ以外)")]
	[SerializeField] private int DefaultEtcInitHeight = 340;

	ulong mst_card_id;

	/// <summary>
	/// ResourcesLoad key for the card texture, released in OnDestroy. A value of 0 means nothing is
	/// held.
	/// </summary>
	private ulong texKey = 0;

	public UIButton cardButton {
		get{ return _cardButton; }
	}

	/// <summary>
	/// カードフレームプレハブをインスタンス化して、ガーディアンフレームを扱う
	/// </summary>
	/// <value>The detail card frame.</value>
	public GuardianDetailCardFrame detailCardFrame {
		get {
			if(_detailCardFrame == null) {
				// The clone is created once, moved to this object's layer and parented under the
				// card button. Later reads return the cached component.
				var guardianDetailCardFrame = Instantiate(detailCardFramePrefab) as GameObject;
				if(guardianDetailCardFrame == null) {
					return null;
				}
				Util.SetLayer(guardianDetailCardFrame, gameObject.layer);
				Util.Attach(cardButton.transform, guardianDetailCardFrame.transform);
				guardianDetailCardFrame.SetActive(true);
				_detailCardFrame = guardianDetailCardFrame.GetComponent<GuardianDetailCardFrame>();
				if(_detailCardFrame == null) {
					return null;
				}
			}
			return _detailCardFrame;
		}
	}

	public bool IsExpansion {
		get {
			return isExpansion;
		}
		set {
			isExpansion = value;
		}
	}

	private void Awake()
	{
		panel = GetComponent<UIPanel>();
		// 999 is the resting depth. GuardianSpriteExpansion raises it to 1010 when enlarging, and
		// AnimFinish restores it after shrinking.
		panel.depth = 999;

		colliderSize = collider2D.size;
	}

	private void Start() {
		detailCardFrame.gameObject.SetActive(true);
	}

	private void Update() {
	}

	private void OnDestroy()
	{
		// Releases both loaded textures. Setting each key back to 0 marks it as no longer held.
		if(texKey != 0) {
			ResourcesLoad.Unload(texKey);
			texKey = 0;
		}

		if(blankKey != 0) {
			ResourcesLoad.Unload(blankKey);
			blankKey = 0;
		}
	}

	/// <summary>
	/// ガーディアンのテクスチャを読み込んで表示する　(詳細専用)
	/// </summary>
	/// <param name="_mst_card_id">mst_card の ID</param>
	/// <returns></returns>
	private IEnumerator CreateCardDetailAtlas(ulong _mst_card_id) {
		string _texName = GuardiansUtil.GetTexCardName(_mst_card_id);

		// BLANKは表示が速い(外部読み込みでないので)のでとりあえずそれを表示しておく
		yield return StartCoroutine(CreateBlankCardAtlas());

		// カードがゆがんで見えるのを防ぐために少しディレイ掛けてから設置する
		yield return new WaitForSeconds(0.2f);

		// The callback stores the key whatever texture comes back. A null texture leaves the blank
		// image showing.
		yield return StartCoroutine(ResourcesLoad.LoadCardTexture(_texName, (key, tex) =>
		{
			texKey = key;

			if(null != tex) {
				guardianTexture.mainTexture = tex;
			}
		} ));
	}

	/// <summary>
	/// The blank texture is loaded once and cached, so later calls reuse blankTex without loading
	/// it again.
	/// </summary>
	private ulong blankKey = 0;
	Texture2D blankTex;
	/// <summary>
	/// blank_cardのテクスチャを使う
	/// </summary>
	/// <returns></returns>
	private IEnumerator CreateBlankCardAtlas() {
		// A nonzero key means the blank texture was loaded earlier.
		if(blankKey != 0uL) {
			guardianTexture.mainTexture = blankTex;
			yield break;
		}

		yield return StartCoroutine(ResourcesLoad.LoadCardTexture("blank_card", (key, tex) =>
		{
			blankKey = key;
			blankTex = tex;
			guardianTexture.mainTexture = tex;
		} ));
	}
	/// <summary>
	/// 詳細のカードそれぞれの枠のセットアップ
	/// </summary>
	/// <param name="_mst_card">mst_card.</param>
	/// <param name="_limitBreakCnt">限界突破数.</param>
	public void SetupFrame(mst_card _mst_card ,uint _limitBreakCnt,MenuGuardianDetail.eDrawPattern _ePattern)
	{
		// Started without waiting, so the blank texture may arrive after the frame setup below.
		StartCoroutine(CreateBlankCardAtlas());

		detailCardFrame.Init(_mst_card, _limitBreakCnt, _ePattern);
		// The Detail pattern places the texture at (-160, -197) with DefaultDetailInitHeight (360
		// by default). Other patterns use (-161, -182) with DefaultEtcInitHeight (340).
		if(_ePattern == MenuGuardianDetail.eDrawPattern.Detail) {
			pos = new Vector2(DefaultDetailSpriteX, DefaultDetailSpriteY);
			height = DefaultDetailInitHeight;
		} else {
			pos = new Vector2(DefaultEtcSpriteX, DefaultEtcSpriteY);
			height = DefaultEtcInitHeight;
		}
		guardianTexture.transform.localPosition = new Vector3(pos.x , pos.y);
		guardianTexture.height = height;
	}

	/// <summary>
	/// ガーディアンのセットアップ
	/// </summary>
	/// <param name="_mst_card">mst_card.</param>
	/// <param name="_isEvolution">進化後の場合はtrue.</param>
	public void Setup(mst_card _mst_card , bool _isEvolution , MenuGuardianDetail.eDrawPattern _ePattern) 
	{
		mst_card mstData = null;
		if(_isEvolution) {
			// For an evolved card, the image comes from the evolution target's master record.
			mstData = Global.master<mst_card>()[_mst_card.evolution_mst_card_id];
		} else {
			mstData = _mst_card;
		}

		mst_card_id = mstData.mst_card_id;
		StartCoroutine(CreateCardDetailAtlas(mst_card_id));
	}

	/// <summary>
	/// ガーディアンのテクスチャのスケールを更新する
	/// </summary>
	/// <param name="_value">ガーディアンの画像の高さの値</param>
	public void GuardainTexScale(float _value) {
		guardianTexture.height = (int)_value;

		// When expanding, rate = value / 800, so a value of 400 gives a gray-out alpha of 0.25 and
		// a frame alpha of 0.5. When shrinking, rate = 1 - height / value, so a height of 360 and
		// a value of 720 give 0.5. At a value of 360 the rate is 0, so the frame is fully visible
		// with no gray-out.
		float rate = 0;
		if(isExpansion) {
			rate = (_value) / ExpansionHeight;
		} else {
			rate = (height) / _value;
			rate = 1.0f - rate;
		}
		grayOutBG.alpha = rate * 0.5f;
		detailCardFrame.SetAlpha(1.0f - rate);
	}

	
	/// <summary>
	/// ガーディアンのアニメーション
	/// </summary>
	public void GuardianSpriteExpansion()
	{
		// Only enlarging raises the panel before the tween. When shrinking, the raised order stays
		// until AnimFinish lowers it.
		if(isExpansion) {
			panel.depth = 1010;
			panel.sortingOrder = 5;
		}

		Hashtable h = new Hashtable();
		// Expanding moves the texture to x = 0, y = -400. Shrinking returns it to the saved
		// default position.
		h.Add("x", isExpansion ? 0.0f : pos.x);
		h.Add("y", isExpansion ? ExpansionSpriteY : pos.y);
		h.Add("time", 0.5f);
		h.Add("isLocal", true);
		h.Add("easeType", "easeOutQuart");
		h.Add("loopType", "none");
		h.Add("ignoretimescale", true);
		iTween.MoveTo(guardianTexture.gameObject, h);

		detailCardFrame.Scaling(isExpansion);

		// ガーディアン拡大縮小
		h.Clear();
		// Tweens from the current height to 800 or to the default height. GuardainTexScale is
		// called on this object at each step and AnimFinish at the end.
		h.Add("from", guardianTexture.height);
		h.Add("to", isExpansion ? ExpansionHeight : height);
		h.Add("time", 0.5f);
		h.Add("isLocal", true);
		h.Add("easeType", "easeOutQuart");
		h.Add("loopType", "none");
		h.Add("ignoretimescale", true);
		h.Add("onupdate", "GuardainTexScale");
		h.Add("onupdatetarget", gameObject);
		h.Add("oncomplete", "AnimFinish");
		h.Add("oncompletetarget", gameObject);
		iTween.ValueTo(guardianTexture.gameObject, h);

		// Set after both tweens have started. AnimFinish sets it back to true.
		isFinishAnim = false;
	}

	public void AnimFinish() {
		isFinishAnim = true;
		if(isExpansion) {
			// The enlarged view gets a 640 by 1136 tap area. Shrinking restores the size saved in
			// Awake.
			collider2D.size = new Vector2(640,1136);
		}

		if(!isExpansion) {
			panel.depth = 999;
			panel.sortingOrder = 0;
			collider2D.size = colliderSize;
		}
	}
}
