/// <summary>
/// Three friend list views: FollowList 0, FollowerList 1, SearchList 2.
/// </summary>
public enum eFriendListType
{
	FollowList,
	FollowerList,
	SearchList
}
