/// <summary>finish_cd of quest/giveUp. A plain give-up is 3 (a boss stage sends 4, see GetUpdate).</summary>
public enum QuestFinishCode
{
	Giveup = 3,
}
