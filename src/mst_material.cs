/// <summary>
/// Master row for a material, keyed by mst_material_id through mst_id. Init fills the id, name and
/// rarity after base.Init. The setters are public, so these values can be changed after loading.
/// </summary>
public class mst_material : mst_base
{
	public mst_material(object obj) : base(obj){}
	public mst_material() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		mst_material_id = this.getValue<ulong>("mst_material_id");
		material_name = this.getValue<string>("material_name");
		rarity = this.getValue<uint>("rarity");
	}

    override public ulong mst_id
    {
		get {
        	return mst_material_id;
		}
    }

	public ulong mst_material_id { get; set; }
	public string material_name { get; set; }
	public uint rarity { get; set; }
}
