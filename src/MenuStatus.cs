/*
 * Runs the ability screen, which holds three sub-screens in menuScene, indexed by the Menu enum,
 * and the ability points the player may spend. InitStatus reads the points from the mypage user
 * data and shows them in the header button; CustomButtonSet subtracts from them. ChangeMenu slides
 * the next sub-screen in from the right while the current one shrinks and fades, and BackButtonSet
 * installs a back handler that plays the same tween in reverse. Each animation locks the menu root
 * until its iTween completion method unlocks it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class MenuStatus : MenuBehaviour
{
    public enum Menu
    {
        ABILITYMAIN,
        ABILITY,
        DETAIL
    }
    [SerializeField, Header("--画面の情報")] GameObject[] menuScene;
    [Header("--画面上部の位置")]
    [SerializeField] UnityEngine.Transform Top;
    [SerializeField] MenuStatusAbilityMain abiMain;
    private GameObject lastMenu;
    private GameObject preLastMenu;
    private System.Action callBack;

    public int nowPt { get; set; }
    public Data_user uData { get; set; }
    public List<Data_ability> dAbilityList { get; set; }

    void Awake()
    {
        base.Awake();
    }
    void OnDestroy()
    {
        menuRoot.global.DrawCustomButton(false);
    }
    void Start()
    {
        base.Start();
        header = UtilText.GetText("Common_Ability");
        menuRoot.global.SetHeader(header);
        foreach (GameObject obj in menuScene) { obj.SetActive(false); }
        // Only the main ability screen is visible at start, so the first ChangeMenu always starts
        // from it.
        menuScene[(int)Menu.ABILITYMAIN].SetActive(true);
        InitStatus();
    }

    public void InitStatus()
    {
        // Nothing is set up until mypage exists.
        if (menuRoot.global.mypage == null)
        { return; }
        dAbilityList = menuRoot.global.mypage.ability_list;
        uData = menuRoot.global.mypage.user_data;
        nowPt = (int)uData.abp;
        menuRoot.global.DrawCustomButton(true, UtilText.GetText("Common_Ability_Pt", "アビリティPt"), GuardiansUtil.GetAbilityPoint((uint)nowPt));
        menuRoot.PushMenu(this);

        menuRoot.SetPosY(Top, menuRoot.global.pointTop2);
        abiMain.InitAbilityMain();
    }

    // HEADERのボタンの変更
    public bool CustomButtonSet(int _point)
    {
        // Points never go below zero: with nowPt 3, a cost of 5 gives -2, so false is returned and
        // nothing changes.
        if (0 > (nowPt - _point))
        {
            return false;
        }

        nowPt -= _point;
        menuRoot.global.DrawCustomButton(true, UtilText.GetText("Common_Ability_Pt", "アビリティPt"), GuardiansUtil.GetAbilityPoint((uint)nowPt));

        return true;
    }

    public void ChangeMenu(GameObject now, Menu next, System.Action _callback = null)
    {
        // lastMenu is the screen that moves and preLastMenu the one that scales and fades; the
        // completion method reads both.
        lastMenu = menuScene[(int)next];
        lastMenu.SetActive(true);
        preLastMenu = now;
        callBack = _callback;
        AnimMenu(1.0f, 0.0f, "PushEnd");
    }

    public void BackButtonSet(GameObject now = null, Menu next = Menu.ABILITYMAIN, System.Action<System.Action> callback = null, System.Action<System.Action> Exit = null)
    {
        // With no screen given, back only hides the header points button before the default exit
        // and clears any sub-screen handler.
        if (now == null)
        {
            exitCallback = (action) =>
            {
                menuRoot.global.DrawCustomButton(false);
                action();
            };
            insMenuCallback = null;
            return;
        }
        else
        {
            // Back reverses the push: now slides out and next comes back in; if a callback is
            // given, it runs first and receives that step as its continuation.
            insMenuCallback = (a) =>
            {
                if (callback != null)
                {
                    callback(() =>
                    {
                        lastMenu = now;
                        preLastMenu = menuScene[(int)next];
                        preLastMenu.SetActive(true);
                        AnimMenu(0.0f, 1.0f, "PopEnd");
                    });
                }
                else
                {
                    lastMenu = now;
                    preLastMenu = menuScene[(int)next];
                    preLastMenu.SetActive(true);
                    AnimMenu(0.0f, 1.0f, "PopEnd");
                }
            };
        }
        if (menuRoot.global != null)
        {
            menuRoot.global.SetBackButton(true);
        }
        exitCallback = Exit;
    }

    void AnimMenu(float from, float to, string oncomplete)
    {
        menuRoot.Lock();

        // The start value is applied at once so the first frame already shows the starting pose.
        AnimTween(from);
        // iTween calls AnimTween and the completion method by name, so renaming them breaks the
        // animation.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.35f,
            "easeType", "easeOutQuart",
            "loopType", "none",
            "delay", 0.0f,
            "onupdatetarget", gameObject,
            "onupdate", "AnimTween",
            "oncompletetarget", gameObject,
            "oncomplete", oncomplete,
            "ignoretimescale", true
        ));
    }

    void AnimTween(float rate)
    {
        if (null != lastMenu)
        {
            // At rate 1, lastMenu sits a full screen width to the right; at rate 0 it sits at the
            // origin.
            lastMenu.transform.localPosition = new Vector3(menuRoot.uiRoot.manualWidth * rate, 0.0f, 0.0f);
        }
        if (null != preLastMenu)
        {
            // Scale runs from 0.8 at rate 0 to 1.0 at rate 1, and alpha follows rate. preLastMenu
            // needs a UIPanel.
            float scale = 0.8f + rate * 0.2f;
            preLastMenu.transform.localScale = new Vector3(scale, scale, 1.0f);
            UIPanel panel = preLastMenu.GetComponent<UIPanel>();
            panel.alpha = rate;
        }
    }

    void PushEnd()
    {
        if (callBack != null)
        {
            callBack();
            callBack = null;
        }
        // After a push, the old screen is hidden and the lock from AnimMenu is released.
        preLastMenu.SetActive(false);
        menuRoot.Unlock();
    }

    void PopEnd()
    {
        if (callBack != null)
        {
            callBack();
            callBack = null;
        }
        // After a pop, the screen that slid out is hidden and the lock is released.
        lastMenu.SetActive(false);
        menuRoot.Unlock();
    }
}
