/*
 * Shows one retire popup under a shared UI root that survives scene loads, and reports the pressed
 * button id. Create returns null while the static gobj is set. Otherwise it builds the root once,
 * instantiates the prefab and calls Initialize. For single-player quests, Initialize freezes
 * BattleTimeManager and stores a lambda that restores both rates to 1. CallBack runs that lambda
 * only for id 1 and clears it in every case, so OnDestroy restores time only if no click consumed
 * it first.
 */
using UnityEngine;
using System;

public class PopupRetire : Popup
{
	[Header("---バックの黒背景")]
	[SerializeField]
	private UISprite mBackSingle = null;
	[SerializeField]
	private UISprite mBackMulti = null;
	
	private static GameObject gobj = null;
	
	private Action mCallBack = null;
	private Action<int> mButtonCallBack = null;

	private static GameObject sRoot = null;
	
	public static void Delete()
	{
		if (sRoot != null)
		{
			Destroy(sRoot);
		}
	}
	
	void OnDestroy()
	{
		CallBack(1);
	}

	public static PopupRetire Create(PopupContinue.eQuestType _type, Action<int> callback)
	{
		if (gobj != null)
		{
			return null;
		}
		
		if (null == sRoot)
		{
			UnityEngine.Object prefab = Resources.Load("UI/UI Root", typeof(GameObject));
			sRoot = Instantiate(prefab) as GameObject;
			sRoot.name = "UI Root(Popup)";
			DontDestroyOnLoad(sRoot);
		}
		
		UnityEngine.Object prefabObj = Resources.Load ("Popup/PopupRetire", typeof(GameObject));
		gobj = Instantiate (prefabObj) as GameObject;
		Util.Attach (sRoot, gobj);
		PopupRetire retire = gobj.GetComponent<PopupRetire>();
		retire.Initialize(_type, callback);
		
		SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4 );
		
		return retire;
	}

	public void Open()
	{
		OnOpen ();
	}

	protected override void openEnd()
	{
		base.openEnd();
	}

	void Initialize(PopupContinue.eQuestType _type, Action<int> callback)
	{
		mButtonCallBack = callback;
		
		bool _is_single = (_type == PopupContinue.eQuestType.single);
		// Single mode keeps the prefab's back alpha; multi mode makes it nearly transparent and
		// enables the multi back.
		mBackSingle.color = new Color(0f,0f,0f,_is_single ? mBackSingle.color.a : 0.01f);
		mBackMulti.enabled = !_is_single;
		
		if( _is_single )
		{
			BattleTimeManager btime = SingletonMonoBehaviour<BattleTimeManager>.Instance;
			btime.SetMasterTimeRate(0f);
			btime.SetTimeScale(0f);
			mCallBack = () =>
			{
				btime.SetMasterTimeRate(1f);
				btime.SetTimeScale(1f);
			};
		}

		Open();
	}
	
	void CallBack(byte id=1)
	{
		if(mCallBack != null)
		{
			if(id==1)
			{
				mCallBack();
			}
			mCallBack = null;
		}
	}

	public void OnClicked()
	{
		SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4 );
		
		// The id is the button object's name after the first underscore, so a button named "Btn_2"
		// gives 2; a name with no underscore throws.
		byte id = byte.Parse(UIButton.current.name.Split(new char[]{'_'})[1]);
		
		CallBack(id);
		mButtonCallBack(id);

		OnClose();
	}
	
	public static void Close()
	{
		if (gobj != null)
		{
			gobj.GetComponent<PopupRetire>().OnClose();
		}
	}
}
