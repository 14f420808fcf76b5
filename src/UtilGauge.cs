/*
 * Drives a UISlider gauge showing nowNum out of maxNum, with an optional label printing both as
 * whole numbers. AddValue animates toward a clamped target with an iTween value tween that reports
 * through MoveValue and finishes in CompValue, while SetValue jumps at once. Both paths end in
 * CalcValue, which updates the slider, the sound and the label. Initialize should come first,
 * since Awake leaves maxNum at 0 and every target is then clamped to 0.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UtilGauge : MonoBehaviour {
	private float old;
	public float maxNum;		 
	public float nowNum;		 
	private float tarNum;
	private bool moveValue;
	private UISlider gaugeSlider;
	private bool touchFlag;
	public UILabel label;
	
	void Awake () {
		maxNum = 0.0f;
		nowNum = 0.0f;
		tarNum = 0.0f;
		moveValue = false;
		gaugeSlider = GetComponent<UISlider>();
	}
	
	void Start () {
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.touchFlag = true;
		}
	}
	
	public void Initialize (float max, float now) {
		maxNum = max;
		nowNum = now;
		tarNum = now;
		moveValue = false;
		CalcValue ();
	}
	
	public void AddValue (float val) {
		tarNum += val;
		if (tarNum < 0.0f) {
			tarNum = 0.0f;
		} else if (tarNum > maxNum) {
			tarNum = maxNum;
		}
		// A running tween is stopped and a new one starts from the value now shown, so repeated
		// calls continue smoothly. With max 100 and now 40, AddValue(80) clamps the target to 100
		// and animates 40 to 100 over 0.5 s.
		if (tarNum != nowNum) {
			if (moveValue) {
				iTween.Stop (gameObject);
			}
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 		nowNum, 
				"to", 			tarNum, 
				"time", 		0.5f, 
				"easeType",		"easeOutCubic",
				"loopType",		"none",
				"delay", 		0.0f,
				"onupdatetarget",	gameObject,
				"onupdate",		"MoveValue",
				"oncompletetarget", gameObject,
				"oncomplete", 	"CompValue"
			));
			moveValue = true;
		}
	}
	public void SetValue (float val) {
		tarNum = val;
		if (tarNum < 0.0f) {
			tarNum = 0.0f;
		} else if (tarNum > maxNum) {
			tarNum = maxNum;
		}
		nowNum = tarNum;
		CalcValue ();
		if (moveValue) {
			moveValue = true;
		}
	}
	public void SliderMoveValue () {
        // Converts the slider position back to a value, e.g. 0.25 on a max of 200 sets 50.
        SetValue(maxNum * (gaugeSlider.value / 1f));
	}
	
	private void CompValue () {
		moveValue = false;
		nowNum = tarNum;
		CalcValue ();
	}
	private void MoveValue (float val) {
		nowNum = val;
		CalcValue ();
	}
	private void CalcValue () {
		float val = 0.0f;
		// A zero maximum yields 0 instead of dividing by zero.
		if (nowNum != 0.0f && maxNum != 0.0f) {
			val = nowNum / maxNum;
		}

		gaugeSlider.value = val;
		// touchFlag is set by the first mouse press in Update and never cleared here, and before
		// that old just follows the gauge silently. Afterwards the sound plays once the value has
		// moved a full step (1 / numberOfSteps) above the last sounded value or more than a step
		// below it. With numberOfSteps 0 the step is infinite and no sound plays.
		if(this.touchFlag==false)
		{
			old = gaugeSlider.value;
		}
		else
		{
			if((old+(1f/gaugeSlider.numberOfSteps) <= val) || (old-(1f/gaugeSlider.numberOfSteps) > val)){
				SoundManager.PlaySE (SoundManager.SEID.GAUGE);
				old = val;
			}
		}
		if (label != null) {
			// The casts truncate, so 49.9 of 100 shows as "49 / 100".
			label.text = ( (int)Now).ToString() + " / " + ((int)Max).ToString() ;
		}
	}
	
	public void ChangeColorForeground(Color color)
	{
        gaugeSlider.foregroundWidget.color = color;
	}
	
	public float Max { get { return maxNum;} }
	public float Now { get { return nowNum;} }
	public float Target { get { return tarNum;}}
	public bool isMove { get { return moveValue;}}
}
