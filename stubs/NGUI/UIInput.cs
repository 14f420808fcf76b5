// Stand-in for NGUI's UIInput (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum OnReturnKey { Default, Submit, NewLine }

    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public KeyboardType keyboardType = KeyboardType.Default;
    public bool hideInput = false;
    public int characterLimit = 0;
    public string savedAs;
    public Color activeTextColor = Color.white;
    public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
    public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [System.NonSerialized] protected string mDefaultText;
    [System.NonSerialized] protected bool mDefaultTextSet = false;

    public string defaultText
    {
        get
        {
            if (!mDefaultTextSet) Init();
            return mDefaultText;
        }
        set
        {
            mDefaultText = value;
            mDefaultTextSet = true;
            UpdateLabel();
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            if (!mDefaultTextSet) Init();
            string v = Validate(value ?? "");
            if (v == mValue) { UpdateLabel(); return; }
            mValue = v;
            UpdateLabel();
            ExecuteOnChange();
        }
    }

    public string text { get { return value; } set { this.value = value; } }

    public bool isSelected
    {
        get { return selection == this; }
        // Only the static selection changes here, unlike NGUI's UIInput, where selecting or
        // deselecting goes through UICamera.selectedObject.
        set
        {
            if (!value) { if (selection == this) selection = null; }
            else selection = this;
        }
    }

    public bool selected { get { return isSelected; } set { isSelected = value; } }

    protected void Init()
    {
        if (mDefaultTextSet) return;
        mDefaultTextSet = true;
        mDefaultText = label != null ? label.text : "";
    }

    protected virtual void Start()
    {
        Init();
        if (!string.IsNullOrEmpty(savedAs)) LoadValue();
        else UpdateLabel();
    }

    protected virtual void OnDisable()
    {
        if (selection == this) selection = null;
    }

    /// <summary>
    /// This stub only trims to characterLimit, while NGUI's Validate also filters each character by
    /// the input's validation mode and its onValidate callback.
    /// </summary>
    public string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return "";
        if (characterLimit > 0 && val.Length > characterLimit) val = val.Substring(0, characterLimit);
        return val;
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        if (string.IsNullOrEmpty(mValue)) label.text = mDefaultText ?? "";
        else if (inputType == InputType.Password) label.text = new string('*', mValue.Length);
        else label.text = mValue;
    }

    protected void ExecuteOnChange()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = null; }
    }

    public void Submit()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = null; }
        SaveValue();
    }

    public void RemoveFocus() { isSelected = false; }

    public void SaveValue()
    {
        if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, mValue);
    }

    public void LoadValue()
    {
        if (string.IsNullOrEmpty(savedAs)) return;
        string val = PlayerPrefs.GetString(savedAs, "");
        mValue = Validate(val);
        UpdateLabel();
    }
}
