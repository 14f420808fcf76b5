/*
 * Shows the single-player world map as a menu. On Start it pushes itself onto MenuUIRoot, sets the
 * map texture and fills the world list. Stage markers and the character position follow the number
 * of SingleNormal worlds in the my page data. Clicking a world removes this menu and any Stage and
 * Quest menus under it from the stack, then loads MenuStage with the chosen world.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuWorld : MenuBehaviour {
	
	[SerializeField] Transform worldMap;	// x軸・y軸管理
	[SerializeField] Transform worldTop;	// z軸管理
	
	[SerializeField] MenuList		menuList;
	[SerializeField] MenuWorldItem	itemObj;

	[SerializeField] UITexture		textureMap;	//マップのテクスチャ
	[SerializeField] Texture[]		sampleMaptexture;	//マップのテクスチャ
	[SerializeField] Transform		chara;
	[SerializeField]
	private GameObject[] stageObj;

	// Use this for initialization
	void Awake () {
		base.Awake ();
	}
	
	void Start () {
		base.Start ();

		// The menu is pushed with appearAnim true, so it slides in from the right.
		menuRoot.PushMenu( this,null, true );


		textureMap.mainTexture = sampleMaptexture [0];
		InitWorld();

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnWorldClicked( Data_world data )
	{
		// The stack is emptied of these menus before this object is destroyed, so no entry points
		// at a destroyed menu.
		DeleteObject ();

		Hashtable rsvData = new Hashtable();
		rsvData["data_world"] = data;
		menuRoot.LoadMenu("MenuStage",rsvData);

		Destroy(gameObject);
	}

	private void InitWorld()
	{
        List<Data_world> worldlist = null;

		menuRoot.SetPosY( worldMap, menuRoot.global.pointTop2 );

		if (menuRoot.global.mypage != null) {
	
			worldlist = menuRoot.global.mypage.world_list
				.Where (w => w.world_type_cd == WorldTypeCd.SingleNormal).ToList ();
		
			// For example, 3 SingleNormal worlds give now_stage_num 2: markers 0 to 2 are active,
			// the rest are hidden, and the character is placed on marker 2.
			int now_stage_num = menuRoot.global.mypage.world_list
				.Where (w => w.world_type_cd == WorldTypeCd.SingleNormal).Count () - 1;//0スタートだから-1

			for (int i = 0; i < stageObj.Length; i++) {
				if (now_stage_num >= i) {
					stageObj [i].SetActive (true);
				} else {
					stageObj [i].SetActive (false);
				}
				if (now_stage_num == i) {
					chara.localPosition = stageObj [i].transform.localPosition;
				}
			}
		}

		if( worldlist != null )
		{
			List<Data_world> world = worldlist;
			// worldlist is a new list from ToList, so reversing it in place leaves the my page
			// data in its own order.
			world.Reverse();

			// 初期化処理
			menuList.Initialize<MenuWorldItem>(
				this
				,worldTop
				,menuRoot.global.pointBottom1
				,itemObj
				,world!=null ? world.Count : 0
				,delegate(MenuWorldItem item, int cnt) {
					item.Initialize(this, world[cnt]);
				}
				,null // Enabite
				,menuRoot.global.pointBottom2// pointAdd
				,true); // auto_adjust_middle

		}

	}

	public void DeleteObject()
	{
		//Stageとクエストを閉じていなかった（タイトルに戻ったとき
		menuRoot.menuStack.Pop ();
		
		// After this menu is popped, a MenuStage and then a MenuQuest found on top in that order
		// are also popped and destroyed.
		MenuBehaviour menu1 = menuRoot.menuStack.Peek ();
		
		if (menu1 != null) {
			MenuStage menu1a = menu1 as MenuStage;
			if( menu1a != null ){ 
				menuRoot.menuStack.Pop ();
				Destroy(menu1.gameObject);
			}
		}
		
		MenuBehaviour menu2 = menuRoot.menuStack.Peek ();
		if (menu2 != null) {
			MenuQuest menu2a = menu2 as MenuQuest;
			if( menu2a != null ){ 
				menuRoot.menuStack.Pop ();
				Destroy(menu2.gameObject);
			}
		}
	}
}
