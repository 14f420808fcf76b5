/*
 * Base for enemy action components: it holds the owning controller and one coroutine handle, and
 * StopAction halts that coroutine once a subclass has stored it there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アクションの基底クラス
/// </summary>
public class BEActionBase : MonoBehaviour
{
	//==================================================
	//変数：保護
	//==================================================
	protected BEActionCtrl		m_Owner;
	//コルーチンハンドル
	protected IEnumerator		m_Coroutines = null;

	/// <summary>
	/// 行動停止
	/// </summary>
	public virtual void StopAction()
	{
		if (m_Coroutines != null)
		{
			StopCoroutine(m_Coroutines);
		}
	}
}
