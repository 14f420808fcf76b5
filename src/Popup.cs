/*
 * Shows a popup by scaling its root transform with an iTween value tween, and locks the menu UI
 * root while the animation runs if one exists. OnOpen and OnClose each start only when the popup
 * is idle. A finished open returns the popup to idle and calls openEnd. A finished close never
 * returns to idle: it calls closeEnd and then destroys the game object. Subclasses add their own
 * behaviour through openEnd and closeEnd.
 */
using UnityEngine;

/// <summary>
/// ポップアップ基底
/// </summary>
public class Popup : MonoBehaviour
{
	private enum Mode
	{
		Idle = 0,
		Open = 1,
		Close = 2,
	}

	[SerializeField]
	protected Transform root;

	/// <summary>
	/// Guards against overlapping animations: any OnOpen or OnClose call made while a tween is
	/// running is ignored.
	/// </summary>
	private Mode mMode;

	public bool isLockOnOff = true;

	public void OnOpen()
	{
		if( Mode.Idle != mMode )
		{
			return;
		}

		if( SingletonMonoBehaviour<MenuUIRoot>.isInstance && isLockOnOff )
		{
			SingletonMonoBehaviour<MenuUIRoot>.Instance.Lock();
		}

		// iTween calls tweenOpen and tweenOpenEnd by name, so renaming those private methods stops
		// the tween's effect without a compile error; ignoretimescale keeps it running while
		// Time.timeScale is 0.
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.3f,
			"easeType", "easeOutBack",
			"loopType", "none",
			"delay", 0.0f,
			"onupdate", "tweenOpen",
			"onupdatetarget", gameObject,
			"oncomplete", "tweenOpenEnd",
			"oncompletetarget", gameObject,
			"ignoretimescale", true ) );

		// Collapses the root at once so it starts at scale 0 before the first tween update
		// arrives.
		tweenOpen( 0.0f );
		mMode = Mode.Open;
	}

	public void OnClose()
	{
		if( Mode.Idle != mMode )
		{
			return;
		}

		if( SingletonMonoBehaviour<MenuUIRoot>.isInstance && isLockOnOff )
		{
			SingletonMonoBehaviour<MenuUIRoot>.Instance.Lock();
		}

		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", 0.2f,
			"easeType", "easeInBack",
			"loopType", "none",
			"delay", 0.0f,
			"onupdate", "tweenClose",
			"onupdatetarget", gameObject,
			"oncomplete", "tweenCloseEnd",
			"oncompletetarget", gameObject,
			"ignoretimescale", true ) );

		// The mode stays Close until the object is destroyed, so any later open or close request
		// is ignored.
		mMode = Mode.Close;
	}

	private void tweenOpen( float val )
	{
		var scale = new Vector3( val, val, 1.0f );
		root.localScale = scale;
	}

	private void tweenOpenEnd()
	{
		if( SingletonMonoBehaviour<MenuUIRoot>.isInstance && isLockOnOff )
		{
			SingletonMonoBehaviour<MenuUIRoot>.Instance.Unlock();
		}

		openEnd();
		mMode = Mode.Idle;
	}

	protected virtual void openEnd()
	{
	}

	private void tweenClose( float val )
	{
		var scale = new Vector3( val, val, 1.0f );
		root.localScale = scale;
	}

	private void tweenCloseEnd()
	{
		if( SingletonMonoBehaviour<MenuUIRoot>.isInstance )
		{
			SingletonMonoBehaviour<MenuUIRoot>.Instance.Unlock();
		}

		closeEnd();
		Destroy( gameObject );
	}

	protected virtual void closeEnd()
	{
	}
}
