// Stand-in for the instance form of the game's ResourcesLoad (own code, written from the game's callers).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One texture for an atlas (CardAtlas, ItemAtlas, JewelAtlas):
/// `using (var r = new ResourcesLoad(file, type[, codes])) { yield return r.WaitLoadDone(); … }`.
/// No art is downloaded, so nothing is loading (loading stays null: CardAtlas then reads the UI
/// texture itself) and asset is the Resources texture of that kind (a blank placeholder). Code is
/// the file's code from codes, else one fixed number per file name.
/// </summary>
public partial class ResourcesLoad : System.IDisposable
{
	private static readonly Dictionary<string, ulong> sFileCodes = new Dictionary<string, ulong>();

	public ulong Code { get; private set; }

	public Object asset { get; private set; }

	public IEnumerator loading { get; private set; }

	public ResourcesLoad(string file, AssetBundleManager.ResourceType type) : this(file, type, null)
	{
	}

	public ResourcesLoad(string file, AssetBundleManager.ResourceType type, Dictionary<string, uint> codes)
	{
		uint code;
		ulong fileCode;
		if (codes != null && codes.TryGetValue(file, out code)) {
			Code = code;
		}
		else if (sFileCodes.TryGetValue(file, out fileCode)) {
			Code = fileCode;
		}
		else {
			Code = (ulong)sFileCodes.Count + 1;
			sFileCodes[file] = Code;
		}

		string folder = "UI/";
		if (type == AssetBundleManager.ResourceType.ITEM_IMAGE) {
			folder = "item/";
		}
		else if (type == AssetBundleManager.ResourceType.JEWEL_IMAGE) {
			folder = "jewel/";
		}
		asset = Resources.Load(folder + Path.GetFileNameWithoutExtension(file), typeof(Texture2D));
	}

	public IEnumerator WaitLoadDone()
	{
		while (loading != null && loading.MoveNext()) {
			yield return loading.Current;
		}
	}

	public void Dispose()
	{
		loading = null;
	}
}
