/*
 * Fits a background sprite around a monologue label that types itself out. Init first sets the
 * text, font size and speed, and registers the finish callback. Only after that does it read the
 * label's width and height, so the background is sized to the new text. GetBalloonHeight then
 * reports that background height plus a fixed extra.
 */
using UnityEngine;

public class MonologueBalloon : MonoBehaviour {
	[SerializeField,Header("---メッセージ表示用UILabel")]
	private UILabel labelMessage;
	[SerializeField,Header("---背景用UISprite")]
	private UISprite spriteBg;
	[SerializeField,Header("---スクロール用Collider")]
	private BoxCollider2D collider;
	[SerializeField,Header("---タイプライターエフェクトTypewriterEffect")]
	private TypewriterEffect typewriterEffect;
	[SerializeField,Header("---文字と背景の余白")]
	private float margin = 20;

	/// <summary>
	/// Fixed extra of 7 that GetBalloonHeight adds. It is not serialized, so it can't be changed in
	/// the inspector.
	/// </summary>
	private int number = 7;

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
	/// <param name="fontSize">文字の大きさ.</param>
	/// <param name="finishedCallback">完了コール.</param>
	public void Init (string text, int fontSize, int cps, EventDelegate finishedCallback, System.Action tapAction = null) {
		this.labelMessage.text = text;
		this.labelMessage.fontSize = fontSize;
		this.typewriterEffect.charsPerSecond = cps;

		// The finish callback runs when the typewriter completes, not when Init returns.
		typewriterEffect.onFinished.Add (finishedCallback);

		tapCall = tapAction;

		// Uses twice the margin across and 2.5 times it vertically; for example, a 300×60 label
		// with a margin of 20 gives 340×110.
		Vector2 size = new Vector2(labelMessage.width + margin * 2, labelMessage.height + margin * 2.5f);

		spriteBg.width = (int)size.x;
		spriteBg.height = (int)size.y;

		// 背景
		Vector3 spritePos = spriteBg.transform.localPosition;
		spritePos.y = 0;
		spriteBg.transform.localPosition = spritePos;
		
		// ラベル
		Vector3 labelPos = labelMessage.transform.localPosition;
		// The background stays at y 0 and the label is raised by half its height using integer
		// division; for example, a height of 61 gives y 30.
		labelPos.y = labelMessage.height / 2;
		labelMessage.transform.localPosition = labelPos;
	}

	public float GetBalloonHeight()
	{
		// For example, a background height of 110 returns 117.
		return spriteBg.height + number;
	}

	/// <summary>
	/// メッセージ表示速度を設定します.
	/// </summary>
	/// <param name="cps">秒間の文字数.</param>
	public void SetCPS(int cps)
	{
		typewriterEffect.charsPerSecond = cps;
	}
	
	public void OnClicked () {
		if (tapCall != null) {
			tapCall ();
		}
	}
}
