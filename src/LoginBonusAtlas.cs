/*
 * Loads textures into an atlas one file at a time. Each load runs as a coroutine on the atlas and
 * is awaited before the next file starts. Its callback adds the texture under the key it reports
 * and adds a sprite entry named after the file without its extension. The second LoadTextures
 * overload picks the loader from each file's code in codeDictionary, so one atlas can mix card
 * thumbnails with jewel, material and item textures.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoginBonusAtlas : CardAtlas
{
	public LoginBonusAtlas(string name, int width, int height, int padding)
	{
		// Passes the same name, size and padding through to Set, plus 2048 as its last argument.
		this.Set(name, width, height, padding, 2048);
	}

	protected override IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<ulong, Texture2D> textures, List<UISpriteData> sprites)
	{
		foreach (string filename in spriteFiles)
		{
			yield return atlas.StartCoroutine(ResourcesLoad.LoadCardThumTexture(filename, delegate(ulong key, Texture2D tex2D)
			{
				// Dictionary.Add throws when two files report the same key.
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

	protected override IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<string, uint> codeDictionary, Dictionary<ulong, Texture2D> textures, List<UISpriteData> sprites)
	{
		int loopMax = spriteFiles.Count;
		for (int i = 0; i < loopMax; i++)
		{
			string filename = spriteFiles[i];
			// Every file must have an entry, because the indexer throws KeyNotFoundException for a
			// missing one.
			uint num = codeDictionary[filename];
			// Code 1 loads a card thumbnail, 2 a jewel texture, 3 a material texture and 4 an item
			// texture; any other code falls back to the jewel loader.
			switch (num)
			{
			case 1u:
				yield return atlas.StartCoroutine(ResourcesLoad.LoadCardThumTexture(filename, delegate(ulong key, Texture2D tex)
				{
					textures.Add(key, tex);
					UISpriteData item = new UISpriteData
					{
						name = Path.GetFileNameWithoutExtension(filename)
					};
					sprites.Add(item);
				}));
				break;
			case 2u:
				yield return atlas.StartCoroutine(ResourcesLoad.LoadJewelTexture(filename, delegate(ulong key, Texture2D tex2D)
				{
					textures.Add(key, tex2D);
					UISpriteData item2 = new UISpriteData
					{
						name = Path.GetFileNameWithoutExtension(filename)
					};
					sprites.Add(item2);
				}));
				break;
			case 3u:
				yield return atlas.StartCoroutine(ResourcesLoad.LoadMaterialTexture(filename, delegate(ulong key, Texture2D tex2D)
				{
					textures.Add(key, tex2D);
					UISpriteData item3 = new UISpriteData
					{
						name = Path.GetFileNameWithoutExtension(filename)
					};
					sprites.Add(item3);
				}));
				break;
			case 4u:
				yield return atlas.StartCoroutine(ResourcesLoad.LoadItemTexture(filename, delegate(ulong key, Texture2D tex2D)
				{
					textures.Add(key, tex2D);
					UISpriteData item4 = new UISpriteData
					{
						name = Path.GetFileNameWithoutExtension(filename)
					};
					sprites.Add(item4);
				}));
				break;
			default:
				yield return atlas.StartCoroutine(ResourcesLoad.LoadJewelTexture(filename, delegate(ulong key, Texture2D tex2D)
				{
					textures.Add(key, tex2D);
					UISpriteData item5 = new UISpriteData
					{
						name = Path.GetFileNameWithoutExtension(filename)
					};
					sprites.Add(item5);
				}));
				break;
			}
		}
		yield break;
	}
}
