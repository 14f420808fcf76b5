/*
 * Fills an item description panel from a Data_item, naming the icon item_ plus the master id
 * padded to six digits (42 gives item_000042), and sets a fixed panel depth while a MenuTutorial
 * exists with isItemSet on.
 */
using UnityEngine;

public class MenuItemDescription : MonoBehaviour {

	[SerializeField]
	UISprite sprite;
	[SerializeField]
	UILabel named;
	[SerializeField]
	UILabel description;
	[SerializeField]
	UILabel num;

	public void Initialize(Data_item itemList, UIAtlas atlas)
	{
		sprite.atlas = atlas;
		sprite.spriteName = "item_" + itemList.mst_item_id.ToString("000000");
		named.text = itemList.mst.item_name;
		description.text = itemList.mst.item_desc;
		num.text = "×" + itemList.count.ToString();

		if(SingletonMonoBehaviour<MenuTutorial>.isInstance == true)
		{
			if(SingletonMonoBehaviour<MenuTutorial>.Instance.isItemSet == true)
			{
				GetComponent<UIPanel>().depth = 6200;
			}
		}

	}
}
