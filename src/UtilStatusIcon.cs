/*
 * Gives every child UISprite the status icon atlas once it is loaded, and unloads that atlas when
 * the object is destroyed.
 */
using UnityEngine;

public class UtilStatusIcon : MonoBehaviour {

	private ulong atlasKey;
	
	private UISprite[] sprites;


	void Start () {
		atlasKey = 0;
		sprites = GetComponentsInChildren<UISprite>();
		SetAtlas();
	}

	void OnDestroy()
	{
		// Zero means no atlas key was received, so there is nothing to unload.
		if (atlasKey != 0)
		{
			ResourcesLoad.Unload(atlasKey);
			atlasKey = 0;
		}
	}

	/// <summary>
	/// Calling this before Start has filled sprites leaves the array null when the callback runs.
	/// </summary>
	public void SetAtlas()
	{
        StartCoroutine(ResourcesLoad.LoadStatusIconAtlas("StatusIconAtlas", delegate(ulong key, UIAtlas atlas)
        {
            atlasKey = key;
            foreach (var sprite in sprites)
            {
                sprite.atlas = atlas;
            }
        }));
	}
}
