/*
 * Shows a stamp sprite: it loads its atlas, pops in with an elastic scale, stays five seconds,
 * shrinks in 0.2 seconds and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuMultiRoomStamp : MonoBehaviour {

	[SerializeField]
	UISprite uiSprite;

	UIAtlas mAtlas;
	ulong mKey;

	void Awake()
	{
		mKey = 0;
	}

	void OnDestroy()
	{
		// A nonzero key means the atlas load finished, so only then is the loaded resource
		// released.
		if (mKey != 0UL)
		{
			ResourcesLoad.Unload(mKey);
			mKey = 0UL;
		}
	}

	public void Initialize(string stamp)
	{
		// Held at zero scale until loading ends, so nothing shows before the atlas is set.
		transform.localScale = new Vector3(0, 0, 1);

		StartCoroutine(ResourcesLoad.LoadStamp("StampAtlas", delegate (ulong key, UIAtlas atlas)
		{
			// ロードが終わったら アトラスを反映して、状態をEnableにして終了
			mKey = key;
			mAtlas = atlas;

			uiSprite.atlas = mAtlas;
			uiSprite.spriteName = stamp;
			transform.localScale = new Vector3(0, 0, 1);
			iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.8f, "easetype", "easeOutElastic"));
			StartCoroutine(CountDown());
		}));
	}

	IEnumerator CountDown()
	{
		yield return new WaitForSeconds(5);

		float Speed = 0.2f;
		iTween.ScaleTo(this.gameObject, iTween.Hash("x", 0f, "y", 0f, "time", Speed, "easetype", "easeInBack"));
		yield return new WaitForSeconds(Speed);

		Destroy(this.gameObject);
	}
}
