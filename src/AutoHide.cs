/*
 * Deactivates the object instead of destroying it once count reaches zero; SetActive(true) resets
 * count and reinitializes each checker before showing it again.
 */
using UnityEngine;

public class AutoHide : AutoDestruct
{
	void LateUpdate ()
	{
		if (count <= 0) {
			gameObject.SetActive (false);
		}
	}

	public void SetActive (bool active)
	{
		if (active) {
			gameObject.SetActive (false);
			count = 0;
			AutoDestructChecker[] children = GetComponents<AutoDestructChecker> ();
			for (int i = children.Length - 1; i >= 0; --i) {
				children [i].SetAutoDestruct (this);
				children [i].AdTargetInit ();
			}
		}
		gameObject.SetActive (active);
	}
}
