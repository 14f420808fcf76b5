/// <summary>
/// db.getValue("key") without a type argument: the raw decoded value, for callers that hand it
/// on to another DataBase (Init(object) / constructor).
/// </summary>
public static class DataBaseEx
{
	public static object getValue(this DataBase db, string name)
	{
		return db.getValue<object>(name);
	}
}
