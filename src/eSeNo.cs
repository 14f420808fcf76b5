/// <summary>Guardian detail SE ids. The values are not known; numbered in order.</summary>
public enum eSeNo
{
	edittimeup_start = 1,
	se_card_slot,
}
