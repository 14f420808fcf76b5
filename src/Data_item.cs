/// <summary>
/// Holds an item's master id and count, resolving the mst_item row either from the id and count
/// given to the constructor or in Init; mst is null when no row has that id.
/// </summary>
public class Data_item : DataBase
{
	public Data_item(ulong mst_id, uint cnt)
	{
		mst_item_id = mst_id;
		count       = cnt;
		mst = Global.master<mst_item>()[mst_item_id];
	}

	public Data_item(object obj) : base(obj){}
	public Data_item():base(){}


	public ulong mst_item_id { get; private set; }
	public uint count        { get; set; }
	public mst_item mst      { get; private set; }

	
	public override void Init(object obj)
	{
		base.Init(obj);
		
		mst_item_id = getValue<ulong>("mst_item_id");
		count       = getValue<uint>("count");
		mst = Global.master<mst_item>()[mst_item_id];
	}
}
