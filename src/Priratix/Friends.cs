namespace Priratix
{
	/// <summary>
	/// follow_cd of a supporter, read as a byte: the same codes as Configuration.eFriendCd
	/// (0 drifter, 1 I follow, 2 follows me, 3 both).
	/// </summary>
	public enum Friends : byte
	{
		NOT_FRIEND = 0,
		FOLLOWS = 1,
		FOLLOWED = 2,
		BOTH_FOLLOW = 3,
	}
}
