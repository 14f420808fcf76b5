/// <summary>
/// Holds a material's master id and count, read as uint, and resolves its mst_material row by
/// widening the id to ulong; mst is null when no row matches.
/// </summary>
public class Data_material : DataBase
{
	public Data_material(object obj) : base(obj){}
	public Data_material():base(){}

	public ulong usr_user_material_id { get; set; }
	public uint  mst_material_id      { get; private set; }
	public uint  count                { get; private set; }
	public mst_material mst           { get; private set; }

	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_material_id = getValue<uint>("mst_material_id");
		count           = getValue<uint>("count");
		mst = Global.master<mst_material>()[(ulong)mst_material_id];
	}
}
