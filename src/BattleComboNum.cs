/*
 * Shows a combo count on a label and animates each change. A rise flashes yellow and a drop
 * flashes blue; both swell the label with a shake, then iTween callbacks shrink it back and
 * restore the original colour. Zero or a negative count resets the colour and stops tweens, while
 * the no-animation setter changes only the text.
 */
using UnityEngine;

public class BattleComboNum : MonoBehaviour
{
	public UILabel ComboNum;

	private Color baseColor;

	// Use this for initialization
	void Awake ()
	{
		// Captures the label's starting colour so each tween end and the zero case can restore it.
		baseColor=new Color(ComboNum.color.r,ComboNum.color.g,ComboNum.color.b,ComboNum.color.a);
	}

	public void SetComboNum(int num, bool up = true)
	{
		if (num < 0)
		{
			num = 0;
		}

		ComboNum.text = num.ToString ();

		if(num == 0)
		{
			ComboNum.color = baseColor;
			iTween.Stop(ComboNum.gameObject);
		}
		else
		{
			if(up)
			{
				ComboNum.color = Color.yellow;
				ComboUp();
			}
			else
			{
				ComboNum.color = Color.blue;
				ComboDown();
			}
		}
	}

	public void SetComboNum_NotAnim(int num)
	{
		if (num < 0)
		{
			num = 0;
		}
		
		ComboNum.text = num.ToString ();
	}
	
	private void ComboUp()
	{
		// iTween invokes the oncomplete name on this object, so ComboUpSizeUpEnd must keep that
		// exact name.
		iTween.ScaleTo(ComboNum.gameObject, iTween.Hash("scale", new Vector3(1.75f, 1.75f, 1.75f), "time", 0.15f, "easeType", "easeOutCubic", "loopType", "none", "delay", 0.0f, "oncomplete", "ComboUpSizeUpEnd", "oncompletetarget", this.gameObject));
		iTween.ShakePosition(ComboNum.gameObject, iTween.Hash("x", 10.0f, "y", 20.0f, "time", 0.15f, "islocal", true));
	}
	/// <summary> 拡大中に呼び出す </summary>
	private void ComboUpSizeUpEnd()
	{
		// Shrinks back to normal scale over 0.1 s and ends the chain at the empty SizeUpDown
		// callback.
		iTween.ScaleTo(ComboNum.gameObject, iTween.Hash("scale", Vector3.one,"time", 0.1f, "easeType", "easeOutCubic", "loopType", "none", "delay", 0.0f, "oncomplete", "SizeUpDown", "oncompletetarget", this.gameObject));
		ComboNum.color = baseColor;
	}
	
	private void ComboDown()
	{
		iTween.ScaleTo(ComboNum.gameObject, iTween.Hash("scale", new Vector3(1.75f, 1.75f, 1.75f), "time", 0.15f, "easeType", "easeOutCubic", "loopType", "none", "delay", 0.0f, "oncomplete", "ComboDownSizeUpEnd", "oncompletetarget", this.gameObject));
		// Shakes the opposite way to ComboUp, with a smaller vertical amount.
		iTween.ShakePosition(ComboNum.gameObject, iTween.Hash("x", -10.0f, "y", -12.0f, "time", 0.15f, "islocal", true));
	}
	/// <summary> 拡大中に呼び出す </summary>
	private void ComboDownSizeUpEnd()
	{
		iTween.ScaleTo(ComboNum.gameObject, iTween.Hash("scale", Vector3.one,"time", 0.1f, "easeType", "easeOutCubic", "loopType", "none", "delay", 0.0f, "oncomplete", "SizeUpDown", "oncompletetarget", this.gameObject));
		ComboNum.color = baseColor;
	}
	
	private void SizeUpDown()
	{
	}
}
