/// <summary>
/// Master row keyed by rarity through mst_id. The stored rate is an integer in ten-thousandths,
/// converted to a double fraction: for example, 2500 becomes 0.25 and 10000 becomes 1.0. A missing
/// column yields 0.
/// </summary>
public class mst_skill_lv_up_item_rate : mst_base
{
	public mst_skill_lv_up_item_rate(object obj) : base(obj){}
	public mst_skill_lv_up_item_rate() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		rarity = Contains("rarity") ? getValue<uint>("rarity") : 0;
		uint i = Contains("rate") ? getValue<uint>("rate") : 0;
		rate = i / 10000.0;
	}

    override public ulong mst_id
    {
		get {
        	return rarity;
		}
    }

	public uint rarity { get; private set; }
	public double rate { get; private set; }
}
