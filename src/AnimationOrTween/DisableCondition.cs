/*
 * Disable trigger: -1 after reverse play, 1 after forward, 0 never disables.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward = 1
	}
}
