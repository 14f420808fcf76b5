/*
 * Base for battle state icons, holding the icon object, its state number and a deletion flag.
 * Callers keep the icon in sync through DeleteCheck, move it with SetStateIconPosition, show it
 * with Disp or Hide, and call myupdate every frame to animate it. Until the subclass callback sets
 * iconObj, every method that needs it does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusIcon
{
    protected int stateTypeNo;
    protected GameObject iconObj;
    public bool deleteFlag;

    private float time = 0.0f;
    private Vector3 startPos;
    private Vector3 endPos;
    
    public int stateType
    {
        get { return stateTypeNo; }
    }

	private bool isAppearAnime = false;		// 出現時アニメーションを行うかどうか


	private bool appearEnd = false;		// 出現が終わったかどうか

	protected bool dipsFlag = false;	//アイコンの表示フラグ
    
    /// <summary>
    /// Runs only while the icon is active. It slides from startPos to endPos over 0.5 s;
    /// Vector3.Lerp clamps the ratio, so the icon stops at endPos.
    /// </summary>
    public void myupdate()
    {
        if (iconObj == null || iconObj.gameObject.activeSelf == false)
            return;

        time += Time.deltaTime;
        float ratio = time / 0.5f;

        iconObj.transform.localPosition = Vector3.Lerp(startPos, endPos, ratio);
        if( !isAppearAnime || appearEnd == true)
            return;

        // アニメーション
		float endRatio = 0.5f;					
        if (time <= endRatio)
        {
            float sc = time / endRatio;
            // The scale curve is 1 at both ends and peaks at 1.75 halfway (s = 0.5), giving a
            // pop-in over 0.5 s.
            float scaleF = -3 * sc * sc + 3 * sc + 1;
            iconObj.transform.localScale = Vector3.one * scaleF;
        }
        else
        {
            iconObj.transform.localScale = Vector3.one;
            appearEnd = true;
        }
        
    }
	
	public bool ContainStateType(int stateType)
	{
		if(deleteFlag)
			return false;
		if(stateTypeNo == stateType)
            return true;
		return false;
	}
	
	/// <summary>
	/// Flags and destroys this icon when its state is missing from the current list; flagged icons
	/// then fail ContainStateType.
	/// </summary>
	public void DeleteCheck(List<int> stateTypeList)
	{
		deleteFlag = !stateTypeList.Contains(this.stateTypeNo);
		if(deleteFlag)
			Delete();
	}
	
	public void Delete()
	{
		if(iconObj != null)
			GameObject.Destroy(iconObj);		
	}
		
	public void StartAppearAnimation()
	{
		if(iconObj != null)
			isAppearAnime = true;
	}
	
	public void Disp()
	{
        dipsFlag = true;
		if(iconObj != null)
			iconObj.SetActive(true);
	}
		
	public void Hide()
	{
        dipsFlag = false;
        if (iconObj != null)
            iconObj.SetActive(false);
	}

	/// <summary>
	/// Before the appear animation ends, the icon jumps straight to the new position. After it
	/// ends, the icon slides from where it is now, and the slide timer restarts.
	/// </summary>
	public void SetStateIconPosition(Vector3 endPos)
	{
        if (iconObj != null)
        {
            if (appearEnd)
            {
                startPos = iconObj.transform.localPosition;
                time = 0.0f;
            }
            if (!appearEnd)
            {
                startPos = endPos;
            }
            this.endPos = endPos;
        }
	}
}
