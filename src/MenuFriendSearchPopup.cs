/*
 * Search dialog that takes a player name or ID, enables OK only when there is a name or an
 * 8-character ID, and hands both to the callback given in InitPop. The caller can switch it to the
 * not-found view with SetNotFound.
 */
using UnityEngine;
using System;

public class MenuFriendSearchPopup : Popup
{
    [SerializeField]
    [Header("---名前入力欄UIInput")]
    private UIInput inputName;
    [SerializeField]
    [Header("---ID入力欄UIInput")]
    private UIInput inputID;
    [SerializeField]
    [Header("---サーチ画面ルート")]
    private GameObject searchRoot;
    [SerializeField]
    [Header("---検索失敗ルート")]
    private GameObject notFoundRoot;
    [SerializeField]
    [Header("---OKButton")]
    private UIButton okButton;

    private Action<MenuFriendSearchPopup, string, uint> callBack;

    public void Open()
    {
        OnOpen();
    }

    void Start()
    {
    }

    void Update()
    {
        // Checked every frame; an ID is only the exact length 8, e.g. 7 characters with an empty
        // name leaves OK disabled.
        okButton.isEnabled = inputID.value.Length == 8 || !string.IsNullOrEmpty(inputName.value);
    }

    public void InitPop(Action<MenuFriendSearchPopup, string ,uint> _action)
    {
        Open();
        callBack = _action;
    }

    public void OnSearchButtonClick()
    {
        uint plID = 0;
        // If parsing fails, e.g. an empty or non-numeric ID, plID stays 0 and the name alone is
        // searched.
        uint.TryParse(inputID.value, out plID);

        SoundManager.PlaySE(6);
        if (callBack != null)
        {
            callBack(this, inputName.value, plID);
        }
    }

    public void OnClikedClose()
    {
        SoundManager.PlaySE(7);
        OnClose();
    }

    public void SetNotFound()
    {
        searchRoot.SetActive(false);
        notFoundRoot.SetActive(true);
    }
}
