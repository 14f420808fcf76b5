/*
 * Builds and runs a crafting menu for one factory code. Start sets the header and filters the
 * recipe master down to recipes of that code whose open level has been reached, then hands them to
 * InitRecipeList. InitRecipeList starts building atlases without waiting, fills the scrolling
 * list, and starts a WaitAtlas coroutine per item that polls until that item's atlas exists.
 * Clicking a recipe opens a popup fed by GetRecipeCurrentNum, and confirming sends a makeItem
 * request. The response is merged into the shared mypage data before the list is rebuilt. The
 * isButtonPush flag is cleared every Update, so at most one click is accepted per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレハブ
/// </summary>
public class MenuItemCreate : MenuKingdomBehaviour {

	/// <summary>
	/// ボタンが押されたか
	/// </summary>
	bool isButtonPush = false;

	/// <summary>
	/// 一覧上部座標
	/// </summary>
	[HeaderAttribute("---共通パラメータ")]
	[SerializeField] private Transform listTop;

	/// <summary>
	/// 一覧下部座標
	/// </summary>
	[SerializeField] private Transform listBottom;

	/// <summary>
	/// 精製ウィンドウPrefab
	/// </summary>
	[HeaderAttribute("---精製ウィンドウPrefab")]
	[SerializeField] private GameObject prefRecipePopup;

	/// <summary>
	/// レシピの一Itemのプレハブ
	/// </summary>
	[HeaderAttribute("---レシピリスト用アイテム")]
	[SerializeField] private MenuRecipeListItem recipeListItem;

	/// <summary>
	/// レシピ一覧
	/// </summary>
	[HeaderAttribute("---レシピリスト用アイテム")]
	[SerializeField] private MenuList recipeList;

	/// <summary>
	/// レシピ一覧のスクロールビュー
	/// </summary>
	[HeaderAttribute("---レシピリスト用スクロールビュー")]
	[SerializeField]private UIScrollView scrollView;

	/// <summary>
	/// 精製ウィンドウのタイトル
	/// </summary>
	[SerializeField] [HeaderAttribute("---精製ウィンドウタイトル")]private string title;

	/// <summary>
	/// 精製ボタンの文字列
	/// </summary>
	[SerializeField] [HeaderAttribute("---精製ボタン文字列")]private string buttonString;

	/// <summary>
	/// 別途アトラスを使用するレシピ用のマルチアトラス
	/// </summary>
	MultiAtlas recipeAtlasData = new MultiAtlas();

	/// <summary>
	/// 初期化が呼ばれたか
	/// </summary>
	private bool isInitEnd = false;

	/// <summary>
	/// Factory code that selects which recipes are listed and which header is shown. It is 1 here,
	/// and MenuJewelCreate overrides it to 2.
	/// </summary>
	protected virtual uint factory_cd{
		get{
			return 1;
		}
	}

	/// <summary>
	/// Zero is the display time passed with this menu's NPC message to the shared NPC character in
	/// SetNpcMessage.
	/// </summary>
	public override float npcMessageDispTime {
		get {
			return 0.0f;
		}
	}

	void Awake () {
		base.Awake();
	}

	// Use this for initialization
	void Start () {
		base.Start();

		// Only codes 1 and 2 set a header; any other code leaves header unchanged before it is
		// passed to SetHeader.
		if (factory_cd == 1) {
			header = UtilText.GetText("Kingdom_ItemCreate");
		} else if (factory_cd == 2) {
			header = UtilText.GetText("Kingdom_JewelCreate");
		}
		menuRoot.global.SetHeader(header);
		// A recipe is listed only when its factory_cd matches and its own factory's level has
		// reached open_lv. For example, open_lv 3 is hidden at factory level 2 and shown at level
		// 3.
		var factoryRecipeList = Global.master<mst_factory_recipe>().list.FindAll(
			(x)=>{ return x.open_lv <= kingdomCommon.GetFactoryLevel(x.factory_cd) && x.factory_cd == factory_cd; });
		StartCoroutine(InitRecipeList(factoryRecipeList));
	}
	
	// Update is called once per frame
	void Update () {
		// Clearing the flag each frame lets IsButtonPush accept one click per frame and drop any
		// further clicks in that same frame.
		if (isButtonPush == true) {
			isButtonPush = false;
		}
	}

	void OnDestroy () {
		// Releases the atlases that CreateRecipeAtlas built into recipeAtlasData.
		recipeAtlasData.Destroy();
	}

	/// <summary>
	/// スタックプッシュのコールバック
	/// </summary>
	public override void PushCallback () {
		base.PushCallback();
	}
	
	/// <summary>
	/// ボタンのタッチ制御を行う
	/// </summary>
	/// <returns><c>true</c>, if button push is 操作キャンセル, <c>false</c> otherwise.</returns>
	bool IsButtonPush()
	{
		// Returns true (cancel) when a click was already taken this frame; otherwise it claims the
		// frame and returns false.
		if( isButtonPush == true )	return true;
		isButtonPush = true;
		return false;
	}

	/// <summary>
	/// Counts how many of the recipe's product the player holds. It gathers matching entries from
	/// the mypage list chosen by present_cd, then adds each entry's "count" field, or 1 for an
	/// entry without one. For example, two stacks with counts 3 and 4 give 7, and three matching
	/// cards give 3. Present codes outside the four cases give 0.
	/// </summary>
	public uint GetRecipeCurrentNum (mst_factory_recipe factory_recipe) {
		List<DataBase> presentList = new List<DataBase>();
		uint currentNum = 0;
		ulong presentId = factory_recipe.present_id;
		switch ((ePresentCD)factory_recipe.present_cd) {
		case ePresentCD.Card:
			foreach( Data_card data in menuRoot.global.mypage.card_list.FindAll((Data_card x) => { return x.mst_card_id == presentId; })) {
				presentList.Add(data);	
			}
			break;
		case ePresentCD.Jewel:
			foreach( Data_jewel data in menuRoot.global.mypage.jewel_list.FindAll((Data_jewel x) => { return x.mst_jewel_id == presentId; })) {
				presentList.Add(data);	
			}
			break;
		case ePresentCD.Material:
			foreach( Data_material data in menuRoot.global.mypage.material_list.FindAll((Data_material x) => { return x.mst_material_id == presentId; })) {
				presentList.Add(data);	
			}
			break;
		case ePresentCD.Item:
			foreach( Data_item data in menuRoot.global.mypage.item_list.FindAll((Data_item x) => { return x.mst_item_id == presentId; })) {
				presentList.Add(data);	
			}
			break;
		}
		foreach (DataBase database in presentList) {
			if (database.Contains("count")) {
				currentNum += database.getValue<uint>("count");
			} else {
				currentNum += 1;
			}
		}
		return currentNum;
	}

	/// <summary>
	/// 必要なレシピアトラスを作る
	/// </summary>
	/// <returns>The recipe atlas.</returns>
	/// <param name="canCreateRecipeList">Can create recipe list.</param>
	IEnumerator CreateRecipeAtlas(List<mst_factory_recipe> canCreateRecipeList) {
		List<string> names = new List<string>();
		names.Add("box_list01");
		// A null list or a null recipe is skipped, so only the atlas creation and texture loading
		// below run for it.
		if (canCreateRecipeList != null) {
			foreach(var recipe in canCreateRecipeList) {
				if (recipe == null) {
					continue;
				}
				// Each recipe registers its product texture under its present code, and the
				// texture of each nonzero material id in slots 0 to 4 under code 3.
				string name = recipe.GetPresentTexItemName();
				recipeAtlasData.AddName(recipe.present_cd, name);
				for(int i = 0 ; i < 5 ; i ++) {
					ulong materialId = recipe.GetMaterialId(i);
					if(materialId > 0) {
						recipeAtlasData.AddName(3, GuardiansUtil.GetTexMaterialName(materialId));
					}
				}
			}
		}
		// Atlases are sized to the list item's icon dimensions, and the coroutine then waits until
		// AddTexture has finished.
		int width = (int)recipeListItem.iconWidth;
		int height = (int)recipeListItem.iconHeight;
		recipeAtlasData.CreateRecipeAtlases(width, height);
		yield return StartCoroutine(recipeAtlasData.AddTexture(this));
	}
	
	/// <summary>
	/// レシピリストの初期化
	/// </summary>
	IEnumerator InitRecipeList(List<mst_factory_recipe> canCreateRecipeList) {
		// Atlas building is not awaited, so list items can be created before their atlases exist;
		// WaitAtlas covers that gap.
		StartCoroutine(CreateRecipeAtlas(canCreateRecipeList));

		// When no bottom anchor is assigned, the global pointBottom2 is used. The callback builds
		// list item cnt from the recipe at the same index.
		recipeList.Initialize<MenuRecipeListItem>(this, listTop, listBottom != null ? listBottom : menuRoot.global.pointBottom2, recipeListItem, 
			canCreateRecipeList.Count, (item, cnt)=>{
				mst_factory_recipe recipe = canCreateRecipeList[cnt];
				UIAtlas atlas = recipeAtlasData.GetAtlas(recipe.present_cd, recipe.GetPresentTexItemName());
				item.Initialize(atlas, this, recipe);
				// The atlas given to Initialize just above may still be null; WaitAtlas supplies
				// it once it exists.
				StartCoroutine(WaitAtlas(recipe, item));
			}, null, menuRoot.global.pointBottom2, true);

		// Applies the depth passed in by the opening menu to the scroll view's panel. MenuKingdom
		// passes the common panel's depth minus one.
		object last_depth = menuRoot.LastData ("depth");
		if (last_depth != null) {
			this.scrollView.gameObject.GetComponent<UIPanel>().depth = (int)last_depth;
		}
		// isInitEnd is set one frame later, so OnEnable rebuilds the list only after this first
		// build has run.
		yield return null;
		isInitEnd = true;
	}

	//アイテムデータを変更できるようにする
	IEnumerator WaitAtlas(mst_factory_recipe _recipe, MenuRecipeListItem _item)
	{
		// Polls once per frame until the atlas for this recipe's product exists, then lets the
		// item apply it. The loop continues for as long as the atlas stays missing.
		string name = _recipe.GetPresentTexItemName ();
		UIAtlas atlas = recipeAtlasData.GetAtlas (_recipe.present_cd, name);
		while(atlas == null){
			atlas = recipeAtlasData.GetAtlas (_recipe.present_cd, name);
			yield return null;
		}
		StartCoroutine(_item.WaitAtlas(atlas));
	}
	
	/// <summary>
	/// レシピをクリック
	/// </summary>
	/// <param name="recipeItem">Recipe item.</param>
	public void OnRecipeItemClicked (MenuRecipeListItem recipeItem) {
		if (IsButtonPush() == true) {
			return;
		}
		bool isCreate = true;

		// For the jewel factory (code 2), crafting is blocked when the held jewel count has
		// reached MAX_POSSESSION_JEWEL. The alert's Ok button parents the kingdom common under
		// this menu and opens the jewel sell menu instead.
		if (factory_cd == 2) {
			uint jewelCount = (uint)menuRoot.global.mypage.jewel_list.Count;
			if (jewelCount >= Configuration.MAX_POSSESSION_JEWEL) {
				isCreate = false;
				PopupAlert.CreateOkNg(UtilText.GetText("Kingdom_JewelCreate"), UtilText.GetText("Popup_JewelCreate_Error", "BOXに空きがありません。 \nジュエルの返還を行ってください。"), (_id) => {
					switch (_id) {
						case (int)PopupAlert.eButton.Ok:
							kingdomCommon.SetParent(this.transform);
							menuRoot.LoadMenu("MenuWarehouseJewelSell", null);
							menuRoot.global.changeBackObj(false);
							break;
						}
					}, UtilText.GetText("PopUp_JewelSell_Sell", string.Empty),UtilText.GetText("PopUp_Back", string.Empty));
			}
		}

		if (isCreate == false) {
			return;
		}

		// A new popup is instantiated and attached under the global root for each click. Its first
		// callback updates the list item's shown count, and its second sends the craft request
		// with the chosen count.
		GameObject recipeGO = (GameObject)GameObject.Instantiate(prefRecipePopup);
		Util.Attach(menuRoot.global.transform, recipeGO.transform);
		MenuRecipePopup recipePopup = recipeGO.GetComponent<MenuRecipePopup>();

		recipePopup.Open(Global.GetText(title), Global.GetText(buttonString), 
			GetRecipeCurrentNum(recipeItem.recipe), recipeItem.recipe, recipeAtlasData, 
		            (count) => {
							recipeItem.SetCurrentNum(count);
						},
						(count) => {
							CallMakeItemApi(recipeItem.recipe.mst_factory_recipe_id, count);
						});
	}

	/// <summary>
	///レスポンスを格納する
	/// </summary>
	/// <param name="_database">Database.</param>
	void UpdateData( DataBase _database )
	{
		// Each section present in the response is merged into the shared mypage data, and missing
		// sections are left as they were. Only user_data also refreshes the global mypage display.
		if(_database.Contains( "user_data" )){
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.User_data);
			menuRoot.global.updateMypage(menuRoot.global.mypage);
		}
		if(_database.Contains( "card_list" )){
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Card_list);
		}
		if(_database.Contains( "item_list" )){
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Item_list);
		}
		if(_database.Contains( "jewel_list" )){
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Jewel_list);
		}
		if(_database.Contains( "material_list" )){
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Material_list);
		}
	}

	/// <summary>
	/// OnEnable
	/// </summary>
	void OnEnable () {
		// The first enable is skipped because Start does the first build. Later re-enables rebuild
		// the list using the current factory levels.
		if (this.isInitEnd == false) {
			return;
		}
		var factoryRecipeList = Global.master<mst_factory_recipe>().list.FindAll(
			(x)=>{ return x.open_lv <= kingdomCommon.GetFactoryLevel(x.factory_cd) && x.factory_cd == factory_cd; });
		StartCoroutine(InitRecipeList(factoryRecipeList));
	}

	/// <summary>
	/// Api
	/// </summary>
	/// <param name="mst_factory_recipe_id">Mst factory recipe identifier.</param>
	/// <param name="count">Count.</param>
	void CallMakeItemApi (ulong mst_factory_recipe_id,uint count){
		// The menu stays locked until the success callback unlocks it. The request carries the
		// user id, the recipe id and the count.
		menuRoot.Lock();
		System.Collections.Hashtable	param = new System.Collections.Hashtable(){
			{ "usr_user_id", Global.user.id },
			{ "mst_factory_recipe_id", mst_factory_recipe_id },
			{ "count", count},
		};
		Api.Request( "kingdom/makeItem", param,
		            (result) => {
						DataBase database;
						database = new DataBase( result );
						UpdateData(database);
						// After the merge, the list is rebuilt so that newly opened recipes and
						// updated held counts appear.
						var factoryRecipeList = Global.master<mst_factory_recipe>().list.FindAll(
							(x)=>{ return x.open_lv <= kingdomCommon.GetFactoryLevel(x.factory_cd) && x.factory_cd == factory_cd; });
						StartCoroutine(InitRecipeList(factoryRecipeList));
						menuRoot.Unlock();
					},
			         FailedMakeItem
					 );
	}
	/// <summary>
	/// 失敗した際の処理
	/// </summary>
	/// <returns>The make item.</returns>
	private IEnumerator FailedMakeItem() {
		// On failure, every recipe item in the list has its count recomputed from the holdings,
		// replacing any count the popup set.
		foreach(MenuListItem item in recipeList.list) {
			MenuRecipeListItem recipeItem = item as MenuRecipeListItem;
			if (recipeItem != null) {
				recipeItem.SetCurrentNum(GetRecipeCurrentNum(recipeItem.recipe));
			}
		}
		yield break;
	}
}
