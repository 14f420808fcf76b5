/*
 * Two-button shop popup: the Open callback gets 1 for purchase or 2 for cancel, then the popup
 * closes. IsButtonPush lets only the first click through until the next Update clears the flag, so
 * two clicks in one frame fire once.
 */
using System;

public class PopupSequenceShop : Popup
{
    private Action<int> mCallback;

    private bool isButtonPush;

    void Update()
    {
        if (isButtonPush)
        {
            isButtonPush = false;
        }
    }

    public void Open(Action<int> clickCallback)
    {
        mCallback = clickCallback;
        OnOpen();
    }

    /// <summary>
    /// Empty because each button already ran the callback before closing.
    /// </summary>
    protected override void closeEnd() {}

    public void OnCancelClicked()
    {
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4);
        if (mCallback != null)
        {
            mCallback(2);
        }
        OnClose();
    }

    public void OnPurchaseClicked()
    {
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE((uint)SoundManager.eSE.POPUP4);
        if (mCallback != null)
        {
            mCallback(1);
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
