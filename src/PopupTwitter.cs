/*
 * Popup with a tweet button and a plain close button. The tweet callback runs at most once, only
 * from OnTweetClicked, behind a flag that Update clears each frame. The end callback runs once in
 * closeEnd, after either button closes the popup.
 */
using System;

public class PopupTwitter : Popup
{
    private Action mTweetCallback;
    private Action mCallback;

    private bool isButtonPush;

    void Update()
    {
        if (isButtonPush)
        {
            isButtonPush = false;
        }
    }

    public void Open(Action tweetCallback, Action endCallback=null)
    {
        mTweetCallback = tweetCallback;
        mCallback = endCallback;
        OnOpen();
    }

    protected override void closeEnd()
    {
        if (mCallback != null)
        {
            mCallback();
            mCallback = null;
        }
    }

    public void OnClicked()
    {
        SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4);
        OnClose();
    }

    public void OnTweetClicked()
    {
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4);
        if (mTweetCallback != null)
        {
            mTweetCallback();
            mTweetCallback = null;
        }
        OnClose();
    }

    private bool IsButtonPush()
    {
        if (isButtonPush)
        {
            return true;
        }
        isButtonPush = true;
        return false;
    }
}
