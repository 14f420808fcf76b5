/*
 * Shows a native web view inside an NGUI frame. Awake installs WebMediator; Start shows it and
 * pops the frame in with a scale tween. Initialize, which the caller runs, stores the close
 * callback and camera, places the frame corners and attaches the object under a UI root. Every
 * frame, Update spins the loading icon and turns the corner positions into screen margins for the
 * web view. Delete runs the callback, hides the view and scales the frame down, and closeEnd
 * destroys it when that tween finishes.
 */
using System;
using UnityEngine;

public class UtilWebView : MonoBehaviour
{
	// インスペクタから読み込み
	[SerializeField]
	private UnityEngine.Camera 	uiCamera = null;

	[SerializeField]
	private Transform 			topLeft = null;

	[SerializeField]
	private Transform			bottomRight = null;

	[SerializeField]
	private UISprite 			backGround = null;

	[SerializeField]
	private Transform			closeButton = null;

	[SerializeField]
	private UILabel 			title = null;

	[SerializeField]
	private Transform 			loading = null;

	[SerializeField]
	private GameObject 			tweenParent = null;
	
	// コールバック
	private System.Action callBack;


	/// <summary>
	/// 回転用タイマー
	/// </summary>
	float mRollTime;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Clears the cache when the object wakes, so each opened view starts without cached pages.
		WebMediator.Install ();
		WebMediator.SetClearCache();
	}

	// Use this for initialization
	void Start ()
	{
		WebMediator.Show ();

		// Starts at zero scale on x and y so the easeOutBack tween grows the frame to full size. Z
		// stays 1.
		tweenParent.transform.localScale = new Vector3(0, 0, 1);
		iTween.ScaleTo( tweenParent, iTween.Hash (
			"x", 1f,
			"y",1f,
			"time", 0.3f,
			"easeType", "easeOutBack"
			)
		);
	}

	/// <summary>
	/// Initializes the UI.
	/// </summary>
	/// <param name="camera">Camera.</param>
	/// <param name="topTra">Top.</param>
	/// <param name="bottomTra">Bottom.</param>
	/// <param name="call">Call.</param>
	/// <param name="_title">Title.</param>
	public void Initialize ( UnityEngine.Camera camera, Vector3 topTra, Vector3 bottomTra, System.Action call, string _title )
	{
		// Update reads uiCamera, topLeft and bottomRight every frame. Any of them left null before
		// then will fail there.
		callBack = call;		
		uiCamera = camera;		
		title.text = _title;
		// The web view corners are inset 15 units from the frame sides, and 65 from the top to
		// leave room for the title.
		topLeft.position = new Vector3(topTra.x+15, topTra.y-65);
		bottomRight.position = new Vector3(bottomTra.x-15, bottomTra.y+15);
		// Drops z so only x and y go into the size below.
		topTra = new Vector3(topTra.x,topTra.y);
		bottomTra = new Vector3(bottomTra.x,bottomTra.y);
		// Adding absolute values gives the span between the corners only when they lie on opposite
		// sides of zero, for example x -300 and 300 gives width 600.
		backGround.width = (int)(Mathf.Abs(topTra.x) + Mathf.Abs(bottomTra.x));
		backGround.height = (int)(Mathf.Abs(topTra.y) + Mathf.Abs(bottomTra.y));
		closeButton.position = new Vector3(0,bottomTra.y);
		title.transform.position = new Vector3(title.transform.position.x,topTra.y-30);

		// Uses MenuUIRoot when one exists. Otherwise it looks up an object named "UI Root", which
		// must be in the scene.
		if ( MenuUIRoot.isInstance ) {
			Util.Attach ( MenuUIRoot.Instance.transform, this.transform );
		} else {
			Util.Attach (GameObject.Find("UI Root").transform,this.transform);
		}
		
	}

	/// <summary>
	/// タイトルの更新
	/// </summary>
	/// <param name="_title"></param>
	public void UpdateTitle(string _title)
	{
		title.text = _title;
	} 


	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// No margins are set until a WebMediator instance exists.
		if ( WebMediator.Instance == null ) {
			return;
		}
		
		// 回転アニメーション
		mRollTime = Mathf.Repeat ( mRollTime + Time.deltaTime, 1.0f );
		// Mathf.Repeat keeps mRollTime within [0,1), so the icon turns one full clockwise circle
		// per second.
		loading.localRotation = Quaternion.Euler ( 0.0f, 0.0f, -360.0f*(mRollTime/1.0f) );
		
		Vector3 leftGo = uiCamera.WorldToScreenPoint( topLeft.position );
		Vector3 rightBo = uiCamera.WorldToScreenPoint( bottomRight.position );
		
		// Screen coordinates start at the bottom left, so top and right are measured from the far
		// edges. On a 1080×1920 screen, topLeft at (100,1800) gives left 100 and top 120.
		WebMediator.SetMargin(
			(int)leftGo.x,
			Screen.height - (int)leftGo.y,
			Screen.width - (int)rightBo.x,
			(int)rightBo.y
		);
	
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable ()
	{
		// Shows the view again when the object is re-enabled. OnDisable hides it.
		WebMediator.Show ();
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable ()
	{
		WebMediator.Hide (true);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy ()
	{
		WebMediator.Hide (true);
	}

	/// <summary>
	/// 消す
	/// </summary>
	public void Delete()
	{
		SoundManager.PlaySE ( 7u, false );

		if ( callBack != null ) {
			callBack ();
		}
		
		// Called directly so the native view is hidden at once, before the 0.2-second shrink tween
		// plays.
		OnDestroy ();

		iTween.ScaleTo ( tweenParent, iTween.Hash (
			"x", 0.0f,
			"y",0.0f,
			"time", 0.2f,
			"easeType", "easeInBack",
			"oncomplete", "closeEnd",
			"oncompletetarget", this.gameObject)
		);
	}

	/// <summary>
	/// Called by iTween by name through "oncomplete" on this gameObject, so renaming it silently
	/// stops the destroy.
	/// </summary>
	private void closeEnd ()
	{
		UnityEngine.GameObject.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Loads the URL.
	/// </summary>
	/// <param name="url">URL.</param>
	public void LoadUrl(string url)
	{
		WebMediator.LoadUrl (url);
		// Runs after LoadUrl so the page is drawn over a transparent background.
		WebMediator.MakeTransparentWebViewBackground();
	}

	
}
