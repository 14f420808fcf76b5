/*
 * Holds fixed, fully opaque 8-bit RGBA colours, created once, that other code reads by name.
 */
using UnityEngine;

/// <summary>Named label colours.</summary>
public static class UtilColor
{
	public static readonly Color32 White = new Color32(255, 255, 255, 255);
	public static readonly Color32 Black = new Color32(0, 0, 0, 255);
	public static readonly Color32 Red = new Color32(255, 0, 0, 255);
	public static readonly Color32 Green = new Color32(0, 255, 0, 255);
}
