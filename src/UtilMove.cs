/*
 * Slides a GameObject on or off screen with iTween, in its local space. Each public overload picks
 * iTween.MoveFrom (enter) or iTween.MoveTo (leave) and passes it to move. move works out a target
 * point that is one Configuration.WIDTH or HEIGHT away from the current local position, or away by
 * a given offset. So enter animates from off screen back to where the object already sits, and
 * leave animates it away.
 */
using System.Collections;
using UnityEngine;
public class UtilMove
{
	public enum SIDE{
		RIGHT,
		LEFT,
		TOP,
		BOTTOM,
		OFFSET
	}


	/// <summary>
	/// Shared signature of iTween.MoveFrom and iTween.MoveTo, so move can run either one.
	/// </summary>
	delegate void myDelegate (GameObject target, Hashtable args);


	/// <summary>
	/// Side-based entries pass Vector2.zero, because the offset is only read for SIDE.OFFSET.
	/// </summary>
	public static void enter(GameObject obj,SIDE side, float time, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.easeOutCubic )
	{
		move(new myDelegate(iTween.MoveFrom), obj, side, Vector2.zero, time, delay, easetype);
	}

	public static void enter( GameObject obj, Vector2 offset, float time = 0.5f, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.easeOutCubic )
	{
		move(new myDelegate(iTween.MoveFrom), obj, SIDE.OFFSET, offset, time, delay, easetype);
	}

	public static void leave (GameObject obj, SIDE side, float time, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.easeInCubic )
	{
		move( new myDelegate(iTween.MoveTo), obj, side, Vector2.zero, time, delay, easetype );
	}

	public static void leave ( GameObject obj, Vector2 offset, float time, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.easeInCubic )
	{
		move( new myDelegate(iTween.MoveTo), obj, SIDE.OFFSET, offset, time, delay, easetype );
	}

	/// <summary>
	/// The object's current local position is the anchor. It is read before the tween starts, so
	/// calling this while an earlier move is still running measures from a mid-tween point.
	/// </summary>
	private static void move(myDelegate func, GameObject obj, SIDE side, Vector2 offset, float time, float delay, iTween.EaseType easetype)
	{
		float x = obj.transform.localPosition.x;
		float y = obj.transform.localPosition.y;

		if (side == SIDE.RIGHT) {
			x = obj.transform.localPosition.x + Configuration.WIDTH;
		} else if (side == SIDE.LEFT) {
			x = obj.transform.localPosition.x - Configuration.WIDTH;
		} else if (side == SIDE.TOP) {
			y = obj.transform.localPosition.y + Configuration.HEIGHT;
		} else if (side == SIDE.BOTTOM) {
			y = obj.transform.localPosition.y - Configuration.HEIGHT;
		} else {
			x = obj.transform.localPosition.x + offset.x;
			y = obj.transform.localPosition.y + offset.y;
		}

		// "islocal" makes iTween read x and y as localPosition, to match the coordinates computed
		// above.
		func (obj, iTween.Hash("x", x, "y", y,
			"time", time, "delay", delay, 
			"islocal", true, "easetype", easetype));

	}
}
