/*
 * Per-touch state machine for one slot of Unity's touch list, advanced once per frame by Update.
 * Update clears its bit flags and then sets Trigger, Down, Release, Repeat and DoubleTap from the
 * touch phase and running timers; on release it turns the recent movement into a flick direction.
 * The query methods only read what Update stored.
 */
using UnityEngine;

public class TouchInput
{
	// フリック判定用座標の更新間隔
	private const float TOUCH_UPDATE_TIME = 0.3f;
	// フリックと判定する距離
	private const float FLICK_CHECK_LEN = 80.0f;

	// 状態
	private enum eState
	{
		None		= 0,
		/// <summary>
		/// Bit values start at 2, so bit 0 is never used, and None is an empty mask.
		/// </summary>
		Trigger		= 1 << 1,
		Down 		= 1 << 2,
		Release		= 1 << 3,
		DoubleTap   = 1 << 4,
		Repeat		= 1 << 5,
	}

	/// <summary>
	/// フリック方向種類
	/// </summary>
	public enum eFlickDir
	{
		None,
		Up,
		RightUp,
		Right,
		RightDown,
		Down,
		LeftDown,
		Left,
		LeftUp,
	}

	//---------------- property ---------------
	public int		m_Idx		{get;private set;}		// インデックス
	public float	m_fRepeatTime	{get;set;}			// キーリピート時間
	public float	m_fDoubleTapTime{get;set;}			// ダブルタップ有効時間

	// 状態フラグ
	uint				m_uFlag;

	// リピート・ダブルタップ検知用ワーク
	float				m_fWorkRepeatTime;
	float				m_fWorkDoubleTapTime;

	// フリック関連変数
	float				m_fFlickUpdateTime;
	Vector2				m_vFlickDir;
	Vector2				m_vFlickWorkPos;
	eFlickDir			m_FlickDirKind;



	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TouchInput( int nIdx ){
		m_fRepeatTime = 1.0f;
		m_fDoubleTapTime = 0.3f;

		m_Idx = nIdx;
		Init();
	}

	public void Init()
	{
		m_uFlag = 0;
		m_fWorkRepeatTime = 0.0f;
		m_fWorkDoubleTapTime = 0.0f;

		m_vFlickDir = Vector2.zero;
		m_FlickDirKind = eFlickDir.None;
	}
	
	public void Update( float fdeltaTime )
	{
		// ダブルタップ用処理
		if ( m_fWorkDoubleTapTime > 0.0f ) {
			m_fWorkDoubleTapTime -= fdeltaTime;
			if ( m_fWorkDoubleTapTime < 0.0f )
			{
				m_fWorkDoubleTapTime = 0.0f;
			}
		}

		// フラグ更新
		m_uFlag = 0;
		// Flags are rebuilt from zero each frame, so each flag describes only this frame; the
		// branches are exclusive because Began, Moved or Stationary, and Ended or Canceled never
		// occur together.
		if ( IsTouchDown() ) {
			// タッチダウンのタイミング
			Util.SetBit( ref m_uFlag, (uint)eState.Trigger );
			if ( m_fWorkDoubleTapTime > 0.0f ) {
				Util.SetBit( ref m_uFlag, (uint)eState.DoubleTap );
			}
			// Zero makes Repeat fire on the first held frame after the touch begins and then every
			// m_fRepeatTime, e.g. about once a second at 1.0.
			m_fWorkRepeatTime = 0.0f;

			// フリック方向のチェック用のベクトルを初期化
			m_vFlickWorkPos = GetTouchPos();
			m_fFlickUpdateTime = 0.0f;
		}
		else if ( IsTouch() ) {
			// タッチ中の処理
			Util.SetBit( ref m_uFlag, (uint)eState.Down );
			m_fWorkRepeatTime -= fdeltaTime;

			// リピートの確認
			if ( m_fWorkRepeatTime <= 0.0f ) {
				m_fWorkRepeatTime = m_fRepeatTime;
				Util.SetBit( ref m_uFlag, (uint)eState.Repeat );
			}

			// フリック判定用の座標の更新
			m_fFlickUpdateTime += fdeltaTime;
			if ( m_fFlickUpdateTime >= TOUCH_UPDATE_TIME ) {
				m_vFlickWorkPos = GetTouchPos();
				// Subtracting instead of zeroing keeps the remainder, so samples stay 0.3 s apart
				// and only movement since the latest sample counts toward a flick.
				m_fFlickUpdateTime -= TOUCH_UPDATE_TIME;
			}
		}
		else if ( IsTouchUp() ) {
			// タッチリリースの瞬間
			Util.SetBit( ref m_uFlag, (uint)eState.Release );

			// ダブルタップ検知の有効時間を設定
			m_fWorkDoubleTapTime = m_fDoubleTapTime;

			// フリック方向を調べる
			if ( UtilMath.GetDistance2D( m_vFlickWorkPos, GetTouchPos() ) >= FLICK_CHECK_LEN ) {
				// 一定の距離以上フリックされている場合のみフリック有効
				m_vFlickDir = ( GetTouchPos() - m_vFlickWorkPos ).normalized;
				// Example: with the last sample at (100, 100) and the release at (200, 100), the
				// distance is 100 px, which reaches FLICK_CHECK_LEN, so GetDir assigns a
				// direction; a slow drag covering under 80 px since its last sample gives None.
				m_FlickDirKind = GetDir( UtilMath.GetAngleToDeg( m_vFlickWorkPos, GetTouchPos() ) );
			}
			else {
				m_FlickDirKind = TouchInput.eFlickDir.None;
			}
		}
		else
		{
			// フリック方向初期化.
			m_FlickDirKind = TouchInput.eFlickDir.None;
		}
	}

	/// <summary>
	/// 角度からフリック方向を取得
	/// </summary>
	private eFlickDir GetDir( float fDeg ){
		// The angle is split into eight 45° sectors centred on 0, ±45, ±90 and ±135, with Right at
		// 0 and positive angles on the upper side: 30 gives RightUp, -100 gives Down, ±22.5 gives
		// Right, 67.5 gives Up, and anything past ±157.5 falls through to Left.
		if ( Mathf.Abs( fDeg ) <= ( 45.0f / 2.0f ) ) {
			// 右判定
			return eFlickDir.Right;
		}
		else if ( -( 45.0f /2.0f) > fDeg && fDeg > -( 90 - 45.0f /2.0f) ) {
			// 右下判定
			return eFlickDir.RightDown;
		}
		else if ( -( 90 - 45.0f /2.0f) >= fDeg && fDeg > -( 90 + 45.0f /2.0f) ) {
			// 下判定
			return eFlickDir.Down;
		}
		else if ( -( 90 + 45.0f / 2.0f ) >= fDeg && fDeg > -( 180 - 45.0f /2.0f ) ) {
			// 左下判定
			return eFlickDir.LeftDown;
		}
		else if ( ( 45.0f / 2.0f ) < fDeg && fDeg < ( 90 - 45.0f /2.0f ) ) {
			// 右上判定
			return eFlickDir.RightUp;
		}
		else if ( ( 90 - 45.0f /2.0f ) <= fDeg && fDeg < ( 90 + 45.0f /2.0f ) ) {
			// 上判定
			return eFlickDir.Up;
		}
		else if ( ( 90 + 45.0f / 2.0f ) <= fDeg && fDeg < ( 180 - 45.0f /2.0f ) ) {
			// 左上判定
			return eFlickDir.LeftUp;
		}
		else {
			// 左判定
			return eFlickDir.Left;
		}
	}

	/// <summary>
	/// フリックされたか
	/// </summary>
	public bool IsFlick(){
		// m_FlickDirKind is cleared only by an Update in which this slot has no touch.
		return (m_FlickDirKind != eFlickDir.None );
	}

	/// <summary>
	/// フリック方向をtouchInput.eFlickDir列挙型で取得
	/// </summary>
	public eFlickDir GetFlickDir() {
		return m_FlickDirKind;
	}

	/// <summary>
	/// 方向ベクトルを単位ベクトルで取得
	/// </summary>
	public Vector2 GetFlickDirVec() {
		return m_vFlickDir;
	}

	/// <summary>
	/// 押した瞬間か.
	/// </summary>
	public bool IsTrigger() {
		return Util.IsBit( m_uFlag, (uint)eState.Trigger );
	}

	/// <summary>
	/// 押されているか
	/// </summary>
	public bool IsDown(){
		return Util.IsBit( m_uFlag, (uint)eState.Down );
	}

	/// <summary>
	/// 離した瞬間か.
	/// </summary>
	public bool IsRelease() {
		return Util.IsBit( m_uFlag, (uint)eState.Release );
	}

	/// <summary>
	/// 長押し連続押し中反応.
	/// </summary>
	public bool IsRepeat() {
		return Util.IsBit( m_uFlag, (uint)eState.Repeat );
	}

	/// <summary>
	/// ダブルタップ検知
	/// </summary>
	public bool IsDoubleTap() {
		return Util.IsBit( m_uFlag, (uint)eState.DoubleTap );
	}

	/// <summary>
	/// タッチしているか
	/// </summary>
	/// <returns><c>true</c>, if touch was ised, <c>false</c> otherwise.</returns>
	private bool IsTouch() {
		// m_Idx is a position in Input's current touch list, not a fingerId; when there are fewer
		// touches, the slot reads as untouched.
		if ( Input.touchCount <= m_Idx ) {
			return false;
		}

		TouchPhase phase = Input.GetTouch(m_Idx).phase;
		// Began is excluded here, so a frame is never both Trigger and Down.
		return (phase == TouchPhase.Stationary) || (phase == TouchPhase.Moved);
	}
	
	/// <summary>
	/// タッチした瞬間か
	/// </summary>
	/// <returns><c>true</c>, if touch was ised, <c>false</c> otherwise.</returns>
	private bool IsTouchDown() {
		if ( Input.touchCount <= m_Idx ) {
			return false;
		}
		TouchPhase phase = Input.GetTouch(m_Idx).phase;
		return (phase == TouchPhase.Began);
	}

	/// <summary>
	/// タッチを離したか.
	/// </summary>
	private bool IsTouchUp(){
		if ( Input.touchCount <= m_Idx ) {
			return false;
		}
		TouchPhase phase = Input.GetTouch(m_Idx).phase;
		// Canceled counts as a release, so a system-cancelled touch also opens the double-tap
		// window and can produce a flick.
		return (phase == TouchPhase.Ended) || (phase == TouchPhase.Canceled);
	}

	/// <summary>
	/// タッチ座標の取得を行う
	/// </summary>
	public Vector2 GetTouchPos() {
		if ( Input.touchCount <= m_Idx ) {
			return Vector2.zero;
		}
		return Input.GetTouch(m_Idx).position;
	}
}
