/*
 * Collects distinct sprite names per present category (card, jewel, material, item) and drives the
 * AtlasManager singleton to build atlases and load textures only for categories that have names.
 * GetAtlas then resolves the atlas holding a given sprite. The intended order is AddName for each
 * sprite, CreateRecipeAtlases, running AddTexture as a coroutine, then GetAtlas. Destroy sets the
 * lists to null, so none of the name methods can be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class MultiAtlas
{
	private List<string> cardNames = new List<string>();

	private List<string> jewelNames = new List<string>();

	private List<string> materialNames = new List<string>();

	private List<string> itemNames = new List<string>();

	private AtlasManager atlasMgr
	{
        get { return SingletonMonoBehaviour<AtlasManager>.Instance; }
	}

	/// <summary>
	/// Codes outside the four categories are ignored, and a name already listed is not added twice.
	/// </summary>
	public void AddName(uint present_cd, string name)
	{
		switch ((ePresentCD)present_cd) {
		case ePresentCD.Card:
			if (cardNames.Contains(name) == false) {
				cardNames.Add(name);
			}
			break;
		case ePresentCD.Jewel:
			if (jewelNames.Contains(name) == false) {
				jewelNames.Add(name);
			}
			break;
		case ePresentCD.Material:
			if (materialNames.Contains(name) == false) {
				materialNames.Add(name);
			}
			break;
		case ePresentCD.Item:
			if (itemNames.Contains(name) == false) {
				itemNames.Add(name);
			}
			break;
		}
	}

	/// <summary>
	/// Only categories with at least one name get an atlas. The width and height parameters are not
	/// read.
	/// </summary>
	public void CreateRecipeAtlases(int width, int height)
	{
		if (cardNames.Count > 0) {
			atlasMgr.CreateCardAtlas("CardAtlas");
		}
		if (jewelNames.Count > 0) {
			atlasMgr.CreateJewelAtlas("JewelAtlas");
		}
		if (materialNames.Count > 0) {
			atlasMgr.CreateMaterialAtlas("MateriaAtlas");
		}
		if (itemNames.Count > 0) {
			atlasMgr.CreateItemAtlas("ItemAtlas");
		}
	}

	/// <summary>
	/// The categories load one after another, since each yield waits for the started coroutine
	/// before moving to the next.
	/// </summary>
	public IEnumerator AddTexture(MenuBehaviour mb)
	{
		if (cardNames.Count > 0) {
			yield return mb.StartCoroutine(atlasMgr.AddTexCardAtlas(cardNames));
		}
		if (jewelNames.Count > 0) {
			yield return mb.StartCoroutine(atlasMgr.AddTexJewelAtlas(jewelNames));
		}
		if (materialNames.Count > 0) {
			yield return mb.StartCoroutine(atlasMgr.AddTexMaterialAtlas(materialNames));
		}
		if (itemNames.Count > 0) {
			yield return mb.StartCoroutine(atlasMgr.AddTexItemAtlas(itemNames));
		}
	}

	public UIAtlas GetAtlas(uint present_cd, string spriteName)
	{
		switch ((ePresentCD)present_cd) {
		case ePresentCD.Card:
			if (atlasMgr.cardAtlas != null) {
				return atlasMgr.cardAtlas.GetAtlas(spriteName);
			}
			break;
		case ePresentCD.Jewel:
			if (atlasMgr.jewelAtlas != null) {
				return atlasMgr.jewelAtlas.GetAtlas(spriteName);
			}
			break;
		case ePresentCD.Material:
			if (atlasMgr.materialAtlas != null) {
				return atlasMgr.materialAtlas.GetAtlas(spriteName);
			}
			break;
		case ePresentCD.Item:
			if (atlasMgr.itemAtlas != null) {
				return atlasMgr.itemAtlas.GetAtlas(spriteName);
			}
			break;
		}
		// Returns null for an unknown code or for a category whose atlas was never created.
		return null;
	}

	public void Destroy()
	{
		cardNames.Clear();
		cardNames.TrimExcess();
		cardNames = null;
		jewelNames.Clear();
		jewelNames.TrimExcess();
		jewelNames = null;
		materialNames.Clear();
		materialNames.TrimExcess();
		materialNames = null;
		itemNames.Clear();
		itemNames.TrimExcess();
		itemNames = null;
	}
}
