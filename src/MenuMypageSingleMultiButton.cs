/*
 * After m_startDelay seconds, the button's alpha repeatedly follows m_alphaCurve, sampled at
 * elapsed time divided by m_duration, with the timer wrapping to zero after each cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuMypageSingleMultiButton : MonoBehaviour {

	[SerializeField]
	UISprite m_buttonSprite;

	[SerializeField]
	float m_startDelay;

	[SerializeField]
	AnimationCurve m_alphaCurve;

	[SerializeField]
	float m_duration = 1f;

	bool m_isStartAnim;
	float m_timer;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(m_startDelay);
		m_isStartAnim = true;
	}

	void Update()
	{
		if(m_isStartAnim == false)return;

		m_timer += Time.deltaTime;

		float value = m_alphaCurve.Evaluate(m_timer/m_duration);

		m_buttonSprite.color = new Color(1, 1, 1, Mathf.Lerp(0,1,value));

		if(m_timer >= m_duration){
			m_timer = 0;
		}
	}
}
