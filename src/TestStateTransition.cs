/*
 * Tests a list used as a stack of overlapping states. Each button pushes a state and starts a
 * coroutine that removes the newest copy of that state after a fixed delay. The current state is
 * the top of the list, and Idle stays at the bottom from Awake. Update rebuilds the stack text
 * every frame. Guard End also runs an iTween value tween from 0 to 10 over 2 seconds that logs
 * each value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestStateTransition : MonoBehaviour
{
	enum eState
	{
		Idle,
		Attack,
		Heal,
		Guard,
		Damage,
		Dead,
		Wait,
	}
	/// <summary>
	/// Index 0 holds Idle, and the last entry is the active state.
	/// </summary>
	private List<eState> stateStack;
	private Dictionary<int, eState> stateStack2;

	private eState nowState;
	private string stateStackText;

	void Awake()
	{
		nowState = eState.Idle;
		stateStack = new List<eState>();
		stateStack.Add(nowState);
		stateStack2 = new Dictionary<int, eState>();
		stateStack2.Add(0, nowState);
	}
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		List<string> strList = stateStack.ConvertAll(m => m.ToString());
		stateStackText = string.Join("\n", strList.ToArray());
	}

	void OnGUI()
	{
		GUI.Label(new Rect(0, 0, Screen.width / 2, 50), nowState.ToString());
		GUI.Label(new Rect(Screen.width / 2, 0, Screen.width / 2, 1136), stateStackText);

		if (GUI.Button(new Rect(0, 100, Screen.width / 2, 50), "Attack"))
		{
			Attack();
		}
		if (GUI.Button(new Rect(Screen.width / 2, 100, Screen.width / 2, 50), "Damage"))
		{
			Damage();
		}
		if (GUI.Button(new Rect(0, 150, Screen.width / 2, 50), "Heal"))
		{
			Heal();
		}
		if (GUI.Button(new Rect(Screen.width / 2, 150, Screen.width / 2, 50), "Guard"))
		{
			Guard();
		}
		if (GUI.Button(new Rect(0, 200, Screen.width / 2, 50), "Dead"))
		{
			Dead();
		}
		if (GUI.Button(new Rect(Screen.width / 2, 200, Screen.width / 2, 50), "Guard End"))
		{
			EndState(eState.Guard);
			// iTween calls itUpdate by name on this object with each interpolated value.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f,
				"to", 10f,
				"time", 2f,
				"easeType", "easeInOutCubic",
				"loopType", "none",
				"delay", 0f,
				"onupdate", "itUpdate",
				"onupdatetarget", gameObject
                ));
		}
	}

	void itUpdate(float value)
	{
		Debug.Log(value);
	}


	void AddState(eState state)
	{
		stateStack.Add(state);
		CheckState();
	}
	/// <summary>
	/// Searches from the top so only the newest match is removed; with no match the list is
	/// unchanged. For example, [Idle, Guard, Attack, Guard] becomes [Idle, Guard, Attack].
	/// </summary>
	void EndState(eState state)
	{
		for (int i = stateStack.Count - 1; i >= 0; i--)
		{
			if (stateStack[i] == state)
			{
				stateStack.RemoveAt(i);
				break;
			}
		}
		CheckState();
	}
	/// <summary>
	/// Needs a non-empty list. Idle is never ended in this class, so a top entry always exists.
	/// </summary>
	void CheckState()
	{
		if (nowState != stateStack[stateStack.Count - 1])
		{
			nowState = stateStack[stateStack.Count - 1];
			switch (nowState)
			{
				case eState.Attack:
					break;
				case eState.Damage:
					break;
				case eState.Guard:
					break;
				default:
					break;
			}
		}
	}
	void Attack()
	{
		AddState(eState.Attack);
		StartCoroutine(AttackAction());
	}
	/// <summary>
	/// The delays are 1 s for attack, 2 s for damage and dead, and 5 s for heal and guard. A state
	/// pushed twice is removed once per coroutine, newest copy first.
	/// </summary>
	IEnumerator AttackAction()
	{
		yield return new WaitForSeconds(1.0f);
		EndState(eState.Attack);
	}
	void Damage()
	{
		AddState(eState.Damage);
		StartCoroutine(DamageAction());
	}
	IEnumerator DamageAction()
	{
		yield return new WaitForSeconds(2.0f);
		EndState(eState.Damage);
	}
	void Heal()
	{
		AddState(eState.Heal);
		StartCoroutine(HealAction());
	}
	IEnumerator HealAction()
	{
		yield return new WaitForSeconds(5.0f);
		EndState(eState.Heal);
	}
	void Guard()
	{
		AddState(eState.Guard);
		StartCoroutine(GuardAction());
	}
	IEnumerator GuardAction()
	{
		yield return new WaitForSeconds(5.0f);
		EndState(eState.Guard);
	}
	void Dead()
	{
		AddState(eState.Dead);
		StartCoroutine(DeadAction());
	}
	IEnumerator DeadAction()
	{
		yield return new WaitForSeconds(2.0f);
		EndState(eState.Dead);
	}
}
