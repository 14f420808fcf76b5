/*
 * Runs the guardian card detail menu. Awake reads the card, the draw pattern and the evolution
 * flag that were handed over through menuRoot.LastData. Start configures the MenuGuardianDetail
 * view, and DataSetup loads card textures into an atlas before giving the view the data for the
 * reinforcement, evolution or jewel screen. The view reports back through SetUpSuccess, which goes
 * back, sends the level-up, limit-break-item or evolution request, or loads another menu. Server
 * responses update the shared mypage card, item and deck lists, and _baseCard and its deck copies
 * are then refreshed from those lists. _drawPattern is the shared state that picks the setup
 * branch, the material refresh and the back-button behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class MenuGuardianDetailScene : MenuBehaviour
{
	[SerializeField]
	[Header("---ガーディアン詳細画面")]
	private MenuGuardianDetail guardianDetail;

	[SerializeField]
	[Header("---警告ポップアップ")]
	private GameObject rarityPopupPrefab = null;

	/// <summary>
	/// Created from rarityPopupPrefab the first time a rarity warning is needed, then reused for
	/// later checks.
	/// </summary>
	private RarityWarningPopup _rarityPopupObj = null;

	[SerializeField]
	private GameObject colliderObj = null;

	/// <summary>
	/// BoxCollider2D components on colliderObj; Start enables them only for Evolution_Result, the
	/// one pattern OnEvolutionResultScreenTap acts on.
	/// </summary>
	private BoxCollider2D[] _evolutionResultCollider = null;

	/// <summary>
	/// Material selection state. In Reinforcement_Check it comes from LastData, and ReinforceResult
	/// builds one from the saved materials if it is still null.
	/// </summary>
	private SubWindowAccessUtility _util = null;
	/// <summary>
	/// A new Data_card filled with CopyFrom from the card passed in; stays null when only
	/// mst_card_id was passed.
	/// </summary>
	private Data_card _baseCard = null;
	/// <summary>
	/// Current screen mode. ReinforceResult switches it to Reinforcement_Result, and the animation
	/// callbacks switch it back to Reinforcement_Check.
	/// </summary>
	private MenuGuardianDetail.eDrawPattern _drawPattern;
	private eGuardianDetailPattern _ePattern;
	/// <summary>
	/// Five slots, one per material id of the base card's master data; EvolutionMaterial fills them
	/// and ApiEvolution reads them.
	/// </summary>
	private List<Data_card> _evolutionMatList = null;
	/// <summary>
	/// Master card id that is shown when no Data_card was handed over.
	/// </summary>
	private ulong _mst_card_id;

	[SerializeField]
	[Header("---フェードに使用する所要時間(In, Out共通)")]
	private float fadeTime = 1.0f;
	/// <summary>
	/// Set at the end of Start; OnEnable and OnFavoriteClicked do nothing before then.
	/// </summary>
	private bool _isInitEnd = false;

	/// <summary>
	/// Texture names to put into the card atlas; CreateCardAtlas loads exactly these names.
	/// </summary>
	private List<string> _readCardName = new List<string>();
	private List<Data_card> _materialCardList = new List<Data_card>();
	/// <summary>
	/// Holds the material list during the item limit-break flow; ApiReinforcement empties it on
	/// every call.
	/// </summary>
	private List<Data_card> _tmpMaterialCardList = new List<Data_card>();

	/// <summary>
	/// A non-zero value is a resource key that OnDestroy must release.
	/// </summary>
	private ulong _texKey = 0;
	/// <summary>
	/// When true, Start shows the evolution target (evolution_mst_card_id) instead of the card
	/// itself.
	/// </summary>
	private bool _isEvolution = false;

	//---------------------------------------------------------
	//　Awake
	//---------------------------------------------------------
	private void Awake()
	{
		base.Awake();

		// Each optional value is cast only when LastData returned something, so a field keeps its
		// default when its key was not passed.
		object drawpatternObj = this.menuRoot.LastData( "eDrawPattern" );
		if ( drawpatternObj != null ) {
			this._drawPattern = ( MenuGuardianDetail.eDrawPattern )drawpatternObj;
		}

		// The object name is derived from the draw pattern, so it has to be set after _drawPattern
		// is read.
		this.gameObject.name = GuardianDetailPatternEx.GetPatternObjectName( this._drawPattern );
		
		Data_card targetCard = this.menuRoot.LastData( "Data_card" ) as Data_card;
		if (targetCard != null) {
			this._baseCard = new Data_card();
			this._baseCard.CopyFrom(targetCard);
		}

		// Without a Data_card the screen works from a master card id, so the caller must have
		// passed mst_card_id in that case.
		if (this._baseCard == null)
		{
			object mst_card_id = this.menuRoot.LastData("mst_card_id");
			this._mst_card_id = ( ulong )mst_card_id;
		}

		// Defaults to Now unless the caller passed a pattern.
		this._ePattern = eGuardianDetailPattern.Now;
		drawpatternObj = null;
		drawpatternObj = this.menuRoot.LastData( "eGuardianDetailPattern" );
		if ( drawpatternObj != null ) {
			this._ePattern = ( eGuardianDetailPattern )drawpatternObj;
		}

		drawpatternObj = null;
		drawpatternObj = this.menuRoot.LastData( "isEvolution" );
		if ( drawpatternObj != null ) {
			this._isEvolution = ( bool )drawpatternObj;
		} else {
			this._isEvolution = false;
		}
		//---------------------------
		// チュートリアル用.
		//---------------------------
		if ( TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.GachaResult ) ) {
			MenuTutorial.Instance.GachaResult();
		}
	}

	//---------------------------------------------------------
	//　Start
	//---------------------------------------------------------
	private void Start()
	{
        base.Start();
		// 戻るボタンが押されたらExitで前処理.
		exitCallback = ExitCallback;

		// Chooses what the view shows. With _isEvolution it shows the evolution target id with the
		// base card's limit-break count. Otherwise it shows the owned card's own master id, or the
		// bare mst_card_id with a count of 0 when there is no owned card.
		if (!this._isEvolution) {
			if (this._baseCard != null) {
				this.guardianDetail.SetMasterData(this._baseCard.mst.mst_card_id, this._drawPattern, this._baseCard.limit_break_count);
			} else {
				this.guardianDetail.SetMasterData(this._mst_card_id, this._drawPattern, 0);
			}
		} else {
			// An evolution preview needs an owned card in _baseCard.
			this.guardianDetail.SetMasterData(this._baseCard.mst.evolution_mst_card_id, this._drawPattern, this._baseCard.limit_break_count);
		}

		// test is handed to PushMenu as a callback; it starts Setup, which runs Init to open the
		// view.
		this.menuRoot.PushMenu(this, test, true);
        menuRoot.global.SetBackButton(true);

		// The detail view sits one above this panel and its parameter part one above that; for
		// example, a panel depth of 10 gives depths 11 and 12.
		this.guardianDetail.depth = this.panel.depth + 1;
		this.guardianDetail.setParamDepth = this.guardianDetail.depth + 1;
		this._evolutionResultCollider = this.colliderObj.GetComponents<BoxCollider2D>();
		for (int i = 0; i < this._evolutionResultCollider.Length; ++i)
		{
			this._evolutionResultCollider[i].enabled = this._drawPattern == MenuGuardianDetail.eDrawPattern.Evolution_Result;
		}

		this.guardianDetail.DrawChange(this._baseCard, this._drawPattern, this._isEvolution, this._mst_card_id);
		// DataSetup loads textures asynchronously, and _isInitEnd is set as soon as it starts, not
		// after it finishes.
		StartCoroutine(DataSetup());
		this._isInitEnd = true;
	}

	//戦闘画面のフェードが終了した瞬間にStartが呼ばれるため、コルーチンの処理が終了しない

	public void test()
	{
		StartCoroutine(Setup());
	}

	private IEnumerator Setup()
	{
		// Init only starts the Open coroutine and yields one frame, so this wait ends before Open
		// completes.
		yield return StartCoroutine(Init(this._baseCard, this._ePattern));

	}

	//---------------------------------------------------------
	// 削除時にアンロード
	//---------------------------------------------------------
	private void OnDestroy()
	{
		// Unloads once and then zeroes the key, so a second call does nothing.
		if( this._texKey != 0 ){
			ResourcesLoad.Unload( _texKey );
			this._texKey = 0;
		}
	}

	//---------------------------------------------------------
	//　コルーチン
	//---------------------------------------------------------
	IEnumerator Init(Data_card _card, eGuardianDetailPattern _ePattern)
	{
		// With an owned card, the view opens in the requested pattern with a callback that reloads
		// MenuGuardianDetail using the hashtable it passes. With only a master id, the view opens
		// in Init / Detail mode.
		if(_card != null)
		{
			StartCoroutine(this.guardianDetail.Open(_card, _ePattern, this._drawPattern, this._isEvolution, (_hash) => {
				this.menuRoot.LoadMenu("MenuGuardianDetail", _hash);
			}));
		}
		else
		{
			StartCoroutine(this.guardianDetail.Open(this._mst_card_id, eGuardianDetailPattern.Init, MenuGuardianDetail.eDrawPattern.Detail));
		}
		yield return null;
	}

	//---------------------------------------------------------
	//　情報取得後の再描画
	//---------------------------------------------------------
	private void OnEnable()
	{
		// The first OnEnable runs before Start sets _isInitEnd, so it is skipped. It is also
		// skipped whenever global or mypage is missing, and later enables refresh the material
		// cards.
		if ( this.menuRoot.global != null && this.menuRoot.global.mypage != null && this._isInitEnd )
		{
			StartCoroutine(EnableMaterialCards());
		}
	}

	//---------------------------------------------------------
	//　素材カードの再描画
	//---------------------------------------------------------
	private IEnumerator EnableMaterialCards()
	{
		// Switches on the view's drawPattern, not on _drawPattern.
		switch (this.guardianDetail.drawPattern)
		{
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			// Re-syncs the selected materials against the latest owned card list and recalculates
			// before the texture names are gathered.
			this._util.UpdateMaterialCard(menuRoot.global.mypage.card_list);
			this._util.Calculcate();
			this._materialCardList.Clear();
			this._materialCardList.AddRange(this._util.cardList.ToArray());
			// Appends to the names already loaded. A material name is added only when it is not in
			// the list yet, so two copies of the same card need one texture.
			this._readCardName.Add(GuardiansUtil.GetTexCardName(this._baseCard));
			foreach (Data_card _card in this._materialCardList)
			{
				if (_card == null)
				{
					continue;
				}
				string name = GuardiansUtil.GetTexCardName(_card);
				if (!this._readCardName.Contains(name))
				{
					this._readCardName.Add(name);
				}
			}
			yield return StartCoroutine(CreateCardAtlas());
			this.guardianDetail.UpdateReinforcementMaterial(this._util, this._baseCard, this.atlasMgr.cardAtlas, SetUpSuccess);
			break;

		case MenuGuardianDetail.eDrawPattern.Evolution_Check:
			// Reloads the base card from the latest owned list by user card id, so the material
			// search below sees current values.
			this._baseCard.CopyFrom(menuRoot.global.mypage.card_list.FirstOrDefault(n => n.usr_user_card_id == this._baseCard.usr_user_card_id));
			this.guardianDetail.UpdateEvolutionCard(this._baseCard);
			ArrayList tmpArrayList = this.EvolutionMaterial();
			this._readCardName.Clear();
			// Slot 0 of the name list is the blank texture. Each of the five material entries then
			// adds the texture for its own card or, when the entry is a bare id, the texture for
			// that master id.
			this._readCardName.Add("blank_card");
			foreach (object _obj in tmpArrayList)
			{
				Data_card _card = _obj as Data_card;
				if (_card != null)
				{
					this._readCardName.Add(GuardiansUtil.GetTexCardName(_card));
				}
				else
				{
					// Entries that are not cards are the boxed ulong master ids that
					// EvolutionMaterial puts into unfilled slots.
					ulong id = (ulong)_obj;
					this._readCardName.Add(GuardiansUtil.GetTexCardName(id));
				}
			}
			yield return StartCoroutine(CreateCardAtlas());
			this.guardianDetail.UpdateEvolutionMaterialList(tmpArrayList, this.atlasMgr.cardAtlas);
			break;
		}
	}


	/// <summary>
	/// カードアトラスの作成
	/// </summary>
	/// <returns>The card atlas.</returns>
	private IEnumerator CreateCardAtlas()
	{
		// Creates the atlas named CardAtlas and waits until every name in _readCardName has been
		// added, so callers must fill that list first.
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(_readCardName));
	}

	//---------------------------------------------------------
	//　データ取得後、動的に追加したオブジェクトにデータのセット
	//---------------------------------------------------------
	IEnumerator DataSetup()
	{
		// Runs once from Start and follows the pattern read in Awake. Each branch gathers texture
		// names, builds the atlas, and then hands the data together with SetUpSuccess to the view.
		switch (this._drawPattern)
		{
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			// The materials chosen on the material list come back with the card (ReinforcementBackStep).
			this._util = this.menuRoot.LastData("SubWindowAccessUtility") as SubWindowAccessUtility;
			this._materialCardList.Clear();
			this._readCardName.Clear();
			this._readCardName.Add(GuardiansUtil.GetTexCardName(this._baseCard));
			if (this._util != null)
			{
				this._materialCardList.AddRange(this._util.cardList.ToArray());
				foreach (Data_card _card in this._materialCardList)
				{
					if (_card != null && !this._readCardName.Contains(GuardiansUtil.GetTexCardName(_card)))
					{
						this._readCardName.Add(GuardiansUtil.GetTexCardName(_card));
					}
				}
			}
			yield return StartCoroutine(CreateCardAtlas());
			// The limit-break item is looked up by item_cd 2 and item_type_cd 101, first among the
			// user's items and then in master data when the user owns none.
			DataBase item = this.menuRoot.global.mypage.item_list.FirstOrDefault(n => n.mst.item_cd == 2 && n.mst.item_type_cd == 101);
			if (item == null)
			{
				item = Global.master<mst_item>().list.FirstOrDefault(n => n.item_cd == 2 && n.item_type_cd == 101);
			}
			this.guardianDetail.ReinforceSetup(this.menuRoot.global.mypage.user_data, this.atlasMgr.cardAtlas, item, this._util, SetUpSuccess);
			break;

		case MenuGuardianDetail.eDrawPattern.Evolution_Check:
			ArrayList tmpArrayList = this.EvolutionMaterial();
			this._readCardName.Clear();
			this._readCardName.Add("blank_card");
			foreach (object _obj in tmpArrayList)
			{
				Data_card _card = _obj as Data_card;
				this._readCardName.Add(_card != null ? GuardiansUtil.GetTexCardName(_card) : GuardiansUtil.GetTexCardName((ulong)_obj));
			}
			yield return StartCoroutine(CreateCardAtlas());
			this.guardianDetail.EvolutionSetup(tmpArrayList, this.menuRoot.global.mypage.user_data, this.atlasMgr.cardAtlas, SetUpSuccess);
			break;

		case MenuGuardianDetail.eDrawPattern.Jewel:
			// Jewel setup is awaited directly; ApiJewelEquip is the callback the view calls with
			// its selection.
			yield return StartCoroutine(this.guardianDetail.JewelSetup(this._baseCard, this.menuRoot.global.mypage.jewel_list, this.menuRoot.global.mypage.card_list, this.panel.depth, ApiJewelEquip));
			break;
		}
	}

	//---------------------------
	// 現在合成後のカードを取得して.
	// 完了していればコールバック.
	//---------------------------
	private void SetUpSuccess( System.Collections.Hashtable _hash , string _sceneName )
	{
		// Dispatches on the string the view reports. BackStep and Reinforcement_Result go back,
		// and ApiRequest starts evolution or, after the rarity check, reinforcement.
		// ApiLimitBreakItem sends the item request, and any other value is loaded as a menu name.
		if ( _sceneName == "BackStep" ) {
			this.menuRoot.global.OnBackClicked();
			return;
		}

		if ( _sceneName == "ApiRequest" ) {
			if ( this._drawPattern == MenuGuardianDetail.eDrawPattern.Evolution_Check ) {
				this.ApiEvolution();
				return;
			}
			this.RarityCheck(this._util);
			return;
		}

		// The material list is moved into _tmpMaterialCardList and cleared. ReinforceResult then
		// sees an empty list and takes the item limit-break branch. ApiReinforcement restores the
		// list from the temporary copy if it is still empty.
		if ( _sceneName == "ApiLimitBreakItem" ) {
			this._tmpMaterialCardList.Clear();
			this._tmpMaterialCardList.AddRange(this._materialCardList);
			this._materialCardList.Clear();
			if ( _hash == null ) {
				_hash = new System.Collections.Hashtable();
			}
			// The user id and base card id are added to whatever the view already put into _hash.
			_hash["usr_user_id"] = Global.user.id;
			_hash["base_user_card_id"] = this.guardianDetail.cardData.usr_user_card_id;
			Api.Request("card/limitBreakItem", _hash, (_result) => {
				DataBase _db = new DataBase(_result);
				// The limit-break result goes through the same ReinforceResult path as a normal
				// level-up.
				StartCoroutine(ReinforceResult(_db));
			});
			return;
		}

		if ( _sceneName == "Reinforcement_Result" ) {
			this.menuRoot.global.OnBackClicked();
			return;
		}

		// The current card is added under Data_card unless the view already supplied one, so the
		// next menu always receives a card entry.
		if ( _hash == null ) {
			_hash = new System.Collections.Hashtable();
		}
		if ( ! _hash.ContainsKey( "Data_card" ) ) {
			_hash[ "Data_card" ] = this.guardianDetail.cardData;
		}
		this.menuRoot.LoadMenu( _sceneName , _hash );
	}

	//---------------------------------------------------------
	//　進化素材を抽出
	//---------------------------------------------------------
	private System.Collections.ArrayList EvolutionMaterial()
	{
		// Returns five entries, one per material slot. An entry is the owned card chosen for that
		// slot, a placeholder Data_card holding only the master id when every match is in a deck,
		// or the boxed master id when no usable card exists. Slots beyond the number of material
		// ids hold a boxed 0.
		List<Data_card> cardList = new List<Data_card>();
		cardList = this.menuRoot.global.mypage.card_list;

		List<ulong> deckCardId = new List<ulong>();
		// Gathers the user card ids of the cards in all decks, skipping empty slots (id 0) and
		// duplicates; cards in this set are not picked as materials.
		foreach ( Data_deck deck in menuRoot.global.mypage.deck_list ) {
			if ( deck == null ) {
				continue;
			}
			foreach ( Data_card card in deck.card ) {
				if ( card == null || card.usr_user_card_id == 0 ) {
					continue;
				}
				if ( deckCardId.Contains( card.usr_user_card_id ) ) {
					continue;
				}
				deckCardId.Add( card.usr_user_card_id );
			}
		}

		// Slot i corresponds to the i-th material id. A null in _evolutionMatList together with 0
		// in idList marks an unused slot.
		this._evolutionMatList = new List<Data_card>(5) { null, null, null, null, null };
		var idList = new List<ulong>(5) {0,0,0,0,0};
		// User card ids already assigned to a slot, so one owned card is not used twice. For
		// example, materials [A, A] with two free A cards: slot 0 takes the lower-level card, and
		// slot 1 finds only the other one.
		var checkList = new List<ulong>();
		var count = 0;

		foreach (var mid in this._baseCard.mst.material_mst_card_ids)
		{
			var matid = mid;
			// 所持カード中、素材となるカードの枚数を数える
			var matlistCount = cardList.Count(n => n.mst_card_id == matid && !n.favorite_flag && !checkList.Contains( n.usr_user_card_id ) && n.usr_user_card_id != this._baseCard.usr_user_card_id );
			if (matlistCount == 0)//該当カードが存在しない場合
			{
				// No candidate exists, so the slot keeps the master id to show what is missing.
				idList[count] = matid;
				this._evolutionMatList[count] = null;
			}
			else if (matlistCount == 1) // ひとつ存在する場合→ロックしているかの確認
			{
				// A single candidate is used only when it is not in a deck. Otherwise a
				// placeholder with the master id fills the slot, and a card with that id is marked
				// as used.
				var mat = cardList.FirstOrDefault(n => n.mst_card_id == matid && !n.favorite_flag && !checkList.Contains( n.usr_user_card_id )  && !deckCardId.Contains( n.usr_user_card_id ) && n.usr_user_card_id != this._baseCard.usr_user_card_id );
				if ( mat != null ) {
					this._evolutionMatList[count] = mat;
					checkList.Add( mat.usr_user_card_id );
					idList[count] = 0;
				} else {
					this._evolutionMatList[count] = new  Data_card();
					this._evolutionMatList[count].mst_card_id = matid;
					checkList.Add( cardList.FirstOrDefault(n => n.mst_card_id == matid).usr_user_card_id );
					idList[count] = 0;
				}
			}
			else // 複数存在する場合→進化させてよいカードが含まれているかの確認
			{	

				// With several candidates, they are sorted by lv ascending and the lowest-level
				// card that is not in a deck is taken. If all of them are in decks, a placeholder
				// is used and the lowest-level card is marked as used.
				var mat = cardList.Where(n => n.mst_card_id == matid && !n.favorite_flag && !checkList.Contains( n.usr_user_card_id ) && n.usr_user_card_id != this._baseCard.usr_user_card_id).ToList();
				mat.Sort( (x, y) => (int)(x.lv - y.lv) );
				Data_card _mat = mat.FirstOrDefault(n => !deckCardId.Contains(n.usr_user_card_id));
				if ( _mat == null ) {
					this._evolutionMatList[count] = new  Data_card();
					this._evolutionMatList[count].mst_card_id = matid;
					checkList.Add( mat[0].usr_user_card_id );
					idList[count] = 0;
				} else {
					this._evolutionMatList[count] = _mat;
					checkList.Add( _mat.usr_user_card_id );
					idList[count] = 0;
				}
			}
			count++;
		}

	
		ArrayList objList = new ArrayList();
		for(sbyte i = 0; i < 5; ++i)
		{
			// Callers tell the two kinds of entry apart with "as Data_card".
			objList.Add(this._evolutionMatList[i] != null ? this._evolutionMatList[i] : (object)idList[i]);
		}

		return objList;
	}

	//---------------------------------------------------------
	//　レアリティ4以上のカードが素材に含まれていれば警告
	//---------------------------------------------------------
	private void RarityCheck(SubWindowAccessUtility _util)
	{
		// Any material whose master rarity is 4 or more brings up a confirmation popup listing
		// those cards; with none, the request goes straight to ApiReinforcement.
		List<Data_card> list = this._materialCardList.Where(n => n != null && n.mst.rarity >= 4).ToList();
		if (list.Count > 0)
		{
			if (this._rarityPopupObj == null) {
				GameObject rarityPopupObj = Instantiate(this.rarityPopupPrefab) as GameObject;
				if (rarityPopupObj != null) {
					this._rarityPopupObj = rarityPopupObj.GetComponent<RarityWarningPopup>();
				}
			}

			if (this._rarityPopupObj != null)
			{
				this._rarityPopupObj.Open(this.menuRoot.global, list.ToArray(), atlasMgr.cardAtlas,
				                         UtilText.GetText("Guardian_PowerUp_Confirmation_Bar"),(isOk) => {
					if (isOk) {
						ApiReinforcement();
					} else {
						// On cancel, rightButtonEnable is set back to true so the user can try
						// again.
						this.guardianDetail.subWindow.subParamReinforce.rightButtonEnable = true;
					}
				});
				this._rarityPopupObj.okButtonLabel = UtilText.GetText("Common_Decision");
				switch(this._drawPattern)
				{
					case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
						this._rarityPopupObj.setMessage = UtilText.GetText("Guardian_PowerUp_Rarity_Check");
						break;
				}
			}
		}
		else
		{
			this.ApiReinforcement();
		}
	}

	//---------------------------------------------------------
	//　進化、強化実行中に回線接続エラー
	//---------------------------------------------------------
	public IEnumerator Failed()
	{
		// Handed as the failure callback to the level-up, evolution, jewel and favourite requests;
		// it ends at once.
		yield break;
	}

	//---------------------------------------------------------
	//　強化実行API
	//---------------------------------------------------------
	private void ApiReinforcement()
	{
		// Restores the materials when coming from the item limit-break flow. The temporary copy is
		// then cleared in every case, so it cannot be restored twice.
		if ( this._materialCardList.Count == 0 && this._tmpMaterialCardList.Count > 0 ) {
			this._materialCardList.Clear();
			this._materialCardList.AddRange(this._tmpMaterialCardList);
		}
		this._tmpMaterialCardList.Clear();

		// Any favourite card among the materials stops the request with an alert.
		Data_card fav = this._materialCardList.FirstOrDefault( n => n != null && n.favorite_flag == true );
		if ( fav != null ) {
			PopupAlert.CreateOk( UtilText.GetText("Guardian_PowerUp_Confirmation_Bar"),
			                               UtilText.GetText("Guardian_Favorite_Select_Message"));
			return;
		}

		System.Collections.Hashtable _param = new System.Collections.Hashtable();
		_param["usr_user_id"] = Global.user.id;
		_param["base_user_card_id"] = this._baseCard.usr_user_card_id;
		// Builds a comma-separated list of material user card ids; for example, ids 12 and 34 give
		// "12,34" once the trailing comma is removed.
		StringBuilder _sbuilder = new StringBuilder();
		foreach (var _card in this._materialCardList)
		{
			if (_card == null)
			{
				continue;	
			}
			_sbuilder.Append(_card.usr_user_card_id);
			_sbuilder.Append(",");
		}
		_sbuilder.Remove(_sbuilder.Length - 1, 1);
		_param["usr_user_card_ids"] = _sbuilder.ToString();
		Api.Request("composite/levelUp", _param, (result) => {
			// チュートリアル用.
			if ( TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.Reinforcement ) ) {
				MenuTutorial.Instance.Reinfarcement_Api_Success();
			}
			FoxManager.SendEvent( FoxManager.eFoxEvent.GuardianStrengthen );
			DataBase _db = new DataBase(result);
			StartCoroutine(ReinforceResult(_db));
		},
		Failed);
	}

	//---------------------------------------------------------
	// 強化結果の受取
	//---------------------------------------------------------
	private IEnumerator ReinforceResult(DataBase _db)
	{
		// Applies whichever parts of the response are present to the shared mypage data before the
		// updated card is read back from it.
		if (_db.Contains("card_list"))
		{
			this.menuRoot.global.mypage.UpdateData(_db, Api_mypage.eUpdateType.Card_list);	
		}

		if ( _db.Contains( "item_list" )){
			this.menuRoot.global.mypage.UpdateData( _db , Api_mypage.eUpdateType.Item_list );
		}
		if ( _db.Contains( "mana" ) ) {
			this.menuRoot.global.mypage.user_data.UpdateMana( _db.getValue<uint>("mana") );
		}

		// success_rank and add_exp default to 0 when absent, while before_card_data and
		// base_user_card_id are read without a check.
		uint successRank = _db.Contains("success_rank") ? _db.getValue<uint>("success_rank") : 0;
		Data_card beforeCard = new Data_card(_db.getValue<object>("before_card_data"));
		ulong id = _db.getValue<ulong>("base_user_card_id");
		Data_card afterCard = this.menuRoot.global.mypage.card_list.Where(n => n.usr_user_card_id == id).FirstOrDefault();

		// Replaces the base card with a fresh copy of the updated card and refreshes each deck's
		// copy of it, so deck views show the new values.
		this._baseCard = null;
		this._baseCard = new Data_card();
		this._baseCard.CopyFrom(afterCard);
		foreach (var _deck in this.menuRoot.global.mypage.deck_list)
		{
			Data_card _card = _deck.card.FirstOrDefault(n => n != null && n.usr_user_card_id == this._baseCard.usr_user_card_id);
			if (_card != null)
			{
				_card.CopyFrom(this._baseCard);
			}
		}
		// Until an animation callback switches the mode back, ExitCallback takes its
		// Reinforcement_Result case.
		this._drawPattern = MenuGuardianDetail.eDrawPattern.Reinforcement_Result;

		uint addExp = _db.Contains("add_exp") ? _db.getValue<uint>("add_exp") : 0;
		StartCoroutine(this.guardianDetail.ReinforcementAnimation(beforeCard, afterCard, this._materialCardList, successRank, addExp, () => {
			// A non-empty material list means a card level-up, so materials are refreshed and
			// parameters shown. An empty list is the item limit-break path, which sets up the item
			// tab instead.
			if (this._materialCardList.Count > 0)
			{
				StartCoroutine(ReinforcementAnimationCallBack());	
			}
			else
			{
				if (this._util == null)
				{
					// When no util exists yet, one is built from the saved materials so that
					// LimitBreakAnimationCallBack can use it.
					this._util = new SubWindowAccessUtility();
					this._util.UpdateMaterialCard(this._tmpMaterialCardList);
				}
				this._util.baseCard = this._baseCard;
				// Same item lookup as in DataSetup: owned items first, then master data.
				DataBase item = this.menuRoot.global.mypage.item_list.FirstOrDefault(n => n.mst.item_cd == 2 && n.mst.item_type_cd == 101);
				if (item == null)
				{
					item = Global.master<mst_item>().list.FirstOrDefault(n => n.item_cd == 2 && n.item_type_cd == 101);
				}
				this.guardianDetail.subWindow.subWindowMtrlData.SetupItem(item, this._baseCard.mst, (ReinforcementMtrl reinMtrl, bool isPush)=>{
					switch(reinMtrl){
					case ReinforcementMtrl.Card:
						this.guardianDetail.subWindow.subParamReinforce.rightButtonEnable = isPush;
						this.guardianDetail.subWindow.subParamReinforce.ActiveMaterialCardData();
						break;
					case ReinforcementMtrl.Item:
						// On the item tab, the button is allowed only when the master permits
						// limit break and the count is below Configuration.MAX_LIMITBREAK_COUNT;
						// at the maximum, isPush becomes false.
						if(this._baseCard.mst.limit_break_flag){
							isPush = (this._baseCard.limit_break_count >= Configuration.MAX_LIMITBREAK_COUNT) ? false : isPush;
						}else{
							isPush = false;
						}
						this.guardianDetail.subWindow.subParamReinforce.rightButtonEnable = isPush;
						this.guardianDetail.subWindow.subParamReinforce.SetupLimitBreakItem();
						break;
					default:
						break;
					}
				});
				// Once the materials are refreshed, the item tab is selected again.
				StartCoroutine(LimitBreakAnimationCallBack(()=>{
					this.guardianDetail.subWindow.subWindowMtrlData.OnClickTabItem();
				}));
			}
		}));

		yield break;
	}

	//---------------------------------------------------------
	// 強化アニメ後の処理
	//---------------------------------------------------------
	private IEnumerator ReinforcementAnimationCallBack()
	{
		// Returns the screen to reinforcement input with the updated card and reloads the material
		// textures before showing the parameters.
		this._util.baseCard = this._baseCard;
		this._drawPattern = MenuGuardianDetail.eDrawPattern.Reinforcement_Check;
		this.guardianDetail.cardData = this._baseCard;
		yield return StartCoroutine(EnableMaterialCards());
		this.guardianDetail.ShowReinforceParam();
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.ReinforcementEnd))
		{
			MenuTutorial.Instance.StartCoroutine(MenuTutorial.Instance.ReinfarcementEnd());
		}
	}

	/// <summary>
	/// Does the same reset as ReinforcementAnimationCallBack but ends by running the given callback
	/// instead of showing parameters and running the tutorial step.
	/// </summary>
	private IEnumerator LimitBreakAnimationCallBack(System.Action callback)
	{
		this._util.baseCard = this._baseCard;
		this._drawPattern = MenuGuardianDetail.eDrawPattern.Reinforcement_Check;
		this.guardianDetail.cardData = this._baseCard;
		yield return StartCoroutine(EnableMaterialCards());
		callback();
	}

	//---------------------------------------------------------
	// 強化後の終了処理
	//---------------------------------------------------------
	private IEnumerator ReinforcementEnd()
	{
		yield return new WaitForSeconds(0.2f);
		Fade.In(this.fadeTime, Color.black);
		this.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
		this.menuRoot.global.OnBackClicked();
	}

	//---------------------------------------------------------
	//　進化実行API
	//---------------------------------------------------------
	private void ApiEvolution()
	{
		// As with reinforcement, a favourite card in any slot blocks the request.
		Data_card fav = this._evolutionMatList.FirstOrDefault( n => n != null && n.favorite_flag == true );
		if ( fav != null ) {
			PopupAlert.CreateOk( UtilText.GetText("Guardian_GradeUp_Check"),
			                    UtilText.GetText("Guardian_Favorite_Select_Message"));
			return;
		}

		System.Collections.Hashtable _param = new System.Collections.Hashtable();
		_param["usr_user_id"] = Global.user.id;
		_param["base_user_card_id"] = this._baseCard.usr_user_card_id;
		StringBuilder _sb = new StringBuilder();
		// Collects the user card ids of filled slots in order and stops at the first empty slot or
		// placeholder (id 0); for example, cards 5 and 7 followed by a placeholder send "5,7".
		foreach (Data_card _card in this._evolutionMatList)
		{
			if (_card == null || _card.usr_user_card_id == 0)
			{
				break;
			}
			_sb.Append(_card.usr_user_card_id);
			_sb.Append(",");
		}
		_sb.Remove(_sb.Length - 1, 1);
		_param["usr_user_card_ids"] = _sb.ToString();
		Api.Request("composite/evolution", _param, (result) => {
			FoxManager.SendEvent( FoxManager.eFoxEvent.GuardianEvolution );
			DataBase _db = new DataBase(result);
			// Mana, cards and decks are updated before the animation, so later screens read the
			// evolved data.
			if ( _db.Contains( "mana" ) ) {
				this.menuRoot.global.mypage.user_data.UpdateMana( _db.getValue<uint>("mana") );
			}
			if (_db.Contains("card_list"))
			{
				this.menuRoot.global.mypage.UpdateData(_db, Api_mypage.eUpdateType.Card_list);	
			}
			if (_db.Contains("deck_list"))
			{
				this.menuRoot.global.mypage.UpdateData(_db, Api_mypage.eUpdateType.Deck_list);
			}

			if (_db.Contains("card_data"))
			{		
				// Without card_data in the response, no animation or screen change follows.
				this.EvolutionProducation(new Data_card(_db.getValue<object>("card_data")));
			}
		}, Failed);
	}

	//---------------------------------------------------------
	//　進化API成功後の演出と後処理
	//---------------------------------------------------------
	private void EvolutionProducation(Data_card _afterCard)
	{
		// Loads the evolution animation prefab, attaches it under the global menu object, hides
		// the detail view and stops the BGM. If the prefab cannot be loaded or instantiated, the
		// screen stays as it is.
		GameObject prefab = Resources.Load("Menu/Evolution/Evolution") as GameObject;
		if (prefab == null)
		{
			return;
		}
		GameObject go = Instantiate(prefab) as GameObject;
		if (go == null)
		{
			return;
		}
		Util.Attach(this.menuRoot.global.transform, go.transform);
		this.guardianDetail.gameObject.SetActive(false);
		Evolution evo = go.GetComponent<Evolution>();
		// Sets the depth two above the global panel so the animation draws over the menu.
		evo.Depth = this.menuRoot.global.panel.depth + 2;
		SoundManager.StopBGM();
		// When the animation reports completion, it is destroyed, unused assets are released, and
		// EvolutionEnd opens the result screen.
		evo.Initialize(this._baseCard, _afterCard, this.atlasMgr.cardAtlas, () => {
			DestroyImmediate(evo.gameObject);
			evo = null;
			go = null;
			prefab = null;
			Resources.UnloadUnusedAssets();
			StartCoroutine(EvolutionEnd(_afterCard));
		});
	}

	//---------------------------------------------------------
	//　進化後の終了処理
	//---------------------------------------------------------
	private IEnumerator EvolutionEnd(Data_card _afterCard)
	{
		yield return new WaitForSeconds(0.2f);
		Fade.In(this.fadeTime, Color.black);
		System.Collections.Hashtable hash = new System.Collections.Hashtable();
		// Opens a new MenuGuardianDetail in Evolution_Result mode with the evolved card, using the
		// same keys Awake reads through LastData.
		hash["Data_card"] = _afterCard;
		hash["eDrawPattern"] = MenuGuardianDetail.eDrawPattern.Evolution_Result;
		this.menuRoot.LoadMenu("MenuGuardianDetail", hash);
	}

	//---------------------------------------------------------
	//　ジュエル装備API
	//---------------------------------------------------------
	private void ApiJewelEquip(System.Collections.Hashtable _hash)
	{
		Data_card before = _hash["Before_Card"] as Data_card;
		Data_jewel jewel = _hash["Select_Jewel"] as Data_jewel;
		
		// Shared request step. _isRemove sends jewel id 0, otherwise the selected jewel's id is
		// sent; the view's hashtable is cleared and reused as the request parameters.
		System.Action<bool> action = (_isRemove) => {
			// All local equipped flags are cleared when the request is sent.
			this.menuRoot.global.mypage.jewel_list.ForEach(n => n.isEquiped = false);
			if ( ! _isRemove ) {
				SoundManager.PlaySE( (uint)eSeNo.edittimeup_start );
			}
			_hash.Clear();
			_hash["usr_user_id"] = Global.user.id;
			_hash["usr_user_card_id"] = this._baseCard.usr_user_card_id;
			_hash["usr_user_jewel_id"] = (ulong)(_isRemove ? 0 : jewel.usr_user_jewel_id);
			Api.Request("card/equipJewel", _hash, (result) => {
				DataBase _db = new DataBase(result);
				
				if (_db.Contains("card_list"))
				{
					this.menuRoot.global.mypage.UpdateData(_db, Api_mypage.eUpdateType.Card_list);	
				}
				// After the card list update, the base card and its deck copies are refreshed and
				// the view is redrawn with the new jewel state.
				Data_card newCard = this.menuRoot.global.mypage.card_list.FirstOrDefault(n => n.usr_user_card_id == this._baseCard.usr_user_card_id);
				this._baseCard.CopyFrom(newCard);
				foreach (var _deck in this.menuRoot.global.mypage.deck_list)
				{
					Data_card _card = _deck.card.FirstOrDefault(n => n != null && n.usr_user_card_id == this._baseCard.usr_user_card_id);
					if (_card != null)
					{
						_card.CopyFrom(this._baseCard);
					}
				}
				StartCoroutine(this.guardianDetail.JewelUpdate(this._baseCard, this.menuRoot.global.mypage.jewel_list, this.menuRoot.global.mypage.card_list));
			}, Failed);
		};

		System.Action apiAction = () => {
			SoundManager.PlaySE( (uint)eSeNo.se_card_slot );
			GameObject prefab = Resources.Load("Popup/JewelEquipPopup") as GameObject;
			if (prefab != null)
			{
				GameObject go = Instantiate(prefab) as GameObject;
				if (go != null)
				{
					Util.Attach(this.menuRoot.global.transform, go.transform);
					JewelEquipPopup popup = go.GetComponent<JewelEquipPopup>();
					if (popup != null)
					{
						StartCoroutine(popup.Setup(before, this._baseCard, jewel, this.atlasMgr.jewelAtlas, (isOk) => {
							if (isOk)
							{
							action(false);
							}
						}));
					
					}
				}	
			}
		};

		// A null before card equips directly, and a different before card first shows
		// JewelEquipPopup and equips only on OK. With the same card, a different jewel is equipped
		// directly, while the card's current jewel leads to a removal prompt where choice 1
		// removes it.
		if (before != null)
		{
			if (before.usr_user_card_id != this._baseCard.usr_user_card_id)
			{
				apiAction();
				return;
			}
			else
			{
				//今の所有ジュエルと違えば更新
				if (jewel.usr_user_jewel_id != this._baseCard.usr_user_jewel_id)
				{
					action(false);
					return;
				}
				else
				{
					SoundManager.PlaySE( (uint)eSeNo.se_card_slot );
					PopupAlert.CreateOkNg(UtilText.GetText("Guardian_JewelEquip_Bar"), UtilText.GetText("Guardian_JewelEquip_Remove"), (int _id) => {
						switch (_id){
						case 1:
							action(true);
							break;
						default:
							break;
						}
					});
				}
			}
		}
		else
		{
			action(false);
		}
	}

	//OnClick
	public void OnFavoriteClicked()
	{
		// Ignored until Start has finished and when only master data is shown, because the request
		// needs a user card id.
		if (!this._isInitEnd)
		{
			return;
		}

		if (this._baseCard == null)
		{
			return;
		}
		System.Collections.Hashtable _param = new System.Collections.Hashtable();
		_param["usr_user_id"] = Global.user.id;
		_param["usr_user_card_id"] = this._baseCard.usr_user_card_id;
		Api.Request("card/updateFavorite", _param, (result) => {
			DataBase _db = new DataBase(result);
			if (_db.Contains("card_list"))
			{
				this.menuRoot.global.mypage.UpdateData(_db, Api_mypage.eUpdateType.Card_list);	
			}
			Data_card newCard = this.menuRoot.global.mypage.card_list.FirstOrDefault(n => n.usr_user_card_id == this._baseCard.usr_user_card_id);
			this._baseCard.CopyFrom(newCard);	
			foreach (var _deck in this.menuRoot.global.mypage.deck_list)
			{
				Data_card _card = _deck.card.FirstOrDefault(n => n != null && n.usr_user_card_id == this._baseCard.usr_user_card_id);
				if (_card != null)
				{
					_card.CopyFrom(this._baseCard);
				}
			}
			// The icon is set from the refreshed card's favorite_flag as returned by the server,
			// not toggled locally.
			this.guardianDetail.DetailUpper.changeFavoriteIcon = this._baseCard.favorite_flag;
			this.guardianDetail.DetailUpper.FavoriteFadeOut();
		}, Failed);
	}

	/// <summary>
	/// 進化結果画面でのスクリーンタップ
	/// </summary>
	public void OnEvolutionResultScreenTap()
	{
		// Acts only on the evolution result screen.
		if (this._drawPattern != MenuGuardianDetail.eDrawPattern.Evolution_Result)
		{
			return;
		}
		// 進化後のコスト値がデッキのコストを超えるかどうかの判定
		uint max = this.menuRoot.global.mypage.user_data.max_cost;
		bool isDeckOver = false;
		bool cardendFlag = false;
		// For each deck that contains the evolved card, the deck's Multi cost is compared with
		// max_cost. For example, a max_cost of 100 and a deck total of 105 shows the alert, whose
		// OK opens the guardian menu; with no deck over the limit, the tap goes back.
		foreach (Data_deck _deck in this.menuRoot.global.mypage.deck_list)
		{
			cardendFlag = false;
			if (_deck == null)
			{
				continue;
			}
			foreach (Data_card _card in _deck.card)
			{
				if (_card == null)
				{
					continue;
				}
				if (_card.usr_user_card_id == this._baseCard.usr_user_card_id)
				{
					cardendFlag = true;
					break;
				}
			}
			if (cardendFlag == true)
			{
				uint sum = _deck.CalculateCost(eCostCalcType.Multi);
				if (sum > max)
				{
					isDeckOver = true;
					PopupAlert.CreateOk(UtilText.GetText("Guardian_GradeUp_Cost_Over_Title"), UtilText.GetText("Guardian_GradeUp_Cost_Over"),
					                    (int _index) => {
						this.menuRoot.global.OnGuardianClicked();
					});
					break;
				}
			}
		}

		if (!isDeckOver)
		{
			this.menuRoot.global.OnBackClicked();
		}
	}

	//---------------------------------------------------------
	//　現在のガーディアン画面下部の描画状態によって
	//　戻り先を変更する
	//---------------------------------------------------------
	public void ExitCallback( System.Action _end )
	{
		// In every case, _end runs only when CloseScene returns true.
		switch (this._drawPattern)
		{
		case MenuGuardianDetail.eDrawPattern.Detail:
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:
		case MenuGuardianDetail.eDrawPattern.Evolution_Check:
		case MenuGuardianDetail.eDrawPattern.Jewel:
		case MenuGuardianDetail.eDrawPattern.PictorialBook:
		case MenuGuardianDetail.eDrawPattern.Return:
		case MenuGuardianDetail.eDrawPattern.Other_User:
			//通常のmenuスタックから外して破棄するだけ
			if ( this.guardianDetail.CloseScene() ) {
				if ( _end != null ) {
					_end();
				}
			}
			return;

		case MenuGuardianDetail.eDrawPattern.Reinforcement_Result:
			//一旦強化入力へ戻す
			if ( this.guardianDetail.CloseScene() ) {
				if ( _end != null ) {
					_end();
				}
			}
			break;

		case MenuGuardianDetail.eDrawPattern.Evolution_Result:
			//進化のガーディアン詳細を閉じて
			if ( this.guardianDetail.CloseScene() ) {
				//戦闘前の画面を削除
				MenuBehaviour test = this.menuRoot.menuStack.Pop();
				DestroyImmediate( test.gameObject );
				if ( _end != null ) {
					_end();
				}
			}
			break;
		}
	}
}
