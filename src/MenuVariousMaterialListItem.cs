/*
 * Initialize fills one material row: the material's name, its count written as x followed by the
 * number (for example x5), and an icon whose sprite name comes from the material and whose atlas
 * is passed in. A null material gives an empty name, x0 and a fallback sprite. The material is
 * kept in the public data field.
 */
using UnityEngine;
using static UI;
using U = UtilMenu;

public class MenuVariousMaterialListItem : MenuListItem
{
    #region paramater
    //----------------素材情報
    //アイコン
    [SerializeField]
    UISprite spriteIcon;

    //素材の名前
    [SerializeField]
    UILabel valueMaterialName;

    //素材の所持数
    [SerializeField]
    UILabel valueHaveCount;


	//データ保持用
	public Data_material data;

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
	public void Initialize(UIAtlas _atlas, MenuWarehouseMaterial _parent, Data_material _data)
    {
        data = _data;

		string spriteName;
		//テキストの設定
		if (data != null)
		{
			GuardiansUtil.SetLabelS(valueMaterialName, data.mst.material_name);
			GuardiansUtil.SetLabelS(valueHaveCount, string.Format("x{0}", data.count));
			spriteName = GuardiansUtil.GetTexMaterialName(data);
		}
		else
		{
			GuardiansUtil.SetLabelS(valueMaterialName, string.Empty);
			GuardiansUtil.SetLabelS(valueHaveCount, string.Format("x{0}", 0));
			spriteName = "box_list01";
		}

		//アイコンのリソース設定
		spriteIcon.atlas = _atlas;
		spriteIcon.spriteName = spriteName;
	}
	#endregion
}
