using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SkeletonAnimation))]
public class TestSpine3 : MonoBehaviour
{

	SkeletonAnimation mSkeleton;
	// Use this for initialization
	void Awake()
	{
		mSkeleton = GetComponent<SkeletonAnimation>();
	}

	IEnumerator Start()
	{
		// Loads the skeleton asset bundle from the local streaming assets folder; disposal of the
		// WWW follows the using block.
		using (var www = new WWW("file://" + App.streamingAssetsPath + "/sigrud.unity3d"))
		{
			yield return www;

			if (www.error == null)
			{
				// Applied only when the load reported no error; the data asset is the bundle's
				// main asset.
				mSkeleton.skeletonDataAsset = www.assetBundle.mainAsset as SkeletonDataAsset;
				mSkeleton.Reset();
			}
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
