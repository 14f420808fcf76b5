/*
 * Runs the material-collection screen. It shows remaining stamina and enables the four gathering
 * buttons only while stamina is above zero. Pressing one sends a receiveFactory request; the reply
 * is merged into the shared mypage data, then an SD character animation plays with the menu
 * locked, and the drop atlas is built before the result popup opens. When stamina is zero and the
 * Twitter cure is still allowed, a Twitter button and a follow-up popup offer a twitterCure
 * request. Update recomputes stamina every frame and clears the per-frame click guard that every
 * button handler checks first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuMaterialCorrect : MenuKingdomBehaviour
{
    [SerializeField]
    [Header("---素材収集GameObject")]
    GameObject collectObj;

    /// <summary>農場Button</summary>
    [SerializeField]
    [Header("---素材収集画面 農場Button")]
    private UIButton buttonFarm;
    /// <summary>採掘場Button</summary>
    [SerializeField]
    [Header("---素材収集画面 採掘場Button")]
    private UIButton buttonMine;
    /// <summary>森Button</summary>
    [SerializeField]
    [Header("---素材収集画面 森Button")]
    private UIButton buttonForest;
    /// <summary>川Button</summary>
    [SerializeField]
    [Header("---素材収集画面 川Button")]
    private UIButton buttonRiver;
    /// <summary>ツイッターButton</summary>
    [SerializeField]
    [Header("---素材収集画面 ツイッターButton")]
    private UIButton buttonTwitter;

    /// <summary>素材収集確認Prefab</summary>
    [SerializeField]
    [Header("---収集素材確認Prefab")]
    private GameObject prefCorrectPopup;

    /// <summary>残体力表示</summary>
    [SerializeField]
    [Header("---残体力アイコン")]
    private MenuStaminaIcon[] staminaIcons;
    /// <summary>Twitterポップアップ</summary>
    [SerializeField]
    [Header("---Twitterポップアップ")]
    private GameObject prefTwitterPopup;

    /// <summary>
    /// Atlas of drop textures keyed by present code; CreateCorrectAtlas fills it and OnDestroy
    /// releases it.
    /// </summary>
    private MultiAtlas correctAtlasData = new MultiAtlas();

    /// <summary>残り体力</summary>
    private uint stamina;

    /// <summary>ボタン抑止フラグ</summary>
    private bool isButtonPush;

    #region MonoBehaviour functions

    /// <summary>
    /// ↓↓↓共通処理ここから↓↓↓
    /// </summary>
    void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// ↓↓↓共通処理ここから↓↓↓
    /// </summary>
    void Start()
    {
        base.Start();

        // Puts the collection panel at depth 30 so it draws above panels with a lower depth.
        collectObj.GetComponent<UIPanel>().depth = 30;

        //ヘッダー設定
        header = UtilText.GetText("Kingdom_MaterialCollect");
        menuRoot.global.SetHeader(header);

        // Runs once here so the icons and button states are correct on the first frame, not only
        // after the first Update.
        UpdateHealth();

        // The tutorial receives the factory objects at indices 2 to 5 and the parent of the first
        // stamina icon, so staminaIcons needs at least one element.
        MenuTutorial.secondTutoRun
            (
                TutorialManager.eDegreeOfProgressSecond.Material
            ,   kingdomCommon.factoryItemsObj[2].gameObject
            ,   kingdomCommon.factoryItemsObj[3].gameObject
            ,   kingdomCommon.factoryItemsObj[4].gameObject
            ,   kingdomCommon.factoryItemsObj[5].gameObject
            ,   staminaIcons[0].transform.parent.gameObject
            );
    }

    /// <summary>
    /// Unity更新処理
    /// 　∟状態:自動実行
    /// </summary>
    void Update()
    {
        //ボタン押下フラグOFF
        if (isButtonPush)
        {
            isButtonPush = false;
        }

        // Recomputed every frame because recovery depends on the current time.
        UpdateHealth();
    }

    /// <summary>
    /// 体力情報の更新
    /// </summary>
    void UpdateHealth()
    {
        Data_user data_user = menuRoot.global.mypage.user_data;
        uint _stamina = data_user.mp_now;
        // Time left until the next recovery; it is negative once the stored heal time has passed.
        TimeSpan _time = data_user.mp_heal_time - DateTime.Now;
        if (data_user.mp_heal_time < DateTime.Now)
        {
            //回復時刻が過ぎているので現在の残機数と復活予定時間を更新する
            TimeSpan of = DateTime.Now - data_user.mp_heal_time;
            // Counts one recovery for the heal time itself plus one per full base interval after
            // it. Example: heal time passed 10 seconds ago with a 300-second base gives 0 + 1 = 1
            // point, and _time moves from -10 to 290 seconds.
            uint over = (uint)(of.TotalSeconds / data_user.mp_base_time) + 1;
            _stamina += over;
            _time += new TimeSpan(0, 0, (int)(over * data_user.mp_base_time));
        }

        for (int i = 0; i < staminaIcons.Length; i++)
        {
            // Icon i is lit when stamina is at least i + 1, so with stamina 2 the first two icons
            // show.
            staminaIcons[i].SetDisplay(i + 1 <= _stamina);
        }

        stamina = _stamina;

        bool isAction = 0 != _stamina;
        //素材収集ボタン
        buttonFarm.isEnabled    = isAction;
        buttonMine.isEnabled    = isAction;
        buttonForest.isEnabled  = isAction;
        buttonRiver.isEnabled   = isAction;

        // The Twitter cure button is enabled only when no stamina is left and the shared flag
        // still allows it.
        buttonTwitter.isEnabled = kingdomCommon.canUseTwitterCureButton && stamina == 0;
    }

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        correctAtlasData.Destroy();
    }

    #endregion

    /// <summary>
    /// 素材収集抑止用
    /// </summary>
    /// <returns></returns>
    private bool IsButtonPush()
    {
        // Returns true if a click was already taken this frame; otherwise it claims the frame and
        // returns false so the caller proceeds.
        if (isButtonPush)
            return true;

        isButtonPush = true;
        return false;
    }

    #region ボタンコールバー

    /// <summary>
    /// 素材収集ボタン（農場）押下時
    /// </summary>
    public void OnFarmClicked()
    {
        if (IsButtonPush())
            return;


        SoundManager.PlaySE(6);
        // Factory code and SD character factory are both 3 here; the last argument names the
        // character action to play.
        CallReceiveFactoryApi(3,Global.GetText("Kingdom_Reconstruction_farm"), 3,"kuwa");
    }

    /// <summary>
    /// 素材収集ボタン（採掘場）押下時
    /// </summary>
    public void OnMineClicked()
    {
        if (IsButtonPush())
            return;

        SoundManager.PlaySE(6);
        CallReceiveFactoryApi(4,Global.GetText("Kingdom_Reconstruction_Mine"), 4,"pickel");
    }

    /// <summary>
    /// 素材収集ボタン（森）押下時
    /// </summary>
    public void OnForestClicked()
    {
        if (IsButtonPush())
            return;

        SoundManager.PlaySE(6);
        CallReceiveFactoryApi(5,Global.GetText("Kingdom_Reconstruction_Forest"), 5,"Exploration");
    }

    /// <summary>
    /// 素材収集ボタン（川）押下時
    /// </summary>
    public void OnRiverButton()
    {
        if (IsButtonPush())
            return;

        SoundManager.PlaySE(6);
        CallReceiveFactoryApi(6,Global.GetText("Kingdom_Reconstruction_River") ,6,"fishing");
    }

    /// <summary>
    /// Twitterのコールバック
    /// </summary>
    public void OnTwitterButton()
    {
        if(IsButtonPush())
            return;
        
        SoundManager.PlaySE(6);

        // Opens the tweet composer with the shared message, escaped as UTF-8, before the cure
        // request is sent.
        Application.OpenURL("http://twitter.com/intent/tweet?text="+WWW.EscapeURL(kingdomCommon.tweetMessage, System.Text.Encoding.UTF8));

        Data_user data_user = menuRoot.global.mypage.user_data;
        // The cure request is skipped when stamina equals mp_max plus one. On reply the user data
        // is merged and the cure flag is cleared, so UpdateHealth keeps the button disabled from
        // then on.
        if(stamina != data_user.mp_max + 1)
        {
            Hashtable post = new Hashtable();
            post["usr_user_id"] = Global.user.id;
            Api.Request("kingdom/twitterCure", post, (result)=>{
                DataBase res = new DataBase(result);
                UpdateData(res);
                kingdomCommon.canUseTwitterCureButton = false;
            });
        }
    }

    /// <summary>
    /// refactory/kuwa/findの共通クエリ申請
    /// </summary>
    /// <param name="factory_cd">工場番号</param>
    /// <param name="title">見出し文</param>
    /// <param name="sdCharaFactory">工場番号（SDキャラ向け）</param>
    /// <param name="sdCharaAction">アクション名</param>
    private void CallReceiveFactoryApi(uint factory_cd, string title, uint sdCharaFactory, string sdCharaAction)
    {
        Hashtable post = new Hashtable();
        post["usr_user_id"] = Global.user.id;
        post["factory_cd"] = factory_cd;

        // On reply the data is merged first, so the next UpdateHealth reads the returned user
        // data. The menu is then locked and factory names are hidden while the character animation
        // plays. The popup coroutine, the unlock and the name display run only in the animation's
        // completion callback.
        Api.Request("kingdom/receiveFactory", post, (result) =>
        {
            DataBase res = new DataBase(result);

            UpdateData(res);
            List<Data_drop> drop_list = res.CreateList<Data_drop>("drop_list");
            menuRoot.Lock();
            kingdomCommon.dispFactoryName(false);
            kingdomCommon.SetSdCharaAction(sdCharaFactory, sdCharaAction, () =>
            {
                StartCoroutine(CreateMaterialCorrectPopup(title, drop_list));
                menuRoot.Unlock();
                kingdomCommon.dispFactoryName(true);
            });
        });
    }

    /// <summary>
    /// データ更新
    /// </summary>
    /// <param name="_database">返り値</param>
    void UpdateData(DataBase _database)
    {
        // Merges only the categories present in the reply; only user_data also pushes the
        // refreshed mypage through updateMypage.
        if(_database.Contains("user_data"))
        {
            menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.User_data);
            menuRoot.global.updateMypage(menuRoot.global.mypage);
        }
        if(_database.Contains("card_list"))
        {
            menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Card_list);
        }
        if(_database.Contains("item_list"))
        {
            menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Item_list);
        }
        if(_database.Contains("jewel_list"))
        {
            menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Jewel_list);
        }
        if(_database.Contains("material_list"))
        {
            menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Material_list);
        }
    }

    /// <summary>
    /// 素材獲得確認ポップアップの生成
    /// </summary>
    /// <param name="title">見出し文</param>
    /// <param name="drop_list">ドロップ情報</param>
    /// <returns></returns>
    IEnumerator CreateMaterialCorrectPopup(string title, List<Data_drop> drop_list)
    {
        // The atlas must be complete before the popup opens, because the popup receives
        // correctAtlasData.
        yield return StartCoroutine(CreateCorrectAtlas(drop_list));

        GameObject obj = Instantiate(prefCorrectPopup) as GameObject;
        Util.Attach(menuRoot.global.transform, obj.transform);
        MenuMaterialCorrectPopup materialCorrectPopup = obj.GetComponent<MenuMaterialCorrectPopup>();

        kingdomCommon. enableBuildComplete = false;
        SoundManager.PlaySE(44);
        // When the result popup closes, a Twitter popup is offered if the cure is allowed and
        // stamina is zero. Choosing it runs OnTwitterButton, which still passes through the
        // per-frame click guard.
        materialCorrectPopup.Open(title, drop_list, correctAtlasData, () =>
        {
            System.Action endPopup = () =>{ OnTwitterButton(); };
            if(kingdomCommon.canUseTwitterCureButton && stamina <= 0)
            {
                GameObject obj2 = Instantiate(prefTwitterPopup) as GameObject;
                Util.Attach(menuRoot.global.transform, obj2.transform);
                PopupTwitter popupTwitter = obj2.GetComponent<PopupTwitter>();
                popupTwitter.Open(endPopup);
            }
        } );
    }

    /// <summary>
    /// 素材取得用アイテムアトラス生成（共通処理）
    /// </summary>
    /// <param name="drop_list">ドロップ情報</param>
    /// <returns></returns>
    IEnumerator CreateCorrectAtlas(List<Data_drop> drop_list)
    {
        List<string> names = new List<string>();
        names.Add("box_list01");

        if(drop_list != null)
        {
            foreach(Data_drop drop in drop_list)
            {
                if(drop == null)
                {
                    continue;
                }
                string name = drop.GetPresentTexItemName();

                // Each non-null drop registers its texture name under its present code; null
                // entries are skipped.
                correctAtlasData.AddName(drop.present_cd, name);
            }
        }
        // Atlases are created only after every name is registered, and the coroutine then waits
        // for AddTexture to finish before the caller continues.
        correctAtlasData.CreateRecipeAtlases(48, 48);
        yield return StartCoroutine(correctAtlasData.AddTexture(this));
    }
    #endregion
}
