/*
 * Shows free and charged purchase counts with localised captions, using the Popup/PopupBuyHistory
 * prefab under its own root that survives scene loads. Create instantiates the prefab, fills the
 * labels and starts the open tween. The close button plays the cancel sound and runs the base
 * close animation, which destroys the popup.
 */
using Photon;
using UnityEngine;
using System;

public class PopupBuyHistory : Popup
{
	
	/// <summary>
	/// Counts live instances of this class only, stacking their panel depths from 2200 upward.
	/// </summary>
	private static int sCnt = 0;
	
	#region label順番
	
	/// <summary>
	/// These values index labels, so their order must match the order of the serialized array, and
	/// the array needs at least eight entries.
	/// </summary>
	private enum eLabelKind
	{
		PopupTitle,
		LabelFree,
		ValueFree,
		LabelCharge,
		ValueCharge,
		LabelFirstTips,
		LabelSecondTips,
		ButtonClose,

	}
	#endregion
	
	[SerializeField]UILabel[] labels;
	
	// - Private数
	private UIPanel mPanel = null;
	
	private static GameObject sRoot;
	
	private void Awake()
	{
		mPanel = GetComponent<UIPanel>();
		if( null != mPanel )
		{
			mPanel.depth = 2200 + sCnt;
			sCnt++;
		}
	}
	private void OnDestroy()
	{
		if( null != mPanel )
		{
			sCnt--;
		}
	}
	
	public static PopupBuyHistory Create(uint free,uint charge,Action<int> callback = null)
	{
		if(null == sRoot)
		{
			var prefab = Resources.Load("UI/UI Root",typeof(GameObject)); 
			sRoot = Instantiate(prefab) as GameObject;
			sRoot.name = "UI Root(Popup)";
			UnityEngine.Object.DontDestroyOnLoad(sRoot);
		}
		var path = "Popup/PopupBuyHistory";
		
		var resource = Resources.Load(path,typeof(GameObject)); 
		var obj = Instantiate(resource) as GameObject;
		
		Util.Attach(sRoot,obj);
		var instance = obj.GetComponent<PopupBuyHistory>();
		instance.Initialize(free,charge, callback);
		
		return instance;
	}
	
	void Initialize(uint free,uint charge,Action<int> callback)
	{

		
		// The title uses the LL label size and every other label uses M; only the close button
		// text is black.
		GuardiansUtil.SetLabelLL( labels[( int )( eLabelKind.PopupTitle )], Global.GetText( "PopUp_BuyHistory_Title" ), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.LabelFree )], Global.GetText( "PopUp_BuyHistory_Free" ), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.ValueFree )], free.ToString(), UtilColor.White);
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.LabelCharge )], Global.GetText( "PopUp_BuyHistory_Charge" ), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.ValueCharge )], charge.ToString(), UtilColor.White );
		
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.LabelFirstTips)], Global.GetText( "PopUp_BuyHistory_FirstInfo" ), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.LabelSecondTips  )], Global.GetText( "PopUp_BuyHistory_SecondInfo" ), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[( int )( eLabelKind.ButtonClose )], Global.GetText( "Common_Close" ), UtilColor.Black );
		
		OnOpen();
	}
	
	public void OnClickClose()
	{
		SoundManager.PlaySE(( uint )SoundEffect.Cancel);
		OnClose();
	}
	
}
