/*
 * Shows a count badge. Initialize hides it for counts of zero or less and otherwise shows the
 * count capped at max, so Initialize(150) shows "99" and Initialize(5) shows "5".
 */
using UnityEngine;

public class BadgesController : MonoBehaviour {

	[SerializeField]
	private UISprite badgeBg;

	[SerializeField]
	private UILabel badgeInfo;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Initialize(int count, int max = 99){
		if (count > max) {
			gameObject.SetActive (true);
			badgeInfo.SetLabelM (max.ToString());
		} else if (count > 0) {
			gameObject.SetActive (true);
			badgeInfo.SetLabelM (count.ToString());
		} else {
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// This overload sets the label's font size and leaves the sprite untouched.
	/// </summary>
	public void ChangeSpriteSize(int fontSize){
		badgeInfo.fontSize = fontSize;
	}

	public void ChangeSpriteSize(Vector2 imageSize){
	}

	private void ChangeSpriteImage(string spriteName, UIAtlas atlas = null){
		//非同期でスプライトは読み込まれるため引数がnullにも対応している
		if (atlas != null) {
			badgeBg.atlas = atlas;
			badgeBg.spriteName = spriteName;
		} else {
			badgeBg.spriteName = spriteName;
		}
	}
}
