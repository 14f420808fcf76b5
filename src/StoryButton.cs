/*
 * A tappable story button. Its label comes from a fixed text table by index, and its sprite, label
 * and 2D collider are sized from serialized values. The first tap runs the callback and stops the
 * BGM immediately. Later taps do nothing.
 */
using UnityEngine;

public class StoryButton : MonoBehaviour {
	private bool m_isClick;

	[SerializeField]
	private int m_spriteHeight = 100;
	public int SpriteHeight { get { return m_spriteHeight; } }
	[SerializeField]
	private int m_spriteWidth = 400;
	public int SpriteWidth { get { return m_spriteWidth; } }

	[SerializeField]
	private int m_LabelHeight	= 32;
	public int LabelHeight	{ get { return m_LabelHeight; } }

	[SerializeField]
	private int m_labelWidth	= 120;
	public int LabelWidth { get { return m_labelWidth; } }
	[SerializeField]
	private int m_fontSize		= 24;
	public  int FontSize { get { return m_fontSize; } }
	private string m_text 		= string.Empty;
	public string Text { get { return m_text; } }

	/// <summary>
	/// Initialize uses its type argument as an index into this table, so only 0 to 3 are valid and
	/// other values throw.
	/// </summary>
	private static readonly string[] s_ButtonText = { "Battle", "報酬受取", "ストーリーへ", "イベントページ"};
	[SerializeField]
	private UISprite		m_sprite;

	[SerializeField]
	private UILabel			m_label;
	private System.Action 	m_Callback;

	public void Initialize(int type, System.Action callback = null) {
		m_text	= s_ButtonText[type];

		//sprite 前提条件の初期化
		m_sprite.width = m_spriteWidth;
		m_sprite.height = m_spriteHeight;

		m_label.width = m_labelWidth; 
		m_label.height = m_LabelHeight;
		m_label.text = m_text;
		m_label.fontSize = m_fontSize;

		// The collider matches the sprite's size, so the whole sprite is tappable.
		GetComponent<BoxCollider2D>().size = new Vector2( m_spriteWidth, m_spriteHeight );

		m_Callback = callback;
	}

	public bool IsClick { get { return m_isClick; } }

	/// <summary>
	/// ボタンを押された時の処理
	/// </summary>
    public void OnClickButton()
    {
		// Nothing in this class resets m_isClick, so only the first tap acts.
		if( m_isClick == false )
		{
			//! 押された時の処理をするデリゲートを呼ぶ
			if(m_Callback != null) {
				m_Callback();
			}

			//! BGMを止める処理
			SoundManager.StopBGM( false );

			m_isClick=true;
		}

    }
}
