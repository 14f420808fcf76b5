using System.IO;
using UnityEngine;

public static class ResourcesUtil
{
	/// <summary>
	/// Loads the texture file from the Resources folder "UI" (the caller reads it as a Texture2D).
	/// Resources paths carry no extension, so one given in file is dropped.
	/// </summary>
	public static Object LoadFromUI(string file)
	{
		string path = file;
		if (Path.HasExtension(path)) {
			path = path.Substring(0, path.Length - Path.GetExtension(path).Length);
		}
		return Resources.Load("UI/" + path, typeof(Texture2D));
	}
}
