/*
 * Runs the settings screen: three gauges for music, sound-effect and voice volume, and a
 * push-notification switch toggled by tap or horizontal swipe. Start registers the menu, loads the
 * stored values from Global.user and wires the press, release and drag handlers, which OnDestroy
 * removes again. Volume changes are written to Global.user and applied through SoundManager every
 * frame. Each change of the push flag is sent to the server at once, and ConfigSave stores
 * everything when the menu exits.
 */
using System;
using UnityEngine;
using System.Collections;

public class MenuConfig : MenuBehaviour
{
	[SerializeField] private UtilGauge Music;
	[SerializeField] private UtilGauge Se;
	[SerializeField] private UtilGauge Voice;

	[SerializeField][Header("音量ラベル")]
	private UILabel musicLabel;
	[SerializeField] private UILabel seLabel;
	[SerializeField] private UILabel voiceLabel;

	[SerializeField][Header("Onボタン側")]
	private UISprite onBg;
    [SerializeField] private UISprite onIcon;
    [SerializeField] private UILabel onLabel;

	[SerializeField][Header("Offボタン側")]
	private UISprite offBg;
    [SerializeField] private UISprite offIcon;
    [SerializeField] private UILabel offLabel;

    [SerializeField] private GameObject parentIcon;
    [SerializeField] private UIEventTrigger eventTrigger;

	/// <summary>
	/// Last gauge values seen by Update, so Global.user is written only when a gauge has moved;
	/// they start at 0.
	/// </summary>
	private float tempMusicVolume;
	private float tempSeVolume;
	private float tempVoiceVolume;

	/// <summary>
	/// 1 means on and 0 off; oldPushIndex is the last applied state, and OnClicked animates and
	/// calls the server only when the two differ.
	/// </summary>
	private uint pushIndex = 1;
    private uint oldPushIndex = 1;

    private Vector2 startPos = Vector2.zero;
    private bool isDrag = false;
    /// <summary>
    /// False while the switch tween runs, which blocks taps, drags and OnClicked until AnimFinish
    /// sets it again.
    /// </summary>
    private bool isAnimFinish = true;

    private bool isPress = false;

	private void Awake()
	{
        base.Awake();
	}

	private void Start()
	{
        base.Start();

		menuRoot.PushMenu(this, null, true);

		header = UtilText.GetText("SubMenu_Config");
		menuRoot.global.SetHeader(header);


		this.Music.Initialize(10f, 0);
		Se.Initialize(10f, 0);
		Voice.Initialize(10f, 0);

		this.Music.SetValue(Global.user.bgmVolume);
		Se.SetValue(Global.user.seVolume);
		Voice.SetValue(Global.user.voiceVolume);

		// Labels show the gauge values truncated to whole numbers.
		musicLabel.text = ((int)this.Music.nowNum).ToString();
		seLabel.text = ((int)Se.nowNum).ToString();
		voiceLabel.text = ((int)Voice.nowNum).ToString();

		// Runs when the menu exits, so every setting is saved then.
		exitCallback = ConfigSave;
        
        // プッシュ通信の初期化.
        pushIndex = Global.user.pushFlag;
        oldPushIndex = pushIndex;
        
        // ボタンの初期化.
        onLabel.alpha = pushIndex == 1 ? 1f : 0f;
		offLabel.alpha = pushIndex == 1 ? 0f : 1f;
		
		onBg.alpha = pushIndex == 1 ? 1f : 0f;
		offBg.alpha = pushIndex == 1 ? 0f : 1f;
		
		onIcon.alpha = pushIndex == 1 ? 1f : 0f;
		offIcon.alpha = pushIndex == 1 ? 0f : 1f;
        
        // アイコンの初期化.
        Vector3 v = parentIcon.transform.localPosition;
        // The icon keeps its distance from the centre, and its sign picks the side: positive x for
        // on, negative x for off.
        parentIcon.transform.localPosition = new Vector3(pushIndex == 1 ? Math.Abs(v.x) : -Math.Abs(v.x), v.y, v.z);
        
        // イベントトリガーの登録.
        EventDelegate.Add(eventTrigger.onPress, OnPress);
        EventDelegate.Add(eventTrigger.onRelease, OnRelease);
        EventDelegate.Add(eventTrigger.onDrag, OnDrag); 
	}
    
    void OnDestroy()
    {
        EventDelegate.Remove(eventTrigger.onPress, OnPress);
        EventDelegate.Remove(eventTrigger.onRelease, OnRelease);
        EventDelegate.Remove(eventTrigger.onDrag, OnDrag);
    }

	private void Update()
	{
		if (tempMusicVolume != this.Music.nowNum)
		{
			tempMusicVolume = this.Music.nowNum;
			Global.user.bgmVolume =(uint)tempMusicVolume;
		}
		musicLabel.text = tempMusicVolume.ToString();

		if (tempSeVolume != Se.nowNum)
		{
			tempSeVolume = Se.nowNum;
			Global.user.seVolume = (uint)tempSeVolume;
		}
		seLabel.text = tempSeVolume.ToString();

		if (tempVoiceVolume != Voice.nowNum)
		{
			tempVoiceVolume = Voice.nowNum;
			Global.user.voiceVolume = (uint)tempVoiceVolume;
		}
		voiceLabel.text = tempVoiceVolume.ToString();

        // Applies the volumes every frame, so moving a gauge is heard at once, before anything is
        // saved.
        SoundManager.SetVolume();
	}

	/// <summary>
	/// Copies the truncated gauge values and the push flag into Global.user, saves, then calls end
	/// when one is given.
	/// </summary>
	private void ConfigSave(Action end)
	{
		Global.user.bgmVolume = (uint)this.Music.nowNum;
		Global.user.seVolume = (uint)Se.nowNum;
		Global.user.voiceVolume = (uint)Voice.nowNum;
        Global.user.pushFlag = pushIndex;
        SoundManager.SetVolume();
		Global.user.Save(false);

		if (end != null) end();
	}
    
    
    /// <summary>
    /// Cross-fades the two sides: 1 shows on fully, 0 shows off fully, and 0.4 gives on 0.4 and off
    /// 0.6.
    /// </summary>
    public void ButtonTween(float _val)
    {
        onLabel.alpha = _val;
        offLabel.alpha = 1f - _val;
        
        onBg.alpha = _val;
        offBg.alpha = 1f - _val;
        
        onIcon.alpha = _val;
        offIcon.alpha = 1f - _val;
    }
    
	public void AnimFinish()
    {
        isAnimFinish = true;
    }
    
    // Press.
    public void OnPress()
    {
    	startPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		isDrag = false;
		isPress = true;
    }
    
    // Release.
    public void OnRelease()
    {
    	isPress = false;
		// A press that became a swipe has already set the state in OnDrag, so releasing it does
		// not toggle again.
		if(isDrag) return;
        OnClick();
    }
    
    // Drag.
    public void OnDrag()
    {
    	if(isAnimFinish == false) return;

        if(isPress == false) return;
    	
    	// A horizontal move of more than 15 pixels from the press point is a swipe: right means
    	// on, left means off. A press at x 100 dragged to 80 gives -20 and turns push off.
    	// Clearing isPress makes one press swipe only once.
    	float move = Input.mousePosition.x - startPos.x;
    	if(Math.Abs(move) > 15f)
    	{
    		isDrag = true;
    		isPress = false;

			if(move > 0)
			{
				pushIndex = 1;
			}
			else if(move < 0)
			{
				pushIndex = 0;
			}
			
			OnClicked();
    	}
    	else
    	{
    		isDrag = false;
    	}
    }
    
    // Click.
    public void OnClick()
    {
        // A tap toggles between 1 and 0.
        if(isAnimFinish == false) return;

        if(pushIndex == 1)
        {
            pushIndex = 0;
        }
        else if(pushIndex == 0)
        {
            pushIndex = 1;
        }

        OnClicked();
    }
	

	// Buttonイベント.
    public void OnClicked(bool first= false)
    {
    	if(isAnimFinish == false)
        {
            return;
        }

        // No caller here passes true, so every call plays sound effect 5, even when the state did
        // not change.
        if(!first)
        {
		   SoundManager.PlaySE(5u);
		}

        if(pushIndex != oldPushIndex)
        {
        	isAnimFinish = false;
        	// Animates from the current look to the new one over 0.15 seconds, calling ButtonTween
        	// on each step and AnimFinish at the end, while the icon moves to the mirrored x
        	// position.
        	iTween.ValueTo(gameObject, iTween.Hash("from", pushIndex == 1 ? 0f : 1f, "to", pushIndex == 1 ? 1f : 0f, "time", 0.15f, "onupdate", "ButtonTween", "oncomplete", "AnimFinish"));
	    	iTween.MoveTo(parentIcon, iTween.Hash("x", parentIcon.transform.localPosition.x * -1, "isLocal", true, "time", 0.15f));
	    	
	    	// The server is told on every change, without waiting for a reply before the next
	    	// toggle.
	    	CallPushApi(pushIndex);
        }
        oldPushIndex = pushIndex;
    }
    /// <summary>
    /// Sends the user id and the flag to push/registPushFlag; the response is wrapped in a DataBase
    /// and the callback returns.
    /// </summary>
    private void CallPushApi(uint _onOff)
    {
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash["usr_user_id"] = Global.user.id;
        hash["push_flag"] = _onOff;

        Api.Request(
            "push/registPushFlag",
            hash,
            delegate(object _result)
            {
				DataBase pdb = new DataBase(_result);
                return;
            }
        );
    }

}
