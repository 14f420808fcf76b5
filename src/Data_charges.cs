/// <summary>
/// Holds one purchasable product record: its id, a device code, a product code, an add count, a
/// price, display name, text and image, and a bonus count. Init reads every field without a
/// Contains check, and setters are private, so values change only through Init.
/// </summary>
public class Data_charges : DataBase
{
	public ulong mst_product_id
	{
		get;
		private set;
	}

	public uint device_cd
	{
		get;
		private set;
	}

	public string product_code
	{
		get;
		private set;
	}

	public uint product_add_num
	{
		get;
		private set;
	}

	public uint product_price
	{
		get;
		private set;
	}

	public string product_name
	{
		get;
		private set;
	}

	public string product_text
	{
		get;
		private set;
	}

	public string product_img
	{
		get;
		private set;
	}

	public uint bonus_num
	{
		get;
		private set;
	}

	public Data_charges(object obj) : base(obj)
	{
	}

	public Data_charges()
	{
	}

	/// <summary>
	/// Base Init must run first, because every getValue reads the dictionary it sets.
	/// </summary>
	public override void Init(object obj)
	{
		base.Init(obj);
		this.mst_product_id = base.getValue<ulong>("mst_product_id");
		this.device_cd = base.getValue<uint>("device_cd");
		this.product_code = base.getValue<string>("product_code");
		this.product_add_num = base.getValue<uint>("product_add_num");
		this.product_price = base.getValue<uint>("product_price");
		this.product_name = base.getValue<string>("product_name");
		this.product_text = base.getValue<string>("product_text");
		this.product_img = base.getValue<string>("product_img");
		this.bonus_num = base.getValue<uint>("bonus_num");
	}
}
