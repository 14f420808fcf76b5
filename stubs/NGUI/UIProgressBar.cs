// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
    public delegate void OnDragFinished();

    public static UIProgressBar current;

    public OnDragFinished onDragFinished;
    public Transform thumb;
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public FillDirection fillDirection = FillDirection.LeftToRight;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected float mAlpha = 1f;

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before != this.value)
            {
                ForceUpdate();
                if (current == null)
                {
                    current = this;
                    try { EventDelegate.Execute(onChange); }
                    finally { current = null; }
                }
            }
        }
    }

    public float alpha
    {
        get { return mAlpha; }
        set
        {
            mAlpha = value;
            if (foregroundWidget != null) foregroundWidget.alpha = value;
            if (backgroundWidget != null) backgroundWidget.alpha = value;
        }
    }

    /// <summary>
    /// Only a Filled foreground sprite follows the value here, while NGUI's ForceUpdate also
    /// resizes other foreground widgets and moves the thumb, which this stub never touches.
    /// </summary>
    public virtual void ForceUpdate()
    {
        UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
        if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = value;
    }

    protected virtual void Start() { ForceUpdate(); }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIScrollBar : UISlider
{
    [SerializeField] protected float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }

    public float scrollValue { get { return value; } set { this.value = value; } }
}
