/*
 * Holds one collection entry: a card master id and two flags, each read as a byte where nonzero
 * means true.
 */
using System.Runtime.CompilerServices;

public class Data_book : DataBase
{
	public ulong mst_card_id
	{
		get;
		set;
	}

	public bool have_flag
	{
		get;
		set;
	}

	public bool new_flag
	{
		get;
		set;
	}

	public Data_book()
	{
	}

	public Data_book(object obj) : base(obj)
	{
	}

	public override void Init(object obj)
	{
		base.Init(obj);
		this.mst_card_id = base.getValue<ulong>("mst_card_id");
		this.have_flag = base.getBool("have_flag");
		this.new_flag = base.getBool("new_flag");
	}
}
