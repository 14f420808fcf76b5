/*
 * Fills one item row with a name, a count and an icon, and shows a detail popup once the row has
 * been held for a second. OnItemPress starts the timer, and Update counts it while no drag is
 * flagged. DetailPopup then creates the popup under the parent given to Initialize. OnRelease
 * resets the timer and destroys the popup.
 */
using static UI;
using U = UtilMenu;

public class MenuVariousItemListItem : MenuListItem
{
    #region paramater
    [UnityEngine.SerializeField]
    UISprite spriteIcon;

    [UnityEngine.SerializeField]
    UILabel valueItemName;

    [UnityEngine.SerializeField]
    UILabel valueHaveCount;

    UnityEngine.Transform parent;

    public Data_item data;

	UIAtlas atlas;

	[UnityEngine.SerializeField]
	[UnityEngine.Header("---長押し関連---")]
	MenuItemDescription prefabDetailObj;
    MenuItemDescription detailObj;

	bool isPress = false;
	bool isDrag = false;
	float pressTime;
	/// <summary>
	/// Hold time, in seconds, before the popup opens.
	/// </summary>
	const float pressTimeLimit = 1;
	#endregion
	#region unity event

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (isPress && !isDrag)
		{
			pressTime += UnityEngine.Time.deltaTime;
			if (pressTime >= pressTimeLimit)
			{
				// Clearing isPress makes the popup open only once per hold.
				pressTime = 0f;
				isPress = false;
				DetailPopup(true);
			}
		}
	}

	void OnDrag()
	{
	}
	#endregion

	#region method
	public void Initialize(UIAtlas _atlas, UnityEngine.Transform _parent, Data_item _data)
    {
        parent = _parent;
        data = _data;
		atlas = _atlas;

		string spriteName;
		//テキストの設定
		if (data != null)
		{
			GuardiansUtil.SetLabelS(valueItemName, data.mst.item_name);
			// The count shows as x followed by the number, for example x12.
			GuardiansUtil.SetLabelS(valueHaveCount, string.Format("x{0}", data.count));
			spriteName = GuardiansUtil.GetTexItemName(data);
		}
		else
		{
			GuardiansUtil.SetLabelS(valueItemName, string.Empty);
			GuardiansUtil.SetLabelS(valueHaveCount, string.Format("x{0}", 0));
			// Empty rows show this sprite with a blank name and x0.
			spriteName = "box_list01";
		}

		//アイコンのリソース設定
		spriteIcon.atlas = atlas;
		spriteIcon.spriteName = spriteName;
	}

	public void OnItemPress()
	{
		isPress = true;
	}

	public void OnRelease()
	{
		isPress = false;
		isDrag = false;
		pressTime = 0f;

		if (detailObj != null)
		{
			UnityEngine.Object.Destroy(detailObj.gameObject);
		}
	}

	void DetailPopup(bool active)
	{
		// Without a parent from Initialize, no popup is created.
		if (parent == null)
		{
			return;
		}

		detailObj = UnityEngine.Object.Instantiate(prefabDetailObj) as MenuItemDescription;
		detailObj.gameObject.SetActive(true);
		Util.Attach(parent, detailObj.gameObject.transform);

		UnityEngine.Transform temp = detailObj.gameObject.transform;
		// Aligns the popup with this row's height in world space, then lifts it 150 local units.
		temp.position = new UnityEngine.Vector3(temp.position.x, this.transform.position.y, 0f);

		temp.localPosition += new UnityEngine.Vector3(0f, 150f);

		// Top edge taken as 75 above the centre; if it reaches pointTop2, the popup is pinned
		// there and lowered 68 so it sits below that line.
		UnityEngine.Vector3 localTopPos = temp.localPosition + new UnityEngine.Vector3(0f, 75f);

		if (localTopPos.y >= SingletonMonoBehaviour<MenuUIRoot>.Instance.global.pointTop2.position.y)
		{
			temp.position = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.pointTop2.position;
			temp.localPosition -= new UnityEngine.Vector3(0f, 68f);
		}
		detailObj.gameObject.transform.localPosition = temp.localPosition;
		// Raises the popup's panel 100 above its prefab depth so it draws over the list.
		detailObj.GetComponent<UIPanel>().depth += 100;

		detailObj.Initialize(data, atlas);
	}
	#endregion
}
