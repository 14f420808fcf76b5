/*
 * Draws a card frame around a guardian image from the card's master data, all under one scaled
 * transform. Init stores the card and its limit-break count, picks the small scale from the draw
 * pattern and sets the name, the stars, the limit-break sprites, the weapon icon and the frame
 * sprite. Scaling then tweens that same transform between the small and large factors, so Init has
 * to run first or the shrink target stays 0. The depth setter puts the frame, name and background
 * one step above the given base, and the stars, limit-break sprites and icon two steps above it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Master;

public class GuardianDetailCardFrame : MonoBehaviour {

	[Header("---拡大縮小用")]
	[SerializeField] private Transform tsScale;

	[Header("---レアリティグループ")]
	[SerializeField] private UIWidget[] rarityArray;
	[SerializeField] private UIWidget rarityBG;

	[Header("---フレーム画像")]
	[SerializeField] private UISprite frameSprite;

	[Header("---アイコンフレーム")]
	[SerializeField] private UISprite[] lbSpriteArray;

	[Header("---武器+属性アイコン画像")]
	[SerializeField] private UISprite iconSprite;

	[Header("---ガーディアンの名前")]
	[SerializeField] private UILabel guardianName;

	[Header("---縮小時のカードフレーム倍率")]
	[SerializeField] float	scaling_detail_small = 0.41f;

	[Header("---縮小時のカードフレーム倍率")]
	[SerializeField] float	scaling_etc_small = 0.39f;

	[Header("---拡大時のカードフレーム倍率")]
	[SerializeField] float	scaling_big    = 0.925f;

	/// <summary>
	/// Set by Init from one of the two small factors. Scaling shrinks back to this value.
	/// </summary>
	private float scaling_small;

	public UISprite[] LimitBreakSpriteArray {
		get{ return lbSpriteArray; }
	}

	public bool nameEnable {
		set {
			guardianName.enabled = value;
		}
	}

	/// <summary>
	/// Reading returns the frame sprite's depth, which the setter stores as value + 1. Setting 10
	/// and then reading gives 11.
	/// </summary>
	public int depth {
		get {
			return frameSprite.depth;
		}
		set {
			frameSprite.depth = value + 1;
			guardianName.depth = value + 1;
			rarityBG.depth = value + 1;
			for(sbyte i = 0; i < rarityArray.Length; i++) {
				rarityArray[i].depth = value + 2;
			}
			for(sbyte i = 0; i < lbSpriteArray.Length; i++) {
				lbSpriteArray[i].depth = value + 2;
			}
			iconSprite.depth = value + 2;
		}
	}

	public uint limitBreakCount {
		get;
		private set;
	}

	public mst_card mstCard {
		get;
		private set;
	}

	public void Init(mst_card _mst_card) {
		Init(_mst_card, 0u);
	}

	public void Init(mst_card _mst_card, uint _limitBreakCount) {
		Init(_mst_card, _limitBreakCount, MenuGuardianDetail.eDrawPattern.Detail);
	}

	public void Init(mst_card _mst_card, MenuGuardianDetail.eDrawPattern _ePattern) {
		Init(_mst_card, 0, _ePattern);
	}

	public void Init(mst_card _mst_card, uint _limitBreakCount, MenuGuardianDetail.eDrawPattern _ePattern) {
		mstCard = _mst_card;
		limitBreakCount = _limitBreakCount;

		// The Detail pattern uses scaling_detail_small (0.41 by default) and every other pattern
		// uses scaling_etc_small (0.39). z stays 1.
		scaling_small = _ePattern == MenuGuardianDetail.eDrawPattern.Detail ? scaling_detail_small : scaling_etc_small;
		tsScale.localScale = new Vector3(scaling_small, scaling_small, 1.0f);

		// A null card only changes the name label. The stars, limit-break sprites, icon and frame
		// keep whatever they showed before.
		if(_mst_card == null) {
			guardianName.text = "blank_card";
			return;
		}

		guardianName.text = _mst_card.card_name;

		for(sbyte i = 0; i < rarityArray.Length; i++) {
			// Star i is lit when the rarity reaches i + 1. Rarity 3 with five star widgets lights
			// the first three.
			rarityArray[i].enabled = _mst_card.rarity >= (i + 1);
		}
		for(sbyte i = 0; i < lbSpriteArray.Length; i++) {
			// The same rule applies to limit breaks: a count of 2 lights the first two sprites,
			// and 0 lights none.
			lbSpriteArray[i].enabled = _limitBreakCount >= (i + 1);
		}

		// レアリティの数だけアイコンがある前提
		SetWeaponIcon(_mst_card);
		SetFrame(_mst_card.rarity);
	}

	/// <summary>
	/// 武器アイコン名をセットする
	/// </summary>
	/// <param name="_mst_card">mst card.</param>
	private void SetWeaponIcon(mst_card _mst_card) {
		iconSprite.spriteName = GuardiansUtil.GetWeaponIconName(_mst_card);
		iconSprite.MarkAsChanged();
	}

	/// <summary>
	/// スケールの設定
	/// </summary>
	/// <param name="_x">x軸</param>
	/// <param name="_y">y軸</param>
	public void SetScale(float _x,float _y) {
		// The two-argument Vector3 constructor sets z to 0, unlike the 1 that Init uses.
		tsScale.localScale = new Vector3(_x, _y);
	}

	/// <summary>
	/// 透明度の設定
	/// </summary>
	/// <param name="_alpha"></param>
	public void SetAlpha(float _alpha) {
		// This covers every UIWidget under the object, including the name, stars and icon. By
		// default GetComponentsInChildren skips inactive children.
		IEnumerable<UIWidget> widgetArray = gameObject.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in widgetArray)
			w.alpha = _alpha;
	}

	/// <summary>
	/// 色の設定
	/// </summary>
	/// <param name="_color"></param>
	public void SetColor(Color _color) {
		IEnumerable<UIWidget> widgetArray = gameObject.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in widgetArray)
			w.color = _color;
	}

	/// <summary>
	/// 限界突破の回数しだいで、アイコン表示が変わる
	/// </summary>
	/// <param name="_lbCnt">限界突破の回数</param>
	public void SetLimitBreakCount(uint _lbCnt) {
		for(sbyte i = 0; i < lbSpriteArray.Length; i++) {
			lbSpriteArray[i].enabled = _lbCnt >= (i + 1);
		}
	}

	/// <summary>
	/// フレームの画像設定
	/// </summary>
	private void SetFrame(uint _rarity)
	{
		// Starts empty so that an unmatched rarity clears the frame sprite name.
		string spriteName = string.Empty;
		// Rarities 2 and 3 share one frame, as do 4 and 5; any other value leaves an empty sprite
		// name.
		switch(_rarity){
		case 1:
			spriteName = "card_frame_rarity_01_g"; break;
		case 2:
			spriteName = "card_frame_rarity_23_g"; break;
		case 3:
			spriteName = "card_frame_rarity_23_g"; break;
		case 4:
			spriteName = "card_frame_rarity_45_g"; break;
		case 5:
			spriteName = "card_frame_rarity_45_g"; break;
		case 6:
			spriteName = "card_frame_rarity_06_g"; break;
		default:
			break;
		}
		frameSprite.spriteName = spriteName;
	}

	/// <summary>
	/// Tweens the shared transform over 0.5 s with easeOutQuart, ignoring time scale. It grows to
	/// scaling_big when expanding and returns to the small factor Init chose otherwise.
	/// </summary>
	public void Scaling(bool _isExpansion) {
		Hashtable h = new Hashtable();
		h.Add("x", _isExpansion ? scaling_big : scaling_small);
		h.Add("y", _isExpansion ? scaling_big : scaling_small);
		h.Add("time", 0.5f);
		h.Add("isLocal", true);
		h.Add("easeType", "easeOutQuart");
		h.Add("loopType", "none");
		h.Add("ignoretimescale", true);

		iTween.ScaleTo(tsScale.gameObject, h);
	}
}
