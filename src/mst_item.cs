using UnityEngine;

//アイテムマスターデータ
public class mst_item : mst_base
{
	public mst_item( object obj ) : base( obj ) {}
	public mst_item() {}
	
	/// <summary>
	/// The code meanings noted beside item_cd and item_type_cd come from the master sheet; this
	/// code does not check them.
	/// </summary>
	public override void Init( object obj )
	{
		base.Init( obj );
		mst_item_id			=	getValue< ulong >( "mst_item_id" ); //アイテムID
		rarity				=	getValue< uint >( "rarity" ); //レアリティ
		item_name			=	getValue< string >( "item_name" ); //名称
		item_desc			=	getValue< string >( "item_desc" ); //説明
		item_cd				=	getValue< uint >( "item_cd" ); //アイテム種別（1 使用 2 販売 3 進化素材）
		item_type_cd		=	getValue< uint >( "item_type_cd" ); //アイテム効果種別（1 回復 2 守護獣追体験 3 道具）
		param1				=	getValue< uint >( "param1" ); //効果１
		param2				=	getValue< uint >( "param2" ); //効果２
		// The timer is kept as raw milliseconds, unlike recast_timer, which is converted.
		timer				=	getValue< int >( "timer" ); //有効時間（ミリ秒）
		carry_limit			=	getValue< uint >( "carry_limit" ); //所持上限
		single_multi_cd		=	getValue< byte >( "single_multi_cd" ); //強化状態コード
		// Stored in hundredths, so 1500 becomes 15.0f.
		recast_timer		=	( float )getValue< uint >( "recast_timer" ) / 100f; // 強化有効時間と再使用待ち時間を足した値
	}
	
	public ulong mst_item_id { get; private set; }					//アイテムID
	public uint rarity { get; private set; }						//レアリティ
	public string item_name { get; private set;}					//名称
	public string item_desc { get; private set;}					//説明
	public uint item_cd { get; private set; }						//アイテム種別（1 使用 2 販売 3 進化素材）
	public uint item_type_cd { get; private set; }					//アイテム効果種別（1 回復 2 守護獣追体験 3 道具）
	public uint param1 { get; private set; }						//効果１
	public uint param2 { get; private set; }						//効果２
	public int timer { get; private set; }							//有効時間（ミリ秒）
	public uint carry_limit { get; private set; }					//所有上限
	public byte single_multi_cd { get; private set; }				//強化状態コード 
	public float recast_timer { get; private set; }					//強化有効時間と再使用待ち時間を足した値
	
	public override ulong mst_id { get { return mst_item_id; } }
}
