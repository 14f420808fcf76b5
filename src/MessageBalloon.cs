/*
 * Shows one speaker's line in a speech balloon on the left or the right. Init stores the tap
 * action, then asks for the character icon atlas; the callback fills in only the side chosen by
 * pos. It sets the icon, text, font size, top offset and typing speed, hooks the finish callback
 * onto that side's typewriter and, unless skipping, animates the balloon in. The other side's
 * objects are left as they are. SetCPS writes to both typewriters, so the caller need not know
 * which side is showing, and OnClicked passes taps to the stored action.
 */
using UnityEngine;

public class MessageBalloon : MonoBehaviour {
	[SerializeField,Header("---左側表示時のオブジェクトをまとめたGameObject")]
	private GameObject objLeft;
	[SerializeField,Header("---左側表示時のキャラアイコン用UISprite")]
	private UISprite spriteLeftChara;
	[SerializeField,Header("---左側表示時の吹き出し用UISprite")]
	private UISprite ballonLeft;
	[SerializeField,Header("---左側表示時のメッセージ表示用TypewriterEffect")]
	private TypewriterEffect typewriterLeft;
	[SerializeField,Header("---左側表示時のメッセージ表示用UILabel")]
	private UILabel labelLeft;

	[SerializeField,Header("---右側表示時のオブジェクトをまとめたGameObject")]
	private GameObject objRight;
	[SerializeField,Header("---右側表示時のキャラアイコン用UISprite")]
	private UISprite spriteRightChara;
	[SerializeField,Header("---右側表示時の吹き出し用UISprite")]
	private UISprite ballonRight;
	[SerializeField,Header("---右側表示時のメッセージ表示用TypewriterEffect")]
	private TypewriterEffect typewriterRight;
	[SerializeField,Header("---右側表示時のメッセージ表示用UILabel")]
	private UILabel labelRight;

	/// <summary>
	/// Optional tap action from Init; when it is null, OnClicked does nothing.
	/// </summary>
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
	/// <param name="id">キャラクターのID.</param>
	/// <param name="pos">誰の発言か.</param>
	/// <param name="fontSize">文字の大きさ.</param>
	/// <param name="finishedCallback">完了コール.</param>
	public void Init (string text, int id, int pos, int fontSize, int cps, bool isSkip, int countLine, EventDelegate finishedCallback, System.Action tapAction = null) {
		// Stored at once rather than inside the atlas callback, so the tap action is set before
		// any balloon content is filled in.
		tapCall = tapAction;

		UIAtlas charaAtlas = null;
		string charaName = string.Empty;
		// These locals are captured and assigned inside the lambda; both branches set ballonObject
		// and moveOffsetX before the tweens read them.
		GameObject ballonObject;
		float moveOffsetX = 0;

		GuardiansStoryUtil.GetCharaIconAtlas ((uint)id, (atlas) => {
			charaAtlas = atlas;
			charaName = GuardiansStoryUtil.GetCharaIconName ((uint)id);

			// Only a pos of exactly 1 gives the left side; any other value, such as 0 or 2, gives
			// the right side.
			if ( pos == 1 ) {
				//左側にメッセージ表示
				this.objLeft.SetActive (true);
				this.spriteLeftChara.atlas = charaAtlas;
				this.spriteLeftChara.spriteName = charaName;
				this.labelLeft.text = text;
				this.labelLeft.fontSize = fontSize;
				// Vertical start of the text comes from the line count; for example, countLine 0
				// gives an offset of -60, and 2 or more gives -30.
				this.labelLeft.topAnchor.absolute = SetPosition(countLine);	
				this.typewriterLeft.charsPerSecond = cps;
				// The finish callback is attached to the typewriter, so it runs when typing ends,
				// not when Init returns.
				this.typewriterLeft.onFinished.Add (finishedCallback);
				
				ballonObject = ballonLeft.gameObject;
				// MoveFrom below starts the balloon at local x -200 on the left (and at +200 on
				// the right) and slides it back to its laid-out position.
				moveOffsetX = -200;
			}
			else
			{
				//右側にメッセージ表示
				this.objRight.SetActive (true);
				this.spriteRightChara.atlas = charaAtlas;
				this.spriteRightChara.spriteName = charaName;
				this.labelRight.text = text;
				this.labelRight.fontSize = fontSize;
				this.labelRight.topAnchor.absolute = SetPosition(countLine);
				this.typewriterRight.charsPerSecond = cps;
				this.typewriterRight.onFinished.Add (finishedCallback);
				
				ballonObject = ballonRight.gameObject;
				moveOffsetX = 200;
			}

			// With isSkip the balloon appears at once, at full scale and in its final place.
			if ( !isSkip ){	
				// Both tweens last 0.4 s with the same easing, so the growth from 5% scale and the
				// slide end together.
				iTween.ScaleFrom (ballonObject, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.4f, "easetype", iTween.EaseType.easeOutCubic));
				iTween.MoveFrom (ballonObject, iTween.Hash ("x", moveOffsetX, "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
			}
			return;
		});
	}

	//メッセージの行数によって開始位置を変更する関数
	private int SetPosition(int count)
	{
		// Maps the line count to a top offset: 0 gives -60, 1 gives -45, and 2 or more, or a
		// negative count, gives -30. Each extra line raises the start by 15 until the cap.
		switch ( count ){
		case 0 :
			return -60;
		case 1 :
			return -45;
		case 2 :
			return -30;
		default:
			return -30;
		}
	}

	/// <summary>
	/// メッセージ表示速度を設定します.
	/// </summary>
	/// <param name="cps">秒間の文字数.</param>
	public void SetCPS(int cps)
	{
		// Both sides are set because only the active side's typewriter has any visible effect.
		typewriterLeft.charsPerSecond = cps;
		typewriterRight.charsPerSecond = cps;
	}

	public void OnClicked () {
		if (tapCall != null) {
			tapCall ();
		}
	}
}
