/*
 * Shows a stamp sprite that pops in, stays for two seconds of battle time and then shrinks away.
 * Disp only queues a name. Update starts PopCoroutine for the newest name when no pop is running,
 * and the coroutine loads the atlas once and starts the grow tween. Update then counts down the
 * wait and starts the shrink tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayerStamp : MonoBehaviour
{
	[SerializeField]
	UISprite m_Sprite;

	UIAtlas m_StampAtlas;
	ulong	m_StampKey;

	Stack<string> m_Stack = new Stack<string>();
	Coroutine	m_PopCoroutine;
	float		m_Wait;

	void Start()
	{
		transform.localScale = Vector3.zero;
	}

	void Update()
	{
		if (m_PopCoroutine == null && m_Stack.Count > 0)
		{
			m_PopCoroutine = StartCoroutine(PopCoroutine(m_Stack.Pop()));
			// Older requests are dropped, so rapid calls show only the last stamp.
			m_Stack.Clear();
		}

		if (m_Wait > 0.0f)
		{
			m_Wait -= SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
			if (m_Wait <= 0.0f)
			{
				Tween(1.0f, 0.0f, 0.2f, "easeInBack");
			}
		}
	}

	void OnDestroy()
	{
		// A zero key means the atlas was never loaded.
		if (m_StampKey != 0)
		{
			ResourcesLoad.Unload(m_StampKey);
			m_StampKey = 0;
		}
	}

	public void Disp(string stamp)
	{
		m_Stack.Push(stamp);
	}

	IEnumerator PopCoroutine(string stamp)
	{
		transform.localScale = Vector3.zero;

		if (m_StampKey == 0)
		{
			yield return StartCoroutine(ResourcesLoad.LoadStamp("StampAtlas",
				(key, atlas) =>
				{
					m_StampKey = key;
					m_StampAtlas = atlas;
				}));
		}
		m_Sprite.atlas = m_StampAtlas;
		m_Sprite.spriteName = stamp;

		Tween(0.0f, 1.0f, 0.2f, "easeOutBack");
		m_Wait = 2.0f;

		// Yields once so the handle is cleared only after StartCoroutine has returned it.
		yield return null;
		m_PopCoroutine = null;
		yield break;
	}

	private void Tween(float start, float end, float time, string ease)
	{
		// Stopping the running tween keeps a grow and a shrink from driving the scale at the same
		// time.
		if (GetComponent<iTween>() != null)
		{
			iTween.Stop(gameObject);
		}

		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"from", start, "to", end, "time", time,
				"easeType", ease, "loopType", "none", "delay", 0.0f,
				"onupdate", "TweenAnim", "onupdatetarget", gameObject));
	}

	/// <summary>
	/// iTween calls this by the name given in onupdate, so renaming it stops the scale from
	/// changing.
	/// </summary>
	void TweenAnim(float val)
	{
		Vector3 v = new Vector3(val, val, 1.0f);
		transform.localScale = v;
	}
}
