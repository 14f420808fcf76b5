/*
 * Button used by PopupAlert: Create stores the callback and index, gives index 1 the emphasised
 * sprite with white text and every other index the plain sprite with black text, and OnClicked
 * passes the index back.
 */
using System;
using UnityEngine;

/// <summary>
/// アラート用ボタン
/// </summary>
[RequireComponent( typeof( UIButton ) )]
public class PopupAlertButton : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	private Action<int> callBack;

	private int mIdx;

	private UIButton mUIButton;

	void Awake()
	{
		callBack = null;
		mIdx = -1;

		mUIButton = GetComponent<UIButton>();
	}

	public void Create( string btn_name, Action<int> _callback = null, int idx = 0 )
	{
		callBack = _callback;
		mIdx = idx;

		if(idx == 1)
		{
			this.GetComponent<UIButton>().normalSprite = "btn_emphasis_activity01";
			this.label.color = Color.white;
			this.label.effectColor = Color.black;
		}
		else
		{
			this.GetComponent<UIButton>().normalSprite = "btn_emphasis_inactive01";
			this.label.color = Color.black;
			this.label.effectColor = Color.white;
		}

		label.text = btn_name;
	}

	/// <summary> ボタンを有効化 </summary>
	public void SetEnabled( bool flag )
	{
		mUIButton.isEnabled = flag;
	}

	public void OnClicked()
	{
		// mIdx stays -1 until Create runs, so clicks before then are dropped.
		if( ( null != callBack ) && ( 0 <= mIdx ) )
		{
			callBack( mIdx );
		}
	}
}
