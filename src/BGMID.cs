/// <summary>BGM ids. The value is not known; numbered in order.</summary>
public enum BGMID
{
	Multi = 1,
}
