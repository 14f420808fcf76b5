// Stand-in for the game's menu helper UtilMenu (own code, written from the game's callers).
/// <summary>Named only by `using U = UtilMenu;` lines; no member of it is used.</summary>
public static class UtilMenu
{
}
