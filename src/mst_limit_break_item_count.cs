/// <summary>
/// Master row keyed by rarity, since mst_id returns rarity. That means one row per rarity value,
/// holding the num count. A missing "rarity" or "num" column yields 0 instead of being read.
/// </summary>
public class mst_limit_break_item_count : mst_base
{
	public mst_limit_break_item_count(object obj) : base(obj){}
	public mst_limit_break_item_count() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		rarity = Contains("rarity") ? getValue<uint>("rarity") : 0;
		num = Contains("num") ? getValue<uint>("num") : 0;
	}

    override public ulong mst_id
    {
		get {
        	return rarity;
		}
    }

	public uint rarity { get; private set; }
	public uint num { get; private set; }
}
