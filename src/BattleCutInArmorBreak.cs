/*
 * Plays an armor-break cut-in: the band and text open vertically and the text sweeps in from the
 * right edge. After a pause the text slides off past the left edge while both collapse, and then
 * the object hides itself. Setting the public play flag starts it on the next Update.
 */
using UnityEngine;
using System.Collections;

public class BattleCutInArmorBreak : MonoBehaviour
{
	[SerializeField]
	private UISprite Band;
	[SerializeField]
	private UISprite TextSprite;

	public bool play = false;

	public void disp(){
		gameObject.SetActive(true);
		StartCoroutine(coroutine());
	}

	void Update()
	{
		if(play)
		{
			play = false;
			disp();
		}
	}

	private IEnumerator coroutine(){
		TextSprite.transform.localScale = Vector3.one;
		Band.transform.localScale = Vector3.one;

		// Runs the three steps in sequence by pumping each enumerator and passing its yields
		// through, so the WaitForSeconds inside Wait still pauses this coroutine.
		IEnumerator[] funcArray = {
			moveText(Configuration.WIDTH/2,50f,0.25f,0.25f, true,  false),
			Wait(),
			moveText(-50f,Configuration.WIDTH/-2 - 100f,0.25f, 2f,	   false, true)
		};

		foreach(IEnumerator func in funcArray){
			while (func.MoveNext()) {
				yield return func.Current;
			}
		}
		gameObject.SetActive(false);
	}

	private IEnumerator moveText(float from, float to, float endTime, float pow,bool opening, bool closing){
		float time=0;
		while((time+=Time.deltaTime) < endTime){
			// Progress is raised to pow before the lerp: pow 0.25 puts the text about 84% of the
			// way at half time, while pow 2 puts it only 25% of the way.
			float X=Mathf.Lerp(from,to,Mathf.Pow(time/endTime,pow));
			TextSprite.transform.localPosition = new Vector3(X,0,0);

			if(opening){
				// Multiplying by four finishes the opening within the first quarter of the step,
				// since Lerp clamps t above 1.
				Band.transform.localScale = Vector3.Lerp(new Vector3(1f,0,1f),Vector3.one,time/endTime * 4f);
				TextSprite.transform.localScale = Vector3.Lerp(new Vector3(1f,0,1f),Vector3.one,time/endTime * 4f);
			}
			if(closing){
				Band.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f,0,1f),time/endTime);
				TextSprite.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f,0,1f),time/endTime);
			}
			yield return null;
		}
	}

	private IEnumerator Wait(){
		yield return new WaitForSeconds(0.25f);
	}
}
