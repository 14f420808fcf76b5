/*
 * Drives this object's UISprite alpha and scale in one of three modes, chosen each frame in
 * Update. A one-shot flash grows and fades out once, a long-press pulse grows, fades and restarts,
 * and otherwise a steady glow follows BattleManager's pingPongTime. Each Start method sets its
 * mode flag and shows the object. Each End method hides it only if no other mode flag still needs
 * it. Awake hides the object, so nothing shows until a Start call.
 */
using UnityEngine;

public class FlashSprite : MonoBehaviour {

	private UISprite sprite;
	float alpha;

	bool isFlashing;
	bool isLongPress;
	bool isOnceFlash;
	float size;

	float MAX_ALPHA = 0.65f;
	float MIN_ALPHA = 0.1f;
	float MAX_SIZE = 1.2f;

	void Awake()
	{
		sprite = GetComponent<UISprite>();
		alpha = MIN_ALPHA;
		isLongPress = false;
		isFlashing = false;
		isOnceFlash = false;
		size = 1.0f;

		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		// One-shot flash wins over long press. Alpha falls 2 per second from 1, so it ends after
		// about half a second, when size is near 1.15.
		if( isOnceFlash )
		{
			size += 0.3f * TimeManager.deltaTime;
			alpha -= 2.0f * TimeManager.deltaTime;
			if(alpha <= 0)
			{
				size = 1.0f;
				alpha = 0f;
				if(isOnceFlash) EndOnceFlash();
			}

			sprite.transform.localScale = Vector3.one*size;
			sprite.alpha = alpha;
		}
		else if( isLongPress )
		{
			size += 0.2f * TimeManager.deltaTime;
			alpha -= 1.0f * TimeManager.deltaTime;
			// Restarts when size reaches 1.2, about one second at 0.2 per second, by which time
			// alpha has fallen from 1 to near 0.
			if(size >= MAX_SIZE)
			{
				size = 1.0f;
				alpha = 1f;
				if(isOnceFlash) EndOnceFlash();
			}

			sprite.transform.localScale = Vector3.one*size;
			sprite.alpha = alpha;
		}
		else
		{
			// Maps pingPongTime onto 0.1 to 0.65; for example 0.5 gives 0.1 + 0.55 * 0.5 = 0.375.
			alpha = MIN_ALPHA + (MAX_ALPHA-MIN_ALPHA) * SingletonMonoBehaviour<BattleManager>.Instance.pingPongTime;
			sprite.alpha = alpha;
		}
	}

	public void StartFlash()
	{
		isFlashing = true;
		gameObject.SetActive(true);
	}

	public void EndFlash()
	{
		isFlashing = false;
		gameObject.SetActive(false);
	}

	public void StartLongPress()
	{
		isLongPress = true;
		size = 1.0f;
		gameObject.SetActive(true);
		
		sprite.transform.localScale = Vector3.one;
		if (sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}
		alpha = 1.0f;
		sprite.alpha = alpha;
	}

	public void EndLongPress()
	{
		isLongPress = false;
		
		sprite.transform.localScale = Vector3.one;
		if( !isFlashing ) gameObject.SetActive(false);
	}

	public void OnceFlash()
	{
		isOnceFlash = true;
		size = 1.0f;
		gameObject.SetActive(true);
		
		sprite.transform.localScale = Vector3.one;
		if (sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}
		alpha = 1.0f;
		sprite.alpha = alpha;
	}

	public void EndOnceFlash()
	{
		isOnceFlash = false;
		if(!isLongPress && !isFlashing ) gameObject.SetActive(false);
	}


}
