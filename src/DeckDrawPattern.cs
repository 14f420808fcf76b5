/// <summary>
/// How the deck screen draws its cards. MenuDeck turns a pattern into a cost type as value - 1, so
/// Single (1) and Multi (2) line up with eCostCalcType.Single (0) and Multi (1), and the zero value
/// falls back to the quest cost.
/// </summary>
public enum DeckDrawPattern
{
	Organization,
	Single,
	Multi,
	Sub,
}
