/// <summary>
/// Seven factory types valued 0 to 6, with None at 0.
/// </summary>
public enum eFactoryType
{
	None,
	ItemCreate,
	JewelCreate,
	Farm,
	Mine,
	Forest,
	River
}
