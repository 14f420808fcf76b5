/*
 * Lays out the sub-window for guardian reinforcement and evolution: a material list, a lazily
 * created parameter group, and, for evolution, a base card tile under a triangle marker.
 * CreateChildObject reads the last stored draw pattern from the menu root and prepares empty
 * material slots. Setup handles the reinforcement patterns and EvolutionSetup handles evolution.
 * EvolutionSetup stores the base card, user mana and required mana, which UpdateEvolutionMaterial
 * later reuses to decide whether the right button is enabled, so EvolutionSetup has to run first.
 */
using System;
using System.Collections;
using UnityEngine;

public class GuardianSubWindow : MonoBehaviour
{
	[Header("---選択された素材リスト")]
	[SerializeField] SubWindowMaterialData materialData;
	public SubWindowMaterialData subWindowMtrlData { get { return materialData; } }
	
	[SerializeField, Header("---強化、進化パラメータグループPrefab")]
	private GameObject reinforceGroupPrefab;
	private SubParamReinforceGroup reinforceGroup;
	/// <summary>
	/// Created on first access from the prefab and placed under this object at y -432, so any
	/// caller, CreateChildObject included, instantiates it if it does not exist yet.
	/// </summary>
	public SubParamReinforceGroup subParamReinforce
	{
		get
		{
			if (reinforceGroup == null)
			{
				var go = Instantiate(reinforceGroupPrefab) as GameObject;
				Util.Attach(this.transform, go.transform);
				go.transform.localPosition = new Vector3(0.0f, -432.0f, 0.0f);

				reinforceGroup = go.GetComponent<SubParamReinforceGroup>();
			}

			return reinforceGroup;
		}
	}
	[SerializeField]
	private UILabel cardName;

	[SerializeField]
	private UnityEngine.GameObject lineBG;

	// 進化専用三角形
	[SerializeField, Header("---進化専用三角形")] UISprite triangleSprite;
	private bool triangleActive { set { triangleSprite.gameObject.SetActive(value); } }
	public GameObject traiangle { get { return triangleSprite.gameObject; } }

	[SerializeField]
	private GameObject cardPrefab;

	MenuCardData menuCard;

	[SerializeField, Header("---限界突破アイテムアイコン")]
	private UISprite limitBreakItemSprite = null;
	public UISprite LimitBreakItemSprite { get { return limitBreakItemSprite; } }
	public bool limitBreakItemSpriteActive { set { limitBreakItemSprite.enabled = value; } }

	Data_card baseCard;

	uint userMana;
	uint nsMana;
	public bool isLvMax;
	public bool isMate;
	public int scrollViewDepth { set { materialData.panelDepth = value; } }

	void Awake()
	{
	}

	//	インスペクタでは設定しない子オブジェクトの動的生成
	public void CreateChildObject()
	{
		var drawPattenObj = SingletonMonoBehaviour<MenuUIRoot>.Instance.LastData("eDrawPattern");
		// Leaves everything unchanged when no draw pattern was stored on the menu root.
		if (drawPattenObj == null)
			return;

		var drawPatten = (MenuGuardianDetail.eDrawPattern)drawPattenObj;
		switch (drawPatten)
		{
			case MenuGuardianDetail.eDrawPattern.Evolution_Check:
				{
					// Evolution starts with five zero ulong entries in the material list, while
					// reinforcement below starts with ten null card entries.
					StartCoroutine(materialData.Setup(new System.Collections.ArrayList(new ulong[5]),
							SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas, null));

					materialData.gameObject.SetActive(true);

					subParamReinforce.gameObject.SetActive(true);
				}
				break;
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
				{
					Data_card[] _materialCardArray = new Data_card[10];

					StartCoroutine(materialData.Setup(_materialCardArray, SingletonMonoBehaviour<AtlasManager>.Instance.blankAtlas, null));

					materialData.gameObject.SetActive(true);

					subParamReinforce.gameObject.SetActive(true);

				}
				break;
			default:
				{
					subParamReinforce.gameObject.SetActive(false);
				}
				break;
		}

		// Runs for every stored pattern, including the default branch where the group is hidden.
		subParamReinforce.SetDrawPattern(drawPatten);
	}

	void Start()
	{

	}

	void Update()
	{
	}

	void OnDestroy()
	{
	}

	// カード強化立ち絵配置用セットアップ
	public void Setup(Data_card[] _materialArray, Data_user _user, Data_card _baseCard, CardAtlas _utilCardAtlas, MenuGuardianDetail.eDrawPattern _ePattern, System.Action<Hashtable, string> _menuLoadCallback)
	{
		// Never reassigned, so the group's Setup receives null as its third card argument here.
		Data_card newBaseCard = null;

		triangleActive = false;
		lineBG.SetActive(false);

		switch (_ePattern)
		{
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:
				{
					subParamReinforce.gameObject.SetActive(true);
					subParamReinforce.Setup(_user, _baseCard, newBaseCard, _ePattern, _menuLoadCallback);
				}
				break;
			default:
				{
				}
				break;
		}

		// Only the check pattern fills the material list; Reinforcement_Material shows just the
		// parameter group.
		if (_ePattern == MenuGuardianDetail.eDrawPattern.Reinforcement_Check)
		{
			this.StartCoroutine(materialData.Setup(_materialArray, _utilCardAtlas, _menuLoadCallback));
		}
	}

	// 進化
	public void EvolutionSetup(
		System.Collections.ArrayList _materialList,
		Data_user _user,
		Data_card _baseCard,
		CardAtlas _utilCardAtlas,
		MenuGuardianDetail.eDrawPattern _ePattern,
		System.Action<Hashtable, string> _menuLoadCallback
		)
	{
		// サブ画面上部に自分の情報を表示
		triangleActive = true;
		lineBG.SetActive(true);

		subParamReinforce.gameObject.SetActive(true);

		materialData.menuLoadCallback = _menuLoadCallback;
		this.StartCoroutine(materialData.Setup(_materialList, _utilCardAtlas, _menuLoadCallback));

		// The same instance is reused across calls and overwritten by CopyFrom, so later edits to
		// the caller's card do not reach it.
		if (baseCard == null)
		{
			baseCard = new Data_card();
		}
		baseCard.CopyFrom(_baseCard);

		// カード情報
		// 表示用MenuCardData
		var go = Instantiate(cardPrefab) as GameObject;
		// An early return here or below leaves the window half set up, with required mana and
		// button state not computed.
		if (go == null)
		{
			return;
		}
		Util.Attach(triangleSprite.transform, go.transform);

		go.transform.localPosition = new Vector3(0.0f, -29.0f, 0.0f);
		go.name = "BaseCard";

		menuCard = go.GetComponent<MenuCardData>();
		if (menuCard == null)
		{
			return;
		}

		string name = GuardiansUtil.GetTexCardName(baseCard);
		menuCard.Init(baseCard,
			eSortType.Level,
			SingletonMonoBehaviour<AtlasManager>.Instance.cardAtlas.GetAtlas(name),
			name,
			null,
			_card =>
			{
				// カード詳細
				if (_menuLoadCallback != null)
				{
					Hashtable hash = new Hashtable();
					hash["Data_card"] = _card.GetData;
					hash["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;
					_menuLoadCallback.Invoke(hash, "MenuGuardianDetail");
				}
			},
			false
		);
		cardName.text = baseCard.mst.card_name;

		int materialCount = 0;

		// Only Data_card entries count as materials; other entries, such as ulong placeholders,
		// are skipped.
		foreach (var chk in _materialList)
		{
			if (!(chk is Data_card)) continue;
			materialCount++;
		}

		userMana = _user.mana;
		// Required mana is limit level × 100 × material count × 1.5. For example, limit level 40
		// with 2 materials gives 40×100×2×1.5 = 12000.
		nsMana = (uint)(baseCard.limit_lv * 100.0 * materialCount * 1.5);
		subParamReinforce.NecessarySumMana(nsMana);

		bool enableCheck = true;

		// Each master material id needs a slot holding a card with a non-zero user card id. The
		// first null or empty slot fails the check.
		for (sbyte i = 0; i < baseCard.mst.material_mst_card_ids.Count; ++i)
		{
			var _eMaterial = _materialList[i] as Data_card;

			if (_eMaterial == null)
			{
				enableCheck = false;
				break;
			}
			
			//	素材スロット未入力
			if (_eMaterial.usr_user_card_id == 0)
			{
				enableCheck = false;
				break;
			}
		}

		// isMate records only whether the materials are complete, before the level and mana checks
		// narrow enableCheck.
		isMate = enableCheck;

		// The button needs three conditions in turn: complete materials, a level at or above the
		// limit level, and required mana no greater than the user's mana.
		if (enableCheck == true)
		{
			enableCheck = baseCard.lv >= baseCard.limit_lv;
		}

		isLvMax = (baseCard.lv >= baseCard.limit_lv);

		if (enableCheck == true)
		{
			enableCheck = nsMana <= userMana;
		}

		subParamReinforce.rightButtonEnable = enableCheck;

		subParamReinforce.Setup(_user, _baseCard, null, _ePattern, _menuLoadCallback);
	}

	// 進化素材再セットアップ  
	public void UpdateEvolutionMaterial(System.Collections.ArrayList _materialList, CardAtlas _cardAtlas)
	{
		materialData.UpdateEvolutionMaterial(_materialList, _cardAtlas);
		bool enableCheck = true;
		// Repeats the EvolutionSetup checks against the new material list but uses the stored
		// nsMana and userMana, so required mana is not recalculated from the new material count.
		for(sbyte i = 0; i < baseCard.mst.material_mst_card_ids.Count; ++i)
		{
			var _eMaterial = _materialList[i] as Data_card;

			if (_eMaterial == null)
			{
				enableCheck = false;
				break;
			}
			//	素材スロット未入力
			if (_eMaterial.usr_user_card_id == 0)
			{
				enableCheck = false;
				break;
			}
		}
		if (enableCheck == true)
		{
			enableCheck = baseCard.lv >= baseCard.limit_lv;
		}
		if (enableCheck == true)
		{
			enableCheck = nsMana <= userMana;
		}

		subParamReinforce.rightButtonEnable = enableCheck;
	}

	// ベースカード再セットアップ
	public void UpdateEvolutionBaseCard(Data_card _card)
	{
		// Does nothing if EvolutionSetup never created the card tile.
		if (menuCard != null)
		{
			menuCard.UpdateDataCard(_card);
		}
	}

	// 強化素材再セットアップ
	public void UpdateReinforcementMaterial(Data_card[] _materialCardArray, CardAtlas _cardAtlas)
	{
		materialData.UpdateReinforcementMaterial(_materialCardArray, _cardAtlas);
	}
}
