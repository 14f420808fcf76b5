/*
 * Switches a Spine skeleton's animation from held arrow keys. Up, right and down pick the smile,
 * talk and idle animations named in the inspector. Right also clears the horizontal flip, and left
 * sets it. Only the first held key in that order is handled each frame.
 */
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

public class TestSpine : MonoBehaviour
{
	[SpineAnimation("","")]
	public string idleAnimation;
	[SpineAnimation("","")]
	public string idleSmileAnimation;
	[SpineAnimation("","")]
	public string talkAnimation;
	[SpineSlot("","")]
	public string mouthSlot;
	[SpineAttachment(true,false,false,"mouthSlot","")]
	public string mouthNomalAttachment;
	[SpineAttachment(true,false,false,"mouthSlot","")]
	public string mouthOpenAttachment;

	private SkeletonAnimation skeletonAnimation;

	// Use this for initialization
	void Start()
	{
		skeletonAnimation = GetComponent<SkeletonAnimation>();
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
		{
			// Reset runs on every frame the key stays held, before the animation name is set.
			skeletonAnimation.Reset();
			skeletonAnimation.AnimationName = idleSmileAnimation;
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			skeletonAnimation.Reset();
			skeletonAnimation.AnimationName = talkAnimation;
			skeletonAnimation.skeleton.FlipX = false;
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			skeletonAnimation.Reset();
			skeletonAnimation.skeleton.FlipX = true;
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			skeletonAnimation.Reset();
			skeletonAnimation.AnimationName = idleAnimation;
		}
	}
}
