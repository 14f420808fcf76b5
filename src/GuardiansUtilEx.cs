using System.Collections.Generic;

/// <summary>
/// Callers use some GuardiansUtil statics as extension methods (card.GetTexCardName(),
/// label.SetLabelM(text) …); these forward to them unchanged.
/// </summary>
public static class GuardiansUtilEx
{
	public static string GetTexCardName(this Data_card card)
	{
		return GuardiansUtil.GetTexCardName(card);
	}

	public static string GetTexJewelName(this Data_jewel jewel)
	{
		return GuardiansUtil.GetTexJewelName(jewel);
	}

	public static bool IsDeckMember(this List<Data_deck> deck, ulong usrUserCardId)
	{
		return GuardiansUtil.IsDeckMember(deck, usrUserCardId);
	}

	public static void SetLabelM(this UILabel label, string message)
	{
		GuardiansUtil.SetLabelM(label, message);
	}
}
