using UnityEngine;

/// <summary>
/// ローディング
/// </summary>
public class Loading : SingletonMonoBehaviour<Loading>
{
	// ローディング画像の回転速度
	private const float ROLL_TIME = 1.0f;

	// ローディング画像のトランスフォーム
	[SerializeField]
	private Transform rollObject;

	// 回転させるようの時間
	private float mRollTime;

	// 表示用のカウント
	private static int sCnt;


	/// <summary>
	/// カウントを増やしてディスプレイを表示する
	/// </summary>
	public static void AddCount()
	{
		// Scene load is deferred, so the spinner shows a frame or more later.
		if(isInstance == false)
		{
			App.LoadLevelAdditive( "Loading" );
		}
		else
		{
			// 一回無効にしたものを有効にする
			if (Instance.transform.parent.gameObject.activeSelf == false)
			{
				Instance.transform.parent.gameObject.SetActive( true );
			}
		}

		sCnt++;
	}

	/// <summary>
	/// カウントを減らして処理を行う
	/// </summary>
	public static void SubCount()
	{
		// Calls must pair with AddCount; the count never goes below 0.
		sCnt--;
		if (sCnt <= 0 )
		{
			sCnt = 0;
			// With no instance yet, the Loading scene hides itself once it has loaded.
			if (isInstance)
			{
				Instance.transform.parent.gameObject.SetActive( false );
			}
		}
	}

	// サイズがでかいのでカメラより先に処理する
	protected new void Awake()
	{
		// 設定
		base.Awake();
		DontDestroyOnLoad( transform.parent.gameObject );

		// 初期化
		mRollTime = 0;

		// The count may already be back to 0 before the deferred load finished.
		if (sCnt <= 0)
		{
			transform.parent.gameObject.SetActive( false );
		}
	}

	//
	// スタートメソッド
	//
	void Start ()
	{
	}

	//
	// フレーム更新中
	//
	void Update ()
	{
		// One full turn per ROLL_TIME second, clockwise due to the negative angle.
		mRollTime = Mathf.Repeat( mRollTime + Time.deltaTime, ROLL_TIME );

		rollObject.localRotation = Quaternion.Euler( 0, 0, -360.0f * ( mRollTime / ROLL_TIME ) );
	}
}
