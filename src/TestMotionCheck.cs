/*
 * Test scene for viewing character motions. Start creates a battle player asynchronously. OnGUI
 * first lists weapon types. Picking one loads that weapon's model and its motion asset, then the
 * second page lists the clip names found in the asset, and each can be played looping. Update
 * turns the camera pivot by touch drag. SetMotion and the clip buttons use myPlayer, so they rely
 * on the creation callback having already set it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestMotionCheck : MonoBehaviour
{
	private BattlePlayer myPlayer;
	private float moveSpeed = 0.25f;
	private GameObject rightWeaponModel;
	private GameObject leftWeaponModel;
	private GameObject motionData;
	byte equipWeaponType;
	/// <summary>
	/// The index is the weapon code. Entry 0 only fills the slot, so the menu shows entries 1 to 11
	/// (code 1 is Sword).
	/// </summary>
	string[] weaponCdName = new string[] { "None", "Sword", "Axe", "Spear", "Longsword", "Bow", "AttackShield", "Shield", "Cane", "Enhance", "Jamming", "heal" };//武器CDの名前

	private List<string> motionNameList;
	public Transform CamaraTarget;
	Vector2 oldPos;//タッチOldPos

	/// <summary>
	/// 0 shows the weapon list and 1 the motion list. The Back button lowers it but never below 0.
	/// </summary>
	int pageCount;
	void Awake()
	{
		rightWeaponModel = null;
		leftWeaponModel = null;
		motionData = null;
		equipWeaponType = 0;
		motionNameList = new List<string>();
		pageCount = 0;
	}

	// Use this for initialization
	void Start()
	{
		// The battle player reads the started quest's abilities; here an empty quest (no abilities).
		Global.quest_start = new Api_quest_start();
		StartCoroutine(BattleDataFactory.Instance.CreateBattlePlayer("testPlayer", 1, null, null, player => { myPlayer = player; myPlayer.model.transform.localPosition = Vector3.zero; }));
	}

	// Update is called once per frame
	void Update()
	{
		if (InputManager.IsTouch(0))
		{
			oldPos = InputManager.GetTouchPos(0);
		}

		if (InputManager.IsTouchDown(0))
		{
			Vector2 pos = InputManager.GetTouchPos(0);
			// Normalizing and then multiplying by the distance leaves the raw drag times
			// moveSpeed: a 40-pixel upward drag adds 40 * 0.25 = 10 degrees to x. A horizontal
			// drag changes y instead.
			Vector2 value = pos - oldPos;
			float distance = Vector2.Distance(oldPos, pos);
			value = value.normalized;
			Vector3 angle = CamaraTarget.eulerAngles;
			angle.x += value.y * moveSpeed * distance;
			// A single step keeps the angle in [0, 360), which is enough while one frame's change
			// stays under 360 degrees.
			if (angle.x >= 360)
			{
				angle.x -= 360;
			}
			else if (angle.x < 0)
			{
				angle.x += 360;
			}
			angle.y += value.x * moveSpeed * distance;
			if (angle.y >= 360)
			{
				angle.y -= 360;
			}
			else if (angle.y < 0)
			{
				angle.y += 360;
			}
			CamaraTarget.eulerAngles = angle;
			oldPos = pos;
		}
	}
	void SetMotion(byte weapon_cd, byte unit_sex_cd)
	{
		// The ID is the two-digit code followed by 001. For example, code 3 gives "03001", parsed
		// as 3001.
		ulong weaponID = ulong.Parse(weapon_cd.ToString("00") + "001");
		equipWeaponType = weapon_cd;
		//武器取得
		StartCoroutine(BattleDataFactory.Instance.CreateWeapon(weaponID, weapon_cd, (obj, leftObj) =>
																			{
																				rightWeaponModel = obj; leftWeaponModel = leftObj; myPlayer.modelRootCtr.SetWeapon(rightWeaponModel, leftWeaponModel);
																			}));
		//モーション取得
		string asset_name = "ch_" + unit_sex_cd.ToString() + "_" + weapon_cd.ToString("00") + "_m";
		// The asset name is ch_<sex>_<two-digit code>_m, e.g. ch_1_03_m for sex 1 and code 3.
		StartCoroutine(ResourcesLoad.LoadMotion(asset_name, (key, obj) =>
		{
			motionData = obj;
			myPlayer.modelRootCtr.SetAnimClip(motionData);
			//オリジナルのキャラはモデルがある箇所にアニメーションのデータが入っている
			//Animationコンポーネントに登録されているクリップを表示させる
			Animation animation = motionData.GetComponent<Animation>();
			// Clearing first means a new weapon replaces the earlier clip names instead of adding
			// to them. Sorting fixes the button order.
			motionNameList.Clear();
			foreach (AnimationState s in animation)
			{
				motionNameList.Add(s.clip.name);
			}
			motionNameList.Sort();
		}));
	}
	/// <summary>
	/// Builds ch_&lt;sex&gt;_&lt;animCd&gt;_&lt;two-digit weapon&gt;_&lt;two-digit combo&gt;. For
	/// example, ("A", 1, 3, 2) gives ch_1_A_03_02.
	/// </summary>
	string CreateAnimationName(string animCd, byte unit_sex_cd, byte weapoType, int motionCombo)
	{
		string animationName = "ch_" + unit_sex_cd + "_" + animCd + "_" + weapoType.ToString("00") + "_" + motionCombo.ToString("00");

		return animationName;
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(Screen.width * 5 / 6, 0, Screen.width / 6, Screen.height / 15), "camera reset"))
		{
			CamaraTarget.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		}
		if (GUI.Button(new Rect(Screen.width * 5 / 6, Screen.height / 15, Screen.width / 6, Screen.height / 15), "Back ") && pageCount > 0)
		{
			pageCount--;
		}
		switch (pageCount)
		{
			case 0:
				for (int i = 0; i < weaponCdName.Length - 1; ++i)
				{
					// Loop index i covers 0 to 10 and shows name i + 1, so the filler at index 0
					// is skipped. Each slot is about a twelfth of the screen height.
					if (GUI.Button(new Rect(0, Screen.height * i / (weaponCdName.Length) - 1, Screen.width / 4, Screen.height / (weaponCdName.Length) - 1), weaponCdName[i + 1]))
					{
						// The sex code is fixed at 1. The page advances at once, and the motion
						// list fills in when the load callback runs.
						SetMotion((byte)(i + 1), 1);
						pageCount++;
					}
				}
				break;
			case 1:
				if (motionNameList != null)
				{
					for (int i = 0; i < motionNameList.Count; i++)
					{

						if (GUI.Button(new Rect(0, Screen.height * i / motionNameList.Count, Screen.width / 4, Screen.height / motionNameList.Count), motionNameList[i]))
						{
							// Names are split on '_'. Part 2 is parsed as an eActionCd name and
							// part 4 as the combo number, so a name without these parts makes
							// Parse throw.
							string[] names = motionNameList[i].Split('_');
							myPlayer.modelRootCtr.PlayWeaponAnim(1, (Configuration.eActionCd)System.Enum.Parse(typeof(Configuration.eActionCd), names[2]), equipWeaponType, int.Parse(names[4]), 1f, WrapMode.Loop);
							myPlayer.modelRootCtr.PlayAnimation(motionNameList[i], 1f, WrapMode.Loop);
						}
					}
				}
				break;
		}
	}
}
