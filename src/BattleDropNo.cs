/*
 * Shows gained exp, zill and mana as three labels that fade in and rise one after another, then
 * fades them out and hands the amounts to the battle manager. A countdown of finished label tweens
 * triggers DropEnd and Collect, and the fade-out's completion calls AddItem.
 */
using UnityEngine;

public class BattleDropNo : BattleDropItem 
{
	public UILabel expLabel;
	public UILabel zillLabel;
	public UILabel manaLabel;

	private Transform labelTrans;
	
	private UILabel[]			labelList;
	private int					directionCount;


	void Awake()
	{
		directionCount = 0;
		
		labelList = new UILabel[3];
		labelList[0] = expLabel;
		labelList[1] = zillLabel;
		labelList[2] = manaLabel;
	}
	
	void Update()
	{
	}
	
	// ジル・ソウルコイン
	
	override public void DropDirection()
	{
		// テキスト
		expLabel.text	= UtilText.GetText( "Menu_Header_EXP", "EXP" ) + " " + mexp.ToString();
		zillLabel.text	= UtilText.GetText( "Quest_Result_Zill", "ジル" ) + " " + mzill.ToString();
		manaLabel.text	= UtilText.GetText( "Quest_Result_Mana", "ソウル" ) + " " + mmana.ToString();

		directionCount = 3;
		for ( int i=0; i<labelList.Length; ++i )
		{
			// For labels 0, 1 and 2 the delays are 0, 0.1 and 0.2 seconds and the target local y
			// values are 64, 40 and 16, stacking them downward.
			float delayTime = i * 0.1f;
			float offsetY	= 64.0f - ( i * 24.0f );
			DropNoDirection direction = labelList[ i ].gameObject.GetComponent< DropNoDirection >();
			direction.DropDirection( delayTime, offsetY, TweenPosEnd );
		}
	}
	
	void TweenPosEnd()
	{
		--directionCount;
		// Only the third completion ends the drop; DropEnd comes before Collect so that the
		// collect wait exits at once.
		if ( directionCount <= 0 )
		{
			DropEnd();
			Collect();
		}
	}
	
	
	override public void CollectDirection()
	{
		iTween.ValueTo( this.gameObject, iTween.Hash(
			"from",				1.0f,
			"to",				0.0f,
			"time",				0.5f,
			"easeType",			"easeOutCubic",
			"loopType",			"none",
			"delay",			0.0f,
			"onupdate",			"TweenAlpha",
			"onupdatetarget",	this.gameObject,
			"oncomplete",		"CollectDirectionEnd",
			"oncompletetarget",	this.gameObject
		));
	}

	void TweenAlpha( float offsetAlpha )
	{
		for ( int i=0; i<labelList.Length; ++i )
		{
			labelList[ i ].alpha = offsetAlpha;
		}
	}
	
	void CollectDirectionEnd()
	{
		AddItem();
	}
	
	protected override void AddItem()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.AddNo( mexp, mzill, mmana );
	}
}
