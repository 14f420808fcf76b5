/// <summary>Named only by `using U = UtilMenu;` lines; no member of it is used.</summary>
public static class UtilMenu
{
}
