/*
 * Long-press detection for NGUI buttons. OnPress(true) starts a check, Update calls the subclass's
 * CountCheckTime each frame while checking, and once countTime reaches LONG_CHECK_TIME the press
 * is marked long, checking stops and longPressCallback runs once; releasing clears the flags and
 * countTime. ButtonLongPressCheck counts battle time and, on release after a long press, also
 * calls its end callback. ButtonLongPressCheckScroll counts frame time, needs 0.75 seconds, and
 * cancels if the pointer moves more than 15 pixels vertically from where the press began.
 */
using System;
using UnityEngine;

public abstract class ButtonLongPress : MonoBehaviour
{
	public bool longPressCheckFlag = false;	//長押しチェック中かどうか
    public bool isLongPressFlag {get; set;}
    public float countTime = 0;

    public float LONG_CHECK_TIME = 0.25f;

    public Action longPressCallback = null;

	//全ボタンに長押ししたかチェックするよう処理
	public void Initalize(){
		longPressCheckFlag = false;
        isLongPressFlag = false; 
        longPressCallback = null;
	}

    public void Update()
    {
        if (longPressCheckFlag)
        {
            CountCheckTime();
        }
    }

    public void CheckLongPressInit(Action callback)
    {
		this.longPressCallback = callback;
    }

    public void CheckLongPressStop()
    {
		longPressCheckFlag = false;
		countTime = 0f;
    }

	public abstract void CountCheckTime();

	//NGUIのボタンクリックに触ると呼ばれる
	virtual protected void OnPress(bool isPressed){
        if (isPressed)
        {
            longPressCheckFlag = true;
			countTime = 0.0f;
        }
        else
        {
            longPressCheckFlag = false;
            isLongPressFlag = false;
			countTime = 0.0f;
        }
	}
}

public class ButtonLongPressCheck : ButtonLongPress {

	//長押し終了時のコールバック
    Action longPressEndCallback = null;


	//長押し終了時コールバック初期設定
    public void SetLongPressEndCallback(Action callback)
    {
        this.longPressEndCallback = callback;
    }

	public override void CountCheckTime()
	{
        countTime += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
        //BattleTimerを使用してバトル停止したら止める様に変更

        if (countTime >= LONG_CHECK_TIME)
        {
			// Clamped so countTime never passes the threshold; with checking stopped it stays
			// there until the next press or release resets it.
			countTime = LONG_CHECK_TIME;

            isLongPressFlag = true;
            longPressCheckFlag = false;

            if (longPressCallback != null)
            {
                longPressCallback();
            }
        }
	}

    override protected void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            longPressCheckFlag = true;
			countTime = 0.0f;
        }
        else
        {
			// Checked before the flags are cleared, since clearing isLongPressFlag first would
			// skip the end callback.
			if (isLongPressFlag)
            {
                LongPressEnd();
            }
            longPressCheckFlag = false;
            isLongPressFlag = false;
            countTime = 0.0f;
        }
    }

    void LongPressEnd()
    {
        if (longPressEndCallback != null)
        {
            longPressEndCallback();
        }
    }
}

public class ButtonLongPressCheckScroll : ButtonLongPress{
    
	private Vector3 vec;


	void Start()
	{
        LONG_CHECK_TIME = 0.75f;
	}

	public override void CountCheckTime(){
		
		if(Math.Abs(Input.mousePosition.y - vec.y ) > 15){
            CheckLongPressStop();
			return;
		}

		countTime += Time.deltaTime;
		if (countTime >= LONG_CHECK_TIME)
		{
			countTime = LONG_CHECK_TIME;
            isLongPressFlag = true;
			longPressCheckFlag = false;

            if (longPressCallback != null)
			{
                longPressCallback();
			}
		}
	}

	override protected void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);

		// Recorded on both press and release; the press position is the origin CountCheckTime
		// compares the pointer against.
		vec = Input.mousePosition;
	}
}
