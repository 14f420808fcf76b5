/*
 * Shows one world row with its name and a blinking marker for worlds not yet cleared. Clicks are
 * forwarded to the world menu given in Initialize.
 */
using UnityEngine;
using U = UtilMenu;

/// <summary>
/// ワールドアイテム(ワールドメニューで表示するアイテム)表示用のコンポーネント
/// </summary>
public class MenuWorldItem : MenuListItem {

	//参照するモデル
	[SerializeField]
	UILabel label;
	[SerializeField]
	GameObject newObj;

	//リファレンス
	MenuWorld mWorld;

	//リソース
	Data_world mData;

	float time;

	UISprite newSpr;

	//初期化
	void Start () {
		time = 0;
		newSpr = newObj.GetComponent<UISprite>();
	}

	public void Initialize(MenuWorld world,Data_world data)
	{
		mWorld = world;
		mData = data;

		newObj.SetActive(!data.clear_flag);
		label.text = mData.mst.world_name;
    }

	//アップデート
	void Update () {
		if (newObj.activeSelf)
		{
			// time loops from 0 to 1 each second, and alpha is 1 - 2·time floored at 0. The marker
			// fades out over half a second and stays hidden for the other half; time 0.25 gives
			// alpha 0.5.
			time = Mathf.Repeat(time + Time.deltaTime, 1f);
			float alpha = Mathf.Max((1f - time * 2f), 0f);

			Color color = newSpr.color;
			color.a = alpha;
			newSpr.color = color;
		}
	}

	public void OnWorldClicked()
	{
		if (null != mWorld)
		{
			mWorld.OnWorldClicked(mData);
		}
	}
}
