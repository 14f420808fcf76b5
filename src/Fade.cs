/*
 * Drives a full-screen sprite overlay whose alpha moves linearly from its current value to a
 * target: In targets 0 and Out targets 1. The requested values are first stored in static fields.
 * If no instance exists, the "Fade" scene is loaded additively and Start applies those values
 * later; otherwise SetInOut applies them at once. Update advances the timer, sets fadeStatus to
 * Hidden or Disp when a fade ends, and deactivates the parent once alpha reaches 0; SetInOut
 * reactivates it.
 */
using UnityEngine;


public class Fade : SingletonMonoBehaviour<Fade>
{
	public enum eFadeStatus
	{
		Hidden,		// 非表示
		FadeIn,		// フェードイン
		Disp,		// 表示中
		FadeOut,	// フェードアウト
	}

	public UISprite sprite;	// 対象のスプライト

	private float mSrc;			// スタート時の透明度
	private float mTar;			// ゴール時の透明度
	private float mNowTime;		// 変化中の時間
	private float mTarTime;		// 変化に必要な時間
	private Color mColor;		// 今回の色

	private static float sTarget;	// ゴール時の透明度
	private static float sTime;		// 変化に必要な時間
	private static Color sColor;	// 今回の色
	private static bool sIsFadeIn;	// フェードインかアウトか

	public eFadeStatus fadeStatus;	// このオブジェクトの状態
	
	public static bool isFade
	{
		get
		{
			if (isInstance == false) return false;

			// Update clamps mNowTime to mTarTime when a fade ends, so this turns false exactly
			// then, and it is false from the start for a zero duration.
			if (Instance.mNowTime >= Instance.mTarTime) return false;

			return true;
		}
	}
	
	//
	// フェードインを実行
	//
	public static void In( float time, Color color )
	{
		InitFade( 0, time, color, true );
	}
	
	//
	// フェードアウトを実行
	//
	public static void Out( float time = 0.5f, Color color = default(Color) )
	{
		InitFade( 1f, time, color, false );
	}
	
	//
	// フェード初期化メソッド
	//
	static void InitFade( float tar, float time, Color color, bool isFadeIn )
	{
		// These are kept static so Start can apply them when the instance only appears after the
		// additive load.
		sTarget = tar;
		sTime = time;
		sColor = color;
		sIsFadeIn = isFadeIn;

		if (isInstance == false)
		{
			App.LoadLevelAdditive( "Fade" );
		}
		else
		{
			Instance.SetInOut (sTarget, sTime, sColor, sIsFadeIn);
		}
	}


	// サイズがでかいのでカメラより先に処理する
	protected new void Awake()
	{
		// 設定
		base.Awake();
		DontDestroyOnLoad( transform.parent.gameObject );

		// 初期化
		mNowTime = 0;
		mTarTime = 0;
		mColor = Color.clear;
	}

	//
	// スタートメソッド
	//
	void Start()
	{
		SetInOut( sTarget, sTime, sColor, sIsFadeIn );	
	}

	//
	// フレーム更新中
	//
	void Update()
	{

		//
		// 時間
		//
		mNowTime += Time.deltaTime;
		
		// 終わっているかのチェック
		if (mNowTime > mTarTime)
		{
			mNowTime = mTarTime;

			// フレームのステータスを更新する
			if (fadeStatus == eFadeStatus.FadeIn)
			{
				// フェードインが終わった
				fadeStatus = eFadeStatus.Hidden;
			}
			else if (fadeStatus == eFadeStatus.FadeOut)
			{
				// フェードアウトが終わった
				fadeStatus = eFadeStatus.Disp;
			}
		}
		UpdateSprite();

		// ダミーを削除する
		if (mColor.a <= 0.0f && transform.parent.gameObject.activeSelf)
		{
			transform.parent.gameObject.SetActive( false );
		}
	}

	//
	// セットアップ = フェードイン、アウトの設定
	//
	private void SetInOut( float tar, float time, Color color, bool isFadeIn )
	{
		// 一回無効にしたものを有効にする
		if (transform.parent.gameObject.activeSelf == false)
		{
			transform.parent.gameObject.SetActive (true);
		}

		// フレームのステータスを更新する
		fadeStatus = (isFadeIn) ? eFadeStatus.FadeIn : eFadeStatus.FadeOut;

		// Starting from the current alpha lets a new fade carry on from wherever an interrupted
		// one stopped. The first fade after Awake starts from 0, so Out(0.5) goes from 0 to 1 over
		// half a second.
		mSrc = mColor.a;
		mTar = tar;
		mColor = color;
		mNowTime = 0;
		mTarTime = time;
		UpdateSprite();
	}

	//
	// スプライトの更新
	//
	private void UpdateSprite()
	{
		// 時間を考慮して色を変える
		if (mTarTime < float.Epsilon)
		{
			// 瞬間に変わる
			mColor.a = Mathf.Clamp( mSrc + (mTar - mSrc) , 0.0f , 1.0f );
		}
		else
		{
			// フェードする
			mColor.a = Mathf.Clamp( mSrc + ( mTar - mSrc ) * ( mNowTime / mTarTime ) ,0.0f ,  1.0f );
		}

		// For example, mSrc 1, mTar 0, mTarTime 0.5 and mNowTime 0.2 give alpha 0.6. A duration
		// below float.Epsilon jumps straight to mTar.
		sprite.color = mColor;
	}

	// 現在フェードチェックの表示中かどうか
	public static bool isFadeDisp()
	{
		if (isInstance == false)	return false;

		return Instance._FadeDisp();
	}

	// 現在フェードチェックの表示中かどうか
	private bool _FadeDisp()
	{
		return fadeStatus == eFadeStatus.Disp;
	}
}
