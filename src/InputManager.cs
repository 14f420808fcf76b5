/*
 * Scene-persistent singleton that tracks up to four touches and exposes them through static
 * accessors. Start builds one TouchInput per touch slot, and Update advances them all with the
 * frame's delta time, so every query reads flags computed once for the current frame. OpenKeyboard
 * is a coroutine that opens the on-screen keyboard, reports its progress through a callback and
 * uses isOpenKeyboard to refuse a second keyboard while one is open. The remaining properties
 * forward directly to Unity's Input class.
 */
using UnityEngine;
using System;
using System.Collections;

public class InputManager : SingletonMonoBehaviour<InputManager>
{
	/// <summary>
	/// This is the size of touchInputs; every static accessor returns a neutral value for indexes
	/// outside 0 to 3.
	/// </summary>
	private const int TOUCH_INPUT_NUM = 4;


	/// <summary>
	/// キーボード制御用Callback情報
	/// </summary>
	public class KeyBoardCallbackInfo
	{
		/// <summary>
		/// 情報種類
		/// </summary>
		public enum eState
		{
			None,
			Start,
			Input,
			CloseInterruption,
			CloseCancel,
			CloseOK,
			CloseError_CalledDouble
		}
		/// <summary>
		/// The same info object is reused for every callback of one OpenKeyboard run, so a kept
		/// reference sees later states.
		/// </summary>
		public eState	state	{get;set;}
		public string	text	{get;set;}
	}

	/// <summary>
	/// キーボードタイプ
	/// </summary>
	public enum eKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	// 入力変数
	private TouchInput[]	touchInputs;

    /// <summary>
    /// スクリーンの四隅の種類
    /// </summary>
    public enum eScreenPivot
    {
        BottomLeft,
        Bottom,
        BottomRight,
        CenterLeft,
        Center,
        CenterRight,
        TopLeft,
        Top,
        TopRight,
    }
	/// <summary>
	/// Keyboad制御用プロパティ
	/// </summary>
	public bool isOpenKeyboard
	{
		get;
		private set;
	}


	//---------------- public function ---------------
	/// <summary>
	/// 起動時処理
	/// </summary>
	void Awake() 
	{
		// シングルトン インスタンス作成前フラグ保存.
		bool isExistInstance = isInstance;

		base.Awake();

		// 初めてのインスタンスだった場合はシーンを跨いで存在するように設定する.
		if ( !isExistInstance && isInstance ) {
            DontDestroyOnLoad( this );
        }
	}

	void Start()
	{
		// The static accessors index this array, so they rely on Start having run.
		touchInputs = new TouchInput[TOUCH_INPUT_NUM];
		for( int i = 0; i < TOUCH_INPUT_NUM; ++i ) {
			touchInputs[i] = new TouchInput(i);
		}
	}
	
	/// <summary>
	/// 更新処理.
	/// </summary>
	void Update () {

		// 各入力について更新
		for( int i = 0; i < TOUCH_INPUT_NUM; ++i ) {
			// Each TouchInput rebuilds its flags here, so one-frame flags such as Trigger and
			// Release stay visible until the next Update.
			touchInputs[i].Update( Time.deltaTime );
		}
	}

	/// <summary>
	/// KeyBoardを開いているか
	/// </summary>
	public static bool IsOpenKeyboard()
	{
		return InputManager.Instance.isOpenKeyboard;
	}
	/// <summary>
	/// キーボードを開く
	/// </summary>
	public static IEnumerator OpenKeyboard( string text = "", InputManager.eKeyboardType type = InputManager.eKeyboardType.Default, Action<KeyBoardCallbackInfo> callback = null )
	{
		// text stays empty until the keyboard finishes normally, so Input callbacks do not carry
		// the text being typed.
		KeyBoardCallbackInfo	info = new KeyBoardCallbackInfo();
		info.text = string.Empty;

		TouchScreenKeyboard	_keyboard = null;
		// A second call while a keyboard is open only reports CloseError_CalledDouble and leaves
		// the flag set for the keyboard already open.
		if( InputManager.Instance.isOpenKeyboard ){
			// 起動失敗
			info.state = KeyBoardCallbackInfo.eState.CloseError_CalledDouble;
		}
		else {
			InputManager.Instance.isOpenKeyboard = true;

			// Callback実行
			if( callback != null ){
				info.state = KeyBoardCallbackInfo.eState.Start;
				callback( info );
			}

			// The cast goes by numeric value, so eKeyboardType's members must stay in the same
			// order as Unity's TouchScreenKeyboardType.
			_keyboard = TouchScreenKeyboard.Open( text, (TouchScreenKeyboardType)type );
			// If Open returns null, no Input callbacks run, and the final callback still fires
			// with the state left at Start.
			if( _keyboard != null ){
				bool isInterrupted = false;

				// キーボードの入力を監視
				while( !_keyboard.done ){
					// Callback実行
					if( callback != null ){
						info.state = KeyBoardCallbackInfo.eState.Input;
						callback( info );
					}
					yield return null;

					// 強制クローズ監視
					if( !_keyboard.done && !_keyboard.active ){
						// Keyborad外の処理でキーボードを閉じられた場合はDone状態にならない
						info.state = KeyBoardCallbackInfo.eState.CloseInterruption;
						// An interrupted close keeps text empty and skips the OK or Cancel
						// decision below.
						isInterrupted = true;
						break;
					}
				}

				if( !isInterrupted ){
					// 決定された場合
					info.state = ( _keyboard.wasCanceled ) ? KeyBoardCallbackInfo.eState.CloseCancel : KeyBoardCallbackInfo.eState.CloseOK;
					info.text = _keyboard.text;
				}
			}
		}

		_keyboard = null;

		// Callback実行
		if( callback != null ){
			// This callback always fires exactly once at the end and carries the closing state,
			// including the double-call error.
			callback( info );
		}

		// Only the run that set the flag clears it, so a rejected second call cannot mark the
		// first keyboard as closed.
		if( info.state != KeyBoardCallbackInfo.eState.CloseError_CalledDouble ){
			InputManager.Instance.isOpenKeyboard = false;
		}
	}

	/// <summary>
	/// 左クリックされているか.
	/// </summary>
	public static bool IsTouch( int nIdx ){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		// IsTouch reads the Trigger flag, so it is true only on the frame the touch began, while
		// IsTouchDown reads the held flag.
		return InputManager.Instance.touchInputs[nIdx].IsTrigger();
	}

	/// <summary>
	/// 左クリック押された瞬間か
	/// </summary>
	public static bool IsTouchDown(int nIdx){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		return InputManager.Instance.touchInputs[nIdx].IsDown();
	}

	/// <summary>
	/// 左クリック離された瞬間か
	/// </summary>
	public static bool IsTouchUp(int nIdx){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		return InputManager.Instance.touchInputs[nIdx].IsRelease();
	}

	/// <summary>
	/// 左クリックリピートか分からん.
	/// </summary>
	public static bool IsRepeat(int nIdx){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		return InputManager.Instance.touchInputs[nIdx].IsRepeat();
	}

	/// <summary>
	/// タッチリピートの時間をセットする
	/// </summary>
	public static void SetRepeatTime(int nIdx, float fTime){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return;
		}
		// The new interval takes effect at the next reload, after the current repeat countdown
		// reaches zero.
		InputManager.Instance.touchInputs[nIdx].m_fRepeatTime = fTime;
	}

	/// <summary>
	/// ダブルタップ検知されたか
	/// </summary>
	public static bool IsDoubleTap(int nIdx){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		return InputManager.Instance.touchInputs[nIdx].IsDoubleTap();
	}

	/// <summary>
	/// ダブルタップ有効時間のセット
	/// </summary>
	public static void SetDoubleTapTime(int nIdx, float fTime){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return;
		}
		InputManager.Instance.touchInputs[nIdx].m_fDoubleTapTime = fTime;
	}

	/// <summary>
	/// タッチ座標の取得を行う
	/// </summary>
	public static Vector2 GetTouchPos( int nIdx ){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return Vector2.zero;
		}
		return InputManager.Instance.touchInputs[nIdx].GetTouchPos();
	}

    /// <summary>
    /// タッチ座標の取得を行う( nPivot : スクリーン座標のピボット )
    /// </summary>
    /// <returns>指定したピボットとの相対座標</returns>
    public static Vector2 GetTouchPos(int nIdx, eScreenPivot pivot)
    {
        Vector2 screenPos;

        switch (pivot)
        {
            // The offsets move the origin from Unity's bottom-left corner to the pivot: on a
            // 1080x1920 screen, a touch at (540, 960) becomes (0, 0) with Center, and a touch at
            // (1080, 1920) becomes (0, 0) with TopRight; integer division rounds odd sizes down,
            // so 1081 gives 540.
            case eScreenPivot.BottomLeft:   screenPos = Vector2.zero;                                           break;
            case eScreenPivot.Bottom:       screenPos = new Vector2(       -Screen.width / 2, 0                );  break;
            case eScreenPivot.BottomRight:  screenPos = new Vector2(     -Screen.width         , 0                );  break;

            case eScreenPivot.CenterLeft:   screenPos = new Vector2(       0                 , -Screen.height / 2 );  break;
            case eScreenPivot.Center:       screenPos = new Vector2(       -Screen.width / 2, -Screen.height / 2 );  break;
            case eScreenPivot.CenterRight:  screenPos = new Vector2(     -Screen.width         , -Screen.height / 2 );  break;

            case eScreenPivot.TopLeft:      screenPos = new Vector2(       0                 , -Screen.height     );  break;
            case eScreenPivot.Top:          screenPos = new Vector2(       -Screen.width / 2, -Screen.height     );  break;
            case eScreenPivot.TopRight:     screenPos = new Vector2(     -Screen.width         , -Screen.height     );  break;
            default:                        screenPos = Vector2.zero;                                           break;
        }

        // For an out-of-range index, GetTouchPos gives Vector2.zero, so the result is just the
        // pivot offset rather than zero.
        return GetTouchPos(nIdx) + screenPos;
    }

	/// <summary>
	/// フリックされたか
	/// </summary>
	public static bool IsFlick( int nIdx ){
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return false;
		}
		return InputManager.Instance.touchInputs[nIdx].IsFlick();
	}

	/// <summary>
	/// フリック方向取得
	/// </summary>
	public static TouchInput.eFlickDir GetFlickDir( int nIdx ) {
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return TouchInput.eFlickDir.None;
		}
		// The flick kind is set on the release frame and stays until an Update in which this slot
		// has no touch.
		return InputManager.Instance.touchInputs[nIdx].GetFlickDir();
	}

	/// <summary>
	/// フリック方向をベクトルで取得
	/// </summary>
	public static Vector2 GetFlickDirVec( int nIdx ) {
		if ( nIdx < 0 || TOUCH_INPUT_NUM <= nIdx ) {
			return Vector2.zero;
		}
		// Unlike GetFlickDir, this vector is not cleared each frame and keeps the last flick's
		// direction.
		return InputManager.Instance.touchInputs[nIdx].GetFlickDirVec();
	}	

	/// <summary>
    /// シェイクされているか
    /// </summary>
    public static Vector3 acceleration
    {
        // These properties only forward to UnityEngine.Input and use no TouchInput state.
        get { return Input.acceleration; }
    }

	public static int accelerationEventCount
	{
		get { return Input.accelerationEventCount; }
	}

	public static AccelerationEvent[] accelerationEvents
	{
		get { return Input.accelerationEvents; }
	}

	public static bool anyKey
	{
		get { return Input.anyKey; }
	}

	public static bool anyKeyDown
	{
		get { return Input.anyKeyDown; }
	}

	public static bool compensateSensors
	{
		get { return Input.compensateSensors; }
		set { Input.compensateSensors = value; }
	}

	public static DeviceOrientation deviceOrientation
	{
		get { return Input.deviceOrientation; }
	}

	public static int touchCount
	{
		get { return Input.touchCount; }
	}

	public static bool multiTouchEnabled
	{
		get { return Input.multiTouchEnabled; }
		set { Input.multiTouchEnabled = value; }
	}

	public static string inputString
	{
		get { return Input.inputString; }
	}
}
