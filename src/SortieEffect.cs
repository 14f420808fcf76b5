/*
 * Door-opening effect: open slides the outer doors 300 units left and right, then after 0.5
 * seconds shows the light. For 1.5 seconds after that it widens the inner doors and the light
 * while shaking the object up and down.
 */
using UnityEngine;
using System.Collections;

public class SortieEffect : MonoBehaviour {

	[SerializeField]UISprite door_left;
	[SerializeField]UISprite door_in_left;
	[SerializeField]UISprite door_right;
	[SerializeField]UISprite door_in_right;
	[SerializeField]UISprite light_front;


	public void open()
	{
		StartCoroutine(openCroutine());
	}

	IEnumerator openCroutine()
	{
		float delay = 0.5f;
		float time = 0f;
		float endTime = 1.5f;
		UtilMove.leave(door_left.gameObject,new Vector2(-300,0),endTime,delay,iTween.EaseType.easeInSine);
		UtilMove.leave(door_right.gameObject,new Vector2(300,0),endTime,delay,iTween.EaseType.easeInSine);
		yield return new WaitForSeconds(delay);
		light_front.gameObject.SetActive(true);
		
		float yure = 3;
		
		// At time 0.75 the inner doors scale to sin(π/4)·0.5 ≈ 0.35, and the light to 0.5^1.75 ≈
		// 0.30, giving 1.49 by 4.59.
		while((time += Time.deltaTime) < endTime)
		{
			float v1 = myEaseOutSine(time / (endTime));
			door_in_left.transform.localScale = new Vector3(v1 * 0.5f,1,1);
			door_in_right.transform.localScale = new Vector3(v1 * 0.5f,1,1);
			
			float v2 = Mathf.Pow(time / (endTime),1.75f);
			light_front.transform.localScale = new Vector3(v2 * 5,v2 * 2 + 4,1);
			
			Vector3 p = gameObject.transform.localPosition;
			p = new Vector3(p.x,p.y + yure,p.z);
			gameObject.transform.localPosition = p;
			// Flipping the sign moves the object 3 up, then 3 down, on alternate frames.
			yure *= -1;
			
			yield return null;
		}
	}
	
	
	static float myEaseOutSine(float value)
	{
		return Mathf.Sin(value * Mathf.PI * 0.5f);
	}
}
