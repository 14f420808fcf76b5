/// <summary>
/// Holds a user's jewel: its instance id, its master id and the resolved mst_jewel row, which is
/// null when no row matches. The ulong constructor skips parsing and assigns a random master id.
/// </summary>
public class Data_jewel : DataBase
{
	public Data_jewel(object obj) : base(obj){}
	public Data_jewel():base(){}
	
	public Data_jewel(ulong user_jewel_id){ DebugInit(user_jewel_id); }	// ★　テスト用
	
	
	public ulong       usr_user_jewel_id { get; set; }
	public ulong       mst_jewel_id      { get; set; }
	public mst_jewel   mst               { get; private set; }
	public bool        isEquiped         { get; set; }
	
	
	private void DebugInit(ulong user_jewel_id)
	{
		usr_user_jewel_id = user_jewel_id;
		// Random.Range with int bounds excludes the maximum, so the id is 1 to 16.
		mst_jewel_id      = (ulong)UnityEngine.Random.Range(1, 17);	// ★　テスト用
		mst = Global.master<mst_jewel>()[mst_jewel_id];
	}
	
	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		usr_user_jewel_id = getValue<ulong>("usr_user_jewel_id");
		mst_jewel_id      = getValue<ulong>("mst_jewel_id");
		mst = Global.master<mst_jewel>()[mst_jewel_id];
	}
	
	/// <summary>
	/// Re-runs base Init on the source's data, copies both ids and looks the master row up again;
	/// isEquiped is not copied.
	/// </summary>
	public void CopyFrom( Data_jewel _src )
	{
		base.Init(_src.data);
		
		usr_user_jewel_id = _src.usr_user_jewel_id;
		mst_jewel_id      = _src.mst_jewel_id;
		mst = Global.master<mst_jewel>()[mst_jewel_id];
	}
}
