/// <summary>
/// Reinforcement material kind with three values: None 0, Card 1, Item 2.
/// </summary>
public enum ReinforcementMtrl
{
	None,
	Card,
	Item
}
