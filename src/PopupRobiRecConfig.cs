/*
 * Settings popup with two on/off switches, recording and voice, each saved to PlayerPrefs as 1 or
 * 0. Awake reads the saved values. Initialize paints each switch's on/off sprites, sets its icon
 * side and hooks press, release and drag handlers, which OnDestroy removes. A press stores the
 * pointer start. A horizontal drag past 15 pixels sets the switch from its direction, and a
 * release without such a drag toggles it. Both paths end in the Clicked method, which animates,
 * saves and syncs the old value. closeEnd hands the final recording flag to the callback.
 */
using UnityEngine;
using System;

public class PopupRobiRecConfig : Popup
{
	public enum eRecConfigButton
	{
		Rec,
		Voice
	}

	[SerializeField]
	UILabel	message = null;
	[SerializeField]
	Transform buttonRoot = null;
	[SerializeField]
	UILabel title = null;
	[SerializeField]
	UISprite window	= null;

	[Header("(動画をとる)Onボタン側")]
	[SerializeField]
	UISprite onRecBg = null;
	[SerializeField]
	UISprite onRecIcon = null;
	[SerializeField]
	UILabel onRecLabel = null;

	[Header("(動画をとる)Offボタン側")]
	[SerializeField]
	UISprite offRecBg = null;
	[SerializeField]
	UISprite offRecIcon = null;
	[SerializeField]
	UILabel offRecLabel = null;

	[SerializeField]
	GameObject recParentIcon = null;
	[SerializeField]
	UIEventTrigger recEventTrigger = null;
	/// <summary>
	/// Gesture state for the recording switch: the current and last applied value, whether this
	/// press became a drag, whether a press is live, and whether the 0.15 s switch animation has
	/// finished.
	/// </summary>
	bool isRec;
	bool oldIsRec;
	bool isRecDrag;
	bool isRecPress;
	bool isRecAnimFinish = true;

	[Header("(音声をとる)Onボタン側")]
	[SerializeField]
	UISprite onVoiceBg = null;
	[SerializeField]
	UISprite onVoiceIcon = null;
	[SerializeField]
	UILabel onVoiceLabel = null;
	[Header("(音声をとる)Offボタン側")]
	[SerializeField]
	UISprite offVoiceBg = null;
	[SerializeField]
	UISprite offVoiceIcon = null;
	[SerializeField]
	UILabel offVoiceLabel = null;

	[SerializeField]
	GameObject voiceParentIcon = null;
	[SerializeField]
	UIEventTrigger voiceEventTrigger = null;
	bool isVoice;
	bool oldIsVoice;
	bool isVoiceDrag;
	bool isVoicePress;
	bool isVoiceAnimFinish = true;

	/// <summary>
	/// Pointer position at the last press, shared by both switches; the drag checks use only its x.
	/// </summary>
	Vector2 startPos = Vector2.zero;

	Action<bool> mCallback = null;

	void Awake()
	{
		mCallback = null;
		// A missing key reads as 0, so both switches start off until first saved.
		isRec = (PlayerPrefs.GetInt("RecConfig_isRec")==0) ? false : true;
		isVoice = ( PlayerPrefs.GetInt("RecConfig_isVoice")==0) ? false : true;
		oldIsRec = isRec;
		oldIsVoice = isVoice;
	}

	void OnDestroy()
	{
		EventDelegate.Remove(recEventTrigger.onPress,new EventDelegate.Callback(OnRecPress));
		EventDelegate.Remove(recEventTrigger.onRelease,new EventDelegate.Callback(OnRecRelease));
		EventDelegate.Remove(recEventTrigger.onDrag,new EventDelegate.Callback(OnRecDrag));

		EventDelegate.Remove(voiceEventTrigger.onPress,new EventDelegate.Callback(OnVoicePress));
		EventDelegate.Remove(voiceEventTrigger.onRelease,new EventDelegate.Callback(OnVoiceRelease));
		EventDelegate.Remove(voiceEventTrigger.onDrag,new EventDelegate.Callback(OnVoiceDrag));
	}

	// 初期化
	public void Initialize( System.Action<bool> callback=null ) {

		mCallback = callback;

		// 上のRECボタン側の見栄えインプット
		onRecLabel.alpha = (isRec) ? 1f : 0f;
		offRecLabel.alpha = (isRec) ? 0f : 1f;
		onRecBg.alpha = (isRec) ? 1f : 0f;
		offRecBg.alpha = (isRec) ? 0f : 1f;
		onRecIcon.alpha = (isRec) ? 1f : 0f;
		offRecIcon.alpha = (isRec) ? 0f : 1f;


		// 上のボタンのピクトグラムインプット
		Vector3 pos = recParentIcon.transform.localPosition;
		// The icon's x sign encodes the state, positive for on and negative for off; for example x
		// = -40 with isRec true becomes 40.
		recParentIcon.transform.localPosition = new Vector3( (isRec) ? Math.Abs(pos.x) : -Math.Abs(pos.x) , pos.y, pos.z );



		// 下のボイスボタン側の見栄えインプット
		onVoiceLabel.alpha = (isVoice) ? 1f : 0f;
		offVoiceLabel.alpha = (isVoice) ? 0f : 1f;
		onVoiceBg.alpha = (isVoice) ? 1f : 0f;
		offVoiceBg.alpha = (isVoice) ? 0f : 1f;
		onVoiceIcon.alpha = (isVoice) ? 1f : 0f;
		offVoiceIcon.alpha = (isVoice) ? 0f : 1f;


		// 下のボタンのピクトグラムインプット
		pos = voiceParentIcon.transform.localPosition;
		voiceParentIcon.transform.localPosition = new Vector3( (isVoice) ? Math.Abs(pos.x) : -Math.Abs(pos.x) , pos.y, pos.z );




		// 上のRECボタンのイベントセット(クリックとスワイプ)
		EventDelegate.Add (recEventTrigger.onPress,new EventDelegate.Callback(OnRecPress));
		EventDelegate.Add (recEventTrigger.onRelease,new EventDelegate.Callback(OnRecRelease));
		EventDelegate.Add (recEventTrigger.onDrag,new EventDelegate.Callback(OnRecDrag));

		// 下のボイスボタンのイベントセット(クリックとスワイプ)
		EventDelegate.Add(voiceEventTrigger.onPress,new EventDelegate.Callback(OnVoicePress));
		EventDelegate.Add(voiceEventTrigger.onRelease,new EventDelegate.Callback(OnVoiceRelease));
		EventDelegate.Add(voiceEventTrigger.onDrag,new EventDelegate.Callback(OnVoiceDrag));

		OnOpen ();
	}

	// Popup本体のボタンを押した時のイベント(閉じるだけ)
	public void OnClick()
	{
		SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4);

		OnClose();
	}

	protected override void openEnd()
	{

	}

	/// <summary>
	/// Passes only the recording flag, and at most once, since the callback is cleared after the
	/// call.
	/// </summary>
	protected override void closeEnd()
	{
		if( mCallback != null )
		{
			mCallback( isRec );
			mCallback = null;
		}
	}

	// 動画をとる(オン)「動画をとる(オフ)ボタンの見栄えをきりかえるtweenイベント
	public void RecButtonTween(float _val)
	{
		onRecLabel.alpha = _val; 
		offRecLabel.alpha = 1-_val; 
		onRecBg.alpha = _val;
		offRecBg.alpha = 1-_val;
		onRecIcon.alpha =_val;
		offRecIcon.alpha = 1-_val;
	}
	// 音声オンオフの見栄えをきりかえるtweenイベント
	public void VoiceButtonTween(float _val)
	{
		onVoiceLabel.alpha = _val; 
		offVoiceLabel.alpha = 1-_val; 
		onVoiceBg.alpha = _val;
		offVoiceBg.alpha = 1-_val;
		onVoiceIcon.alpha =_val;
		offVoiceIcon.alpha = 1-_val;
	}
	// 動画をとる見栄えきりかえtweenイベント終わり際イベント
	public void RecAnimFinish()
	{
		// iTween's oncomplete target; until it runs, drags, taps and Clicked calls on this switch
		// are ignored.
		isRecAnimFinish = true;
	}
	// 音声見栄えきりかえtweenイベント終わり際イベント
	public void VoiceAnimFinish()
	{
		isVoiceAnimFinish = true;
	}


	//上のボタン操作関係ここから
	// 上ボタン(動画とる)を押し込んでるタイミングイベント
	public void OnRecPress()
	{ 
		startPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		isRecDrag = false;
		isRecPress = true;
	}

	// 上ボタンを押していて離したタイミングイベント
	public void OnRecRelease()
	{
		isRecPress = false;

		// スワイプ操作の場合はなにもしない
		if( isRecDrag ) return;

		// ただの押して操作ならクリックしたとして判定したいので
		OnRecClick();
	}

	// 上のボタンスワイプ検知中に呼ばれるイベント
	public void OnRecDrag() {
		// isRecPress is cleared once a drag switches, so one continuous drag changes the value
		// only once.
		if( !isRecAnimFinish ) return;
		if( !isRecPress ) return;

		// 始めた場所の位置からの移動位置の計算
		float mouseMoveX = Input.mousePosition.x - startPos.x;

		// Example: a press at x 100 dragged to 120 moves +20, past 15, so recording turns on; at
		// 110 (+10) nothing happens yet.
		if( Math.Abs(mouseMoveX) > 15.0f )
		{
			isRecDrag= true;
			isRecPress = false;
			if(mouseMoveX>0) isRec = true;
			else if(mouseMoveX<0) isRec = false;
			OnRecClicked();
		}
		else
		{
			isRecDrag=false;
		}
	}

	// スワイプではなく押して離し判定時
	public void OnRecClick() {
		if( !isRecAnimFinish ) return;

		// A tap flips the value whatever the pointer's direction.
		isRec = !isRec;

		// クリック判定したので、クリックしたボタンの結果を実行
		OnRecClicked();
	}

	// 上のボタン判定終了後
	public void OnRecClicked(bool first=false) {
		// A call during the animation is dropped here; OnRecClick drops a tap before flipping isRec,
		// and oldIsRec is then not updated.
		if( !isRecAnimFinish ) return;

		if(!first) SoundManager.PlaySE((uint)SoundManager.eSE.POPUP2);
		// Only a real change animates and saves; swiping right on a switch already on just plays
		// the sound.
		if( isRec != oldIsRec ) {

			isRecAnimFinish = false;
			iTween.ValueTo (gameObject,iTween.Hash("from",isRec ? 0f : 1f,"to",isRec ? 1f : 0f,"time",0.15f,"onupdate","RecButtonTween","oncomplete","RecAnimFinish"));
			// Mirrors the icon across x = 0 over the same 0.15 s as the crossfade.
			iTween.MoveTo(recParentIcon,iTween.Hash("x",recParentIcon.transform.localPosition.x*-1f,"isLocal",true,"time",0.15f) );
			                     
			SaveOnOff(isRec,eRecConfigButton.Rec);

		}
		oldIsRec = isRec;
	}
	//下のボタン操作関係ここから

	// 下ボタン(音声とる)を押し込んでるタイミングイベント
	public void OnVoicePress()
	{ 
		startPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		isVoiceDrag = false;
		isVoicePress = true;
	}

	// 下ボタンを押していて離したタイミングイベント
	public void OnVoiceRelease()
	{
		isVoicePress = false;

		if( isVoiceDrag ) return;

		OnVoiceClick();
	}

	// 下のボタンスワイプ検知中に呼ばれるイベント
	public void OnVoiceDrag() {
		// Same gesture rules as the recording switch, using the voice switch's own flags and
		// animation.
		if( !isVoiceAnimFinish ) return;
		if( !isVoicePress ) return;
		
		// 始めた場所の位置からの移動位置の計算
		float mouseMoveX = Input.mousePosition.x - startPos.x;
		
		if( Math.Abs(mouseMoveX) > 15.0f )
		{
			isVoiceDrag= true;
			isVoicePress = false;
			
			if(mouseMoveX>0) isVoice = true;
			else if(mouseMoveX<0) isVoice = false;

			OnVoiceClicked();
		}
		else
		{
			isVoiceDrag=false;
		}
	}
	
	// スワイプではなく押して離し判定時
	public void OnVoiceClick() {
		if( !isVoiceAnimFinish ) return;

		isVoice = !isVoice;
		
		// クリック判定したので、クリックしたボタンの結果を実行
		OnVoiceClicked();
	}
	
	// 下のボタン判定終了後
	public void OnVoiceClicked(bool first=false) {
		if( !isVoiceAnimFinish ) return;
		
		if(!first) SoundManager.PlaySE((uint)SoundManager.eSE.POPUP2);
		
		if( isVoice != oldIsVoice ) {
			
			isVoiceAnimFinish = false;
			iTween.ValueTo (gameObject,
			                iTween.Hash("from",isVoice ? 0f : 1f,"to",isVoice ? 1f : 0f,
			            	    "time",0.15f,"onupdate","VoiceButtonTween","oncomplete","VoiceAnimFinish"));
			iTween.MoveTo(voiceParentIcon,iTween.Hash("x",voiceParentIcon.transform.localPosition.x*-1f,
			     "isLocal",true,"time",0.15f) );
			
			SaveOnOff(isVoice,eRecConfigButton.Voice);	
		}
		oldIsVoice = isVoice;
		
	}

	/// <summary>
	/// Writes 1 for on and 0 for off under the same keys Awake reads.
	/// </summary>
	void SaveOnOff(bool _onOff,eRecConfigButton button)
	{
		switch( button ) {
		case eRecConfigButton.Rec:
			PlayerPrefs.SetInt("RecConfig_isRec",(_onOff) ? 1 : 0 );
			break;
		case eRecConfigButton.Voice:
			PlayerPrefs.SetInt("RecConfig_isVoice",(_onOff) ? 1 : 0 );
			break;
		}
	}
}
