/// <summary>
/// Settings row made of the year, month and setting_value strings read by Init. mst_id returns 0
/// for every row, so all rows share one key.
/// </summary>
public class mst_urawaza_setting : mst_base
{
	public mst_urawaza_setting(object obj) : base(obj) {}
	public mst_urawaza_setting() : base() {}

	public override void Init(object obj)
	{
		base.Init(obj);

		year = getValue<string>("year");
		month = getValue<string>("month");
		setting_value = getValue<string>("setting_value");
	
	}

    override public ulong mst_id
    {
		get {
        	return 0;
		}
    }

	public string year { get; private set; }
	public string month { get; private set; }
	public string setting_value { get; private set; }
}
