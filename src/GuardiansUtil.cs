/*
 * Static helpers shared by battle and UI code: combat lookups, label setup, asset-name building
 * and capped number formatting. The attribute matchup, timing, range and guard-cost methods read
 * the Configuration tables or fixed switch values for a weapon or attribute. The public label
 * setters all pass through the private SetLabel, which sets color, text and size before
 * MakePixelPerfect. The image-name helpers come in overload chains from data object to master
 * record to numeric id. The possession helpers cap a count at its Configuration maximum and then
 * add thousands separators through Punctuation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GuardiansUtil
{
	/// <summary>
	/// Font sizes used by the SetLabelLL/L/M/S and outline helpers, from largest at 40 down to 18.
	/// </summary>
	public const int fontSizeLL = 40;
	public const int fontSizeL = 32;
	public const int fontSizeM = 24;
	public const int fontSizeS = 18;

	/// <summary>
	/// attack functions(swrod 1 only).
	/// </summary>
	public static Configuration.eAttrAffinityType GetAttrAffinityType (byte attackAttr, byte defenceAttr)
	{
		// Same is the result whenever neither column of the attacker's row matches the defender.
		var type = Configuration.eAttrAffinityType.Same;
		// Attribute 0 on either side counts as no attribute, so the result is Same and the table
		// is never read.
		if (attackAttr == 0 || defenceAttr == 0) {
			return type;
		}
		// Row attackAttr of ATTR_AFFINITY holds the defence attribute it beats in column 0 and the
		// one that resists it in column 1. For example, if ATTR_AFFINITY[2,0] is 3, then attack 2
		// against defence 3 gives Weakness. Column 0 is checked first, so it wins if both columns
		// hold the same value.
		if ((byte)Configuration.ATTR_AFFINITY [attackAttr, 0] == defenceAttr) {
			type = Configuration.eAttrAffinityType.Weakness;
		} else if ((byte)Configuration.ATTR_AFFINITY [attackAttr, 1] == defenceAttr) {
			type = Configuration.eAttrAffinityType.Tolerance;
		}
		return type;
	}

	/// <summary>
	/// change layers recursively.
	/// </summary>
	/// <param name="trans">Trans.</param>
	/// <param name="layername">Layername.</param>
	public static void ChangeLayersRecursively (Transform trans, string layername)
	{
		// Enumerating a Transform visits only its direct children, and the recursion reaches
		// deeper levels. The transform passed in keeps its own layer.
		foreach (Transform child in trans) {
			child.gameObject.layer = LayerMask.NameToLayer (layername);
			ChangeLayersRecursively (child, layername);
		}
	}

	/// <summary>
	/// Battle Player animations.
	/// </summary>
	public static string CreatePlayerAnimationName (byte sexCd, Configuration.eActionCd animCd, byte weapoType, int motionCombo)
	{
		// Example: sexCd 1, weapon type 2 and combo 3 give "ch_1_" + the action enum's name +
		// "_02_03". The enum is concatenated by its name, and the two numbers are padded to two
		// digits.
		var ret = "ch_" + sexCd + "_" + animCd + "_" + weapoType.ToString ("00") + "_" + motionCombo.ToString ("00");

		return ret;
	}

	/// <summary>
	/// get attack accept time.
	/// </summary>
	/// <returns>accept time</returns>
	/// <param name="weaponType">Weapon type.</param>
	/// <param name="motionCombo">Motion combo.</param>
	public static float GetAttackAcceptTime (byte weaponType, int motionCombo)
	{
		// Combos count from 1 while table columns start at 0. Combo 3 reads column 2, and both 0
		// and 1 read column 0.
		if (motionCombo != 0) {
			motionCombo--;
		}
		return Configuration.ATTACK_ACCEPT_TIME_LIST [weaponType, motionCombo];
	}
	
	/// <summary>
	/// get attack reject time.
	/// </summary>
	/// <returns>reject time</returns>
	/// <param name="weaponType">Weapon type.</param>
	/// <param name="motionCombo">Motion combo.</param>
	public static float GetAttackRejectTime (byte weaponType, int motionCombo)
	{
		// Same combo-to-column shift as GetAttackAcceptTime.
		if (motionCombo != 0) {
			motionCombo--;
		}
		return Configuration.ATTACK_REJECT_TIME_LIST [weaponType, motionCombo];
	}
	
	/// <summary>
	/// get damage accept time.
	/// </summary>
	/// <returns>accept time</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static float GetDamageAcceptTime (byte weaponType)
	{
		// Accept time is what remains of DAMAGE_MAX_TIME after the weapon's reject time. For
		// example, a max of 1.0 and a reject of 0.3 leave 0.7.
		return Configuration.DAMAGE_MAX_TIME - Configuration.DAMAGE_REJECT_TIME [weaponType];
	}
	
	/// <summary>
	/// get damage reject time.
	/// </summary>
	/// <returns>Reject Time</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static float GetDamageRejectTime (byte weaponType)
	{
		return Configuration.DAMAGE_REJECT_TIME [weaponType];
	}
	
	/// <summary>
	/// get bounce accept time.
	/// </summary>
	/// <returns>accept time</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static float GetBounceAcceptTime (byte weaponType)
	{
		// Same split as the damage pair, using BOUNCE_MAX_TIME and the bounce table.
		return Configuration.BOUNCE_MAX_TIME - Configuration.BOUNCE_REJECT_TIME [weaponType];
	}
	
	/// <summary>
	/// get bounce reject time.
	/// </summary>
	/// <returns>reject time</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static float GetBounceRejectTime (byte weaponType)
	{
		return Configuration.BOUNCE_REJECT_TIME [weaponType];
	}

	/// <summary>
	/// Melee weapons and both shield types are Short, while bow, cane, enhance, jamming and heal
	/// are Long. Any other code hits the default case and keeps the initial Short.
	/// </summary>
	public static Configuration.eAttackRange GetAttackRange (Configuration.eWeaponCd weaponType)
	{
		var ret = Configuration.eAttackRange.Short;
		switch (weaponType) {
		case Configuration.eWeaponCd.Sword:
		case Configuration.eWeaponCd.Axe:
		case Configuration.eWeaponCd.Spear:
		case Configuration.eWeaponCd.Longsword:
		case Configuration.eWeaponCd.AttackShield:
		case Configuration.eWeaponCd.Shield:
			ret = Configuration.eAttackRange.Short;
			break;
		case Configuration.eWeaponCd.Bow:
		case Configuration.eWeaponCd.Cane:
		case Configuration.eWeaponCd.Enhance:
		case Configuration.eWeaponCd.Jamming:
		case Configuration.eWeaponCd.heal:
			ret = Configuration.eAttackRange.Long;
			break;
		default:
			break;
		}
		return ret;
	}

	/// <summary>
	/// Gets the guard continued consumption.
	/// </summary>
	/// <returns>The guard continued consumption.</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static float GetGuardContinuedConsumption (Configuration.eWeaponCd weaponType)
	{
		// Weapon codes outside the switch consume 0.
		float ret = 0;
		switch (weaponType) {
		case Configuration.eWeaponCd.Sword:
		case Configuration.eWeaponCd.Axe:
		case Configuration.eWeaponCd.Spear:
		case Configuration.eWeaponCd.Longsword:
		case Configuration.eWeaponCd.Bow:
		case Configuration.eWeaponCd.Cane:
		case Configuration.eWeaponCd.Enhance:
		case Configuration.eWeaponCd.Jamming:
		case Configuration.eWeaponCd.heal:
			// Every non-shield weapon listed costs 20, and the two shield types cost half that.
			ret = 20f;
			break;
		case Configuration.eWeaponCd.AttackShield:
		case Configuration.eWeaponCd.Shield:
			ret = 10f;
			break;
		default:
			break;
		}
		return ret;
	}

	/// <summary>
	/// Checks the within distances.
	/// </summary>
	/// <returns><c>true</c>, if within distances was checked, <c>false</c> otherwise.</returns>
	/// <param name="myPos">My position.</param>
	/// <param name="otherTargets">Other targets.</param>
	/// <param name="invDist">Inv distance.</param>
	public static bool CheckWithinDistances (Vector3 myPos, List<Transform> otherTargets, float inviolableDistance)
	{
        float[] dist = new float[otherTargets.Count];

        //高さは無視して考える
        myPos.y = 0;

        // The loop returns at the first target in range, so later targets are not measured. An
        // empty list skips the loop and gives false. Example: me at (0,5,0) and a target at
        // (3,0,4) are 5 apart horizontally, which is within a limit of 5 because the test below is
        // inclusive.
        for(int i = 0; i < otherTargets.Count; i++)
        {
            // Target heights are zeroed as well, so only the horizontal distance counts.
            Vector3 tPos = otherTargets[i].position;
            tPos.y = 0;
            float tDist = Vector3.Distance(myPos, tPos);
            if(tDist <= inviolableDistance)
            {
                //近くいるつ
                return true;
            }

            dist[i] = tDist;
        }
		return false;
	}

    /// <summary>
    /// The overload without a color argument uses white.
    /// </summary>
    private static void SetLabel(UILabel lbl, string message, int fontSize)
    {
        var color = UtilColor.White;

        SetLabel(lbl, message, fontSize, color);
    }

    private static void SetLabel(UILabel lbl, string message, int fontSize, Color32 color)
    {
        // Color, text and size are all set before MakePixelPerfect, so that step works from the
        // final text at the new size.
        lbl.color = color;
        lbl.text = message;
        lbl.fontSize = fontSize;

        lbl.MakePixelPerfect();
    }

    /// <summary>
    /// The effect offset defaults to (1,1) when x and y are omitted.
    /// </summary>
    public static void SetLabelEffect(UILabel lbl, UILabel.Effect effect, Color32 color, int x = 1, int y = 1)
    {
        lbl.effectStyle = effect;
        lbl.effectDistance = new Vector2(x, y);
        lbl.effectColor = color;
    }

    /// <summary>
    /// The public LL/L/M/S setters differ only in the size constant they pass.
    /// </summary>
    public static void SetLabelLL(UILabel lbl, string message)
    {
        SetLabel(lbl, message, fontSizeLL);
    }

    public static void SetLabelL(UILabel lbl, string message)
    {
        SetLabel(lbl, message, fontSizeL);
    }

    public static void SetLabelM(UILabel lbl, string message)
    {
        SetLabel(lbl, message, fontSizeM);
    }

    public static void SetLabelS(UILabel lbl, string message)
    {
        SetLabel(lbl, message, fontSizeS);
    }

    public static void SetLabelLL(UILabel lbl, string message, Color32 color)
    {
        SetLabel(lbl, message, fontSizeLL, color);
    }

    public static void SetLabelL(UILabel lbl, string message, Color32 color)
    {
        SetLabel(lbl, message, fontSizeL, color);
    }

    public static void SetLabelM(UILabel lbl, string message, Color32 color)
    {
        SetLabel(lbl, message, fontSizeM, color);
    }

    public static void SetLabelS(UILabel lbl, string message, Color32 color)
    {
        SetLabel(lbl, message, fontSizeS, color);
    }

    /// <summary>
    /// The text is set up first, then the outline is added with the default (1,1) offset.
    /// </summary>
    private static void SetLabelOutline(UILabel lbl, string message, int fontSize, Color32 color, Color32 effect_color)
    {
        //-- 文字
        SetLabel(lbl, message, fontSize, color);

        //-- アウトライン
        SetLabelEffect(lbl, UILabel.Effect.Outline, effect_color);
    }

    public static void SetLabelOutlineM(UILabel lbl, string message, Color32 color, Color32 effect_color)
    {
        SetLabelOutline(lbl, message, fontSizeM, color, effect_color);
    }

    public static void SetLabelOutlineS(UILabel lbl, string message, Color32 color, Color32 effect_color)
    {
        SetLabelOutline(lbl, message, fontSizeS, color, effect_color);
    }

    /// <summary>
    /// ウィジェットの作成
    /// </summary>
    public static T CreateWidget<T>(string _objectName, Transform _tsParent) where T : UIWidget
    {
        // AddChild creates a new child GameObject under the parent carrying a T component. Only
        // the name is set here, so font, size and depth are left to SetupLabel or the caller.
        T widget = NGUITools.AddChild<T>(_tsParent.gameObject);
        widget.name = _objectName;

        return widget;
    }

    /// <summary>
    /// ラベルの初期設定
    /// 横幅指定無しの場合はこちらを使用する
    /// </summary>
    public static void SetupLabel(UILabel _label, UIFont _font, int _fontSize, int _depth)
    {
        _label.bitmapFont    = _font;
        _label.fontSize      = _fontSize;
        // ResizeFreely lets the label grow to fit its text, for callers with no width.
        _label.overflowMethod = UILabel.Overflow.ResizeFreely;
        _label.depth         = _depth;
    }
    /// <summary>
    /// ラベルの初期設定
    /// 横幅指定あり
    /// </summary>
    public static void SetupLabel(UILabel _label, UIFont _font, int _fontSize, Vector2 _size, int _depth)
    {
        _label.bitmapFont    = _font;
        _label.fontSize      = _fontSize;
        // ShrinkContent keeps the given box and scales the text down to fit it. The float size is
        // truncated, so 120.9 becomes 120.
        _label.overflowMethod = UILabel.Overflow.ShrinkContent;
        _label.SetDimensions((int)_size.x, (int)_size.y);
        _label.depth         = _depth;
    }

    /// <summary>
    /// ウィジェットの破棄
    /// </summary>
    public static void DestroyWidget(UIWidget _widget)
    {
        // Both the widget and its GameObject are checked, so a null or already destroyed widget is
        // skipped. Unity's Destroy removes the object at the end of the frame.
        if(_widget != null && _widget.gameObject != null)
        {
            UnityEngine.Object.Destroy(_widget.gameObject);
        }
    }

    /// <summary>
    /// ステージ画像の名前
    /// </summary>
    public static string GetTexStageName(Data_stage _stage)
    {
        // Each overload forwards to the id version. A null object or an id of 0 yields an empty
        // name, and other ids are not padded, so 12 gives "stage_bg_12".
        if(_stage == null) return string.Empty;
        return GetTexStageName(_stage.mst_stage_id);
    }
    public static string GetTexStageName(mst_stage _mst_stage)
    {
        if(_mst_stage == null) return string.Empty;
        return GetTexStageName(_mst_stage.mst_stage_id);
    }
    public static string GetTexStageName(ulong _mst_stage_id)
    {
        if(_mst_stage_id == 0) return string.Empty;
        return "stage_bg_" + _mst_stage_id.ToString();
    }

    /// <summary>
    /// ワールド画像の名前
    /// </summary>
    public static string GetTexWorldName(Data_world _world)
    {
        if(_world == null) return string.Empty;
        return GetTexWorldName(_world.mst_world_id);
    }
    public static string GetTexWorldName(mst_world _mst_world)
    {
        if(_mst_world == null) return string.Empty;
        return GetTexWorldName(_mst_world.mst_world_id);
    }
    public static string GetTexWorldName(ulong _mst_world_id)
    {
        if(_mst_world_id == 0) return string.Empty;
        // Three-digit padding: id 7 gives "world_007", and ids above 999 print in full.
        return "world_" + _mst_world_id.ToString("000");
    }

    /// <summary>
    /// アイテム画像の名前
    /// </summary>
    public static string GetTexItemName(Data_item _item)
    {
        if(_item == null) return string.Empty;
        return GetTexItemName(_item.mst_item_id);
    }
    public static string GetTexItemName(mst_item _mst_item)
    {
        if(_mst_item == null) return string.Empty;
        return GetTexItemName(_mst_item.mst_item_id);
    }
    public static string GetTexItemName(ulong _mst_item_id)
    {
        if(_mst_item_id == 0) return string.Empty;
        // Six-digit padding: id 42 gives "item_000042".
        return "item_" + _mst_item_id.ToString("000000");
    }

    /// <summary>
    /// ジュエル画像の名前
    /// </summary>
    public static string GetTexJewelName(Data_jewel _jewel)
    {
        if(_jewel == null) return string.Empty;
        return GetTexJewelName(_jewel.mst_jewel_id);
    }
    public static string GetTexJewelName(mst_jewel _mst_jewel)
    {
        if(_mst_jewel == null) return string.Empty;
        return GetTexJewelName(_mst_jewel.mst_jewel_id);
    }
    public static string GetTexJewelName(ulong _mst_jewel_id)
    {
        if(_mst_jewel_id == 0) return string.Empty;
        // Same six-digit scheme with the "jewel_" prefix.
        return "jewel_" + _mst_jewel_id.ToString("000000");
    }

    /// <summary>
    /// 素材画像の名前
    /// </summary>
    public static string GetTexMaterialName(Data_material _material)
    {
        if(_material == null) return string.Empty;
        // The data object's id is cast to ulong so it reaches the id overload.
        return GetTexMaterialName((ulong)_material.mst_material_id);
    }
    public static string GetTexMaterialName(mst_material _mst_material)
    {
        if(_mst_material == null) return string.Empty;
        return GetTexMaterialName(_mst_material.mst_material_id);
    }
    public static string GetTexMaterialName(ulong _mst_material_id)
    {
        if(_mst_material_id == 0) return string.Empty;
        return "material_" + _mst_material_id.ToString("000000");
    }

    /// <summary>
    /// カード画像の名前
    /// </summary>
    public static string GetTexCardName(Data_card _card)
    {
        // Cards fall back to the name "blank_card", not an empty string, for a null object or id
        // 0.
        if(_card == null) return "blank_card";
        return GetTexCardName(_card.mst_card_id);
    }
    public static string GetTexCardName(mst_card _mst_card)
    {
        if(_mst_card == null) return "blank_card";
        return GetTexCardName(_mst_card.mst_card_id);
    }
    public static string GetTexCardName(ulong _mst_card_id)
    {
        if(_mst_card_id == 0) return "blank_card";
        // No prefix is added, so id 12 becomes "0000012".
        return _mst_card_id.ToString("0000000");
    }

    /// <summary>
    /// 武属性アイコンの名称
    /// </summary>
    /// <returns>The weapon icon name.</returns>
    /// <param name="_card">Card.</param>
    public static string GetWeaponIconName(Data_card _card)
    {
        if(_card == null) return string.Empty;
        return GetWeaponIconName(_card.mst);
    }
    /// <summary>
    /// 武属性アイコンの名称
    /// </summary>
    /// <returns>The weapon icon name.</returns>
    /// <param name="_card">Card.</param>
    public static string GetWeaponIconName(mst_card _mst_card)
    {
        if(_mst_card == null) return string.Empty;

        // An element code of 0 or above Light is replaced by None. Example: weapon 3 with an
        // in-range element 2 gives "wp_icon_0302".
        var ecd = (_mst_card.element_cd == 0 || _mst_card.element_cd > (byte)Configuration.eAttrCd.Light) ? (byte)Configuration.eAttrCd.None : _mst_card.element_cd;

        return "wp_icon_" + _mst_card.weapon_cd.ToString("00") + ecd.ToString("00");
    }

    /// <summary>
    /// 武属性アイコンの名称 (バトル用)
    /// </summary>
    public static string GetWeaponIconName2(mst_card _mst_card)
    {
        if(_mst_card == null) return string.Empty;

        // Same element clamping as GetWeaponIconName, with a "battle_" prefix on the name.
        var ecd = (_mst_card.element_cd == 0 || _mst_card.element_cd > (byte)Configuration.eAttrCd.Light) ? (byte)Configuration.eAttrCd.None : _mst_card.element_cd;

        return "battle_wp_icon_" + _mst_card.weapon_cd.ToString("00") + ecd.ToString("00");
    }

    /// <summary>
    /// カード枠カラーの名前
    /// </summary>
    public static string GetThumbnailCardFrameName(Data_card _card)
    {
        // These frame-name overloads have no null guard, so the card and its master record must be
        // non-null.
        return GetThumbnailCardFrameName(_card.mst);
    }
    public static string GetThumbnailCardFrameName(mst_card _mst_card)
    {
        return GetThumbnailCardFrameName(_mst_card.element_cd);
    }
    public static string GetThumbnailCardFrameName(byte _element_cd)
    {
        // Same element clamping: an in-range element 4 gives "card_thum_04".
        var ecd = (_element_cd == 0 || _element_cd > (byte)Configuration.eAttrCd.Light) ? (byte)Configuration.eAttrCd.None : _element_cd;
        return "card_thum_" + ecd.ToString("00");
    }

    public static string GetThumbnailCardFrameName2(byte _element_cd)
    {
        // Same clamping, for the battle frame name.
        var ecd = (_element_cd == 0 || _element_cd > (byte)Configuration.eAttrCd.Light) ? (byte)Configuration.eAttrCd.None : _element_cd;

        return "battle_card_frame_" + ecd.ToString("00");
    }

    /// <summary>
    /// ストーリーボイス用idを返す
    /// </summary>
    public static string GetStoryVoiceId(string _scenario_id)
    {
        if(string.IsNullOrEmpty(_scenario_id)) return string.Empty;
        // At least three underscore-separated parts are needed. "a_b_c" gives "b", while "a_b"
        // gives an empty string.
        var scenes = _scenario_id.Split('_');
        if(scenes.Length > 2) return scenes[1];
        else return string.Empty;
    }

    /// <summary>
    /// スタンプの名称
    /// </summary>
    public static string GetStampName(int id)
    {
        // Two-digit padding: 5 gives "05", and 123 stays "123".
        return id.ToString("00");
    }

    /// <summary>
    /// ゼニー文字列
    /// </summary>
    public static string GetZill(uint _zill)
    {
        // The value is capped before formatting, so anything above MAX_POSSESSION_ZILL displays as
        // the cap.
        return GuardiansUtil.Punctuation(GuardiansUtil.GetZillLimit(_zill));
    }

    /// <summary>
    /// ゼニー上限
    /// </summary>
    public static uint GetZillLimit(uint _zill)
    {
        // Returns the smaller of the value and the cap.
        return _zill > Configuration.MAX_POSSESSION_ZILL ? Configuration.MAX_POSSESSION_ZILL : _zill;
    }

    /// <summary>
    /// マナ文字列
    /// </summary>
    public static string GetMana(uint _mana)
    {
        return GuardiansUtil.Punctuation(GuardiansUtil.GetManaLimit(_mana));
    }

    /// <summary>
    /// マナ上限
    /// </summary>
    public static uint GetManaLimit(uint _mana)
    {
        return _mana > Configuration.MAX_POSSESSION_MANA ? Configuration.MAX_POSSESSION_MANA : _mana;
    }

    /// <summary>
    /// フレンドポイント
    /// </summary>
    public static string GetFriendPoint(uint _fp)
    {
        // Friend points, ability points, EXP and items are capped inline rather than through a
        // separate limit method.
        return GuardiansUtil.Punctuation(_fp > Configuration.MAX_POSSESSION_FP ? Configuration.MAX_POSSESSION_FP : _fp);
    }
    
    /// <summary>
    /// オリハルコン文字列
    /// </summary>
    public static string GetOre(uint _ore)
    {
        return GuardiansUtil.Punctuation(GuardiansUtil.GetOreLimit(_ore));
    }

    /// <summary>
    /// オリハルコン上限
    /// </summary>
    public static uint GetOreLimit(uint _ore)
    {
        return _ore > Configuration.MAX_POSSESSION_ORE ? Configuration.MAX_POSSESSION_ORE : _ore;
    }

    /// <summary>
    /// アビリティポイント文字列
    /// </summary>
    public static string GetAbilityPoint(uint _abp)
    {
        return GuardiansUtil.Punctuation(_abp > Configuration.MAX_POSSESSION_ABP ? Configuration.MAX_POSSESSION_ABP : _abp);
    }

    /// <summary>
    /// EXP文字列
    /// </summary>
    public static string GetEXP(uint _exp)
    {
        return GuardiansUtil.Punctuation(_exp > Configuration.MAX_POSSESSION_EXP ? Configuration.MAX_POSSESSION_EXP : _exp);
    }

    /// <summary>
    /// 素材上限
    /// </summary>
    public static uint GetMaterial(uint _mate)
    {
        // This method only caps the value and does not format it, as GetJewelCnt does.
        return _mate > Configuration.MAX_POSSESSION_MATERIAL ? Configuration.MAX_POSSESSION_MATERIAL : _mate;
    }

    /// <summary>
    /// アイテム文字列
    /// </summary>
    public static string GetItem(uint _item)
    {
        return GuardiansUtil.Punctuation(_item > Configuration.MAX_POSSESSION_ITEM ? Configuration.MAX_POSSESSION_ITEM : _item);
    }

    /// <summary>
    /// ジュエル数
    /// </summary>
    public static uint GetJewelCnt(uint _jewelCnt)
    {
        return _jewelCnt > Configuration.MAX_POSSESSION_JEWEL ? Configuration.MAX_POSSESSION_JEWEL : _jewelCnt;
    }

    /// <summary>
    /// string型のVector3表記("(0,0,0)")をVector3へ変換する
    /// </summary>
    /// <param name="text">String type vector3 expression("(0,0,0)")</param>
    public static Vector3 ConvertStringToVector3(string text)
    {
        // Parsing uses the invariant culture, so dot decimals are read the same on every device;
        // fewer than three parts throws IndexOutOfRangeException.
        var buf = text.Replace("(","");
        buf = buf.Replace(")","");
        var items = buf.Split(',');
        return new Vector3(System.Single.Parse(items[0], System.Globalization.CultureInfo.InvariantCulture),
                           System.Single.Parse(items[1], System.Globalization.CultureInfo.InvariantCulture),
                           System.Single.Parse(items[2], System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// string型のVector2表記("(0,0)")をVector3へ変換する
    /// </summary>
    /// <param name="text">String type vector3 expression("(0,0)")</param>
    public static Vector3 ConvertStringToVector3_XZ(string text)
    {
        // Two-number form: "(1.5,2)" becomes (1.5, 0, 2), with the second number going to Z and Y
        // fixed at 0. Parsing uses the invariant culture.
        var buf = text.Replace("(","");
        buf = buf.Replace(")","");
        var items = buf.Split(',');
        return new Vector3(System.Single.Parse(items[0], System.Globalization.CultureInfo.InvariantCulture),
                           0,
                           System.Single.Parse(items[1], System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// vector3のにXZ成分のみ書き出す
    /// </summary>
    /// <param name="position">Vector3</param>
    public static Vector3 ConvertVector3ToVector2_XZ(Vector3 position)
    {
        // The Vector2 is implicitly widened to the Vector3 return type, so the result is (x, z, 0)
        // and the source Z ends up in Y.
        var buf = new Vector2(position.x, position.z);
        return buf;
    }


    /// <summary>
    /// Determines whether this instance is deck member the specified _usr_user_card_id.
    /// </summary>
    /// <returns><c>true</c> if this instance is deck member the specified _usr_user_card_id; otherwise, <c>false</c>.</returns>
    /// <param name="_usr_user_card_id">User card identifier.</param>
    public static bool IsDeckMember(List<Data_deck> _deck, ulong _usr_user_card_id)
    {
        // Each deck's card slots are scanned and null slots are skipped. The first match in any
        // deck returns true.
        foreach(var list in _deck)
        {
            if(list.card.Any(n => n != null && n.usr_user_card_id == _usr_user_card_id))
            {
                //デッキメンバー
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 数値を3桁区切りの文字列に変換し返す
    /// </summary>
    /// <param name="_item">数値</param>
    public static string Punctuation(uint _item)
    {
        // "#,0" inserts the current culture's group separators and keeps at least one digit. Under
        // an English culture, 1234567 gives "1,234,567" and 0 gives "0".
        return string.Format("{0:#,0}", _item);
    }
}
