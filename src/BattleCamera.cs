/*
 * Drives the battle camera's pose each frame from one of two sources: a DefaultCamera that follows
 * the player and a weighted centre of the enemies, or a CutInCameraBase whose coroutine animates
 * position, look target and roll for a scripted shot. Update copies the active source into
 * mPosNow, mTargetNow and mRollNow, applies them to the transform, then layers blur and shake
 * offsets on top. cutin() hands control to a cut-in and starts its coroutine; the cut-in finishes
 * by calling idle(), which blends from the last applied pose back to the default camera. Cut-ins
 * snapshot the current pose in their constructor, so they start where the camera already is.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class BattleCamera : SingletonMonoBehaviour<BattleCamera>
{
	/// <summary>
	/// 基本となるカメラの回転角度
	/// </summary>
	public static float BaseAngle = 0;

	/// <summary>
	/// 基本となるカメラの距離の倍率
	/// </summary>
	public static float BaseDistanceMultiplier = 1f;

	#region private
	// カメラの様子
	enum eMode
	{
		None,
		Idle,
		Cuttin,
	}
	/// <summary>
	/// Start sets None; cutin() switches to Cuttin and idle() to Idle, and no method here sets it
	/// back to None, so after the first cut-in Idle is the resting state that keeps following the
	/// default camera.
	/// </summary>
	eMode mode;

	// 演出用カメラでないときの設定値
	private Vector3 mPosFrom = Vector3.zero;
	/// <summary>
	/// mPosNow, mTargetNow and mRollNow are the pose written to the transform every frame; the From
	/// fields hold the pose captured by idle(), and mTimeNow, mTimeTo and mLerpPower drive the Idle
	/// blend.
	/// </summary>
	private Vector3 mPosNow = Vector3.zero;
	private Vector3 mTargeFrom = Vector3.zero;
	private Vector3 mTargetNow = Vector3.zero;
	private float mRollFrom;
	private float mRollNow;
	private float mTimeNow = 0;
	private float mTimeTo = 1;
	private float mLerpPower = 1;

	// いま注目しているキャラ。演出アップ用。
	private BattleChara actionTarget;

	// カメラのロジック
	private DefaultCamera defaultCamera;
	private CutInCameraBase cutinCamera;
	/// <summary>
	/// Kept so that a forced cut-in can stop the previous coroutine; that cut-in's end() then never
	/// runs and the new one takes over.
	/// </summary>
	private IEnumerator cutinCameraIEnr;

	// ブラー
	private bool isBlur;
	/// <summary>
	/// Ramps toward 1 while isBlur is set and toward 0 otherwise, at one unit per second of battle
	/// time, so blur fades in or out over at most a second.
	/// </summary>
	private float blurMagnitude;

	// 振動
	private UtilShake demoShake;
	/// <summary>
	/// Always present, unlike demoShake, which is null until shake() supplies one.
	/// </summary>
	private UtilShake damageShake = new UtilShake(40f, 24f, 0.1f, 0.1f);
	#endregion private

	void Start()
	{
		// defaultCamera exists only from here on; InitCameraPos or the mode setters called before
		// Start runs would find it null.
		defaultCamera = new DefaultCamera(this);
		mode = eMode.None;
	}

	void Update()
	{

		switch (mode)
		{
			// 戻り中
			case eMode.Idle:

				// カメラの座標・回転を取得
				defaultCamera.myUpdate();
				// myUpdate must run first, because position and target are only refreshed inside
				// it.
				Vector3 pos = defaultCamera.position;
				Vector3 target = defaultCamera.target;

				// 戻りタイマーをすすめて、移行終了なら切り替え
				mTimeNow += Util.deltaTime;
				// Normalised blend time raised to mLerpPower. With idle()'s defaults (0.5 s, 0.3),
				// after 0.25 s time = 0.5^0.3 ≈ 0.81, so most of the return happens early. Once
				// mTimeNow passes mTimeTo the value exceeds 1, the clamping Lerps return the
				// default pose, and the camera simply follows it.
				float time = Mathf.Pow(mTimeNow / mTimeTo, mLerpPower);

				// 補正値を計算
				mPosNow = Vector3.Lerp(mPosFrom, pos, time);
				mTargetNow = Vector3.Lerp(mTargeFrom, target, time);
				// Roll is always blended back to zero in Idle.
				mRollNow = Mathf.Lerp(mRollFrom, 0, time);

				break;

			// 演出中
			case eMode.Cuttin:
				if (cutinCamera == null)
					break;

				// カメラの座標・回転を取得
				mPosNow = cutinCamera.position;
				mTargetNow = cutinCamera.target;
				mRollNow = cutinCamera.roll;

				break;

			// 設定なし
			case eMode.None:
				break;
		}

		// カメラ位置を移動させる
		transform.position = mPosNow;

		// 座標を見る
		transform.LookAt(mTargetNow);

		// 視線を軸に回転させる
		if (mRollNow != 0)
		{
			// LookAt rebuilds the rotation each frame, so roll has to be reapplied afterwards as a
			// turn of mRollNow degrees about the new forward axis.
			transform.rotation = Quaternion.AngleAxis(mRollNow, transform.forward) * transform.rotation;
		}

		// ブラーをかける
		if (isBlur) 		blurMagnitude += Util.deltaTime;
		else 				blurMagnitude -= Util.deltaTime;
		blurMagnitude = Mathf.Clamp(blurMagnitude, 0f, 1f);
		if(blurMagnitude > 0f)
		{
			Vector3 tempPos = transform.position;
			// The offset is added after LookAt, so blur moves the camera without re-aiming it; the
			// amplitude peaks at 0.045 units when blurMagnitude reaches 1.
			tempPos += Blur(blurMagnitude * 0.045f);
			transform.position = tempPos;
		}

		// ダメージ時の振動をかける
		Vector3 shakeVec;
		// Only x and y of each shake offset are used and, like blur, they shift the already aimed
		// camera; damage and demo shakes add together when both are active.
		if ((shakeVec = damageShake.getPos()) != Vector3.zero)
		{
			Vector3 tempPos = transform.position;
			tempPos.x += shakeVec.x;
			tempPos.y += shakeVec.y;
			transform.position = tempPos;
		}

		// demoShake stays null until shake() is first called.
		if (demoShake != null)
		{
			if ((shakeVec = demoShake.getPos()) != Vector3.zero)
			{
				Vector3 tempPos = transform.position;
				tempPos.x += shakeVec.x;
				tempPos.y += shakeVec.y;
				transform.position = tempPos;
			}
		}
	}

	/// <summary>
	/// ブラー
	/// </summary>
	private Vector3 Blur(float magnitude)
	{
		// Three sine waves with different periods, driven by Time.time rather than Util.deltaTime,
		// so the pattern runs on Unity's clock; each axis stays within ±magnitude.
		return new Vector3(
			Mathf.Sin(Time.time / 3.0f) * magnitude,
			Mathf.Sin(Time.time / 2.2f + 1.0f) * magnitude,
			Mathf.Cos(Time.time + 2.0f) * magnitude );
	}

	/// <summary>
	/// 被ダメージでシェイク
	/// </summary>
	public void shakeForDamage(float shakeTime)
	{
		this.damageShake.start(shakeTime);
	}
 
	/// <summary>
	/// ※デモ用
	/// シェイク対象と時間をセット
	/// </summary>
	public void shake(UtilShake shake, float shakeTime)
	{
		// Replaces any previous demo shake; the given instance is kept and read on every Update.
		this.demoShake = shake;
		this.demoShake.start(shakeTime);
	}

	/// <summary>
	/// いま注目してるキャラのセット。
	/// </summary>
	public void setActionTarget(BattleChara you)
	{
		actionTarget = you;
	}

	/// <summary>
	/// 出発時のフィールドを見るカメラ位置を算出
	/// </summary>
	public void InitCameraPos(out Vector3 cameraPos, out Vector3 targetPos)
	{
		// moment = true returns the unsmoothed goal instead of a step from the current position;
		// the call still advances the sway seed and moves the enemy centre like a normal frame.
		defaultCamera.calcCameraPos(out cameraPos, out targetPos, true);
	}

	/// <summary>
	/// カットインするように見るカメラ
	/// </summary>
	public void cutin(CutInCameraBase cam, bool force = false)
	{
		// 強制フラグがなく、先客がいる場合はもどる
		if (!force && cutinCamera != null)
			return;

		// すでにコルーチン動いている場合は停める
		if (cutinCameraIEnr != null)
			StopCoroutine(cutinCameraIEnr);

		// In Cuttin mode Update reads this camera's fields each frame. StartCoroutine runs the
		// coroutine up to its first yield immediately, so a pose set before yielding is shown on
		// the next Update.
		cutinCamera = cam;
		cutinCameraIEnr = cutinCamera.coroutine();
		StartCoroutine(cutinCameraIEnr);
		mode = eMode.Cuttin;

		// ブラー有効に
		isBlur = true;
	}

	/// <summary>
	/// 指定の時間で演出カメラから通常カメラへ戻る
	/// 演出カメラ終了時やデモムービーのシーン切り替え時に使用
	/// </summary>
	public void idle(float sec = 0.5f, float lerpVal = 0.3f)
	{
		// Called from CutInCameraBase.end when a cut-in finishes. Clearing actionTarget ends the
		// default camera's acting-on-target behaviour, and clearing cutinCamera below lets a later
		// non-forced cutin() be accepted.
		actionTarget = null;
		
		mode = eMode.Idle;
		mTimeTo = sec;
		mTimeNow = 0;
		mLerpPower = lerpVal;
		// The blend starts from the pose Update last applied, so the return is continuous from
		// wherever the cut-in left the camera.
		mPosFrom = mPosNow;
		mTargeFrom = mTargetNow;
		mRollFrom = mRollNow;

		// ブラー無効に
		isBlur = false;

		// カットイン用の情報のリセット
		cutinCamera = null;
	}

	#region defaultCamera_Mode設定
	/// <summary>
	/// Each setter changes how DefaultCamera filters enemies and how fast it follows; the change
	/// shows on the next Idle frame.
	/// </summary>
	public void setBossMode()
	{
		defaultCamera.mode = DefaultCamera.eMode.BOSS;
	}

	public void setZakoMode()
	{
		defaultCamera.mode = DefaultCamera.eMode.ZAKO;
	}

	public void setHalfTime()
	{
		defaultCamera.mode = DefaultCamera.eMode.HALF_TIME;
	}
	#endregion defaultCamera_Mode設定

	public float fov
	{
		// camera is the Camera component that RequireComponent keeps on this GameObject.
		get { return camera.fieldOfView; }
		set { camera.fieldOfView = value; }
	}

	#region カメラクラス
	/// <summary>
	/// 通常のバトルカメラ
	/// </summary>
	private class DefaultCamera
	{
		private BattleCamera parent;

		/// <summary>
		/// 通常時のカメラの座標
		/// </summary>
		private Vector3 mCameraPos;
		/// <summary>
		/// 通常時のカメラの注視点
		/// </summary>
		private Vector3 mTargetPos;

		/// <summary>
		/// 待機モーションの移動量算出用シード
		/// </summary>
		private float swaySeed;

		/// <summary>
		/// ターゲット方向を向くとき、ターゲット方向にたたずむ重心
		/// </summary>
		private Vector3 center;

		/// <summary>
		/// カメラのモード条件
		/// </summary>
		public eMode mode;
		/// <summary>
		/// ZAKO and HALF_TIME skip enemies whose model is missing or inactive, BOSS skips enemies
		/// in the Dead state; HALF_TIME also slows every follow speed and ignores the targeted
		/// enemy.
		/// </summary>
		public enum eMode
		{
			ZAKO,
			BOSS,
			HALF_TIME,
		}

		public DefaultCamera(BattleCamera parent)
		{
			this.parent = parent;
		}

		public Vector3 position
		{
			get { return mCameraPos; }
		}

		public Vector3 target
		{
			get { return mTargetPos; }
		}

		/// <summary>
		/// Smooths in two stages: calcCameraPos returns a goal already lerped from mCameraPos, then
		/// MoveTowards caps how far the stored position and target may move this frame.
		/// </summary>
		public void myUpdate()
		{
			// Without a player nothing is updated, and position and target keep their last values.
			if (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer == null)
				return;

			// 行動が終わったら注目を解除
			BattleChara.eMode playerState = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.nowState;
			// Clearing actionTarget once the player is Idle makes isPlayerActioning false, which
			// drops the heavy weight on the targeted enemy and the slow follow.
			if (playerState == BattleChara.eMode.Idle)
			{
				parent.actionTarget = null;
			}

			Vector3 posFrom = mCameraPos;
			Vector3 posNow = Vector3.zero;
			Vector3 tarFrom = mTargetPos;
			Vector3 targetNow = Vector3.zero;

			// カメラの座標を取得する
			calcCameraPos(out posNow, out targetNow);

			// ハーフタイムの場合は遅くしないと見づらい
			if(this.mode == eMode.HALF_TIME)
			{
				// Caps in units per second: 10 and 1 in half time versus 20 and 6 otherwise; at 60
				// fps the normal target cap is 0.1 units per frame.
				mCameraPos = Vector3.MoveTowards(posFrom, posNow, 10.0f * Util.deltaTime);
				mTargetPos = Vector3.MoveTowards(tarFrom, targetNow, 1.0f* Util.deltaTime);
			}
			else
			{
				mCameraPos = Vector3.MoveTowards(posFrom, posNow, 20.0f * Util.deltaTime);
				mTargetPos = Vector3.MoveTowards(tarFrom, targetNow, 6.0f * Util.deltaTime);
			}
		}

		/// <summary>
		/// カメラの座標を取得する
		/// </summary>
		public void calcCameraPos(out Vector3 cameraPos, out Vector3 targetPos, bool moment = false)
		{
			// Player ground point with y fixed at 0.5, or the origin when there is no player
			// model.
			Vector3 playerBasePos = getBasePos();

			// カメラが見つめている地点を算出する
			bool isBig;
			// The look point lies 40% of the way from the player toward the weighted enemy centre,
			// and isBig reports whether a counted enemy was large. The offset below pulls back by
			// 9 + 0.15·dis, capped at 15: dis = 10 gives z = −10.5, and from dis = 40 on it stays
			// −15, before BaseDistanceMultiplier scales it.
			targetPos = Vector3.Lerp(playerBasePos, centerOfEnemy(out isBig), 0.4f);

			// 行く地点までの距離を取得する
			float dis = Vector3.Distance(playerBasePos, targetPos);

			// 距離を元にカメラの位置を決める
			Vector3 cameraAddPos = new Vector3(0, 4.5f, Mathf.Max(-15.0f, -9.0f - (dis * 0.15f))) * BattleCamera.BaseDistanceMultiplier;

			// ボスの場合は正面なので位置が異なる
			if (isBig)
			{
				// These overwrite x and y after the multiplier was applied, so only z keeps the
				// scaling. y = −10 puts the goal below the floor, so the 0.25 clamp at the end
				// holds the camera at ground level for a large enemy.
				cameraAddPos.x = 1.25f;
				cameraAddPos.y = -10f;
				cameraAddPos.z *= 0.75f;
			}

			// デモカメラ分の回転
			if (BattleCamera.BaseAngle != 0)
			{
				// Rotates the offset about the vertical axis by BaseAngle degrees, swinging the
				// camera around the player.
				cameraAddPos = Quaternion.AngleAxis(BattleCamera.BaseAngle, Vector3.down) * cameraAddPos;
			}

			// 行く地点と自分の座標が近すぎると不自然なので、少しカメラを寄せてやる
			if (!SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.InInitPosition() && dis < 3)
			{
				// Lowers the camera as the look point closes in: dis = 2 lowers it by 3 − 1 = 2
				// units.
				cameraAddPos.y -= Mathf.Max(0, 3 - dis * 0.5f);
			}

			// 攻撃するときと通常時でカメラの位置が違う
			BattleChara target = null;
			BattleEnemy pEnemy = SingletonMonoBehaviour<BattleEnemyManager>.Instance.getTargetEnemy;
			target = pEnemy;
			if (pEnemy != null && this.mode != eMode.HALF_TIME)
			{
				// 攻撃相手との位置関係で、前に出たり左前に出たりさせる
				if (target.initPos.x < 0)
				{
					// Only changes a non-zero x, that is, the large-enemy offset of 1.25 or an
					// offset turned by BaseAngle.
					cameraAddPos.x *= -1;
				}
			}

			// 呼吸用の位置ブレ
			swaySeed += Util.deltaTime * 1.0f;
			// swaySeed grows by one per second of battle time, giving sine periods of about 63 s
			// sideways and 44 s vertically with amplitudes 0.8 and 0.5; every call advances it,
			// including InitCameraPos.
			Vector3 swayPos = new Vector3(
				Mathf.Sin(swaySeed / 10.0f) * 0.8f,
				Mathf.Sin(swaySeed / 7.0f + 1) * 0.5f,
				0);

			Vector3 basePos = playerBasePos + cameraAddPos + swayPos;

			// 移動
			if (moment)
			{
				// トンメント移動
				cameraPos = basePos;
			}
			else if (isPlayerActioning())
			{
				// 攻撃中は遅く移動する
				cameraPos = Vector3.Lerp(mCameraPos, basePos, Util.deltaTime * 0.4f);
			}
			else
			{
				// Each frame covers deltaTime × 3 of the remaining gap (about 5% at 60 fps), or
				// deltaTime × 0.4 while the player is acting on a target, so the framing moves
				// more slowly during attacks.
				cameraPos = Vector3.Lerp(mCameraPos, basePos, Util.deltaTime * 3f);
			}

			// ローポリ化を防止
			if (cameraPos.y < 0.25f)
			{
				// Applies to every branch, including the snapped InitCameraPos result.
				cameraPos.y = 0.25f;
			}
		}

		/// <summary>
		/// カメラが見つめる先。生存している敵の重心とプレイヤーを考慮した位置
		/// </summary>
		private Vector3 centerOfEnemy(out bool isBig)
		{
			// isBig starts false and becomes true for any counted enemy whose scaled box height is
			// at least 3.25.
			isBig = false;

			BattleChara target = SingletonMonoBehaviour<BattleEnemyManager>.Instance.getTargetEnemy;

			// イメージ的にプレイヤー位置と敵の重心位置で適当に見つめる地点を決める
			float num = 0;
			Vector3 pos = Vector3.zero;

			// 生存している敵たちの位置を考慮

			foreach (BattleEnemy enemy in SingletonMonoBehaviour<BattleEnemyManager>.Instance.battleEnemyList)
			{
				// また、enemyListの中にあってもDestroyがまだのものもある
				if (mode == eMode.ZAKO || mode == eMode.HALF_TIME)
				{
					// Enemies still in the list but with no active model are skipped, so they
					// don't pull the centre.
					if (enemy.model == null || (enemy.model.activeSelf == false))
						continue;
				}
				else if (mode == eMode.BOSS)
				{
					if (enemy.nowState == BattleChara.eMode.Dead)
						continue;
				}

				Vector3 ePos = enemy.model.transform.position;

				// ボスの場合は中央より奥を見つめる
				if (Vector3.Scale(enemy.GetBoxSize(), enemy.transform.localScale).y >= 3.25f)
				{
					isBig = true;
					// Height is flattened: 2.5 for a large enemy, which raises the look point, and
					// 0 for the rest.
					ePos.y = 2.5f;
				}
				else
				{
					ePos.y = 0;
				}

				// Weights: 1 by default, 2 for the targeted enemy (2000 while the player is acting
				// on it) and 2 for an enemy advancing or attacking. Enemies at x = 0 and x = 6,
				// the second targeted, give (0 + 12) / 3 = 4; while acting, 12000 / 2001 ≈ 5.997,
				// which keeps the camera on the target.
				float ePri = 1;

				// 攻撃相手または回転攻撃相手の重みを2倍
				if (enemy == target && this.mode != eMode.HALF_TIME)
				{
					ePri *= 2;
					// さらに、プレイヤーが攻撃行動中ならば
					if (isPlayerActioning())
					{
						// 攻撃相手の存在感を十分に大きくして、
						// 敵が多少動いたくらいでカメラが敵から外れないように
						ePri *= 1000;
					}
				}
				else if (enemy.CheckMode(BattleChara.eMode.Forward) ||
					enemy.CheckMode(BattleChara.eMode.AttackStart) ||
					enemy.CheckMode(BattleChara.eMode.Attack) ||
					enemy.CheckMode(BattleChara.eMode.AttackEnd)
					)
				{
					ePri *= 2;
				}

				// 位置関係に重み係数を加えたもの
				pos += (ePos) * ePri;

				num += ePri;
			}

			// Fallback look point when no enemy was counted, which also keeps the division below
			// from running with zero.
			Vector3 targetPos = new Vector3(0, 1, 3);

			if (num != 0)
			{
				targetPos = pos / num;
			}

			// ちょい遅く追っかけていく
			float speed = 999;
			if(mode == eMode.HALF_TIME)
			{
				speed = 0.5f;
			}
			// center persists between calls; 999 units per second makes the move effectively
			// immediate, while half time limits it to 0.5 units per second.
			center = Vector3.MoveTowards(center, targetPos, speed * Util.deltaTime);

			return center;
		}

		private static Vector3 getBasePos()
		{
			if (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer == null ||
				SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.model == null)
				return Vector3.zero;

			Vector3 basePos;

			// プレイヤーの向きにかかわらずに、物理的にプレイヤーのいる場所
			BattleChara player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
			// y is then fixed at 0.5, so the camera height doesn't follow the player's vertical
			// movement.
			basePos = player.model.transform.position;

			// ローポリ化を防止
			basePos.y = 0.5f;

			return basePos;
		}

		/// <summary>
		/// プレイヤーが攻撃中かを判定
		/// </summary>
		private bool isPlayerActioning()
		{
			if (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer == null)
				return false;

			BattleChara.eMode playerState = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.nowState;
			// Needs both an acting state and a set actionTarget; idle() and an Idle player both
			// clear the target, and either one ends the slowed follow.
			if (playerState == BattleChara.eMode.AttackStart ||
				playerState == BattleChara.eMode.Attack ||
				playerState == BattleChara.eMode.AttackEnd ||
				playerState == BattleChara.eMode.Bounce ||
				playerState == BattleChara.eMode.Heal
				)
			{
				if (parent.actionTarget != null)
					return true;
			}
			return false;
		}

		private static bool isPlayerLongRange()
		{
			if (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer == null)
				return false;

			if (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.equipWeaponType == (int)BattlePlayer.eWeaponType.ARC)
				return true;

			return false;
		}
	}
	#endregion カメラクラス

	#region 演出カメラ
	/// <summary>
	/// Base for scripted shots: subclasses override coroutine to write position, target and roll,
	/// which BattleCamera copies every Update in Cuttin mode, and call end() to hand back control.
	/// </summary>
	public class CutInCameraBase
	{
		private BattleCamera parent;

		protected BattlePlayer player;

		protected BattleChara targetChara;

		public Vector3 position;

		public Vector3 target;

		public float roll;

		public bool isVec;

		/// <summary>
		/// Starts from the pose the camera is showing now, and captures the player, action target
		/// and isVec at construction time, not when cutin() runs.
		/// </summary>
		public CutInCameraBase()
		{
			parent = SingletonMonoBehaviour<BattleCamera>.Instance;

			position = parent.mPosNow;
			target = parent.mTargetNow;
			roll = parent.mRollNow;

			player = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;
			targetChara = parent.actionTarget;
			isVec = CammeraDirection();
		}

		/// <summary>
		/// Default shot: holds the starting pose for one frame, then returns to the default camera.
		/// </summary>
		public virtual IEnumerator coroutine()
		{
			yield return null;
			end();
		}

		/// <summary>
		/// idle() blends from the pose Update last applied over sec seconds with progress
		/// (t/sec)^lerpVal; a lerpVal above 1 starts slowly and one below 1 starts quickly.
		/// </summary>
		protected void end(float sec = 0.5f, float lerpVal = 0.3f)
		{
			roll = 0;
			parent.idle(sec, lerpVal);
		}

		/// <summary>
		/// 演出用のカメラの回転方向はプレイヤーと敵の位置、カメラの位置で決める
		/// </summary>
		protected bool CammeraDirection()
		{
			// たまに空振りしてるときだけターゲットがいなくて消失するので、そういうのは外れたまま終わる
			if (player == null || targetChara == null)
				return false;

			// Zのとれたプレイヤーから敵にのびる正規化ベクトル
			Vector3 targetVec = (player.model.transform.position - targetChara.model.transform.position).normalized;
			// With no player or target the result is false. The vector runs from the target to the
			// player; when its normalised x is beyond ±0.1 the answer is whether the player is on
			// the +x side (player at (2,0,0), enemy at origin gives true), otherwise whether the
			// camera sits on the target's −x side.
			if ((0.1f < targetVec.x) || (targetVec.x < -0.1f))
			{
				// 敵とプレイヤーの位置関係が横にはっきりしてるなら、縦軸一周のカメラ回転方向はその位置関係からきめる
				return (targetVec.x > 0);
			}
			else
			{
				// プレイヤーと敵の位置関係が、縦に並んでいる場合はカメラの右が近いかどうかで向きを決める。
				Vector3 cammeraVec = (position - targetChara.model.transform.position).normalized;
				return (cammeraVec.x < 0);
			}
		}
	}
	#endregion 演出カメラ

	#region 演出向けの便利関数群
	public class Util
	{

		/// <summary>
		/// Cubic ease-in-out on 0..1: the first half is 4v³ and the second mirrors it, so 0.25 →
		/// 0.0625, 0.5 → 0.5, 0.75 → 0.9375.
		/// </summary>
		public static float cubic(float value)
		{
			// 計算がめんどいので雑に曲線を実装
			value = value * 2;
			if (value < 1) {
				return 0.5f * value * value * value;
			}
			value -= 2;
			return 0.5f * (value * value * value + 2);
		}

		public static float deltaTime
		{
			// Time step from BattleTimeManager. The follow speeds and coroutine timers here run on
			// this clock, while WaitForSeconds and Blur use Unity's own time.
			get { return SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true); }
		}
	}
	#endregion 演出向けの便利関数群
}
