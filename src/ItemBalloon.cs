using UnityEngine;

/// <summary>
/// Item balloon showing an item icon next to a message.
/// </summary>
public class ItemBalloon : MonoBehaviour {

	[SerializeField,Header("---メッセージ表示用TypewriterEffect")]
	private TypewriterEffect typewriter;
	[SerializeField,Header("---メッセージ表示用UILabel")]
	private UILabel labelMessage;
	[SerializeField,Header("---アイテム画像表示用UISprite")]
	private UISprite spriteIcon;

	private System.Action tapCall;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// 吹き出しの初期化.
	/// </summary>
	/// <param name="text">メッセージ内容テキスト.</param>
	/// <param name="id">アイテムID.</param>
	/// <param name="fontSize">文字の大きさ.</param>
	/// <param name="finishedCallback">完了コール.</param>
	public void Init (string text, int id, int fontSize, EventDelegate finishedCallback, System.Action tapAction = null) {
		tapCall = tapAction;

		// Text, icon and font size are all applied inside the atlas callback, so nothing shows
		// before the atlas arrives.
		GuardiansStoryUtil.GetItemIconAtlas ((uint)id, (atlas) => {
			this.spriteIcon.atlas = atlas;
			this.spriteIcon.spriteName = GuardiansStoryUtil.GetItemIconName ((uint)id);
			this.labelMessage.text = text;
			this.labelMessage.fontSize = fontSize;
			
			finishedCallback.Execute ();
			return;
		});
	}

	/// <summary>
	/// メッセージ表示速度を設定します.
	/// </summary>
	/// <param name="cps">秒間の文字数.</param>
	public void SetCPS(int cps)
	{
		// Affects only text revealed after this call.
		typewriter.charsPerSecond = cps;
	}

	public void OnClicked () {
		if (tapCall != null) {
			tapCall ();
		}
	}
}
