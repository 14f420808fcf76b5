/*
 * A shop charge row: Initialize fills the name, the price (prefixed with a localized mark and
 * formatted by Punctuation) and the bonus text, and stores the data that OnClick plays a sound for
 * and passes back to the parent shop.
 */
using UnityEngine;

public class MenuShopChargesItem : MenuListItem
{
	[SerializeField]
	private UILabel num, price, bonus;
	[SerializeField]
	private UISprite oreSprite;

	private Data_charges dCharges;
	private MenuShopCharges mParent;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Initialize(MenuShopCharges shop, Data_charges data)
	{
		mParent = shop;
		dCharges = data;

		num.text = data.product_name;
		price.text = Global.GetText("Shop_Charges_Mark") + GuardiansUtil.Punctuation(dCharges.product_price);
		bonus.text = data.product_text;
	}

	public void OnClick()
	{
		// ボタンクリック音
		SoundManager.PlaySE(6);

		// Depends on Initialize having set mParent and dCharges.
		mParent.OnClick( dCharges );
	}
}
