/*
 * Loads every listed file with the material texture loader, one at a time, waiting on each
 * coroutine. Each result adds a keyed texture and a sprite named after the file without its
 * extension; a repeated key makes Dictionary.Add throw.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MaterialAtlas : CardAtlas
{
	public MaterialAtlas(string name, int width, int height, int padding)
	{
		this.Set(name, width, height, padding, 2048);
	}

	protected override IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<ulong, Texture2D> textures, List<UISpriteData> sprites)
	{
		foreach (string filename in spriteFiles)
		{
			yield return atlas.StartCoroutine(ResourcesLoad.LoadMaterialTexture(filename, delegate(ulong key, Texture2D tex2D)
			{
				textures.Add(key, tex2D);
				UISpriteData item = new UISpriteData
				{
					name = Path.GetFileNameWithoutExtension(filename)
				};
				sprites.Add(item);
			}));
		}
		yield break;
	}
}
