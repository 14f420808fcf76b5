// Stand-in for NGUI's TypewriterEffect and UISpriteAnimation (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;

    public int charsPerSecond = 20;
    /// <summary>
    /// The fields charsPerSecond is joined by here (fadeInTime, delayOnPeriod, delayOnNewLine,
    /// scrollView and keepFullDimensions) are never read in this stub, so text appears at a steady
    /// rate with no fade, no pauses and no scrolling; NGUI's TypewriterEffect uses them to fade
    /// characters in, pause after sentence ends and line breaks, and keep a scroll view following
    /// the text.
    /// </summary>
    public float fadeInTime = 0f;
    public float delayOnPeriod = 0f;
    public float delayOnNewLine = 0f;
    public UIScrollView scrollView;
    public bool keepFullDimensions = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [System.NonSerialized] UILabel mLabel;
    [System.NonSerialized] string mFullText = "";
    [System.NonSerialized] string mShown;
    [System.NonSerialized] float mOffset = 0f;
    [System.NonSerialized] bool mActive = false;
    [System.NonSerialized] bool mReset = true;
    [System.NonSerialized] List<EventDelegate> mFired = new List<EventDelegate>();

    public bool isActive { get { return mActive; } }

    public void ResetToBeginning()
    {
        Finish();
        mReset = true;
        mActive = true;
    }

    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        if (mLabel != null && !mReset) Show(mFullText);
        mOffset = mFullText.Length;
        if (!mReset) FireFinished();
    }

    protected virtual void OnEnable()
    {
        mReset = true;
        mActive = true;
    }

    void Show(string s)
    {
        mShown = s;
        mLabel.text = s;
    }

    void Restart(string text)
    {
        mFullText = text ?? "";
        mOffset = 0f;
        mActive = true;
        mReset = false;
        mFired.Clear();
        if (mLabel != null) Show("");
    }

    protected virtual void Update()
    {
        if (mLabel == null) mLabel = GetComponent<UILabel>();

        if (mReset)
        {
            Restart(mLabel != null ? mLabel.text : "");
        }
        else if (mLabel != null && mLabel.text != mShown)
        {
            Restart(mLabel.text);
        }

        if (mActive)
        {
            int cps = Mathf.Max(1, charsPerSecond);
            mOffset += cps * Time.deltaTime;
            int count = Mathf.Min(mFullText.Length, (int)mOffset);
            count = SkipSymbols(count);
            if (mLabel != null) Show(mFullText.Substring(0, count));
            if (count >= mFullText.Length)
            {
                mActive = false;
                FireFinished();
            }
        }
        else if (HasUnfired())
        {
            FireFinished();
        }
    }

    int SkipSymbols(int count)
    {
        // Never stop in the middle of an NGUI colour/style tag like [ff0000] or [-].
        int open = mFullText.LastIndexOf('[', Mathf.Max(0, Mathf.Min(count, mFullText.Length) - 1));
        if (open >= 0 && open < count)
        {
            int close = mFullText.IndexOf(']', open);
            if (close >= count && close - open <= 9) count = close + 1;
        }
        return Mathf.Min(count, mFullText.Length);
    }

    bool HasUnfired()
    {
        foreach (EventDelegate d in onFinished)
            if (d != null && !mFired.Contains(d)) return true;
        return false;
    }

    void FireFinished()
    {
        var toRun = new List<EventDelegate>();
        foreach (EventDelegate d in onFinished)
            if (d != null && !mFired.Contains(d)) toRun.Add(d);
        if (toRun.Count == 0) return;
        TypewriterEffect before = current;
        current = this;
        try
        {
            foreach (EventDelegate d in toRun)
            {
                mFired.Add(d);
                d.Execute();
                if (d.oneShot) onFinished.Remove(d);
            }
        }
        finally { current = before; }
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] protected int mFPS = 30;
    [SerializeField] protected string mPrefix = "";
    [SerializeField] protected bool mLoop = true;
    /// <summary>
    /// mSnap is never read in this stub, so frames are not made pixel-perfect when they change;
    /// NGUI's UISpriteAnimation snaps the sprite to its native size when this is set.
    /// </summary>
    [SerializeField] protected bool mSnap = true;

    [System.NonSerialized] protected float mDelta = 0f;
    [System.NonSerialized] protected int mIndex = 0;
    [System.NonSerialized] protected bool mActive = true;
    [System.NonSerialized] protected List<string> mSpriteNames = new List<string>();

    public int frames { get { return mSpriteNames.Count; } }
    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
    public string namePrefix { get { return mPrefix; } set { mPrefix = value; RebuildSpriteList(); } }
    public bool loop { get { return mLoop; } set { mLoop = value; } }
    public bool isPlaying { get { return mActive; } }

    protected virtual void Start() { RebuildSpriteList(); }

    public void RebuildSpriteList()
    {
        mSpriteNames.Clear();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite == null || sprite.atlas == null || sprite.atlas.spriteList == null) return;
        foreach (UISpriteData d in sprite.atlas.spriteList)
            if (string.IsNullOrEmpty(mPrefix) || d.name.StartsWith(mPrefix)) mSpriteNames.Add(d.name);
        mSpriteNames.Sort(System.StringComparer.Ordinal);
    }

    protected virtual void Update()
    {
        if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0) return;
        mDelta += RealTime.deltaTime;
        float rate = 1f / mFPS;
        while (rate < mDelta)
        {
            mDelta = rate > 0f ? mDelta - rate : 0f;
            if (++mIndex >= mSpriteNames.Count)
            {
                mIndex = 0;
                mActive = mLoop;
            }
            if (mActive) SetSprite();
        }
    }

    void SetSprite()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && mIndex < mSpriteNames.Count) sprite.spriteName = mSpriteNames[mIndex];
    }

    public void Play() { mActive = true; }
    public void Pause() { mActive = false; }

    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;
        mDelta = 0f;
        if (mSpriteNames.Count > 0) SetSprite();
    }
}
