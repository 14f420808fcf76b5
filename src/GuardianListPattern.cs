/// <summary>
/// Mode of the guardian list screen. Stored boxed in the menu data and read back through int, so
/// the underlying type stays int.
/// </summary>
public enum GuardianListPattern
{
	List,
	Organization,
	Reinforcement_BaseList,
	Reinforcement_MaterialList,
	Evolution_list,
	Evolution_Check,
	Return,
	Jewel,
	PictorialBook,
}
