// Stand-in for the game's popup SE ids SoundEffect (own code, written from the game's callers).
/// <summary>Popup SE ids. The values are not known; numbered in order.</summary>
public enum SoundEffect
{
	Decision = 1,
	Cancel,
}
