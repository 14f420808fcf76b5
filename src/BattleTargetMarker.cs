/*
 * Spawns a cursor prefab as a child of this object and, each frame, bobs it up and down and spins
 * it on the battle time manager's clock. Floating alternates Down and Up phases of `time` seconds
 * each and eases the marker by moveValue from startPos through Move. At the end of each phase
 * startPos is set to the reached position, so each phase begins where the last one ended.
 */
using UnityEngine;

public class BattleTargetMarker : MonoBehaviour
{
	// 移動タイプ
	private enum eFloatingType{
		Wait,
		Up,
		Down,
	}
	
	// カーソルPrefab
	public	GameObject		cursorPref;

	// マーカーキューブ本体
	private	Transform		markerObj;
	// マーカーの移動量
	private	Vector3			moveValue;
	// マーカーの現在位置取得用
	private	Vector3			startPos;
	// 現在のマーカーの移動タイプ
	private	eFloatingType 	type;

	private float			time;
	private float			elapsedTime;

	private void Start()
	{
		// The prefab is instantiated in Start, so cursorPref must be assigned by then.
		GameObject localIndicatorObj = GameObject.Instantiate( cursorPref ) as GameObject;
		markerObj = localIndicatorObj.transform;
		// マーカーキューブの親設定
		markerObj.parent		= transform;
		// ローカル座標の初期化
		markerObj.localPosition	= new Vector3( 0, 0.3f, 0 );
		// スケールの初期化
		markerObj.localScale 	= Vector3.one;

		moveValue				= new Vector3( 0, 0.3f, 0 );
		startPos				= markerObj.localPosition;
		type					= eFloatingType.Down;
		// Each Down or Up phase lasts one second of battle time.
		time					= 1f; elapsedTime = 0f;	
	}

	private void Update()
	{
		Floating();
		RotateMarker();
	}

	// ターゲットマーカーの回転処理
	private void RotateMarker()
{
		// 各キャラの上の矢印が回転する
		if ( SingletonMonoBehaviour<BattleTimeManager>.Instance.masterTimeRate != 0f )
{
			// Turns 3 degrees about Y per frame, so the spin speed follows frame rate; it stops
			// when masterTimeRate is 0.
			markerObj.Rotate( new Vector3( 0, 3, 0 ) );
		}
	}

	// ターゲットマーカーの移動処理
	private void Floating()
{
		// 経過時間加算
		elapsedTime += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime( true );
		
		// 経過時間が総移動時間を越えたら超えないようにする
		if ( elapsedTime >= time )
{
			// Clamping keeps value at most 1, so a phase ends exactly at startPos plus or minus
			// moveValue.
			elapsedTime = time;
		}
		
		// 移動割合を取得
		float value = elapsedTime / time;
		
		// 下へ移動
		if ( type == eFloatingType.Down )
{
			// 下へ移動
			Move( -moveValue, value );
			// 経過時間が総移動時間を越えたら
			if ( elapsedTime >= time )
			{
				// 移動時間リセット
				elapsedTime = 0;
				// 移動タイプ変更
				type = eFloatingType.Up;
				// 下へ移動完了後の位置に変更
				startPos = markerObj.localPosition;
			}
		}
		// 上へ移動
		else if ( type == eFloatingType.Up )
{
			// 上へ移動
			Move( moveValue, value );
			// 経過時間が総移動時間を越えたら
			if ( elapsedTime >= time )
			{
				// 移動時間リセット
				elapsedTime = 0;
				// 移動タイプ変更
				type = eFloatingType.Down;
				// 上へ移動完了後の位置に変更
				startPos = markerObj.localPosition;
			}
		}
		else if ( type == eFloatingType.Wait )
		{
		}
	}

	// 指定値文移動
	private void Move ( Vector3 endValue, float value )
{
		// -v(v-2) equals v(2-v), an ease-out from 0 to 1: at v = 0.5 it gives 0.75, so with
		// moveValue 0.3 the marker is 0.225 from startPos halfway through a phase.
		endValue = - endValue * value * ( value - 2 );
		markerObj.localPosition = startPos + endValue;
	}
	
	// ターゲットマーカーのOn/Off
	private void ActiveTargetMark( bool flag )
{
		markerObj.gameObject.SetActive( flag );
	}
}
