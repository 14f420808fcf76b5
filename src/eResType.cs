/// <summary>
/// Resource load kinds, where Num equals 6, the count of members before it.
/// </summary>
public enum eResType
{
	Invalid,
	Resources_LoadAll,
	AssetBundle,
	Texture2D,
	Txt,
	Json,
	Num
}
