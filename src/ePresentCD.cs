/// <summary>
/// Present codes with explicit values: KingdomMaterial continues from 5 to Fp 9, then Exp 11.
/// </summary>
public enum ePresentCD
{
	None,
	Card,
	Material = 3,
	Jewel = 2,
	Item = 4,
	KingdomMaterial,
	Ore,
	Mana,
	Zill,
	Fp,
	Exp = 11
}
