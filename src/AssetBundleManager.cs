public class AssetBundleManager
{
	/// <summary>Kind of a resource loaded through ResourcesLoad.</summary>
	public enum ResourceType
	{
		UI,
		ITEM_IMAGE,
		JEWEL_IMAGE,
	}
}
