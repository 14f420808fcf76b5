/*
 * Static coroutine helpers that load game assets through the ResourcesManager singleton. Each
 * public loader builds a cache key from a name plus file type, resource type and group, adds a
 * folder prefix, and hands off to one of three private loaders: LoadTexture, LoadBundle or
 * LoadJSON. Those loaders pick a path and directory from the static ResourcesManager.loadType,
 * check that the file exists, and run ResourcesManager.Load as a nested coroutine on the manager.
 * They then pass the first loaded resource to the caller's callback, or pass a zero key and null
 * when the file is missing. Callers must yield on these coroutines before using the results, and
 * only JSON loads release their cache entry on their own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ResourcesLoad
{

	/// <summary>
	/// The singleton is looked up on every access. Nested loads are started on it with
	/// StartCoroutine, so they run on that MonoBehaviour rather than on the caller.
	/// </summary>
	private static ResourcesManager resMgr{ get{ return SingletonMonoBehaviour<ResourcesManager>.Instance;} }

	/// <summary>
	/// The key is built from the bare name before the "JSON/" prefix is added. ukey keeps its
	/// initial 0 unless the CreateUniqueKey callback has run before LoadJSON is started. The parsed
	/// object, not the raw text, reaches the caller.
	/// </summary>
	public static IEnumerator LoadJson(string name, System.Action<object> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Json, eResType.Json, eResGroupID.Txt, delegate(ulong key) { ukey = key; });
		name = "JSON/" + name;
		yield return resMgr.StartCoroutine(LoadJSON(name, ukey, delegate (string asset) 
		{
			var json = MiniJSON.Json.Deserialize(asset);
			action(json);
		}));
	}

	/// <summary>
	/// This is the same as LoadJson except that the key carries Txt file and resource types, so the
	/// same name yields a different key. The text is still parsed with MiniJSON.
	/// </summary>
	public static IEnumerator LoadJsonText(string name, System.Action<object> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Txt, eResType.Txt, eResGroupID.Txt, delegate(ulong key) { ukey = key; });
		name = "JSON/" + name;
		yield return resMgr.StartCoroutine(LoadJSON(name, ukey, delegate (string asset) 
		{
			var json = MiniJSON.Json.Deserialize(asset);
			action(json);
		}));
	}


	/// <summary>
	/// This loads from the "Texture/" folder under the Atlas group. The callback gets the key and
	/// the texture, or 0 and null if the file does not exist.
	/// </summary>
	public static IEnumerator LoadTestTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "Texture/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	/// <summary>
	/// The bundle's asset is cast with "as", so an asset of another type reaches the callback as
	/// null instead of throwing. The enemy, weapon, motion, treasure box and stage loaders below
	/// follow this pattern with their own folder and group.
	/// </summary>
	public static IEnumerator LoadChara(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "chara/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadEnemy(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "enemy/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	/// <summary>
	/// The file type is Material while the resource type stays AssetBundle, so the load still goes
	/// through LoadBundle. The asset is cast to Material, and it is null if it is not one.
	/// </summary>
	public static IEnumerator LoadEnemyMaterial(string name, System.Action<ulong, Material> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Material, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "enemy/Material/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as Material);
		}));
	}

	public static IEnumerator LoadWeapon(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "weapon/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadMotion(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "motion/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	/// <summary>
	/// Effect loaders use the QuestEffect group. Only the folder prefix differs between the
	/// generic, player and enemy variants, so the same name in different folders gets the same key
	/// inputs.
	/// </summary>
	public static IEnumerator LoadEffect(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.QuestEffect, delegate(ulong key) { ukey = key; });
		name = "effect/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadPlayerEffect(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.QuestEffect, delegate(ulong key) { ukey = key; });
		name = "effect/player/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadEnemyEffect(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.QuestEffect, delegate(ulong key) { ukey = key; });
		name = "effect/enemy/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadTreasureBox(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.UnitModel, delegate(ulong key) { ukey = key; });
		name = "treasurebox/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}

	public static IEnumerator LoadStage(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.Stage, delegate(ulong key) { ukey = key; });
		name = "stage/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, asset as GameObject);
		}));
	}
	
	/// <summary>
	/// Full card images use the CardDetail group, while thumbnails below use CardThum. Because the
	/// group is part of the key, the same name in both loaders gives two separate entries.
	/// </summary>
	public static IEnumerator LoadCardTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.CardDetail, delegate(ulong key) { ukey = key; });
		name = "card/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}
	
	public static IEnumerator LoadCardThumTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.CardThum, delegate(ulong key) { ukey = key; });
		name = "card_thum/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	public static IEnumerator LoadItemTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "item/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	public static IEnumerator LoadBGTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "quest_bg/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	public static IEnumerator LoadJewelTexture(string name, System.Action<ulong, Texture2D> action)
	{
		// Only the empty string exits early, and in that case the callback is never invoked.
		// Callers that wait on the callback need to handle this case themselves.
		if(name == string.Empty) yield break;
		
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "jewel/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	public static IEnumerator LoadMaterialTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "material/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	/// <summary>
	/// The file type comes from the extension, and the key and path come from the name without it.
	/// For example, "img.PNG" gives resType "png", then Png, and then fileName "img" and path
	/// "Image/img". With no dot, LastIndexOf returns -1, so the whole lowercased name is compared.
	/// It matches neither case, the Jpg default stays, and fileName is left unchanged.
	/// </summary>
	public static IEnumerator LoadUrawazaTexture(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		eResFileType res = eResFileType.Jpg;

		string resType = name.Substring(name.LastIndexOf('.') + 1).ToLower();
		switch (resType)
		{
		case "png":
			res = eResFileType.Png;
			break;
		case "jpg":
			res = eResFileType.Jpg;
			break;
		}

		string fileName = name;
		if(name.LastIndexOf('.') != -1)
		{
			fileName = name.Substring( 0, name.LastIndexOf('.') );
		}
		ResourcesManager.CreateUniqueKey(fileName, res, eResType.Texture2D, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });

		fileName = "Image/" + fileName;

		// loadType is static, so while this coroutine waits, every other load also sees
		// Downloaded. If the coroutine is stopped before it finishes, the restore never runs.
		ResourcesManager.LoadType tType = ResourcesManager.loadType;
		ResourcesManager.change(ResourcesManager.LoadType.Downloaded);

		// isUrawaza makes LoadTexture read from the temporary data path whatever loadType says.
		yield return resMgr.StartCoroutine(LoadTexture(fileName, ukey, action, true));

		ResourcesManager.change(tType);
	}

	/// <summary>
	/// For example, id 3 gives "chara_2d/WD_ch_03/WD_ch_03_SkeletonData". The format "00" pads to
	/// at least two digits, so 123 stays "123". Unlike most loaders, the key here includes the
	/// "chara_2d/" prefix.
	/// </summary>
	public static IEnumerator LoadCharaWD(int _id, System.Action<ulong, SkeletonDataAsset> _action)
	{
		ulong ukey = 0;
		string name = null;
		name = "WD_ch_" + _id.ToString("00") + "_SkeletonData";
		name = "WD_ch_" + _id.ToString("00") + "/" + name;
		name = "chara_2d/" + name;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Spine, eResType.AssetBundle, eResGroupID.Spine, delegate(ulong _ukey) { ukey = _ukey; });
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			// Reset is called on the skeleton data before it is handed over. A
			// non-SkeletonDataAsset result skips Reset and arrives as null.
			var ret = asset as SkeletonDataAsset;
			if(ret != null) ret.Reset();
			_action(key, ret);
		}));
	}


	/// <summary>
	/// For example, id 5 gives the path "chara_2d/ch_05/ch_05", and this full path is also the key.
	/// The bundle's asset must be a GameObject carrying a UIAtlas. Otherwise the callback gets
	/// null, or whatever GetComponent returns when no UIAtlas is present.
	/// </summary>
	public static IEnumerator LoadCharaAtlas(int id, System.Action<ulong, UIAtlas> action)
	{
		ulong ukey = 0;
		string name = string.Empty;
		name  = "ch_" + id.ToString("00");
		name = "ch_" + id.ToString("00") + "/" + name;
		name = "chara_2d/" + name;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, (asset as GameObject) != null ? (asset as GameObject).GetComponent<UIAtlas>() : null);
		}));
	}

	/// <summary>
	/// For example, id 7 gives "chara_2d/ch_07/ch_07_SkeletonData", with the prefix included in the
	/// key as in LoadCharaWD.
	/// </summary>
	public static IEnumerator LoadStoryChara(int id, System.Action<ulong, SkeletonDataAsset> action)
	{
		ulong ukey = 0;
		string name = string.Empty;
		name = "ch_" + id.ToString("00") + "_SkeletonData";
		name = "ch_" + id.ToString("00") + "/" + name;
		name = "chara_2d/" + name;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Spine, eResType.AssetBundle, eResGroupID.Spine, delegate(ulong key) { ukey = key; });
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{		
			var ret = asset as SkeletonDataAsset;
			if(ret != null) ret.Reset();
			action(key, ret);
		}));
	}
	
	public static IEnumerator LoadStoryCharaSD(int id, System.Action<ulong, SkeletonDataAsset> action)
	{
		ulong ukey = 0;
		string name = string.Empty;
		name = "SD_ch_" + id.ToString("00") + "_SkeletonData";
		name = "SD_ch_" + id.ToString("00") + "/" + name;
		// The key is made here, before the "chara_2d/" prefix is added. So the key comes from
		// "SD_ch_07/SD_ch_07_SkeletonData" while the file path is
		// "chara_2d/SD_ch_07/SD_ch_07_SkeletonData", unlike the two skeleton loaders above.
		ResourcesManager.CreateUniqueKey(name, eResFileType.Spine, eResType.AssetBundle, eResGroupID.Spine, delegate(ulong key) { ukey = key; });
		name = "chara_2d/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{		
			var ret = asset as SkeletonDataAsset;
			if(ret != null) ret.Reset();
			action(key, ret);
		}));
	}

	public static IEnumerator LoadStoryAtlas(string name, System.Action<ulong, UIAtlas> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "story_atlas/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key, (asset as GameObject) != null ? (asset as GameObject).GetComponent<UIAtlas>() : null);
		}));
	}

	public static IEnumerator LoadStroryBG(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.StoryBG, delegate(ulong key) { ukey = key; });
		name = "story_bg/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	/// <summary>
	/// This reads from "story/" and parses with MiniJSON like LoadJson. Because the key is built
	/// from the bare name, a story file and a JSON file with the same name share the same key
	/// inputs.
	/// </summary>
	public static IEnumerator LoadStoryData(string name, System.Action<object> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Json, eResType.Json, eResGroupID.Txt, delegate(ulong key) { ukey = key; });
		name = "story/" + name;
		yield return resMgr.StartCoroutine(LoadJSON(name, ukey, delegate (string asset) 
		                                            {
			var json = MiniJSON.Json.Deserialize(asset);
			action(json);
		}));
	}


	public static IEnumerator LoadEnemyThum(string name, System.Action<ulong, Texture2D> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.Png, eResType.Texture2D, eResGroupID.CardThum, delegate(ulong key) { ukey = key; });
		name = "enemy_thum/" + name;
		yield return resMgr.StartCoroutine(LoadTexture(name, ukey, action));
	}

	public static IEnumerator LoadStamp(string name, System.Action<ulong, UIAtlas> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.Stamp, delegate(ulong key) { ukey = key; });
		name = "stamp/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key,(asset as GameObject) != null ? (asset as GameObject).GetComponent<UIAtlas>() : null);
		}));

	}

	/// <summary>
	/// This shares the "status_icon/" folder with LoadStatusIconAtlas. Here it uses the QuestEffect
	/// group and returns the GameObject, while that loader uses the Atlas group and extracts a
	/// UIAtlas, so the same name gets different keys.
	/// </summary>
	public static IEnumerator LoadDeBuffStatusIcon(string name, System.Action<ulong, GameObject> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.QuestEffect, delegate(ulong key) { ukey = key; });
		name = "status_icon/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		                                              {
			action(key, asset as GameObject);
		}));
	}
	
	public static IEnumerator LoadStatusIconAtlas(string name, System.Action<ulong, UIAtlas> action)
	{
		ulong ukey = 0;
		ResourcesManager.CreateUniqueKey(name, eResFileType.AssetBundle, eResType.AssetBundle, eResGroupID.Atlas, delegate(ulong key) { ukey = key; });
		name = "status_icon/" + name;
		yield return resMgr.StartCoroutine(LoadBundle(name, ukey, delegate (ulong key, Object asset) 
		{
			action(key,(asset as GameObject) != null ? (asset as GameObject).GetComponent<UIAtlas>() : null);
		}));
		
	}

	/// <summary>
	/// The path depends on the mode. With isUrawaza, the name is used unchanged under the temporary
	/// data path, and this check comes before loadType. AssetBundle adds "download/" with no
	/// directory. Downloaded keeps the name under the download data path. InternalData adds
	/// "download/" under App.dataPath. Any other mode uses the name as is with an empty directory.
	/// For example, "card/c001" in InternalData becomes "download/card/c001" in App.dataPath.
	/// </summary>
	private static IEnumerator LoadTexture(string name, ulong uKey, System.Action<ulong, Texture2D> action, bool isUrawaza = false)
	{
		string filePath = name;
		string dirPath = string.Empty;
	
		if(isUrawaza)
		{
			dirPath = Util.GetUrawazaTempDataPath();
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.AssetBundle)
		{
			filePath = "download/" + name; 
 		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.Downloaded)
		{
			dirPath = Util.GetDownloadDataPath(); 
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.InternalData)
		{
			dirPath = App.dataPath; 
 			filePath = "download/" + name; 
 		}

		ResourceObj obj = null;
		// A missing file still calls back, with key 0 and null, so callers can detect failure by
		// the zero key.
		if(ResourcesManager.IsFileExists(filePath, uKey, dirPath))
		{
			yield return resMgr.StartCoroutine(ResourcesManager.Load(filePath, uKey, dirPath, delegate(ResourceObj ResObj){
				obj = ResObj;
				// Only the first resource of the entry is used. A resource that is not a Texture2D
				// reaches the callback as null, but with the real key.
				Texture2D tex =  obj.GetRes(0) as Texture2D;
				if(action!=null)
					action( uKey, tex);
			}));
		}
		else
		{
			if(action!=null)
				action( 0, null);
		}
		yield break;
	}
	/// <summary>
	/// This uses the same path rules as LoadTexture without the temporary-path case. Of these
	/// loaders, only LoadJSON releases its entry. Callers of texture and bundle loaders keep the
	/// key so they can pass it to Unload later.
	/// </summary>
	private static IEnumerator LoadBundle(string name, ulong uKey, System.Action<ulong, Object> action)
	{
		string filePath = name;
		string dirPath = string.Empty;

		if(ResourcesManager.loadType == ResourcesManager.LoadType.AssetBundle)
		{
			filePath = "download/" + name; 
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.Downloaded)
		{
			dirPath = Util.GetDownloadDataPath(); 
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.InternalData)
		{
			dirPath = App.dataPath; 
			filePath = "download/" + name; 
		}

		if(ResourcesManager.IsFileExists(filePath, uKey, dirPath))
		{
			yield return resMgr.StartCoroutine(ResourcesManager.Load(filePath, uKey, dirPath, delegate(ResourceObj ResObj){
				if(action!=null)
				{
					// loadType is read when the load completes, not when it starts. In AssetBundle
					// and InternalData modes, the first resource is passed directly. In any other
					// mode, it is treated as an AssetBundle and its mainAsset is passed.
					if(ResourcesManager.loadType == ResourcesManager.LoadType.AssetBundle || ResourcesManager.loadType == ResourcesManager.LoadType.InternalData)
						action( uKey, ResObj.GetRes(0) as Object);
					else
						action( uKey, (ResObj.GetRes(0) as AssetBundle).mainAsset);
				}
	
			}));
		}
		else
		{
			if(action!=null)
				action( 0 , null);
		}
		yield break;
	}

	
	/// <summary>
	/// This uses the same path rules as LoadBundle. The first resource is cast with an explicit
	/// (string) cast, which throws if it is some other non-null type.
	/// </summary>
	private static IEnumerator LoadJSON(string name, ulong uKey, System.Action<string> action)
	{
		string filePath = name;
		string dirPath = string.Empty;

		if(ResourcesManager.loadType == ResourcesManager.LoadType.AssetBundle)
		{
			filePath = "download/" + name; 
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.Downloaded)
		{
			dirPath = Util.GetDownloadDataPath(); 
		}
		else if(ResourcesManager.loadType == ResourcesManager.LoadType.InternalData)
		{
			dirPath = App.dataPath; 
			filePath = "download/" + name; 
		}

		ResourceObj obj = null;
		if(ResourcesManager.IsFileExists(filePath, uKey, dirPath))
		{
			yield return resMgr.StartCoroutine(ResourcesManager.Load(filePath, uKey, dirPath, delegate(ResourceObj ResObj){
				obj = ResObj;
				if(action!=null)
					action( (string)obj.GetRes(0));
			}));
		}
		else
		{
			// A missing file gives null text, which the public JSON loaders pass straight to
			// MiniJSON.
			if(action!=null)
				action( null );
		}
		// This runs on both branches, so parsed JSON is returned to the caller while the raw text
		// entry is released right away. Callers must not expect the key to stay valid after the
		// load.
		Unload(uKey);
	}

	/// <summary>
	/// This looks up the entry by key and calls Release on it twice. A key with no entry is ignored
	/// because GetRes returned null for it.
	/// </summary>
	public static void Unload(ulong uKey)
	{
		ResourceObj obj = ResourcesManager.GetRes(uKey);
		if(obj != null)
		{
			obj.Release();
			obj.Release();
		}
	}
}
