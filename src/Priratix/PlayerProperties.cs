/*
 * Ten player property members in snake_case, valued 0 to 9 in declared order.
 */
namespace Priratix
{
	public enum PlayerProperties
	{
		user_name,
		lv,
		deck_no,
		card_lv,
		mst_card_ids,
		mst_jewel_ids,
		ready,
		status_cd,
		contribution,
		comment
	}
}
