/*
 * Runs one label's drop animation: after the given delay its alpha fades from 0 to 1 in 0.1
 * seconds, then the object moves to local y offsetY in 0.4 seconds, and then the stored callback
 * fires. iTween calls each step by its method name, so TweenAlpha, Move and TweenPosEnd must keep
 * those names.
 */
using UnityEngine;

public class DropNoDirection : MonoBehaviour {

	public	UILabel	label;
	
	private System.Action	callback;
	private float			offset;
	
	
	public void DropDirection( float delayTime, float offsetY, System.Action callbackFunc )
	{
		callback	= callbackFunc;
		offset		= offsetY;
		
		iTween.ValueTo( this.gameObject, iTween.Hash(
			"from",				0.0f,
			"to",				1.0f,
			"time",				0.1f,
			"easeType",			"easeOutCubic",
			"loopType",			"none",
			"delay",			delayTime,
			"onupdate",			"TweenAlpha",
			"onupdatetarget",	this.gameObject,
			"oncomplete",		"Move",
			"oncompletetarget",	this.gameObject
		));
	}

	void TweenAlpha( float offsetAlpha )
	{
		label.alpha = offsetAlpha;
	}
	
	void Move()
	{
		iTween.MoveTo( this.gameObject, iTween.Hash(
			"y",				offset,
			"time",				0.4f,
			"easeType",			"easeOutCubic",
			"loopType",			"none",
			"delay",			0.0f,
			"islocal",			true,
			"oncomplete",		"TweenPosEnd",
			"oncompletetarget",	this.gameObject
		));
	}
	
	void TweenPosEnd()
	{
		if ( callback != null )
		{
			callback();
		}
	}
}
