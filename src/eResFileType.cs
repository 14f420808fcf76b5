/// <summary>
/// Resource file kinds, where Num equals 8, the count of members before it.
/// </summary>
public enum eResFileType
{
	Invalid,
	Json,
	AssetBundle,
	Png,
	Txt,
	Jpg,
	Spine,
	Material,
	Num
}
