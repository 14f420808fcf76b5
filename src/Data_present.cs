/*
 * Holds one entry of the user's present box, read field by field in Init, with the read and
 * protect flags parsed through getBool. CopyFrom turns this object into a copy of another one. It
 * re-runs base Init on the source's underlying data and then copies every property value directly
 * instead of re-reading it. Values set on the source after its Init therefore carry over.
 */
using System;

public class Data_present : DataBase
{
	public Data_present(object obj) : base(obj){}
	public Data_present():base(){}

	
	public ulong usr_user_present_id { get; set; }		// ★　プレゼント識別子（詳細画面等 消去 時に使用）
	public string title    { get; set; }				// ★　プレゼント最上部・最下部の字。（表示用）
	public string message { get; set; }					// ★　プレゼント描画文字列（表示用）
	public uint   present_cd  { get; set; }				// ★　プレゼント様式
	public uint   present_id { get; set; }				// ★　プレゼント様式 
	public uint   present_count { get; set; }			// ★　プレゼント所持数
	public uint   ore_unit_price { get; set; }			// ★　鉱石の単価
	public bool    read_flag { get; set; }				// ★　プレゼント確認フラグ
	public bool    protect_flag { get; set; }			// ★　プレゼント保護フラグ
	public DateTime   get_date { get; set; }			// ★　プレゼント取得日時
	

	public override void Init(object obj)
	{
		base.Init(obj);
		
		usr_user_present_id  = getValue<ulong>("usr_user_present_id");
		title                = getValue<string>("title");
		message              = getValue<string>("message");
		present_cd           = getValue<uint>("present_cd");
		present_id           = getValue<uint>("present_id");
		present_count        = getValue<uint>("present_count");
		ore_unit_price       = getValue<uint>("ore_unit_price");
		read_flag            = getBool       ("read_flag");
		protect_flag         = getBool       ("protect_flag");
		get_date             = getValue<DateTime>("get_date");
	}
	
	
	
	public void CopyFrom( Data_present _src )
	{
		// Base state is reset from the source's data first; the assignments below then overwrite
		// it with the source's current property values, which may differ from that data if they
		// were set after Init.
		base.Init( _src.data );

		usr_user_present_id		= _src.usr_user_present_id;
		title					= _src.title;
		message					= _src.message;
		present_cd				= _src.present_cd;
		present_id				= _src.present_id;
		present_count			= _src.present_count;
		ore_unit_price			= _src.ore_unit_price;
		read_flag				= _src.read_flag;
		protect_flag			= _src.protect_flag;
		get_date				= _src.get_date;
	}
}
