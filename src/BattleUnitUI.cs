/*
 * Keeps a UI element over a 3D target: each LateUpdate converts the target's world position
 * through the main and UI cameras, then clamps the local Y to stay on screen. Initialize must run
 * before Start. Once the target is gone the object destroys itself.
 */
using UnityEngine;

/// <summary>
/// バトルユニットUI
/// </summary>
public class BattleUnitUI : MonoBehaviour {

	Transform target;
	Camera mainCam;
	Camera uiCam;
	Transform trans;

	public BattleUnitUI() {
	}

	public void Initialize( Transform taretT, Camera mainCamera, Camera uiCamera ) {
		target = taretT;
		mainCam = mainCamera;
		uiCam = uiCamera;
	}

	void Start() {
		if ( target == null ) {
			Destroy( gameObject );
			return;
		}
		trans = transform;
	}

	void LateUpdate() {
		// Runs in LateUpdate so the position uses where the target ended up this frame.
		if ( target == null ) {
			Destroy( gameObject );
			return;
		}
		trans.position = Util.ConvertPosition2Dfrom3D( target.position, mainCam, uiCam );
		trans.localPosition = clamp( trans.localPosition );
	}

	static Vector3 clamp( Vector3 pos ) {

		const float Y_OFFSET1  = 80.0f;				// 端にいないキャラクターのオフセット
		const float Y_BASE = 450.0f;				// オフセットの基本値
		const float Y_OFFSET2 = 90.0f;				// 画面端に近づけるオフセット量
		const float EDGE_X1 = 240.0f;				// 端にいないキャラクターのX座標
		const float EDGE_X2 = 110.0f;				// 端にいると思われるキャラクターのX座標
		float offset;
		float x = Mathf.Abs( pos.x );

		// Near the horizontal edges the lower Y bound rises: |x| = 175 gives offset 450 + 90/130 ×
		// 65 = 495, so y is clamped to at least -0.5 × HEIGHT + 495.
		if ( x > EDGE_X1 ) {						// 端にいる
			offset = Y_BASE + Y_OFFSET2;
		} else if ( x > EDGE_X2 ) {					// 比例値
			offset = Y_BASE + Y_OFFSET2 / ( EDGE_X1 - EDGE_X2 ) * ( x - EDGE_X2 );
		} else {									// 端にいない
			offset = Y_BASE;
		}

		// The upper bound is fixed at 80 below the top, whatever x is.
		pos.y = Mathf.Clamp( pos.y, -0.5f * Configuration.HEIGHT + offset, 0.5f * Configuration.HEIGHT - Y_OFFSET1 );
		return pos;
	}
}
