/// <summary>
/// Wraps a single message string read from the source object's message key.
/// </summary>
public class Data_info : DataBase
{
	public Data_info(object obj) : base(obj){}
	public Data_info():base(){}

	public string message { get; private set;}
	
	public override void Init(object obj)
	{
		base.Init(obj);
		message = getValue<string>("message");
	}
}
