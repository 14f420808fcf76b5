using UnityEngine;

/// <summary>
/// Cut-in image balloon; the image is set asynchronously once its atlas is fetched.
/// </summary>
public class CutinBalloon : MonoBehaviour {
	
	[SerializeField,Header("---カットイン画像表示用UISprite")]
	private UISprite spriteIcon;

	private System.Action tapCall;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// カットイン画像の初期化.
	/// </summary>
	/// <param name="id">カットインID.</param>
	/// <param name="finishedCallback">完了コール.</param>
	public void Init (int id, EventDelegate finishedCallback, System.Action tapAction = null) {
		tapCall = tapAction;
		
		GuardiansStoryUtil.GetCutInAtlas ((uint)id, (atlas) => {
			this.spriteIcon.atlas = atlas;
			this.spriteIcon.spriteName = GuardiansStoryUtil.GetCutInName ((uint)id);
		
			// Called only after the sprite is set; finishedCallback must not be null.
			finishedCallback.Execute ();
			return;
		});
	}

	/// <summary>
	/// 吹き出し全体をタップした時のコール。
	/// </summary>
	public void OnClicked () {
		if (tapCall != null) {
			tapCall ();
		}
	}
}
