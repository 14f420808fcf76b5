/*
 * Holds inspector settings for one facility entry: a facility code, and text keys that are
 * resolved through UtilText into a confirmation title and body each time they are read. isEnabled
 * forwards to the first UIButton that Awake finds among its children.
 */
using UnityEngine;

public class MenuReconstructionItem : MonoBehaviour
{
    [SerializeField]
    [Header("---施設種別")]
    private int _factory_cd;

    public uint factory_cd
    {
        get { return (uint)this._factory_cd; }
    }

    private UIButton button;

    [Header("---確認ウィンドウタイトル")]
    [SerializeField]
    private string _popupTitleKey = string.Empty;

    public string popupTitle
    {
        get { return UtilText.GetText(this._popupTitleKey); }
    }

    [Multiline(4)]
    [Header("---確認ウィンドウ本文")]
    [SerializeField]
    private string _popupTextKey = string.Empty;

    public string popupText
    {
        get { return UtilText.GetText(this._popupTextKey); }
    }

    private void Awake()
    {
        this.button = this.GetComponentInChildren<UIButton>();
    }

    public bool isEnabled
    {
        get { return this.button.isEnabled; }
        set { this.button.isEnabled = value; }
    }
}
