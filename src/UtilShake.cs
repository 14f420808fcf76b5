/*
 * Produces a shake offset that fades out. Each axis is a sine wave whose amplitude shrinks
 * linearly as the remaining time falls. Call getPos once per frame: it subtracts Time.deltaTime
 * itself, so calling it more often makes the shake end sooner.
 */
using UnityEngine;


public class UtilShake
{
	/// <summary>
	/// 揺れの終了秒数
	/// </summary>
	float mShakeTime;

	/// <summary>
	/// サイン波の周期とスケールパラメータ
	/// </summary>
	float mCycleX;
	/// <summary>
	/// mCycleX and mCycleY multiply the remaining seconds inside Sin, so a larger value means a
	/// faster wobble.
	/// </summary>
	float mCycleY;
	float mMagnitudeX;
	float mMagnitudeY;


	// コンストラクタ
	public UtilShake() {
	}


	public UtilShake( float cycleX, float cycleY, float magnitudeX, float magnitudeY ) {
		Initialize( cycleX, cycleY, magnitudeX, magnitudeY );
	}

	public void Initialize( float cycleX, float cycleY, float magnitudeX, float magnitudeY ) {
		this.mCycleX = cycleX;
		this.mCycleY = cycleY;
		this.mMagnitudeX = magnitudeX;
		this.mMagnitudeY = magnitudeY;
		this.mShakeTime = 0.0f;
	}

	/// <summary>
	/// 揺れスタート（終了秒数リセット）
	/// </summary>
	/// <param name="second"></param>
	public void start( float second ) {
		// A new shake never shortens one already running. Calling start(0.3) with 0.5 seconds left
		// keeps 0.5.
		mShakeTime = Mathf.Max(second, mShakeTime );
	}

	/// <summary>
	/// 揺れ中であればシェイクオフセット座標を、揺れ終了後であれば原点座標を取得
	/// </summary>
	public Vector3 getPos() {
		if ( mShakeTime <= 0.0f ) { // 揺れ終了後
			return Vector3.zero;
		}

		Vector3 v = new Vector3();
		// The amplitude is scaled by the remaining time. With cycle 40, magnitude 10 and 0.5
		// seconds left, x = sin(20)·10·0.5 ≈ 4.56, and it reaches 0 as the time runs out.
		v.x = Mathf.Sin( mShakeTime * mCycleX ) * mMagnitudeX * mShakeTime;
		v.y = Mathf.Sin( mShakeTime * mCycleY ) * mMagnitudeY * mShakeTime;

		// フレーム時間分秒数を減らす
		mShakeTime -= Time.deltaTime;

		return v;
	}
}
