/*
 * Starts the linked SpineControl with 1, "happy" and true, and logs when loading ends.
 */
using UnityEngine;

public class TestSpineM : MonoBehaviour
{
	public SpineControl spineCtr;
	// Use this for initialization
	void Start()
	{
		spineCtr.InitSD(1, "happy", true, () => { Debug.Log("Spine LoadEnd"); });
	}
}
