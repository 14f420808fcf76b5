using UnityEngine;

public class GuardianWrapContent : UIWrapContent {
	public bool isUpdate{ get; set; }   

	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The list only recycles its items while isUpdate is true.
	/// </summary>
	protected override void OnMove(UIPanel panel){

		if (isUpdate) {
			base.OnMove (panel);
		}
	}
}
