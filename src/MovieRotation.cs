/*
 * Shows a movie inside its own persistent UI root and adapts it to device rotation. CreateMovie
 * instantiates the prefab under that root. Initialize then sizes a child movie plane through
 * Movie, starts playback and, except for tutorial movies, enables auto-rotation. Update watches
 * Screen.orientation while idle and runs ChangeScreen, which swaps the root's manual dimensions,
 * scales the movie up for landscape or back to base size for portrait, and toggles the letterbox
 * and back panel. It also keeps the camera viewport at the root's aspect. Destroying the object
 * unlocks the menu, fades in and returns to portrait.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ムービー回転クラス
/// </summary>
public class MovieRotation : MonoBehaviour
{
	/// <summary>
	/// ステータス
	/// </summary>
	private enum eMode
	{
		/// <summary>
		/// IDLE accepts orientation changes, MOVE covers a running transition, END is turned back
		/// into IDLE by Update, and None disables rotation handling for tutorial movies.
		/// </summary>
		IDLE,
		MOVE,
		END,
		None,
		MAX,
	}

	/// <summary>
	/// カメラ
	/// </summary>
	[SerializeField]
	private Camera mCamera;

	/// 後ろの黒
	[SerializeField]
	private GameObject mBack;

	/// <summary>
	/// 現在の状態
	/// </summary>
	private eMode eNow;

	/// <summary>
	/// 動画子
	/// </summary>
	private GameObject mMovieObj;

	/// <summary>
	/// 画面幅
	/// </summary>
	public float aspectRate { get; private set; }

	/// <summary>
	/// 画面の向き
	/// </summary>
	private ScreenOrientation mOrientation;

	/// <summary>
	/// 基本サイズ
	/// </summary>
	private Vector2 mBaseSize;

	/// <summary>
	/// 基本位置
	/// </summary>
	private Vector2 mBasePos;

	/// <summary>
	/// 拡大率
	/// </summary>
	private float mMagnification;

	/// <summary>
	/// ムービーID
	/// </summary>
	private int movieID;

	// UIRootのクラス
	private UIRoot mRoot;
	
	// 動画UIのレイヤー
	private int mLayer;

	// ウラワザ画面で再生かどうか
	private bool mIsUrawaza;

	/// <summary>
	/// レターボックスのテクスチャー
	/// </summary>
	private static UITexture[] mLetterBoxTexs = new UITexture[2];
	


	//////////////////////////////////////////////////////
	// 参照するブロック
	//////////////////////////////////////////////////////

	/// <summary>
	/// レターボックスのオンオフ
	/// </summary>
	/// <value><c>true</c> if is enable letter box; otherwise, <c>false</c>.</value>
	private static bool isEnableLetterBox
	{
		set
		{
			if( mLetterBoxTexs != null )
			{
				mLetterBoxTexs[0].enabled = value;
				mLetterBoxTexs[1].enabled = value;
			}
		}
	}
	
	private static GameObject sRoot = null;

	//////////////////////////////////////////////////////
	// メソッドブロック
	//////////////////////////////////////////////////////
	
	// 削除されたタイミングで呼ばれる
	void OnDestroy()
	{
		// メニューのロック解除
		if (MenuUIRoot.isInstance)
		{
			MenuUIRoot.Instance.Unlock();
		}

		// フェードインを呼び出す
		Fade.In (0.5f, Color.black);

		// 画面の向きを戻す
		Screen.orientation = ScreenOrientation.Portrait;
	}

	/// <summary>
	/// Createで生成
	/// </summary>
	/// <param name="_movieName">Movie name.</param>
	/// <param name="isUrawaza"></param>
	public static MovieRotation CreateMovie( string _movieName, Vector2 _point, Vector2 _size, Action _callback = null , bool isUrawaza = false, bool isTutorial = false )
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			if (_callback != null)
			{
				_callback();
			}
			return null;
		}
		
		mLetterBoxTexs = GameObject.Find ("UI Camera").GetComponentsInChildren<UITexture>();

		// edit_動画専用ルート作成
		if (null == sRoot)
		{
			// The root is created once and kept across scene loads, so later movies reuse it.
			var prefab = Resources.Load( "UI/UI Root", typeof( GameObject ) );
			sRoot = Instantiate( prefab ) as GameObject;
			sRoot.name = "UI Root(Movie)";
			DontDestroyOnLoad( sRoot );
		}

		var movie = Resources.Load( "CRI/Movie/MovieRotation", typeof( GameObject ) );

		GameObject create = Instantiate( movie ) as GameObject;
		Util.Attach( sRoot, create );

		MovieRotation makeMovieRotation = create.GetComponent<MovieRotation>();

		makeMovieRotation.Initialize( _movieName, _point, _size, _callback, isUrawaza,isTutorial);

		return makeMovieRotation;
	}

	/// <summary>
	/// Initialize
	/// </summary>
	/// <param name="_movieName">Movie name.</param>
	/// <param name="isUrawaza"></param>
	private void Initialize( string _movieName, Vector2 _point, Vector2 _size, Action _callback , bool isUrawaza = false , bool isTutorial = false )
	{
		mRoot = sRoot.GetComponent<UIRoot>();

		mBack.SetActive(false);
		isEnableLetterBox = true;

		// ウラワザかどうかのフラグを所得
		mIsUrawaza = isUrawaza;

		// スクリーンポーティングでスタートする
		mOrientation = ScreenOrientation.Portrait;

		// 動画用親オブジェクトをいったん指定サイズにする
		var parrentPos = transform.position;
		// The parent is set to the requested point and size only while the movie is created,
		// because CreateMovieInstance copies this transform's local values onto the child. They
		// are put back afterwards so only the child keeps them.
		transform.position = _point;
		var parrentScale = transform.localScale;
		transform.localScale = _size;

		mBaseSize = _size;
		mBasePos = _point;

		// The smaller ratio lets the movie fill the rotated screen without overflowing either
		// side; HEIGHT is compared with the movie width because landscape swaps the axes. With a
		// 400×300 base, HEIGHT 1200 and WIDTH 600, this gives min(3, 2) = 2.
		mMagnification = Mathf.Min(Configuration.HEIGHT / mBaseSize.x, Configuration.WIDTH / mBaseSize.y);

		// 導入動画の場合は画面を回転させない
		if (isTutorial)
		{
			this.eNow = eMode.None;
		}
		else
		{
			// 自動回転にする
			Screen.orientation = ScreenOrientation.AutoRotation;

			this.eNow = eMode.IDLE;
		}

		// ムービー作成
		movieID = Movie.CreateMovieInstance(string.Empty, _movieName, this.gameObject, this.transform, delegate () {
				if (_callback != null)
				{
					_callback();
				}
				return ;
			} , mIsUrawaza
		);

		// ムービー開始
		Movie.MovieStart( movieID );

		// 動画用親オブジェクトをいったんサイズを戻す
		transform.localScale = parrentScale;
		transform.localPosition = parrentPos;

		// Relies on the "Movie_" plus three-digit name given in Movie.CreateMovieInstance; the
		// child is then moved to mCamera's layer.
		mMovieObj = transform.FindChild( "Movie_" + movieID.ToString("000" )).gameObject;
		mMovieObj.layer = mCamera.gameObject.layer;

		mMovieObj.transform.localPosition = _point;
	}

	/// <summary>
	/// ムービーのオブジェクトを消す
	/// </summary>
	public void MovieDeleted()
	{
		Destroy( this.gameObject );
	}

	//
	// フレーム更新
	//
	void Update()
	{
		switch ( this.eNow )
		{
			case eMode.END:
				// END becomes IDLE here, and the orientation check below runs in the same frame.
				this.eNow = eMode.IDLE;
				break;

			default:
				break;
		}

		// 導入動画ではリターン
		if (eNow == eMode.None)
		{
			return ;
		}

		// This is checked only while IDLE, so a rotation during the 0.5 second tween is picked up
		// once the transition ends, because mOrientation still holds the old value.
		if	(	mOrientation != Screen.orientation
			&&	this.eNow == eMode.IDLE
			)
		{
			mOrientation = Screen.orientation;
			StartCoroutine( ChangeScreen() );
		}

		// aspectRate is 0 until UpdateScreenRate first runs, so the first frame that reaches this
		// check always recomputes the viewport.
		if (!IsJustAspect())
		{
			UpdateScreenRate();
		}
	}

	/// <summary>
	/// リターンシーケンス
	/// </summary>
	private IEnumerator ChangeScreen()
	{
		eNow = eMode.MOVE;

		int height = 0;
		int width = 0;

		// 画面の向きに応じて処理を変える
		switch( mOrientation )
		{
			case ScreenOrientation.Portrait:
			case ScreenOrientation.PortraitUpsideDown:
				{

					// フェードインさせる
					Fade.In (0.5f, Color.black);

					// 通常画面に移動
					if (MenuUIRoot.isInstance)
					{
						MenuUIRoot.Instance.Unlock();
					}

					mMovieObj.layer = LayerMask.NameToLayer("UI");

					// 内部設定をRootに持たせる
					mRoot.manualHeight = (int)Configuration.HEIGHT;
					mRoot.manualWidth = (int)Configuration.WIDTH;

					height = (int)mBaseSize.y;
					width = (int)mBaseSize.x;

					// タテ用表示
					mBack.SetActive(false);
					isEnableLetterBox = true;
					mMovieObj.transform.localPosition = mBasePos;
				}
				break;

			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
				{

					// Duration 0 takes Fade's instant branch, so the overlay turns fully opaque
					// black at once.
					Fade.Out (0, Color.black);

					// ヨコ画面に移動
					if (mIsUrawaza && MenuUIRoot.isInstance)
					{
						MenuUIRoot.Instance.Lock();
					}

					mMovieObj.layer = LayerMask.NameToLayer("Movie");

					// 内部設定をRootに持たせる
					mRoot.manualHeight = (int)Configuration.WIDTH;
					mRoot.manualWidth = (int)Configuration.HEIGHT;

					// 動画子オブジェクトのサイズに拡大率をかける
					height = (int)(mBaseSize.y * mMagnification);
					width = (int)(mBaseSize.x * mMagnification);


					// テレビ用の表示
					mBack.SetActive(true);
					isEnableLetterBox = false;
					mMovieObj.transform.localPosition = new Vector3(0, 0, 0);
				}
				break;
		}

		// The wait equals the tween time, so END is set when the scale animation finishes.
		float waitTime = 0.5f;

		// 動画のサイズを変える
		iTween.ScaleTo(mMovieObj, iTween.Hash
				(
					"x", width,
					"y", height,
					"time", waitTime,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutQuart
				) );


		yield return new WaitForSeconds( waitTime );

		eNow = eMode.END;
	}

	/// <summary>
	/// 再生開始 
	/// </summary>
	public void StartMovie()
	{
		Movie.MovieStart( movieID );
	}


	/// <summary>
	/// 一時停止
	/// </summary>
	public void PauseMpvie()
	{
		Movie.MoviePause( movieID );
	}

	/// <summary>
	/// ストップ
	/// </summary>
	public void StopMovie()
	{
		Movie.MovieStop( movieID );
	}

	// ゲームカメラ
	private void UpdateScreenRate()
	{
		Rect rect;

		rect = new Rect();

		//基礎画面サイズの取得
		float baseWith = mRoot.manualWidth;
		float baseHeight = mRoot.manualHeight;


		float nowScreenRate = (float)Screen.width/(float)Screen.height;

		// aspectRate is the reference aspect from the root's manual width and height.
		aspectRate = baseWith / baseHeight;
		// A screen that is narrower than or equal to the reference keeps the full viewport; only a
		// wider screen gets a centred, narrower viewport.
		if(aspectRate > nowScreenRate)
		{
			//リセット前提で行う為0を代入
			rect.x = 0;
			rect.y = 0;
			rect.width = 1.0f;
			rect.height = 1.0f;
		}
		else if(aspectRate < nowScreenRate)
		{
			// 現在の画面の高さから計算される基礎比率の横幅
			float s = Screen.width * baseHeight / Screen.height;
			
			//リセット前提で行う為0を代入
			rect.x = ( s - baseWith ) / s / 2;
			rect.y = 0;
			// s is the reference width at the current screen height. For example, a 1136×640
			// reference on a 2436×1125 screen gives s ≈ 1385.8, x ≈ 0.09 and width ≈ 0.82, leaving
			// equal margins on both sides.
			rect.width = baseWith / s;
			rect.height = 1.0f;
		}
		else
		{
			//リセット前提で行う為0を代入
			rect.x = 0;
			rect.y = 0;
			rect.width = 1.0f;
			rect.height = 1.0f;
		}



		mCamera.rect = rect;
		// ResetAspect makes the camera's aspect follow the new rect. In the wider-screen case that
		// matches aspectRate, so IsJustAspect stops further updates.
		mCamera.ResetAspect();
	}
	
	/// <summary>
	/// カメラにをセットキッカリかどうか
	/// </summary>
	/// <returns><c>true</c>, if aspect was justed, <c>false</c> otherwise.</returns>
	bool IsJustAspect()
	{
		return Mathf.Abs( mCamera.aspect - aspectRate ) < float.Epsilon;
	}


}
