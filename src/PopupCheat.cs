/*
 * Freezes a single-player battle, clears the particle systems under UI Camera and shows the
 * Popup/PopupCheat prefab. A button click plays a sound, reads a number from the button's name,
 * passes it to the callback and closes the popup. Battle time is restored only by OnDestroy, which
 * runs when the base close destroys the object.
 */
using Photon;
using UnityEngine;
using System;

public class PopupCheat : Popup
{

	[Header( "---バックの黒背景" )]
	[SerializeField]UISprite mBackSingle;
	[SerializeField]UISprite mBackMulti;

	//-----
	private Action mCallBack;
	private Action<int> mButtonCallBack;

	static GameObject sRoot = null;
	
	public static void Delete()
	{
		if(sRoot !=null)
		{
			Debug.Log("sRoot : " + sRoot);

			Destroy(sRoot);
		}
	}
	
	void OnDestroy()
	{
		// Runs when the base close path destroys the object, restoring battle time.
		CallBack();
	}
	
	public static PopupCheat Create( PopupContinue.eQuestType _type ,Action<int> callback)
	{
		if(null == sRoot)
		{
			var prefab = Resources.Load("UI/UI Root",typeof(GameObject)); 
			sRoot = Instantiate(prefab) as GameObject;
			sRoot.name = "UI Root(Popup)";
			UnityEngine.Object.DontDestroyOnLoad(sRoot);
		}
		var path = "Popup/PopupCheat";
		
		var resource = Resources.Load(path,typeof(GameObject)); 
		var obj = Instantiate(resource) as GameObject;
		
		Util.Attach(sRoot,obj);
		var instance = obj.GetComponent<PopupCheat>();
		instance.Initialize( _type, callback);
		
		//効果音再生
		SoundManager.PlaySE(( uint )SoundEffect.Decision);
		
		return instance;
	}
	
	public void Open()
	{
		OnOpen();
	}

	protected override void openEnd()
	{
		base.openEnd();

	}
	
	void Initialize( PopupContinue.eQuestType _type ,Action<int> callback)
	{
		Debug.Log("PopupContinue.eQuestType : " + _type);

		mButtonCallBack = callback;

		bool isSingle=_type == PopupContinue.eQuestType.single;

		// バック
		mBackSingle.color = new Color( 0.0f, 0.0f, 0.0f, isSingle ? mBackSingle.color.a : 0.01f );
		mBackMulti.enabled = !isSingle;

		Debug.Log("isSingle : " + isSingle);

		if (isSingle)
		{
			BattleTimeManager btime = SingletonMonoBehaviour<BattleTimeManager>.Instance;

			// Restores fixed rates of 1, not the rates in force before the popup opened.
			float mrate = 1;
			float srate = 1;

			// Requires an object named UI Camera in the scene; particles under it are cleared
			// before time stops.
			ParticleSystem[] particles = GameObject.Find("UI Camera").GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem component in particles)
			{
				component.Clear();
			}
			btime.SetMasterTimeRate(0);
			btime.SetTimeScale(0);
			
			mCallBack = () => {
				
				btime.SetMasterTimeRate(mrate);
				btime.SetTimeScale(srate);
			};
		}
		
		Open();

	}

	void CallBack()
	{

		if( mCallBack != null )
		{
			mCallBack();
			mCallBack = null;
		}

	}

	public void OnClicked()
	{
		//効果音再生
		SoundManager.PlaySE(( uint )SoundEffect.Decision);

		// Button names must be prefix_number with the number in 0..255: a button named Button_3
		// passes 3, and any other shape makes Parse or the index throw.
		byte i = Byte.Parse(UIButton.current.name.Split('_')[1]);
		Debug.Log("buttonId" + i);
		mButtonCallBack(i);
		OnClose();
	}
}
