/*
 * Loads story character 0's skeleton data through ResourcesLoad and assigns it to the
 * SkeletonAnimation. Held arrow keys then switch among three animations named in code, and left
 * and right set the horizontal flip.
 */
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

public class TestSpine2 : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	private SkeletonAnimation skeletonAnimation;

	private string idleAnimation = "Idle_normal";
	private string idleSmileAnimation = "Idle_smile";
	private string talkAnimation = "Idle_talkA";

	// Use this for initialization
	void Start()
	{
		skeletonAnimation = GetComponent<SkeletonAnimation>();

		// Reset follows the data swap so the component rebuilds from the newly assigned skeleton
		// data.
		StartCoroutine(ResourcesLoad.LoadStoryChara(0, (key, skeleton) => { skeletonAnimation.skeletonDataAsset = skeleton; skeletonAnimation.Reset(); }));
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
		{
			skeletonAnimation.AnimationName = idleSmileAnimation;
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			skeletonAnimation.AnimationName = talkAnimation;
			skeletonAnimation.skeleton.FlipX = false;
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			skeletonAnimation.skeleton.FlipX = true;
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			skeletonAnimation.AnimationName = idleAnimation;
		}
	}
}
