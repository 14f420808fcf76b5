/*
 * Drives another player's character in a networked battle; isMine is false. Initialize binds the
 * character to a PhotonPlayer and status bar and builds its action and motion controllers. Calls
 * such as Attack, Guard, Back, UseSkill, Win, Dead and Continue then pick a card, swap in its
 * weapon and animation clips, and play motions whose completion callbacks move the character
 * between states. Skills are added at runtime as a BattleSkillBase component whose type name is
 * built from the card's weapon code and the skill's motion field. The component runs load, then
 * act, and destroys itself through EndSkill. Resource keys gathered from effect loads are unloaded
 * when the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleTeamPlayer : BattleBasePlayer
{
	[SerializeField]
	private Material[] materials;

	private GameObject violationEffObj;

	/// <summary>
	/// Targets of the current attack or skill; GetCreateEffectTargetList copies them for effects
	/// that are not placed on the player itself.
	/// </summary>
	private List<BattleChara> targetList;

	/// <summary>
	/// Keys returned by ResourcesLoad.LoadEffect. OnDestroy unloads them, skipping any key of 0.
	/// </summary>
	private List<ulong> resKeys;

	/// <summary>
	/// cardList must be filled before Initialize, which equips card 0, and every cardNo passed in
	/// indexes it directly.
	/// </summary>
	public List<BattleTeamPlayer.Card> cardList { get; set; }

	/// <summary>
	/// equipCardNo is 255 until the first card is equipped, so the first SetCardModel call never
	/// returns early.
	/// </summary>
	public byte equipCardNo { get; set; }

	public PhotonPlayer photon { get; private set; }

	public override bool isMine
	{
		get
		{
			return false;
		}
	}

	private void Awake()
	{
		base.Awake();
		this.photon = null;
		this.resKeys = new List<ulong>();
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		if (null != this.statusBar)
		{
			// The status bar is destroyed immediately here rather than at the end of the frame.
			UnityEngine.Object.DestroyImmediate(this.statusBar.gameObject);
			this.statusBar = null;
		}
		foreach (ulong num in this.resKeys)
		{
			if (num == 0UL)
			{
				continue;
			}
			ResourcesLoad.Unload(num);
		}
		this.resKeys.Clear();
	}

	public void Initialize(PhotonPlayer pplayer, BattlePlayer_StatusBar sbar, Texture2D leaderTex)
	{
		this.statusBar = sbar;
		this.photon = pplayer;
		// user_id is parsed from the Photon player's name, so a name that is not a number makes
		// ulong.Parse throw.
		this.user_id = ulong.Parse(this.photon.name);
		if (null != this.statusBar)
		{
			base.Initialize(this.statusBar.hp_gauge, false, this.statusBar.statusIconParent, this.statusBar.deBuffstatusIconParent);
			// Only when a status bar is supplied does it get the HP gauge and the player's
			// user_name custom property.
			this.statusBar.Initialize(this.photon.customProperties[Priratix.PlayerProperties.user_name.ToString()].ToString(), leaderTex);
		}
		this.modelRootCtr.SetMaterials(this.materials);
		this.actionCtr = base.gameObject.AddComponent<BattlePlayerActionCtr>();
		this.actionCtr.Initialize(this.modelRootCtr, this);
		BattleCharaParam battleCharaParam = (BattleCharaParam)this.modelRootCtr.GetComponent("BattleCharaParam");
		this.actionCtr.effPosData = battleCharaParam.effPosData;
		this.motionCtr = this.modelRootCtr.GetComponent<BattleMotionControl>();
		this.motionCtr.Initialize(this.modelRootCtr, "ch_1");
		// Setting 255 first makes SetCardModel(0) load card 0's weapon and clips instead of
		// skipping them.
		this.equipCardNo = byte.MaxValue;
		this.SetCardModel(0, false);
		base.SetHP(0u, 0u);
	}

	public void ActionUpdate()
	{
		// While the time rate is zero, no state-change checks run.
		if (base.GetTimeRate() == 0f)
		{
			return;
		}
		this.changeInStateMgr.ActionUpdateCheck();
	}

	public void BattleStart()
	{
	}

	public void BattleEnd()
	{
	}

	public void StartProduction(Action endCallback)
	{
	}

	private void SetCardModel(byte cardNo, bool force = false)
	{
		// The card is equipped again only when it changes or force is set. Skills force it, so
		// their clips are restored even for the same card.
		if (!force && cardNo == this.equipCardNo)
		{
			return;
		}
		BattleTeamPlayer.Card card = this.cardList[(int)cardNo];
		// Weapons are swapped only when the card has a right-hand model; otherwise the current
		// weapons stay and only the animation clip changes.
		if (null != card.rightWeaponModel)
		{
			this.modelRootCtr.SetWeapon(card.rightWeaponModel, card.leftWeaponModel);
		}
		this.modelRootCtr.SetAnimClip(card.motionData);
		this.equipCardNo = cardNo;
	}

	public void Idle()
	{
		byte weapon_cd = this.cardList[(int)this.equipCardNo].mst.weapon_cd;
		this.motionCtr.PlayMotion(null, "Idle", weapon_cd, 0);
		// Weapon code 5 also plays the weapon's own idle animation, at the speed of the
		// character's Idle motion.
		if (weapon_cd == 5)
		{
			float animSpeed = this.motionCtr.GetAnimSpeed("Idle", weapon_cd, 0);
			this.modelRootCtr.PlayWeaponAnim(this.sexCd, Configuration.eActionCd.idle, weapon_cd, 0, animSpeed, WrapMode.Once);
		}
		base.SetState(BattleChara.eMode.Idle);
	}

	public void Attack(byte cardNo, int motionCombo, List<BattleChara> targets, bool move, float offset)
	{
		this.SetCardModel(cardNo, false);
		base.StartCoroutine(this.AttackCoroutine(this.cardList[(int)cardNo].mst.weapon_cd, motionCombo, targets, move, offset));
		base.SetState(BattleChara.eMode.Attack);
	}

	public void Guard(byte cardNo, bool isGuard)
	{
		if (isGuard)
		{
			this.SetCardModel(cardNo, false);
			this.motionCtr.PlayMotion(null, "Guard", this.cardList[(int)cardNo].mst.weapon_cd, 0);
			base.AddState(BattleChara.eMode.Guard);
		}
		else
		{
			base.EndState(BattleChara.eMode.Guard);
			this.Idle();
		}
	}

	public void Back()
	{
		base.StartCoroutine(this.BackCoroutine());
		base.SetState(BattleChara.eMode.Back);
	}

	protected override void Dead()
	{
		base.AddState(BattleChara.eMode.Dying);
		// The state goes Dying now and Dead only when the Dead motion completes.
		this.StopAnim();
		this.motionCtr.PlayMotion(delegate
		{
			this.SetState(BattleChara.eMode.Dead);
		}, "Dead", this.cardList[(int)this.equipCardNo].mst.weapon_cd, 0);
		this.AddFeed(BattleActiveFeed.Mode.Die, new Hashtable());
	}

	public void Continue()
	{
		this.Revival();
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateRevivalEff(base.GetTransform(), delegate(GameObject obj)
		{
		});
		this.motionCtr.PlayMotion(delegate
		{
			// The Dead state is cleared only after the revival motion finishes.
			base.EndState(BattleChara.eMode.Dead);
		}, "Countinue", this.cardList[(int)this.equipCardNo].mst.weapon_cd, 0);
	}

	public void Win()
	{
		base.AddState(BattleChara.eMode.Win);
		base.StartCoroutine(this.WinCoroutine());
	}

	private IEnumerator AttackCoroutine(byte weaponCd, int motionCombo, List<BattleChara> targets, bool move, float offset)
	{
		if (move)
		{
			// The player closes in on the first target only when farther away than that target's Z
			// size, and waits for Forward to finish first.
			float direction = Vector3.Distance(this.model.transform.position, targets[0].transform.position);
			if (direction > targets[0].GetSizeZ())
			{
				yield return base.StartCoroutine(this.Forward(targets, offset, false));
			}
		}
		this.targetList = targets;
		// The effect name is built from the weapon code, the equipped card's element and the
		// combo, each as two digits. For example, weapon 3, element 1 and combo 2 give
		// "efw_030000001_02". SetCardModel has just set equipCardNo to cardNo, so both codes come
		// from the same card.
		string effName = "efw_" + weaponCd.ToString("00") + "00000" + this.cardList[(int)this.equipCardNo].mst.element_cd.ToString("00") + "_" + motionCombo.ToString("00");
		BattleAttackEffect effect = this.attackEffectList[effName];
		Transform effTrans = effect.gameObject.transform;
		effTrans.parent = this.model.transform;
		// The effect is reparented under the model, then placed at this object's local position
		// with unit scale and zero rotation.
		effTrans.localPosition = base.gameObject.transform.localPosition;
		effTrans.localScale = Vector3.one;
		effTrans.localEulerAngles = Vector3.zero;
		effect.InitializeBase(null, new Func<BattleAttackEffect.eLocation, List<BattleChara>>(this.GetCreateEffectTargetList), false);
		effect.PlayEffect();
		float animSpeed = this.motionCtr.GetAnimSpeed("Idle", weaponCd, motionCombo);
		this.modelRootCtr.PlayWeaponAnim(this.sexCd, Configuration.eActionCd.atk, weaponCd, motionCombo, animSpeed, WrapMode.Once);
		// After the attack motion, AttackLoop plays only if the state is still Attack or
		// AttackEnd, so a state change during the attack stops the loop from starting.
		this.motionCtr.PlayMotion(delegate
		{
			if (this.nowState == BattleChara.eMode.Attack || this.nowState == BattleChara.eMode.AttackEnd)
			{
				this.motionCtr.PlayMotion(null, "AttackLoop", weaponCd, motionCombo);
			}
		}, "Attack", weaponCd, motionCombo);
		yield break;
	}

	public override IEnumerator Forward(List<BattleChara> targetList, float offset, bool isInitPos = false)
	{
		this.motionCtr.PlayMotion(null, "Forward", this.cardList[(int)this.equipCardNo].mst.weapon_cd, 0);
		bool isPlaying = true;
		// The offset argument is replaced by half the current distance to the first target; a
		// target 8 units away gives an offset of 4.
		offset = (targetList[0].model.transform.position - this.modelRootCtr.transform.position).magnitude / 2f;
		Hashtable hash = new Hashtable();
		hash["target"] = targetList[0];
		hash["offset"] = offset;
		// The coroutine yields each frame until the action controller reports that the move is
		// done.
		this.actionCtr.Forward(hash, delegate
		{
			isPlaying = false;
		});
		while (isPlaying)
		{
			yield return null;
		}
		yield break;
	}

	private IEnumerator BackCoroutine()
	{
		bool isPlaying = true;
		byte weapon_cd = this.cardList[(int)this.equipCardNo].mst.weapon_cd;
		this.motionCtr.PlayMotion(null, "Back", weapon_cd, 0);
		Hashtable hash = new Hashtable();
		hash["initPos"] = this.initPos;
		this.actionCtr.Back(hash, delegate
		{
			isPlaying = false;
		});
		while (isPlaying)
		{
			yield return null;
		}
		yield break;
	}

	private IEnumerator WinCoroutine()
	{
		// The root is flipped 180 degrees about X at once, and the Win motion starts 2.4 s later.
		this.modelRootCtr.rootTrans.Rotate(new Vector3(180f, 0f, 0f));
		yield return new WaitForSeconds(2.4f);
		this.motionCtr.PlayMotion(delegate
		{
		}, "Win", this.cardList[(int)this.equipCardNo].mst.weapon_cd, 0);
		yield break;
	}

	public bool UseSkill(byte cardNo)
	{
		base.AddState(BattleChara.eMode.Skill);
		this.SkillPreparation(cardNo);
		return true;
	}

	private void SkillPreparation(byte cardNo)
	{
		BattleTeamPlayer.Card card = this.cardList[(int)cardNo];
		mst_skill mst_skill = Global.master<mst_skill>()[card.mst.mst_skill_id];
		// The skill component's type name is built from the weapon code and the skill motion. For
		// example, weapon 8 with skill_motion "1" gives "BattleSkill_wp08_1".
		string text = "BattleSkill_wp" + card.mst.weapon_cd.ToString("00") + "_" + mst_skill.skill_motion;
		this.runSkill = (BattleSkillBase)base.gameObject.AddComponent(text);
		// EndSkill is passed in so that the skill component can trigger its own removal.
		this.runSkill.Initalize(this, mst_skill, card.mst, this.modelRootCtr, 0, null, new Action(this.EndSkill));
		this.runSkill.CalcTarget();
		this.equipCardNo = cardNo;
		this.targetList = this.runSkill.GetTargetList();
		// Loading runs first and calls ActSkill when it is done. The same field then holds the act
		// coroutine.
		this.actAnimPreparationIEnr = this.runSkill.SkillInitLoad(new Action(this.ActSkill));
		base.StartCoroutine(this.actAnimPreparationIEnr);
	}

	private void ActSkill()
	{
		this.runSkill.SetPower(0f);
		// Forcing the card model restores its clips, even if the skill changed them while loading.
		this.SetCardModel(this.equipCardNo, true);
		this.actAnimPreparationIEnr = this.runSkill.ActSkill();
		base.StartCoroutine(this.actAnimPreparationIEnr);
		SoundManager.PlaySE(35u, false);
	}

	private void EndSkill()
	{
		// The skill component is destroyed and the Skill state ends, which leaves the player free
		// for another skill.
		UnityEngine.Object.Destroy(this.runSkill);
		this.runSkill = null;
		base.EndState(BattleChara.eMode.Skill);
	}

	public void StartViolation()
	{
		base.StartCoroutine(ResourcesLoad.LoadEffect("ef_vt", delegate(ulong key, GameObject obj)
		{
			// The key is recorded even when no object comes back, so OnDestroy can still unload
			// it.
			this.resKeys.Add(key);
			if (null != obj)
			{
				// A new effect replaces an existing instance, so at most one is kept.
				if (null != this.violationEffObj)
				{
					UnityEngine.Object.Destroy(this.violationEffObj);
					this.violationEffObj = null;
				}
				this.violationEffObj = (GameObject)UnityEngine.Object.Instantiate(obj);
				// The effect's world rotation is saved before attaching and restored afterwards,
				// so attaching does not change its orientation.
				Quaternion rotation = this.violationEffObj.transform.rotation;
				Util.Attach(this.modelRootCtr.rootTrans, this.violationEffObj.transform);
				this.violationEffObj.transform.rotation = rotation;
			}
		}));
	}

	public void EndViolation()
	{
		if (null != this.violationEffObj)
		{
			UnityEngine.Object.Destroy(this.violationEffObj);
			this.violationEffObj = null;
		}
	}

	public override List<BattleChara> GetCreateEffectTargetList(BattleAttackEffect.eLocation locationType)
	{
		List<BattleChara> list = new List<BattleChara>();
		// SELF effects target only this player. Any other location gets a new list containing the
		// current targets.
		if (locationType == BattleAttackEffect.eLocation.SELF)
		{
			list.Add(this);
		}
		else
		{
			list.AddRange(this.targetList);
		}
		return list;
	}

	public override void Init()
	{
		base.Init();
		this.Idle();
	}

	public void AddFeed(BattleActiveFeed.Mode mode, Hashtable hash)
	{
		SingletonMonoBehaviour<BattleDataFactory>.Instance.CreateActiveFeed(mode, hash, this.statusBar);
	}

	/// <summary>
	/// One equipped card: its master data, optional left and right weapon models, and a motion clip
	/// object.
	/// </summary>
	public struct Card
	{
		public mst_card mst;

		public GameObject rightWeaponModel;

		public GameObject leftWeaponModel;

		public GameObject motionData;
	}
}
