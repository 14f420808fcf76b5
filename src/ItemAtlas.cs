/*
 * A CardAtlas that loads its sprite textures as item images. Capacity, filling and packing all
 * come from the base class; only the loading step differs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ItemAtlas : CardAtlas
{
	// コンストラクタ
	public ItemAtlas(string name, int width, int height, int padding)
	{
		// Uses the default texture size of 2048 set in Set.
		Set(name, width, height, padding);
	}
	
	// Textureを読み込む
	protected override IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<ulong,Texture2D> textures, List<UISpriteData> sprites)
    {
        foreach (string file in spriteFiles)
        {
			using (ResourcesLoad resLoad = new ResourcesLoad(file, AssetBundleManager.ResourceType.ITEM_IMAGE))
			{
				yield return resLoad.WaitLoadDone();
				var tex2D = resLoad.asset as Texture2D;
				// There is no ContainsKey check, so a second file resolving to the same Code makes
				// Dictionary.Add throw an ArgumentException.
				textures.Add(resLoad.Code, tex2D);
					
				UISpriteData newSprite = new UISpriteData();
				newSprite.name = Path.GetFileNameWithoutExtension(file);
				sprites.Add(newSprite);
			}
        }
	}
}
