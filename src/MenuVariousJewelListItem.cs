/*
 * Shows one jewel row, used either in the owned-jewel list or in the sell screen. Initialize and
 * InitializeSell fill the same labels and icon and pick which scroll view the drag feeds. They
 * differ only in which parent menu they store. In the sell screen, OnClickSelected toggles the
 * row's check, reports the change to the sell menu and shows the selection order. It refuses new
 * picks once the sell menu's count reaches Configuration.MAX_SELL_SELECT.
 */
using UnityEngine;
using DataContext;
using static UI;
using U = UtilMenu;

public class MenuVariousJewelListItem : MenuListItem
{
    #region paramater

	[SerializeField]
	UIDragScrollView scrollView;

	[SerializeField]
	UIScrollView listView;

	[SerializeField]
	UIScrollView sellView;

    [SerializeField]
    UISprite spriteIcon;

    [SerializeField]
    UILabel valueJewelName;

    [SerializeField]
    UILabel valueDescription;

    [SerializeField]
    GameObject objEquiped;

    [SerializeField]
    GameObject objSell;

    [SerializeField]
    UILabel valueSelectIndex;


	MenuWarehouseJewel parent;
	MenuWarehouseJewelSell parentSell;

	public Data_jewel data;

	bool isList;				//持ち物かどうかのフラグ
	bool isSelected;			//売り場の選択チェック

	public int index;			//自分のいる配列の番号

	//描画色
	UnityEngine.Color32 descriptiomColor;


	#endregion

	#region unity command

	// Use this for initialization
	void Start()
    {

	}

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    #region method
    public void Initialize(int _index, UIAtlas _atlas, MenuWarehouseJewel _parent, Data_jewel _data, bool _isList = false)
    {
		index = _index;
        parent = _parent;
        data = _data;
		isList = _isList;

		// Description text colour, set again on every Initialize call.
		descriptiomColor = new UnityEngine.Color32(191, 191, 191, 255);

		string spriteName;
		//テキストの設定
		if (data != null)
		{
			GuardiansUtil.SetLabelM(valueJewelName, data.mst.jewel_name);
			GuardiansUtil.SetLabelM(valueDescription, data.mst.description, descriptiomColor);
			spriteName = GuardiansUtil.GetTexJewelName(data);
		}
		else
		{
			GuardiansUtil.SetLabelM(valueJewelName, string.Empty);
			GuardiansUtil.SetLabelM(valueDescription, string.Empty, descriptiomColor);
			// A null jewel gives blank labels and this fallback sprite; list rows read
			// data.isEquiped below, so they need a jewel.
			spriteName = "box_list01";
		}

		//アイコンのリソース設定
		spriteIcon.atlas = _atlas;
		spriteIcon.spriteName = spriteName;

		// In the owned list the drag scrolls listView and the equipped mark follows the jewel; in
		// the sell screen the drag scrolls sellView and neither mark shows until the row is
		// selected.
		if (isList)
		{
			scrollView.scrollView = listView;

			//持ち物情報
			objEquiped.SetActive(data.isEquiped);

			//売り場チェック
			objSell.SetActive(false);
		}
		else
		{
			scrollView.scrollView = sellView;

			//持ち物情報
			objEquiped.SetActive(false);

			//売り場チェック
			objSell.SetActive(false);
		}
    }

	/// <summary>
	/// Same steps as Initialize, but it stores the sell menu, which OnClickSelected calls.
	/// </summary>
	public void InitializeSell(int _index, UIAtlas _atlas, MenuWarehouseJewelSell _parent, Data_jewel _data, bool _isList)
	{
		index = _index;
		parentSell = _parent;
		data = _data;
		isList = _isList;

		descriptiomColor = new UnityEngine.Color32(191, 191, 191, 255);

		string spriteName;
		//テキストの設定
		if (data != null)
		{
			GuardiansUtil.SetLabelM(valueJewelName, data.mst.jewel_name);
			GuardiansUtil.SetLabelM(valueDescription, data.mst.description, descriptiomColor);
			spriteName = GuardiansUtil.GetTexJewelName(data);
		}
		else
		{
			GuardiansUtil.SetLabelM(valueJewelName, string.Empty);
			GuardiansUtil.SetLabelM(valueDescription, string.Empty, descriptiomColor);
			spriteName = "box_list01";
		}

		//アイコンのリソース設定
		spriteIcon.atlas = _atlas;
		spriteIcon.spriteName = spriteName;

		if (isList)
		{
			scrollView.scrollView = listView;

			//持ち物情報
			objEquiped.SetActive(data.isEquiped);

			//売り場チェック
			objSell.SetActive(false);
		}
		else
		{
			scrollView.scrollView = sellView;

			//持ち物情報
			objEquiped.SetActive(false);

			//売り場チェック
			objSell.SetActive(false);
		}
	}

	public void OnClickSelected()
	{
		//売り場にいなかったら処理を抜ける
		if (isList)
		{
			return;
		}

		//記録先がnullじゃなかったら
		if (null != parent || null != parentSell)
		{
			if (isSelected)
			{
                SoundManager.PlaySE((uint)Cue.SE.SE_007);

				isSelected = false;

				//チェックマーク非表示
				objSell.SetActive(false);

				parentSell.OnClickJewelListSell(isSelected, this);
			}
			else
			{
				// New picks stop once the sell menu already holds MAX_SELL_SELECT jewels;
				// deselecting has no such limit.
				if(parentSell.sellSelectCount >= Configuration.MAX_SELL_SELECT)
				{
					return;
				}

                SoundManager.PlaySE((uint)Cue.SE.SE_005);

				isSelected = true;

				//チェックマーク表示
				objSell.SetActive(true);

				// The sell menu is notified before the order label is set, so the label shows
				// sellSelectCount as read after that call.
				parentSell.OnClickJewelListSell(isSelected, this);

				//売り場に選択順を表示
				SetSelectIndex(parentSell.sellSelectCount);
			}
		}
	}

	public void SetSelectIndex(int index)
	{
		// Writes the selection number in green with a black outline.
		GuardiansUtil.SetLabelOutlineM(valueSelectIndex, index.ToString(), UtilColor.Green, UtilColor.Black);
	}

	#endregion
}
