/*
 * Playback direction, with Reverse at -1, Forward at 1 and Toggle at 0.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward = 1
	}
}
