/// <summary>Popup SE ids. The values are not known; numbered in order.</summary>
public enum SoundEffect
{
	Decision = 1,
	Cancel,
}
