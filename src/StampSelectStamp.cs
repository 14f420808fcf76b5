/*
 * Click handler that passes its button's normal sprite name to StampSelect.OnSelect.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class StampSelectStamp : MonoBehaviour {
	[SerializeField]
	StampSelect select;

	public void OnClicked()
	{
		UIButton btn = gameObject.GetComponent<UIButton>();
		string name = btn.normalSprite;
		select.OnSelect(name);
	}
}
