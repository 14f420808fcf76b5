/*
 * Shows a floating battle number. Initialize sets the text, screen position and type, then
 * DamageInitialize or CounterInitialize starts the animation. DamageInitialize picks colours,
 * scale and shake strength from the value and the attack/defence attribute affinity, clamps the
 * label on screen, and runs an iTween value from 0 to 1 over MOVE_TIME_SECOND. TweenPos takes that
 * value each update to drive movement, count-up, pop scaling, shake and a final stretch, and
 * TweenPosEnd destroys the object. The counter path instead shakes the label and destroys it one
 * second after the shake ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルシーンのダメージ数字の処理を行うクラス.
/// </summary>
public class BattleNumberPopup : MonoBehaviour {
	
	//静的変数宣言部
	private const float DEFAULT_SCALE = 1.0f;
	private const float VARIABILITY = 40;			// 数字初期位置の変動値
	private const int SIZE_THRESHOLD = 100;			// サイズアップの閾値
	private const int COUNTUP_THRESHOLD = 140;		// カウントアップ開始の値
	private const float SIZE_CHANGE_TIME = 0.15f;	// サイズ変更の時間
	private const float SHAKE_TIME = 0.15f;			// 揺れの時間
	private const float END_STRETCH_TIME = 0.9f;	// 伸ばしの開始時間
	private const float GRAVITY = -1500f;			// 重力加速度
	private const string START_TAG = "[b][i]";		// 強調開始タグ
	private const string END_TAG = "[/i][/b]";		// 強調終了タグ
	
	
	//動的変数宣言部
	public	UILabel		numberLabel;	// ラベルオブジェクト
	public	UILabel		attrAffTypeLabel;// ラベルオブジェクト
			/// <summary>
			/// Set in Initialize and read by DamageInitialize and TweenPos, so Initialize must run
			/// first.
			/// </summary>
			eType		mType;			// 戦闘後などで色を変えるための実装
	private Camera		mainCam;		// メインカメラ
	private Camera		uiCam;			// uiカメラ
	private long		damage;			// ダメージを保持.
	private long		startCountUpDamage;	// カウントアップ開始時のnumberLabel数値
	private float		MOVE_TIME_SECOND = 1.75f;	//移動とフェードにかかる時間.
	private float		MOVE_DISTANCE_Y = 75;		// Y軸方向に移動させる値
	/// <summary>
	/// Both this and MOVE_DISTANCE_Y are overwritten for Heal in DamageInitialize.
	/// </summary>
	private	float		COUNTUP_TIME = 0.25f;		// ラベルの変化する時間
	private float		baseLocalScale;
	private float		baseLocalPositionY;
	private int			shake_seed;
	private float		shake_magnitude;
	/// <summary>
	/// Vertical speed for the PlayerDamage bounce, reduced by GRAVITY every update.
	/// </summary>
	private float		vy = 500;
	private int			callCount = 0;
	
	private Color		gradientTop;		// グラデーション上部色
	private	Color		gradientBottom;	// グラデーション下部色
	private Color		flashColor1;		// 点滅する色1
	private Color		flashColor2;		// 点滅する色2

	public enum eType
	{
		EnemyDamage = 0,
		PlayerDamage,
		Heal,
		Counter
	}
	
	void Start() {}
	
	void Update() {}
	
	/// <summary>
	/// 数字を表示するための初期化処理.
	/// </summary>
	public void Initialize(string str, Vector3 pos, Camera mainCamera, Camera uiCamera, eType type = eType.EnemyDamage)
	{
		numberLabel.text = START_TAG + str + END_TAG;
		attrAffTypeLabel.text = string.Empty;
		mainCam = mainCamera;
		uiCam = uiCamera;
		this.transform.position = Util.ConvertPosition2Dfrom3D(pos, mainCam, uiCam);
		// カウンタラベルは揺らさない
		if(type != eType.Counter) {
			float x = Random.Range(-VARIABILITY, VARIABILITY);
			float y = Random.Range(-VARIABILITY, VARIABILITY);
			float z = Random.Range(-VARIABILITY, VARIABILITY);
			this.transform.localPosition = new Vector3(this.transform.localPosition.x+x, this.transform.localPosition.y+y, this.transform.localPosition.z+z);
		}
		// Random starting angle for the shake, fed to Sin and Cos.
		shake_seed = Random.Range(0, 20);
		mType = type;
	}

	/// <summary>
	/// 初期化処理.
	/// 初期位置と移動する値を受け取る.
	/// </summary>
	public void DamageInitialize(long changeNumber, float moveOffsetY = 50, byte atkAttr = 0, byte defAttr = 0)
	{
		damage = startCountUpDamage = changeNumber;
		// カウントアップ開始の値より大きければ半分の値にする（カウントアップに時間がかかるので）
		if(damage > COUNTUP_THRESHOLD)
			startCountUpDamage = (long)(damage * 0.5);
		// A negative value shows Miss; the damage > 0 check in TweenPos then keeps the count-up
		// from overwriting it.
		if(changeNumber < 0)
			numberLabel.text = "[b][i]Miss[/i][/b]";
		
		// 属性の有利不利更新
		Configuration.eAttrAffinityType afty = GuardiansUtil.GetAttrAffinityType(atkAttr, defAttr);
		if(afty == Configuration.eAttrAffinityType.Weakness) {
			attrAffTypeLabel.text = "[b][i]WEAK!![/i][/b]";
		}
		else if(afty == Configuration.eAttrAffinityType.Tolerance) {
			attrAffTypeLabel.text = "[b][i]anti[/i][/b]";
			attrAffTypeLabel.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		}
		else {
			attrAffTypeLabel.text = string.Empty;
		}
		// Counter gets no colour change here.
		if(mType == eType.EnemyDamage) {
			// 数字
			numberLabel.applyGradient = true;
			numberLabel.gradientTop = Configuration.ATTR_COLOR[atkAttr];
			// The bottom gradient is the attribute colour at half brightness, e.g. (1, 0.6, 0.2)
			// gives (0.5, 0.3, 0.1); the affinity label copies these colours.
			numberLabel.gradientBottom = new Color(numberLabel.gradientTop.r/2f, numberLabel.gradientTop.g/2f, numberLabel.gradientTop.b/2f);
			// 属性
			attrAffTypeLabel.applyGradient = true;
			attrAffTypeLabel.gradientTop = Configuration.ATTR_COLOR[atkAttr];
			attrAffTypeLabel.gradientBottom = new Color(numberLabel.gradientTop.r/2f, numberLabel.gradientTop.g/2f, numberLabel.gradientTop.b/2f);
		}
		else if(mType == eType.PlayerDamage) {
			numberLabel.applyGradient = false;
			numberLabel.color = Color.white;
			attrAffTypeLabel.applyGradient = false;
			attrAffTypeLabel.color = Color.white;
		}
		else if(mType == eType.Heal) {
			numberLabel.applyGradient = false;
			numberLabel.color = Color.green;
			attrAffTypeLabel.applyGradient = false;
			attrAffTypeLabel.color = Color.green;
		}
		this.transform.localScale = new Vector3(DEFAULT_SCALE, DEFAULT_SCALE, DEFAULT_SCALE);
		// ダメージを受けた時（回復以外）はラベルを大きくする
		if(mType != eType.Heal && damage > SIZE_THRESHOLD) {
			// This is long integer division, so growth comes in whole steps: damage 2000 gives
			// 1900/3000 = 0 and no growth, while 3100 gives 1, halved to 0.5, for a scale of 1.5.
			float size = Mathf.Min((float)((damage - SIZE_THRESHOLD) / 3000), DEFAULT_SCALE);
			size *= 0.5f;
			this.transform.localScale = this.transform.localScale + new Vector3(size, size, size);
		}
		
		baseLocalScale = this.transform.localScale.x;
		// Also integer division: damage 500 gives 150, and from 1000 up the value stays at 200.
		shake_magnitude = Mathf.Min((float)(damage / 10 + 100), 200);
		// Clamping uses the final scale, so the enlarged text also stays inside the allowed screen
		// band.
		this.transform.position = clampString(this.transform.position, damage.ToString(), this.transform.localScale);
		// The Y reference is taken after clamping, and all later rise and bounce is measured from
		// it.
		baseLocalPositionY = this.transform.localPosition.y;
		if(mType == eType.Heal) {
			COUNTUP_TIME = 0.5f;
			MOVE_DISTANCE_Y = 30f;
		}
		// TweenPosに値の0から1までを1.75秒かけて変化させて渡す.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", MOVE_TIME_SECOND, "easeType", "linear", "loopType", "none", "delay", 0f
                                                    ,"onupdate", "TweenPos", "onupdatetarget", this.gameObject, "oncomplete", "TweenPosEnd", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// 0から1までを1.75秒かけて変化する.
	/// ラベルを大きくしたまま移動するので
	/// 上に伸びていく.
	/// </summary>
	void TweenPos(float value) {
		Vector3 pos = this.transform.localPosition;
		// プレイヤーのダメージの時は下から無理矢理Y軸のデータを計算する
		// 由来はわからないが数字の表示位置がおかしくなるためしかたない処置
		if(mType == eType.PlayerDamage) {
			// vy starts at 500 and drops by 1500 per second. Falling below the start height
			// reverses it at 65% speed, so each bounce is lower.
			vy += GRAVITY * Time.deltaTime;
			if(pos.y < baseLocalPositionY && vy < 0) {
				vy *= -0.65f;
			}
			this.transform.localPosition = new Vector3(pos.x, pos.y + vy * Time.deltaTime, pos.z);
		}
		else {
			// Other types rise linearly by MOVE_DISTANCE_Y in total, which is 30 for Heal.
			this.transform.localPosition = new Vector3(pos.x, baseLocalPositionY + value * MOVE_DISTANCE_Y, pos.z);
		}
		// numberLabelの表示数値を更新
		if(damage > 0) {
			// Count-up runs over the first COUNTUP_TIME of the tween: for 300 starting at 150 with
			// COUNTUP_TIME 0.25, a value of 0.125 shows 225.
			if(value < COUNTUP_TIME)
				numberLabel.text = START_TAG + ((long)((damage - startCountUpDamage) * value/COUNTUP_TIME + startCountUpDamage)).ToString() + END_TAG;
			else if(numberLabel.text != START_TAG + damage.ToString() + END_TAG)
				numberLabel.text = START_TAG + damage.ToString() + END_TAG;
		}
		//サイズをdvの値によって変化させる.
		if(value < SIZE_CHANGE_TIME) {
			float size;			// サイズ
			// Pop: the scale grows by up to 1.5 at value 0.075 and returns to base by 0.15.
			float changeValue = SIZE_CHANGE_TIME / 2;
			if(value <= changeValue) {
				size = (value / changeValue) * 1.5f + baseLocalScale;
			}
			else {
				size = ((SIZE_CHANGE_TIME - value) / changeValue) * 1.5f + baseLocalScale;
			}
			this.transform.localScale = new Vector3(size, size, size);
		}
		else if(this.transform.localScale.x != baseLocalScale) {
			// 時間内に設定されなかったら初期値を設定
			this.transform.localScale = new Vector3(baseLocalScale, baseLocalScale, baseLocalScale);
		}

		// 揺れの処理を実行
		if(mType != eType.Heal && value < SHAKE_TIME && Time.deltaTime > 0) {
			// The direction comes from the seed's sine and cosine, and the size falls linearly to
			// zero at SHAKE_TIME. The offset adds to the position each update, and frames where
			// Time.deltaTime is zero are skipped.
			float shake_x = Mathf.Sin(shake_seed) * shake_magnitude * (SHAKE_TIME - value);
			float shake_y = Mathf.Cos(shake_seed) * shake_magnitude * (SHAKE_TIME - value);
			float shake_z = 0;
			this.transform.localPosition += new Vector3(shake_x, shake_y, shake_z);
			shake_seed++;
		}
		// ちょっと伸ばす処理
		if(mType != eType.PlayerDamage && value > END_STRETCH_TIME) {
			// In the last tenth the label narrows toward zero width while growing taller: at value
			// 1, x is 0 and y is five times the base scale.
			float yValue = value - END_STRETCH_TIME;
			this.transform.localScale = new Vector3(baseLocalScale - ((yValue / (1f - END_STRETCH_TIME)) * baseLocalScale), baseLocalScale + (yValue * VARIABILITY * baseLocalScale), this.transform.localScale.z);
		}
	}
	
	/// <summary>
	/// 移動終了時のオブジェクトの削除
	/// </summary>
	void TweenPosEnd() {
		GameObject.Destroy(gameObject);
	}
	
	/// <summary>
	/// 文字列を画面内に押し込めるためのメソッド
	/// </summary>
	/// <returns>
	/// 修正後の座標
	/// </returns>
	/// <param name='pos'>
	/// 現在の座標
	/// </param>
	/// <param name='str'>
	/// 表示文字列
	/// </param>
	/// <param name='localScale'>
	/// スケール
	/// </param>
	private Vector3 clampString(Vector3 pos, string str, Vector3 localScale)
	{
		// These are fractions of screen height: the label stays below the top 10% and above the
		// bottom 33%.
		float top_raio = 0.1f;		// 上部判定ライン
		float bottom_raio = 0.33f;	// 下部判定ライン
		
		// 座標をスクリーン座標へ
		pos = this.uiCam.WorldToScreenPoint(pos);
		
		// 文字列の大きさを算出
		this.numberLabel.UpdateNGUIText();
		// UpdateNGUIText applies the label's settings before measuring. Half the scaled printed
		// size is the margin kept from each limit, so the whole string, not just its centre, stays
		// inside.
		Vector2 size = NGUIText.CalculatePrintedSize(str) * 0.5f;
		float dx = size.x * localScale.x;
		float dy = size.y * localScale.y;
		
		// 画面内に押し込む
		pos.x = Mathf.Clamp(pos.x, dx ,Screen.width - dx);
		pos.y = Mathf.Clamp(pos.y, Screen.height * bottom_raio + dy, Screen.height * (1f - top_raio) - dy);
		
		// UI画面座標系に変換
		return this.uiCam.ScreenToWorldPoint(pos);
	}
	
	/// <summary>
	/// カウンター表示の初期化
	/// </summary>
	public void CounterInitialize(float delay)
	{
		//ラベルを縮小
		this.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		numberLabel.color = Color.yellow;
		
		// Shakes 0.2 world units on x for 0.2 s after the delay, then CounterShakeEnd waits one
		// second before destroying the object.
		iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.2f, "islocal", false, "time", 0.2f, "delay", delay, "oncomplete", "CounterShakeEnd", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// シェイクが終わったら、ちょっと余韻を残してから消える
	/// </summary>
	void CounterShakeEnd()
	{
		StartCoroutine(DestroyWait());
	}
	
	IEnumerator DestroyWait()
	{
		yield return new WaitForSeconds(1f);
		GameObject.Destroy(gameObject);
	}
}
