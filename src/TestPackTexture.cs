/*
 * Builds an NGUI atlas at runtime from image files in the streaming assets folder. Each file that
 * exists is loaded into a texture, all the textures are packed into one, and the packed rectangles
 * become sprite entries on a new UIAtlas. Missing files are skipped for both lists together, so
 * packed rect i always belongs to sprite i.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestPackTexture : MonoBehaviour
{
	void Start()
	{
		string[] fileList = new string[]
		{
			"axe_00_00000.png", "cane_00_00000.png", "rapier_00_00000.png",
			"shield_00_00000.png", "spear_00_00000.png", "sword_00_00000.png",
			"wand_00_00000.png", "wand_01_00000.png", "wand_02_00000.png", "wand_03_00000.png", "wand_04_00000.png", "wand_05_00000.png"
		};
		List<Texture2D> textures = new List<Texture2D>();
		List<UISpriteData> dataList = new List<UISpriteData>();
		foreach (string file in fileList)
		{
			string path = System.IO.Path.Combine(App.streamingAssetsPath, file);
			if (System.IO.File.Exists(path))
			{
				byte[] bytes = System.IO.File.ReadAllBytes(path);
				// LoadImage replaces this starting size with the image's own size.
				Texture2D texture = new Texture2D(128, 211);
				texture.LoadImage(bytes);
				textures.Add(texture);

				UISpriteData spriteData = new UISpriteData();
				spriteData.name = System.IO.Path.GetFileNameWithoutExtension(path);
				dataList.Add(spriteData);
			}
		}

		Texture2D renderTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);

		// Packs with 2 pixels of padding into at most 2048 pixels square. The returned rects are
		// in 0 to 1 UV space, in input order.
		Rect[] uvs = renderTexture.PackTextures(textures.ToArray(), 2, 2048);
		for (int i = 0; i < dataList.Count; ++i)
		{
			UISpriteData spriteData = dataList[i];
			// Converts to pixel bounds on the packed texture, which the sprite data stores as
			// rounded integers.
			Rect rect = NGUIMath.ConvertToPixels(uvs[i], renderTexture.width, renderTexture.height, true);
			spriteData.x = Mathf.RoundToInt(rect.x);
			spriteData.y = Mathf.RoundToInt(rect.y);
			spriteData.width = Mathf.RoundToInt(rect.width);
			spriteData.height = Mathf.RoundToInt(rect.height);
		}

		GameObject go = new GameObject("TestAtlas");
		UIAtlas atlas = go.AddComponent<UIAtlas>();
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		atlas.spriteMaterial = new Material(shader);
		atlas.spriteMaterial.name = go.name;
		atlas.spriteMaterial.mainTexture = renderTexture;
		atlas.spriteList = dataList;
		atlas.SortAlphabetically();
		atlas.MarkAsChanged();
	}

	void Update()
	{
	}
}
