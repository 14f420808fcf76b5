/*
 * Base for menu screens: Awake makes sure a MenuUIRoot exists, moves this panel under that root,
 * enables its scripts and hides the panel. Start fades the screen in when needed, shows the panel
 * and, unless the menu is global, passes isMenuDisp to the root's global object.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIPanel))]
public class MenuBehaviour : MonoBehaviour
{
	public string header;	//メニューの見出し

	public UIPanel panel { get; private set; }
	public MenuUIRoot menuRoot	{ get; private set;  }
	public Action<Action> exitCallback { get; set; }
	public Action<Action> homeCallback { get; set; }
	public Action<Action> insMenuCallback { get; set; }//戻るボタンを押したときに挟み込まれる処理

	protected AtlasManager atlasMgr	{ get { return SingletonMonoBehaviour<AtlasManager>.Instance; } }

	protected bool isMenuDisp = true;

	protected bool isGlobal = false;

	
	protected void Awake()
	{
		if(!SingletonMonoBehaviour<MenuUIRoot>.isInstance) 
		{
			var obj = transform.parent.gameObject;
			
			// シーンに存在しないならシーンのルートに、UIルートをくっつける
			obj.AddComponent<MenuUIRoot>();
		}
		
		menuRoot = SingletonMonoBehaviour<MenuUIRoot>.Instance;
		
		// The parent is read before attaching, since Util.Attach changes it, and it is destroyed
		// afterwards only when it is not the root itself.
		var parentObj = transform.parent.gameObject;

		//シーンで設定されたオブジェクトを子に加える
		Util.Attach(menuRoot.transform, transform);
		
		// くっつけても親が異なる場合は、自分の親を削除
		if(parentObj != menuRoot.gameObject)
		{
			Destroy(parentObj);
		}
		
		// スクリプトを有効にしておく
		MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
		
		foreach (MonoBehaviour monoBehaviour in components) 
		{
			monoBehaviour.enabled = true;
		}
	
		panel = gameObject.GetComponent<UIPanel>();
		// The panel stays invisible until Start sets alpha to 1.
		panel.alpha = 0;
	}
	
	protected void Start ()
	{
		if(SingletonMonoBehaviour<Fade>.Instance.fadeStatus == Fade.eFadeStatus.Disp)
		{
			Fade.In(1.0f, Color.black);
		}

		panel.alpha = 1;
		
		if (!isGlobal) {
			menuRoot.global.SetMenuDisp(isMenuDisp, 1f);
		}
	}

	public virtual void OnBack()
	{
	}
}
