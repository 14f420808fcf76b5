/*
 * Lays out one page of stamp buttons in four columns 138 units apart from the template button's
 * position; the first sprite reuses the template and the rest are clones.
 */
using UnityEngine;
using System.Collections.Generic;

public class StampSelectPage : MonoBehaviour {
	public int idx {
		get;
		private set;
	}

	[SerializeField]
	UIButton button;
	
	public void Initialize(int pageNo, UIAtlas atlas, List<UISpriteData> spriteList)
	{
		idx = pageNo;

		Vector3 pos = button.transform.localPosition;
		bool isFirst = true;

		for (int j = 0; j < spriteList.Count; j++) {
			string spriteName = spriteList [j].name;
			UIButton btn = button;
			if (!isFirst) {
				btn = Instantiate (button) as UIButton;
				Util.Attach (transform, btn.transform);
			} else {
				isFirst = false;
			}
			// Example: j = 5 gives column 1, row 1, so the button sits at (x + 138, y - 138).
			btn.transform.localPosition = new Vector3 (pos.x + 138 * (j % 4), pos.y - 138 * (j / 4), 0);
			btn.tweenTarget.GetComponent<UISprite> ().atlas = atlas;
			btn.normalSprite = spriteName;
			btn.hoverSprite = spriteName;
			btn.pressedSprite = spriteName;
			btn.disabledSprite = spriteName;
			btn.isEnabled = false;
			btn.isEnabled = true;
		}
	}
}
