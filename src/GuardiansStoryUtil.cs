/*
 * Loads atlases and background textures for story scenes through ResourcesLoad coroutines run on
 * the ResourcesManager singleton, and builds the sprite names to look up in them. Each loader
 * records the key its load returns in the shared static resKeys list before passing the asset to
 * the caller, so one Unload call later releases everything loaded since the last Unload. Nothing
 * is loaded when the callback is null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class GuardiansStoryUtil {
	private static List<ulong> resKeys = new List<ulong>();

	public static void GetCharaAtlas(int charaId, System.Action<UIAtlas> action){
		if (action != null) {
			SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadCharaAtlas(charaId, 
				delegate(ulong key, UIAtlas atlas) {
					resKeys.Add(key);
					action(atlas);
				}
			));
		}
	}

	public static void GetCharaIconAtlas(uint charaId, System.Action<UIAtlas> action){
		if (action != null) {
			// Like the item and cut-in loaders, this ignores its id and loads one fixed atlas by
			// path.
			string path = "StoryCharaAtlas";
			SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadStoryAtlas(path, 
				delegate(ulong key, UIAtlas atlas) {
					resKeys.Add(key);
					action(atlas);
				}
			));

		}
	}

	public static string GetCharaIconName(uint charaId){
		// Pads the id to at least two digits: id 7 gives "ch_f_07", id 123 gives "ch_f_123".
		string spriteName = "ch_f_" + charaId.ToString("00");
		return spriteName;
	}

	public static void GetItemIconAtlas(uint itemId, System.Action<UIAtlas> action){
		if (action != null) {
			string path = "StoryItemAtlas";
			SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadStoryAtlas(path, 
				delegate(ulong key, UIAtlas atlas) {
					resKeys.Add(key);
					action(atlas);
				}
			));
		}
	}

	public static string GetItemIconName(uint itemId){
		string spriteName = "story_item_" + itemId.ToString();
		return spriteName;
	}

	public static void GetCutInAtlas(uint cutInId, System.Action<UIAtlas> action){
		if (action != null) {
			string path = "StoryCutInAtlas";
			SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadStoryAtlas(path, 
				delegate(ulong key, UIAtlas atlas) {
					resKeys.Add(key);
					action(atlas);
				}
			));
		}
	}

	public static string GetCutInName(uint itemId){
		string spriteName = "s_cut";
		return spriteName;
	}

    public static void GetBG(uint bgId, System.Action<Texture2D> action)
    {
        if (action != null)
        {
            // Four-digit padding: bgId 12 gives "story_0012".
            string res = "story_" + bgId.ToString("0000");
            SingletonMonoBehaviour<ResourcesManager>.Instance.StartCoroutine(ResourcesLoad.LoadStroryBG(res, delegate (ulong key, Texture2D tex)
            {
				resKeys.Add(key);
                action(tex);
            }));
        }
    }

	public static void Unload(){
		foreach (ulong resKey in resKeys) {
			// A key of zero is skipped here, yet still removed by the Clear below.
			if (resKey == 0) {
				continue;
			}
			ResourcesLoad.Unload (resKey);
		}
		resKeys.Clear ();
	}
}
