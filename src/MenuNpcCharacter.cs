/*
 * Shows an NPC portrait with a speech balloon and a typed-out message, sliding them in and out
 * with tweens. A four-state mode (CloseIdle, Open, OpenIdle, Close) gates every transition: OnOpen
 * runs only from CloseIdle and OnClose only from OpenIdle. SetMessage stores the message and
 * either applies it at once through UpdateMessage or, while a tween is running, sets
 * reserveMessage so the tween's completion handler applies it. While the display is open, Update
 * counts dispTime down and closes it when the time runs out.
 */
using UnityEngine;

/// <summary>
/// NPCキャラクター
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuNpcCharacter")]
public class MenuNpcCharacter : MonoBehaviour
{
#region インスタンス変数 (Unity設定)

    /// <summary>
    /// NPCキャラクターTexture
    /// </summary>
    [SerializeField, Header("---NPCキャラクターTexture")]
    private UITexture texCharacter = null;

    /// <summary>
    /// NPCキャラクター配列Texture
    /// </summary>
    [SerializeField, Header("---NPCキャラクター配列Texture")]
    private Texture2D[] texCharacterList = null;
    
    /// <summary>
    /// NPC吹き出しUISprite
    /// </summary>
	[SerializeField, Header("---NPC吹き出しUISprite")]
    private UISprite npcBalloon = null;

    /// <summary>
    /// NPCメッセージUILabel
    /// </summary>
    [SerializeField, Header("---NPCメッセージUILabel")]
    private UILabel npcMessageLabel = null;

    /// <summary>
    /// NPC背景UISprite
    /// </summary>
    [SerializeField, Header("---NPC背景UISprite")]
    private UISprite npcBackground = null;
    
#endregion

#region インスタンス変数

    /// <summary>
    /// Typewriter on the message label, fetched in Start and restarted whenever new text is shown.
    /// </summary>
    private TypewriterEffect messageTypewriter;

    /// <summary>
    /// 表示するメッセージデータ
    /// </summary>
    private MenuNpcMessage.NpcMessageData message;

    /// <summary>
    /// 動作状態
    /// </summary>
    private enum Mode
    {
        CloseIdle,
        Open,
        OpenIdle,
        Close,
    }

    private Mode mMode = Mode.CloseIdle;
    
    /// <summary>
    /// Set when a message arrives during a tween, or when a character change needs a close first.
    /// The tween end handlers check it and call UpdateMessage.
    /// </summary>
    private bool reserveMessage = false;
    
    /// <summary>
    /// 表示終了までの残り時間[s]
    /// </summary>
    private float dispTime = 0;

    /// <summary>
    /// Index of the portrait currently shown, or -1 while closed. It is compared with the next
    /// message's index to choose between a text swap and a close and reopen.
    /// </summary>
    private int dispCharacterIndex = -1;

#endregion
    
#region MonoBehaviour 継承メソッド

    // Use this for initialization
	private void Start() {
        this.messageTypewriter = this.npcMessageLabel.GetComponent<TypewriterEffect>();
        this.texCharacter.gameObject.SetActive(false);
        this.npcBalloon.gameObject.SetActive(false);
        this.npcMessageLabel.gameObject.SetActive(false);
		this.npcBackground.gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    private void Update() {
        // 表示終了までの残り時間
        if ((this.mMode == Mode.OpenIdle) && (this.dispTime > 0))
        {
            // A dispTime of zero or less passed to SetMessage never counts down, so the display
            // stays open until something else closes it.
            this.dispTime -= Time.deltaTime;
            if (this.dispTime <= 0)
            {
                this.OnClose();
            }
        }
    }

#endregion

    /// <summary>
    /// メッセージを設定
    /// </summary>
    /// <param name="message">表示するメッセージデータ</param>
    /// <param name="dispTime">表示時間[s]</param>
    public void SetMessage(MenuNpcMessage.NpcMessageData message, float dispTime)
    {
        this.message = message;
        this.dispTime = dispTime;

        // During a tween the change waits. If a message is set twice during one tween, only the
        // latest is kept, because message is overwritten.
        if ((this.mMode == Mode.Open) || (this.mMode == Mode.Close))
        {
            this.reserveMessage = true;
        }
        else
        {
            this.UpdateMessage();
        }
    }

    /// <summary>
    /// メッセージを更新
    /// </summary>
    public void UpdateMessage()
    {
        if (this.mMode == Mode.OpenIdle)
        {
            if (this.message == null)
            {
                this.OnClose();
                this.reserveMessage = false;
            }
            else if (this.message.characterIndex == this.dispCharacterIndex)
            {
                // Same portrait: only the text changes and the typewriter restarts, with no close
                // animation.
                this.npcMessageLabel.text = Global.GetText(this.message.textName);
                this.messageTypewriter.ResetToBeginning();
                this.reserveMessage = false;
            }
            else
            {
                // Different portrait: close first. reserveMessage makes tweenCloseEnd call
                // UpdateMessage again, which then reopens with the new character.
                this.OnClose();
                this.reserveMessage = true;
            }
        }
        else if (this.mMode == Mode.CloseIdle)
        {
            if (this.message != null)
            {
                this.OnOpen();
            }
            this.reserveMessage = false;
        }
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void OnOpen()
    {
        if (this.mMode != Mode.CloseIdle) return;

        Debug.Log("OnOpen()");

        // message must be non-null here. Its characterIndex selects the texture from
        // texCharacterList.
        this.dispCharacterIndex = this.message.characterIndex;
        
        this.texCharacter.gameObject.SetActive(true);
        this.texCharacter.mainTexture = this.texCharacterList[this.dispCharacterIndex];

        this.npcBalloon.gameObject.SetActive(true);
        this.npcMessageLabel.gameObject.SetActive(false);
        this.npcBackground.gameObject.SetActive(true);
        
        // iTween calls tweenOpen each frame and tweenOpenEnd when done, by method name on this
        // object, so renaming those methods breaks the animation. ignoretimescale keeps the tween
        // running when the time scale changes.
        var iTweenParam = iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.3f,
            "easeType", "easeOutBack",
            "loopType", "none",
            "delay", 0.0f,
            "onupdate", "tweenOpen",
            "onupdatetarget", this.gameObject,
            "oncomplete", "tweenOpenEnd",
            "oncompletetarget", this.gameObject,
            "ignoretimescale", true);
        iTween.ValueTo(this.gameObject, iTweenParam);

        // Applies the fully closed pose at once so the first frame starts from the closed layout.
        this.tweenOpen(0.0f);
            
        this.mMode = Mode.Open;
    }
    
    /// <summary>
    /// 閉じる
    /// </summary>
    public void OnClose()
    {
        if (this.mMode != Mode.OpenIdle) return;

        this.npcBalloon.gameObject.SetActive(true);
        this.npcMessageLabel.gameObject.SetActive(false);

        var iTweenParam = iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 0.2f,
            "easeType", "easeInBack",
            "loopType", "none",
            "delay", 0.0f,
            "onupdate", "tweenClose",
            "onupdatetarget", this.gameObject,
            "oncomplete", "tweenCloseEnd",
            "oncompletetarget", this.gameObject,
            "ignoretimescale", true);
        iTween.ValueTo(this.gameObject, iTweenParam);
            
        this.mMode = Mode.Close;
    }

    private void tweenOpen(float val)
    {
        // val runs from 0 to 1 and may overshoot with easeOutBack. Example: val 0.5 puts the
        // portrait at x 65 and scales the balloon to half. With a background height of 200, y goes
        // from -130 at val 0 to 70 at val 1.
        var pos = this.texCharacter.transform.localPosition;
        this.texCharacter.transform.localPosition = new Vector3(val * 130.0f, pos.y, 1.0f);
        this.npcBalloon.transform.localScale = new Vector3(val, val, 1.0f);
        var posItem = this.npcBackground.transform.localPosition;
        posItem.y = ((val - 1.0f) * npcBackground.height) + 70.0f;
        this.npcBackground.transform.localPosition = posItem;
    }

    private void tweenOpenEnd()
    {
        this.npcMessageLabel.gameObject.SetActive(true);
        if (this.message != null)
        {
            this.npcMessageLabel.text = Global.GetText(this.message.textName);
        }
        // Refreshes the label with the new text before the typewriter restarts from the first
        // character.
        this.npcMessageLabel.ProcessText();
        this.messageTypewriter.ResetToBeginning();

        // Mode becomes OpenIdle before the reserved message is handled, because UpdateMessage acts
        // only in OpenIdle or CloseIdle.
        this.mMode = Mode.OpenIdle;

        if (this.reserveMessage)
        {
            this.UpdateMessage();
        }
    }

    private void tweenClose(float val)
    {
        // Same layout formula as tweenOpen, driven from 1 down to 0 with easeInBack.
        var pos = this.texCharacter.transform.localPosition;
        this.texCharacter.transform.localPosition = new Vector3(val * 130.0f, pos.y, 1.0f);
        this.npcBalloon.transform.localScale = new Vector3(val, val, 1.0f);
        var posItem = this.npcBackground.transform.localPosition;
        posItem.y = ((val - 1.0f) * npcBackground.height) + 70.0f;
        this.npcBackground.transform.localPosition = posItem;
    }

    private void tweenCloseEnd()
    {
        this.texCharacter.gameObject.SetActive(false);
        this.npcBalloon.gameObject.SetActive(false);
        this.npcMessageLabel.gameObject.SetActive(false);
        this.npcBackground.gameObject.SetActive(false);
        
        // Resetting the index and the mode first lets the reserved UpdateMessage open the new
        // message from CloseIdle.
        this.dispCharacterIndex = -1;
        this.mMode = Mode.CloseIdle;
        
        if (this.reserveMessage)
        {
            this.UpdateMessage();
        }
    }
}
