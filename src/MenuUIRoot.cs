/*
 * Holds the game's stack of menu screens under an NGUI UIRoot, survives scene loads, and runs the
 * slide and fade transitions between menus. A menu scene is added with LoadMenu, which activates
 * the lock overlay; the scene's menu then calls PushMenu, which pushes it, sets the header and
 * panel depths, and tweens it in. PopMenu tweens the top menu out and brings back the one beneath.
 * PushEnd or PopEnd then clear lastMenu and preLastMenu, release the lock and run the stored
 * callback. lastMenu, preLastMenu, appearAnim and callBack are shared between the start of a
 * transition, the per-frame AnimTween and the end handler, so they describe one transition at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// メニューのルート
/// </summary>
[RequireComponent(typeof(UIRoot))]
public class MenuUIRoot : SingletonMonoBehaviour<MenuUIRoot>
{
    /// <summary>
    /// Instance of the Menu/MenuLock prefab; its active state is the lock flag that Lock and Unlock
    /// read and toggle.
    /// </summary>
    GameObject mMenuLock;
    /// <summary>
    /// The top of the stack is the visible menu, and SetMenuDepth gives it the highest panel depth.
    /// </summary>
    Stack<MenuBehaviour> mMenuStack;

    //コールバック
    System.Action callBack;

    /// <summary>
    /// When false, AnimTween puts the incoming menu straight at the origin instead of sliding it
    /// in; PushEnd sets it back to true after each push.
    /// </summary>
    bool appearAnim = true;

    // 最後のダターを取得する
    Hashtable lastData { get; set; }

    // 最後のメニュー情報
    MenuBehaviour lastMenu { get; set; }

    // 最後のひとつ前のメニュー情報
    MenuBehaviour preLastMenu { get; set; }

    /// <summary>
    /// メニューのstack構造
    /// </summary>
    public Stack<MenuBehaviour> menuStack
    {
        // This returns the live stack, so callers such as MenuWorld.DeleteObject can pop entries
        // directly without animation or depth updates.
        get { return mMenuStack; }
    }

    //ゲーム全般のメニューを取得する
    public MenuGlobal global { get; set; }

    /// <summary>
    /// UIRootを取得する
    /// </summary>
    /// <value>The UI root.</value>
    public UIRoot uiRoot { get; private set; }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Awake()
    {
        // SingletonMonoBehaviourを使用する場合はAWakeを呼ぶ
        base.Awake();
        // Keeps the root, its lock and its menu stack alive when a non-additive load replaces the
        // loaded scenes.
        DontDestroyOnLoad(gameObject);

        mMenuStack = new Stack<MenuBehaviour>();

        /* UI Root 取得 */
        uiRoot = GetComponent<UIRoot>();

        /* メニューバーのリセット */
        global = null;

        /* メニューロックオブジェクト作成 */
        Object prefab = Resources.Load("Menu/MenuLock", typeof(GameObject));
        // The lock object is created once per root, under the UI root's transform, and given a
        // fixed name.
        mMenuLock = Instantiate(prefab) as GameObject;
        uiRoot.transform.Attach(mMenuLock.transform);
        mMenuLock.name = "MenuLock";

        // global was set to null just above, so this always adds the MenuGlobal scene.
        if (null == global)
        {
            App.LoadLevelAdditive("MenuGlobal");
        }


        // Unlock only deactivates the lock if it is active, so the root starts with input open
        // whatever state the prefab had.
        Unlock();
    }

    /// <summary>
    /// Start runs after Awake, so this first menu level starts with the global back button hidden.
    /// </summary>
    private void Start()
    {
        // Global Menu のボタンを非表示
        global.SetBackButton(false);
    }

    private void Update()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// このメニューから出る
    /// </summary>
    /// <param name="animTime">Anim time.</param>
    public void Exit(float animTime = 1f)
    {
        StartCoroutine(ExitCoroutine(animTime));
    }

    /// <summary>
    /// On an empty stack the root is destroyed at once. Otherwise it calls global.OutAnim once per
    /// frame until it returns true, then tweens 0 to 1 over animTime, ignoring time scale.
    /// ExitTween drives each step and ExitEnd destroys the root.
    /// </summary>
    IEnumerator ExitCoroutine(float animTime)
    {
        Lock();

        if (mMenuStack.Count == 0)
        {
            ExitEnd();
            yield break;
        }

        // The top menu is the one ExitTween scales up and fades out.
        lastMenu = mMenuStack.Peek();

        while (!global.OutAnim(animTime))
        {
            yield return null;
        }

        iTween.ValueTo(gameObject,
                iTween.Hash("from", 0f
                    , "to", 1f
                    , "time", animTime
                    , "easeType", "easeOutQuart"
                    , "loopType", "none"
                    , "delay", 0f
                    , "onupdatetarget", gameObject
                    , "onupdate", "ExitTween"
                    , "oncompletetarget", gameObject
                    , "oncomplete", "ExitEnd"
                    , "ignoretimescale",true));
    }

    void ExitTween(float rate)
    {
        if (null != lastMenu)
        {
            // At rate 0 the menu has scale 1 and alpha 1. At 0.5 it has scale 1.125 and alpha 0.5.
            // At 1 it has scale 1.25 and alpha 0.
            float scale = 1f + rate * 0.25f;
            lastMenu.transform.localScale = new Vector3(scale, scale, 1f);
            lastMenu.panel.alpha = 1f - rate;
        }
    }

    private void ExitEnd()
    {
        Unlock();
        // The lock instance is under this object's transform, so it is destroyed together with the
        // root.
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// メニューシーンを読み込み完了後にオブジェクトメニューを表示する
    /// </summary>
    /// <param name="menuScene">Menu scene.</param>
    public void LoadMenu(string menuScene, Hashtable data = null)
    {
        // The lock stays on through the scene load until the loaded menu's push or pop finishes
        // and PushEnd or PopEnd unlocks it.
        Lock();

        //メニューシーンのデータを保管する
        lastData = data;

        // 読み込み直後のかくつきを軽減するため該当アトラスを先に読み込んでおく
        if (SingletonMonoBehaviour<AtlasManager>.isInstance)
        {
            // Atlas preloading is only done if an AtlasManager instance exists.
            SingletonMonoBehaviour<AtlasManager>.Instance.CheckAtlas(menuScene);
        }
        App.LoadLevelAdditive(menuScene);
    }

    /// <summary>
    /// スタックの数を１にすWスタックをリセットする
    /// </summary>
    /// <param name="menu"></param>
    public void ResetAndPushMenu(MenuBehaviour menu, System.Action callback = null)
    {
        // Every menu on the stack is destroyed and the given menu becomes the only entry, with its
        // callback stored for PopEnd.
        Lock();
        callBack = callback;

        foreach (MenuBehaviour _menu in mMenuStack)
        {
            Destroy(_menu.gameObject);
        }
        mMenuStack.Clear();

        // ギルトボタン設定
        MenuMypage mypage = menu as MenuMypage;

        // The back button is shown unless the new sole menu is a MenuMypage.
        global.SetBackButton(mypage == null);

        mMenuStack.Push(menu);

        // With lastMenu null and preLastMenu set to the new menu, AnimMenu(0, 1) fades and grows
        // this menu from scale 0.95 and alpha 0 to 1 without sliding anything. PopEnd then
        // destroys nothing and sets its depth to 10.
        lastMenu = null;
        preLastMenu = mMenuStack.Peek();
        global.SetHeader(preLastMenu.header);

        AnimMenu(0f, 1f, "PopEnd");
    }

    /// <summary>
    /// メニューをスタックに追加する
    /// </summary>
    /// <param name="menu"></param>
    public void PushMenu(MenuBehaviour menu, System.Action callback = null,bool appearAnim = true)
    {
        callBack = callback;
        this.appearAnim = appearAnim;
        Lock();
        // The pushed menu becomes lastMenu and slides in. The previous top, if any, becomes
        // preLastMenu and shrinks and fades behind it.
        lastMenu = menu;

        if (mMenuStack.Count > 0)
        {
            preLastMenu = mMenuStack.Peek();
            // ギルトボタン設定
            global.SetBackButton(true);
        }

        mMenuStack.Push(lastMenu);
        global.SetHeader(lastMenu.header);
        // Depths are reassigned after the push so the new top draws above the rest.
        SetMenuDepth();

        // AnimTween(1) first places the new menu one manualWidth to the right, with the previous
        // menu at scale 1 and alpha 1. The tween to 0 brings the new menu to x 0 and leaves the
        // old one at scale 0.95 and alpha 0. For example, with manualWidth 640, rate 0.5 gives x
        // 320, scale 0.975 and alpha 0.5.
        AnimMenu(1f, 0f, "PushEnd");
    }

    /// <summary>
    /// メニューをスタックから削除する
    /// </summary>
    public void PopMenu()
    {
        Lock();
        // A callback left from an earlier push must not run when this pop ends.
        callBack = null;

        switch (mMenuStack.Count)
        {
            // With an empty stack there is nothing to pop, so the lock is released again.
            case 0:
                Unlock();
                break;

            // バトルシーンからのマイページへの遷移 
            case 1:
                MenuBehaviour menucount = menuStack.Peek();
                if (menucount != null)
                {
                    MenuMypage mypage = menucount as MenuMypage;
                    if (mypage == null)
                    {
                        Hashtable hash = new Hashtable();
                        hash["reset"] = true;
                        // With a single non-mypage menu, popping reloads the my page scene with a
                        // reset instead of emptying the stack; if the single menu is the my page,
                        // the lock is released.
                        LoadMenu("MenuMypage", hash);
                    }
                    else
                    {
                        Unlock();
                    }
                }
                break;

            default:
                // The popped menu becomes lastMenu, which AnimTween slides out to the right and
                // PopEnd destroys.
                lastMenu = mMenuStack.Pop();

                // PushEnd deactivated the menu under the top, so the revealed menu has to be
                // reactivated here.
                if (mMenuStack.Count > 0 || preLastMenu.insMenuCallback != null)
                {

                    preLastMenu = mMenuStack.Peek();
                    preLastMenu.gameObject.SetActive(true);
                    // メニュー開いた時点で復帰時に処理遅延時間を最小化するためにこちらのタイミングで裏に隠れるメニューの復帰処理を開始しておく
                    // PopEndだと時すでに遅し、メニューのAnimからプレビュー復帰までに・・・ｗ
                    preLastMenu.OnBack();
                }
                // The back button is hidden once at most one menu remains, unless the revealed
                // menu has an insMenuCallback.
                if (mMenuStack.Count <= 1 && preLastMenu.insMenuCallback == null)
                {
                    global.SetBackButton(false);
                }
                global.SetHeader(preLastMenu.header);
                // From 0 to 1, the popped menu moves from x 0 to x manualWidth while the revealed
                // menu grows from scale 0.95 to 1 and fades in.
                AnimMenu(0f, 1f, "PopEnd");
                break;
        }
    }

    /// <summary>
    /// Pushにsiwitchされた時
    /// </summary>
    private void PushEnd()
    {
        if (null != preLastMenu)
        {
            // Only the top menu stays active after a push; PopMenu reactivates the covered one
            // when it is shown again.
            preLastMenu.gameObject.SetActive(false);
        }

        lastMenu = null;
        preLastMenu = null;

        // Unlocking before the callback lets a callback that starts another transition activate
        // the lock again.
        Unlock();
        if (callBack != null)
        {
            callBack();
        }

        // 初期化
        appearAnim = true;
    }

    /// <summary>
    /// POPされた時
    /// </summary>
    private void PopEnd()
    {
        if (null != lastMenu)
        {
            // lastMenu is null after ResetAndPushMenu, so in that case no menu is destroyed.
            Destroy(lastMenu.gameObject);
        }

        // After a pop, the remaining menus are renumbered so the new top has the highest depth.
        SetMenuDepth();

        lastMenu = null;
        preLastMenu = null;

        Unlock();

        if (callBack != null)
        {
           callBack();
        }
    }

    /// <summary>
    /// メニューを編集、表示する
    /// </summary>
    private void AnimMenu(float from, float to, string oncomplete)
    {
        // The start state is applied at once, so the first rendered frame already shows it before
        // iTween's first update.
        AnimTween(from);

        // iTween calls the named update and complete methods on this object. Transitions take 0.25
        // seconds and also run while Time.timeScale is 0.
        iTween.ValueTo(gameObject,
                iTween.Hash("from", from
                    , "to", to
                    , "time", 0.25f
                    , "easeType", "easeInSine"
                    , "loopType", "none"
                    , "delay", 0f
                    , "onupdatetarget", gameObject
                    , "onupdate", "AnimTween"
                    , "oncompletetarget", gameObject
                    , "oncomplete", oncomplete
                    , "ignoretimescale",true));
    }

    void AnimTween(float rate)
    {
        if (null != lastMenu)
        {
            if (appearAnim)
            {
                // The rate is a fraction of the UI root's manual width: at 1 the menu is one full
                // screen width to the right, and at 0 it is at the origin.
                lastMenu.transform.localPosition = new Vector3(uiRoot.manualWidth * rate, 0f, 0f);
            }
            else
            {
                lastMenu.transform.localPosition = new Vector3(0,0,0);
            }
        }

        if (null != preLastMenu)
        {
            // Rate 0 gives scale 0.95 and alpha 0, and rate 1 gives scale 1 and alpha 1.
            float scale = 0.95f + rate * 0.05f;
            preLastMenu.transform.localScale = new Vector3(scale, scale, 1f);
            preLastMenu.panel.alpha = rate;
        }
    }

    /// <summary>
    /// メニューをセットデプスする
    /// </summary>
    private void SetMenuDepth()
    {
        int cnt = 0;

        foreach (MenuBehaviour menu in mMenuStack)
        {
            // Enumeration goes from top to bottom, so with 3 menus the top gets depth 30, the next
            // 20 and the bottom 10.
            menu.panel.depth = (mMenuStack.Count - cnt) * 10;
            ++cnt;
        }
    }

    /// <summary>
    /// ロックの有効化
    /// </summary>
    public bool Lock()
    {
        // ロック中なら何もしない
        if (mMenuLock.activeSelf)
        {
            // Returns false if the lock was already on and true if this call turned it on; callers
            // in this class ignore the result.
            return false;
        }

        mMenuLock.SetActive(true);

        return true;
    }

    /// <summary>
    /// ロックの解除
    /// </summary>
    public bool Unlock()
    {
        if (!mMenuLock.activeSelf)
        {
            // Returns false if already unlocked, so calling it twice does no harm.
            return false;
        }

        mMenuLock.SetActive(false);

        return true;
    }

    /// <summary>
    /// Topの高さを返す
    /// </summary>
    public float GetTopY()
    {
        // Without a MenuGlobal every height helper returns 0.
        if (null == global)
        {
            return 0f;
        }

        return GetY(global.pointTop1, global.pointTop2);
    }

    /// <summary>
    /// Bottomの高さを返す
    /// </summary>
    public float GetBottomY()
    {
        if (null == global)
        {
            return 0f;
        }

        return GetY(global.pointBottom1, global.pointBottom2);
    }

    /// <summary>
    /// Centerの高さを返す
    /// </summary>
    public float GetCenterY()
    {
        if (null == global)
        {
            return 0f;
        }

        // The center height is measured between the lower top point and the lower bottom point.
        return GetY(global.pointTop2, global.pointBottom2);
    }

    /// <summary>
    /// X座標の距離を図る
    /// </summary>
    /// <param name="trans1">Trans1.</param>
    /// <param name="trans2">Trans2.</param>
    public float GetX(Transform trans1, Transform trans2)
    {
        float distance = trans1.position.x - trans2.position.x;
        // World distance divided by the root's scale gives UI units. For example, 0.5 world units
        // at a root scale of 0.003125 gives 160. Abs makes the argument order irrelevant.
        distance = distance / uiRoot.transform.localScale.x;
        return Mathf.Abs(distance);
    }

    /// <summary>
    /// y座標の距離を図る
    /// </summary>
    /// <param name="trans1">Trans1.</param>
    /// <param name="trans2">Trans2.</param>
    public float GetY(Transform trans1, Transform trans2)
    {
        float distance = trans1.position.y - trans2.position.y;
        distance = distance / uiRoot.transform.localScale.y;
        return Mathf.Abs(distance);
    }

    /// <summary>
    /// X座標を指定オブジェクトと同じにする
    /// </summary>
    /// <param name="src">Source.</param>
    /// <param name="tar">Tar.</param>
    public void SetPosX(Transform tar, Transform src)
    {
        // Only x is copied from src; tar keeps its own y and z.
        tar.position = new Vector3(src.position.x, tar.position.y, tar.position.z);
    }

    /// <summary>
    /// Y座標を指定オブジェクトと同じにする
    /// </summary>
    /// <param name="src">Source.</param>
    /// <param name="tar">Tar.</param>
    public void SetPosY(Transform tar, Transform src)
    {
        tar.position = new Vector3(tar.position.x, src.position.y, tar.position.z);
    }

    /// <summary>
    /// 指定のデータを返す
    /// 存在しない場合はnullを返す
    /// </summary>
    /// <param name="name">Name.</param>
    public object LastData(string name)
    {
        // Returns null both when no data or key exists and when the stored value is null.
        if (null == lastData)
        {
            return null;
        }

        if (!lastData.ContainsKey(name))
        {
            return null;
        }

        return lastData[name];
    }

    //----変更------------------
    public void ChangeMenu(string _menu, Hashtable hash = null)
    {

        // A table is created if none is given. Every case except payment sets reset to true, and
        // an unknown name loads nothing.
        if (hash == null) hash = new Hashtable();
        switch (_menu)
        {
            case "friend":
                hash["reset"] = true;
                LoadMenu("MenuFriend", hash);
                global.changeBackObj(false);
                break;
            case "buyore":
                hash["reset"] = true;
                LoadMenu("MenuShopCharges", hash);
                global.changeBackObj(false);
                break;
            case "single_normal":
                hash["reset"] = true;
                LoadMenu("MenuStage", hash);
                global.changeBackObj(false);
                break;
            case "single_event":
                hash["reset"] = true;
                hash["event_flag"] = true;
                LoadMenu("MenuStage", hash);
                global.changeBackObj(false);
                break;
            case "multi_romal":
            case "multi_event":
                hash["reset"] = true;
                LoadMenu("MenuEntrance", hash);
                global.changeBackObj(false);
                break;
            case "quest_multi_host":

                hash["reset"] = true;

                if (global.mypage != null)
                {
                    // Single needs exactly one MultiEvent world in the list and throws otherwise.
                    // In this path reset is switched back to false and event_flag is set.
                    hash["data_world"] = global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.MultiEvent);
                    hash["event_flag"] = true;
                    hash["reset"] = false;
                }
                LoadMenu("MenuStage", hash);
                global.changeBackObj(false);
                break;
            case "quest_multi_guest":
                hash["reset"] = true;
                LoadMenu("MenuMultiLobby", hash);
                global.changeBackObj(false);
                break;
            case "guardian_rainforce":
                hash["reset"] = true;
                hash["GuardianListPattern"] = GuardianListPattern.Reinforcement_BaseList;
                LoadMenu("MenuGuardianListReturn", hash);
                global.changeBackObj(false);
                break;
            case "guardian_evolution":
                hash["reset"] = true;
                hash["GuardianListPattern"] = GuardianListPattern.Evolution_list;

                LoadMenu("MenuGuardianListReturn", hash);
                global.changeBackObj(false);
                break;
            case "gacha":
                hash["reset"] = true;
                LoadMenu("MenuGachaList", hash);
                global.changeBackObj(false);
                break;
            case "kingdom":
                hash["reset"] = true;
                LoadMenu("MenuKingdom", hash);
                global.changeBackObj(false);
                break;
            case "present_box":
                hash["reset"] = true;
                LoadMenu("MenuPresentBox", hash);
                global.changeBackObj(false);
                break;
            case "payment":
                // payment only carries a reset value if the caller's table already had one.
                LoadMenu("MenuShopCharges", hash);
                global.changeBackObj(false);
                break;

            default:
                break;
        }
    }
}
