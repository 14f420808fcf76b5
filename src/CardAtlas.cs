/*
 * Builds NGUI atlases at runtime from individual card textures and grows or shrinks the set of
 * atlases as cards come and go. Set works out how many cards of a fixed size fit on one texture.
 * AddTexture fills free slots in existing atlases before creating new ones, and DelTexture removes
 * sprites, then rebuilds or deletes their atlases. GetAtlas finds the atlas that holds a sprite.
 * mSpriteFiles and mAtlases are parallel lists indexed alike. SetAtlas reloads every file of one
 * atlas, packs the textures into its main texture and replaces its sprite list. Subclasses
 * override LoadTextures to read other resource types.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class CardAtlas
{
	// 変数
	private List<List<string>>	mSpriteFiles;
	/// <summary>
	/// mAtlases[i] is built from mSpriteFiles[i], and both lists are added to and removed from
	/// together.
	/// </summary>
	private List<UIAtlas>		mAtlases;

	private string				mName;
	private int					mCardWidth;
	private int					mCardHeight;
	private int					mPadding;
	private int					mTexSize;

	/// <summary>
	/// Per-atlas capacity computed in Set; mNumber only numbers the names of new atlas objects.
	/// </summary>
	private int					mMaxNum;
	private int					mNumber;

	// コンストラクタ
	public CardAtlas() {}

	public CardAtlas(string name, int width, int height, int padding = 1)
	{
		Set(name, width, height, padding);
	}
	
	// 初期化
	protected void Set(string name, int cardWidth, int cardHeight, int padding, int texSize = 2048)
	{
		// Destroy runs first, so calling Set again frees the atlases built before.
		Destroy();
		mName = name;
		mCardWidth = cardWidth;
		mCardHeight = cardHeight;
		mPadding = padding;
		mTexSize = texSize;
		mMaxNum = 0;
		mNumber = 0;
		int width = mCardWidth;
		int height = mCardHeight;
		// Counts a grid of cards separated by padding. For a 100x140 card with padding 1 on a 2048
		// texture: widths 100, 201, … up to 2019 give 20 columns, heights 140, 281, … up to 1973
		// give 14 rows, so mMaxNum is 280.
		while (height <= mTexSize)
		{
			while (width <= mTexSize)
			{
				mMaxNum++;
				width += mPadding;
				width += mCardWidth;
			}
			width = mCardWidth;
			height += mPadding;
			height += mCardHeight;
		}
		mSpriteFiles = new List<List<string>>();
		mAtlases = new List<UIAtlas>();
	}

	// 追加移動
	public IEnumerator AddTexture(List<string> addList, Dictionary<string,uint> codeDictionary = null)
	{
		// Works on a copy so the caller's list is left untouched.
		List<string> tmpList = new List<string>(addList);
		List<int> removeList = new List<int>();
		// 移動しない移動対象削除
		for (int addcnt = tmpList.Count - 1; addcnt >= 0; addcnt--)
		{
			foreach (List<string> files in mSpriteFiles)
			{
				if (files.Contains(tmpList[addcnt]))
				{
					removeList.Add(addcnt);
				}
			}
		}
		// removeList holds indices in descending order, so each RemoveAt leaves the indices still
		// to be removed valid.
		for (int remove = 0; remove < removeList.Count; ++remove)
		{
			tmpList.RemoveAt(removeList[remove]);
		}
		// Nothing new to add, so no atlas is rebuilt.
		if (tmpList.Count == 0)
		{
			yield break;
		}

		// アトラスへの追加
		for (int atlascnt = 0; atlascnt < mAtlases.Count; ++atlascnt)
		{
			UIAtlas atlas = mAtlases[atlascnt];
			List<string> sprfiles = mSpriteFiles[atlascnt];

			int sprnum = sprfiles.Count;
			// 空きがある場合取り出して追加
			if (sprfiles.Count < mMaxNum)
			{
				// Example: with capacity 280 and 275 stored, 8 new files put 5 here and carry 3 on
				// to the next atlas.
				int max = mMaxNum - sprfiles.Count;
				int count = tmpList.Count;
				for (int num = 0; num < Math.Min(max, count); ++num)
				{
					sprfiles.Add(tmpList[0]);
					tmpList.RemoveAt(0);
				}
			}
			// 追加発生チェック
			if (sprnum != sprfiles.Count)
			{
				// Only atlases that gained files are rebuilt, and a rebuild reloads all of that
				// atlas's files, not just the new ones.
				if (null == codeDictionary)
				{
					yield return atlas.StartCoroutine(SetAtlas(atlas, sprfiles));
				}
				else
				{
					yield return atlas.StartCoroutine(SetAtlas(atlas, sprfiles, codeDictionary));
				}
			}
			// 残りゼロ
			if (tmpList.Count == 0)
			{
				break;
			}
		}
		while (tmpList.Count > 0)
		{
			// 新規アトラス追加
			int max = Mathf.Min(mMaxNum, tmpList.Count);
			List<string> files = new List<string>();
			// Takes from the back so RemoveAt(num) stays valid; the new atlas gets the first max
			// entries in reverse order.
			for (int num = max - 1; num >= 0; --num)
			{
				files.Add(tmpList[num]);
				tmpList.RemoveAt(num);
			}
			UIAtlas atlas = CreateAtlas();
			mAtlases.Add(atlas);
			mSpriteFiles.Add(files);
			mNumber++;
			if (null == codeDictionary)
			{
				yield return atlas.StartCoroutine(SetAtlas(atlas, files));
			}
			else
			{
				yield return atlas.StartCoroutine(SetAtlas(atlas, files, codeDictionary));
			}
		}
	}

	// 削除セット
	public IEnumerator DelTexture(List<string> delList)
	{
		List<string> tmpList = new List<string>(delList);
		// アトラス検索
		for (int atlascnt = mAtlases.Count - 1; atlascnt >= 0; --atlascnt)
		{
			UIAtlas atlas = mAtlases[atlascnt];
			List<string> sprfiles = mSpriteFiles[atlascnt];

			int sprnum = sprfiles.Count;
			// 　削除
			for (int sprcnt = sprfiles.Count - 1; sprcnt >= 0; --sprcnt)
			{
				// delList holds names without extension; each match consumes one entry of tmpList,
				// so a name deletes at most one sprite.
				string name = Path.GetFileNameWithoutExtension(sprfiles[sprcnt]);
				if (tmpList.Contains(name))
				{
					sprfiles.RemoveAt(sprcnt);
					tmpList.Remove(name);
				}
			}
			// 削除発生チェック
			if (sprnum != sprfiles.Count)
			{
				// 削除反映
				if (sprfiles.Count == 0)
				{
					// An atlas left empty is destroyed rather than packed with no textures.
					DeleteAtlas(atlas);
					mAtlases.RemoveAt(atlascnt);
					mSpriteFiles.RemoveAt(atlascnt);
				}
				else
				{
					yield return atlas.StartCoroutine(SetAtlas(atlas, sprfiles));
				}
			}
		}
	}

	// アトラス取得
	public UIAtlas GetAtlas(string spriteName)
	{
		// Returns the first atlas holding a file whose name without extension equals spriteName,
		// or null.
		for (int atlascnt = 0; atlascnt < mAtlases.Count; ++atlascnt)
		{
			for (int namecnt = 0; namecnt < mSpriteFiles[atlascnt].Count; ++namecnt)
			{
				string name = Path.GetFileNameWithoutExtension(mSpriteFiles[atlascnt][namecnt]);
				if (name.Equals(spriteName))
				{
					return mAtlases[atlascnt];
				}
			}
		}
		return null;
	}

	// Atlasを設定
	private IEnumerator SetAtlas(UIAtlas atlas, List<string> spriteFiles, Dictionary<string,uint> codeDictionary = null)
    {
        // sprites[cnt] is later paired with rects[cnt], so the order of textures.Values must match
        // the order in which sprites were added.
        Dictionary<ulong, Texture2D> textures = new Dictionary<ulong, Texture2D>();
        List<UISpriteData> sprites = new List<UISpriteData>();

		if (null == codeDictionary)
		{
        	yield return atlas.StartCoroutine(LoadTextures(atlas, spriteFiles, textures, sprites));
		}
		else
		{
        	yield return atlas.StartCoroutine(LoadTextures(atlas, spriteFiles, codeDictionary, textures, sprites));
		}

        if (null == atlas.spriteMaterial.mainTexture)
        {
            // On the first build a 1x1 texture is created, and PackTextures resizes it.
            atlas.spriteMaterial.mainTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false, true);
        }

        Texture2D atlastex = atlas.spriteMaterial.mainTexture as Texture2D;
        // PackTextures returns normalized rects in input order, capped at mTexSize per side.
        Rect[] rects = atlastex.PackTextures(textures.Values.ToArray(), mPadding, mTexSize);

        for (int cnt = 0; cnt < sprites.Count; ++cnt) {
            UISpriteData spr = sprites[cnt];
            Rect rect = NGUIMath.ConvertToPixels(rects[cnt], atlastex.width, atlastex.height, true);
            spr.x = Mathf.RoundToInt(rect.x);
            spr.y = Mathf.RoundToInt(rect.y);
            spr.width = Mathf.RoundToInt(rect.width);
            spr.height = Mathf.RoundToInt(rect.height);
        }

        // The whole sprite list is replaced and sorted only after every position is set.
        atlas.spriteList = sprites;
        atlas.SortAlphabetically();
        atlas.MarkAsChanged();
        // Source textures are released once their pixels have been packed into the atlas texture.
        UnloadTextures(textures);
	}

	// Textureを読み込む
	protected virtual IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<ulong,Texture2D> textures, List<UISpriteData> sprites)
	{
		foreach (string file in spriteFiles)
        {
			using (ResourcesLoad resLoad = new ResourcesLoad(file, AssetBundleManager.ResourceType.UI))
			{
				// loadingがnullの場合はResourcesから直接読み込み
				yield return resLoad.WaitLoadDone();
				Texture2D tex2D;
				if (null == resLoad.loading)
				{
					tex2D = ResourcesUtil.LoadFromUI(file) as Texture2D;
				}
				else
				{
					tex2D = resLoad.asset as Texture2D;
				}

				// Files resolving to the same Code are packed once, which keeps sprites parallel
				// to textures.
				if (!textures.ContainsKey(resLoad.Code))
				{
					textures.Add(resLoad.Code, tex2D);
					UISpriteData newSprite = new UISpriteData();
					newSprite.name = Path.GetFileNameWithoutExtension(file);
					sprites.Add(newSprite);
				}
			}
        }
	}

	protected virtual IEnumerator LoadTextures(UIAtlas atlas, List<string> spriteFiles, Dictionary<string,uint> codeDictionary, Dictionary<ulong,Texture2D> textures, List<UISpriteData> sprites)
	{
		foreach (string file in spriteFiles)
        {
			// Passes codeDictionary to the loader and, unlike the other overload, has no Resources
			// fallback.
			using (ResourcesLoad resLoad = new ResourcesLoad(file, AssetBundleManager.ResourceType.UI, codeDictionary))
			{
				yield return resLoad.WaitLoadDone();
				Texture2D tex2D = resLoad.asset as Texture2D;
				if (!textures.ContainsKey(resLoad.Code))
				{
					textures.Add(resLoad.Code, tex2D);
					UISpriteData newSprite = new UISpriteData();
					newSprite.name = Path.GetFileNameWithoutExtension(file);
					sprites.Add(newSprite);
				}
			}
        }
	}
	
	// Textureを解放する
	protected virtual void UnloadTextures(Dictionary<ulong, Texture2D> textures)
	{
		foreach (KeyValuePair<ulong, Texture2D> keyvalue in textures)
		{
			// Releases each loaded resource by the Code it was stored under.
			ResourcesLoad.Unload(keyvalue.Key);
		}
		textures.Clear();
		textures = null;
	}

	// 新しいアトラスを作成
	private UIAtlas CreateAtlas()
	{
		GameObject go = new GameObject(mName + " " + mNumber);
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		// Atlases persist across scene loads until DeleteAtlas or Destroy removes them.
		GameObject.DontDestroyOnLoad(go);
		UIAtlas atlas = go.AddComponent<UIAtlas>();
		atlas.spriteMaterial = new Material(shader);
		atlas.spriteMaterial.name = go.name;
		return atlas;
	}

	// アトラスを削除
	private void DeleteAtlas(UIAtlas atlas)
	{
		// The texture and material were created at runtime, so they are destroyed explicitly along
		// with the GameObject.
		GameObject.DestroyImmediate(atlas.spriteMaterial.mainTexture);
		GameObject.DestroyImmediate(atlas.spriteMaterial);
		if (atlas != null)
			GameObject.DestroyImmediate(atlas.gameObject);
	}

	// 全て削除
	public void Destroy()
	{
		if (mAtlases != null)
		{
			foreach(var atlas in mAtlases)
			{
				DeleteAtlas(atlas);
			}
			mAtlases.Clear();
		}
		if (mSpriteFiles != null)
		{
			mSpriteFiles.Clear();
		}
	}
}
