/*
 * Holds one factory recipe row: the reward (present_cd, present_id, present_count), zill cost,
 * unlock level and five material slots. Index getters map slots 0 to 4 onto the numbered
 * properties, and CheckMaterialCount tests one slot. The name, description and texture helpers
 * switch on ePresentCD and read from the Global.master tables or GuardiansUtil. The helpers taking
 * arguments work for any item; the Present ones use this recipe's reward.
 */
using UnityEngine;

public class mst_factory_recipe : mst_base 
{
	// グニィーファクトリー
	public const int MATERIAL_NUM = 5;

	public mst_factory_recipe( object obj ) : base( obj ) {}
	public mst_factory_recipe() {}
	
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_factory_recipe_id = getValue< ulong >( "mst_factory_recipe_id" );
		factory_cd = getValue< uint >( "factory_cd" );
		open_lv = getValue< uint >( "open_lv" );
		present_cd = getValue< uint >( "present_cd" );
		present_id = getValue< ulong >( "present_id" );
		present_count = getValue< uint >( "present_count" );
		need_zill = getValue< uint >( "need_zill" );
		mst_material_id1 = getValue< ulong >( "mst_material_id1" );
		material_count1 = getValue< uint >( "material_count1" );
		mst_material_id2 = getValue< ulong >( "mst_material_id2" );
		material_count2 = getValue< uint >( "material_count2" );
		mst_material_id3 = getValue< ulong >( "mst_material_id3" );
		material_count3 = getValue< uint >( "material_count3" );
		mst_material_id4 = getValue< ulong >( "mst_material_id4" );
		material_count4 = getValue< uint >( "material_count4" );
		mst_material_id5 = getValue< ulong >( "mst_material_id5" );
		material_count5 = getValue< uint >( "material_count5" );
	}

	public override ulong mst_id { get { return mst_factory_recipe_id; } }
	public ulong mst_factory_recipe_id { get; set; }
	public uint factory_cd { get; set;}
	public uint open_lv { get; set;}
	public uint present_cd { get; set;}
	public ulong present_id { get; set;}
	public uint present_count { get; set;}
	public uint need_zill { get; set; }
	/// <summary>
	/// Init never reads mst_material_cd1 to mst_material_cd5. They stay 0 unless assigned through
	/// their public setters.
	/// </summary>
	public uint mst_material_cd1 { get; set; }
	public ulong mst_material_id1 { get; set; }
	public uint material_count1 { get; set; }
	public uint mst_material_cd2 { get; set; }
	public ulong mst_material_id2 { get; set; }
	public uint material_count2 { get; set; }
	public uint mst_material_cd3 { get; set; }
	public ulong mst_material_id3 { get; set; }
	public uint material_count3 { get; set; }
	public uint mst_material_cd4 { get; set; }
	public ulong mst_material_id4 { get; set; }
	public uint material_count4 { get; set; }
	public uint mst_material_cd5 { get; set; }
	public ulong mst_material_id5 { get; set; }
	public uint material_count5 { get; set; }

	/// <summary>
	/// Returns the code for slot i, or 0 outside 0 to 4. For a freshly loaded row this is 0 in
	/// every slot.
	/// </summary>
	public uint GetMaterialCd( int i )
	{
		switch( i )
		{
		case 0: return mst_material_cd1;
		case 1: return mst_material_cd2;
		case 2: return mst_material_cd3;
		case 3: return mst_material_cd4;
		case 4: return mst_material_cd5;
		default: return 0;
		}
	}

	/// <summary>
	/// Slot i maps to mst_material_id(i+1). Any other index returns 0.
	/// </summary>
	public ulong GetMaterialId( int i )
	{
		switch( i )
		{
		case 0: return mst_material_id1;
		case 1: return mst_material_id2;
		case 2: return mst_material_id3;
		case 3: return mst_material_id4;
		case 4: return mst_material_id5;
		default: return 0;
		}
	}
	
	/// <summary>
	/// Slot i maps to material_count(i+1). Any other index returns 0.
	/// </summary>
	public uint GetMaterialCount( int i )
	{
		switch( i )
		{
		case 0: return material_count1;
		case 1: return material_count2;
		case 2: return material_count3;
		case 3: return material_count4;
		case 4: return material_count5;
		default: return 0;
		}
	}

	/// <summary>
	/// 素材をチェックする
	/// </summary>
	/// <returns><c>false</c>素材不足</returns>
	public bool CheckMaterialCount( int i, uint current )
	{
		ulong cardId = GetMaterialId( i );
		uint need = GetMaterialCount( i );
		// ID 0 or count 0 counts as satisfied. Otherwise need must not exceed current: need 5 and
		// current 4 give false.
		if( cardId == 0 || need == 0 ) return true;
		return need <= current;
	}

	/// <summary>
	/// Looks up the name of any item given its kind code and ID, in the master table for that kind.
	/// A null lookup result, or a code other than Card, Jewel, Material or Item, falls through to
	/// the empty string.
	/// </summary>
	public string GetMaterialName( uint presentCd, ulong presentId )
	{
		switch( ( ePresentCD )presentCd )
		{
		case ePresentCD.Card:
			// The indexer result is checked for null, so an ID missing from the table falls
			// through to the empty string.
			mst_card tmpCard = Global.master<mst_card>()[ presentId ];
			if( tmpCard != null ) return tmpCard.card_name;
			break;
		case ePresentCD.Jewel:
			mst_jewel tmpJewel = Global.master<mst_jewel>()[ presentId ];
			if( tmpJewel != null ) return tmpJewel.jewel_name;
			break;
		case ePresentCD.Material:
			mst_material tmpMaterial = Global.master<mst_material>()[ presentId ];
			if( tmpMaterial != null ) return tmpMaterial.material_name;
			break;
		case ePresentCD.Item:
			mst_item tmpItem = Global.master<mst_item>()[ presentId ];
			if( tmpItem != null ) return tmpItem.item_name;
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Picks the GuardiansUtil texture name helper for the kind. Codes outside the four kinds give
	/// the empty string.
	/// </summary>
	public string GetMaterialTexItemName( uint presentCd, ulong presentId )
	{
		switch( ( ePresentCD )presentCd )
		{
		case ePresentCD.Card: 	return GuardiansUtil.GetTexCardName( presentId );
		case ePresentCD.Jewel: 	return GuardiansUtil.GetTexJewelName( presentId );
		case ePresentCD.Material: return GuardiansUtil.GetTexMaterialName( presentId );
		case ePresentCD.Item: 	return GuardiansUtil.GetTexItemName( presentId );
		}
		return string.Empty;
	}

	/// <summary>
	/// Same lookup as GetMaterialName, applied to this recipe's present_cd and present_id.
	/// </summary>
	public string GetPresentName()
	{
		switch( ( ePresentCD )present_cd )
		{
		case ePresentCD.Card:
			mst_card tmpCard = Global.master<mst_card>()[ present_id ];
			if( tmpCard != null ) return tmpCard.card_name;
			break;
		case ePresentCD.Jewel:
			mst_jewel tmpJewel = Global.master<mst_jewel>()[ present_id ];
			if( tmpJewel != null ) return tmpJewel.jewel_name;
			break;
		case ePresentCD.Material:
			mst_material tmpMaterial = Global.master<mst_material>()[ present_id ];
			if( tmpMaterial != null ) return tmpMaterial.material_name;
			break;
		case ePresentCD.Item:
			mst_item tmpItem = Global.master<mst_item>()[ present_id ];
			if( tmpItem != null ) return tmpItem.item_name;
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the reward's description: description for cards and jewels, item_desc for items.
	/// Materials always give the empty string, even when the row is found.
	/// </summary>
	public string GetPresentDescription()
	{
		switch( ( ePresentCD )present_cd )
		{
		case ePresentCD.Card:
			mst_card tmpCard = Global.master<mst_card>()[ present_id ];
			if( tmpCard != null ) return tmpCard.description;
			break;
		case ePresentCD.Jewel:
			mst_jewel tmpJewel = Global.master<mst_jewel>()[ present_id ];
			if( tmpJewel != null ) return tmpJewel.description;
			break;
		case ePresentCD.Material:
			mst_material tmpMaterial = Global.master<mst_material>()[ present_id ];
			if( tmpMaterial != null ) return string.Empty;
			break;
		case ePresentCD.Item:
			mst_item tmpItem = Global.master<mst_item>()[ present_id ];
			if( tmpItem != null ) return tmpItem.item_desc;
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Texture name for this recipe's reward, chosen by present_cd as in GetMaterialTexItemName.
	/// </summary>
	public string GetPresentTexItemName()
	{
		switch( ( ePresentCD )present_cd )
		{
		case ePresentCD.Card: 	return GuardiansUtil.GetTexCardName( present_id );
		case ePresentCD.Jewel: 	return GuardiansUtil.GetTexJewelName( present_id );
		case ePresentCD.Material: return GuardiansUtil.GetTexMaterialName( present_id );
		case ePresentCD.Item: 	return GuardiansUtil.GetTexItemName( present_id );
		}
		return string.Empty;
	}
}
