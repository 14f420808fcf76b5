using UnityEngine;
using System;

/// <summary>
/// ガチャ用リザルトカード
/// </summary>
public class MenuGachaResultCard : MonoBehaviour {

	[SerializeField,Header("---カード画像UISprite")]
	private UISprite		spriteCard;		//--- カード画像UISprite

	[SerializeField]
	private UIButton		buttonCard;		//--- ボタンのUIButton

	private Data_card		cardData;		//--- カードデータ
	private Action<Data_card>	clickedCallback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// カードの情報をセットする
	/// </summary>
	public void SetCardInfo(Data_card data,UIAtlas atlas,string name,Action<Data_card> callBack)
	{
		cardData	= data;
		spriteCard.atlas = atlas;
		// The button's normal sprite is set to the same name so the card image does not revert to
		// a default sprite on hover or release.
		spriteCard.spriteName = name;
		buttonCard.normalSprite = name;

		clickedCallback = callBack;
	}

	/// <summary>
	/// ボタンを押した時の処理
	/// </summary>
	public void OnCardClicked()
	{
		// No null check: SetCardInfo must have run before the button can be clicked.
		clickedCallback(cardData);
	}

}
