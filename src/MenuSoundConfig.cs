/*
 * Shows the sliding progress bar's value scaled to ten and rounded, e.g. 0.46 gives 5.
 */
using UnityEngine;

public class MenuSoundConfig : MonoBehaviour
{
	public UILabel label;
	void Start () 
	{
	}

	void Update () 
	{
	}
	public void Parameter()
	{
		float val = Mathf.RoundToInt(UIProgressBar.current.value*10);
		label.text = val.ToString();
	}
}
