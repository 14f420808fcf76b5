/*
 * Confirmation popup that shows a copy of a supporter list item that does not respond to input,
 * and reports which button was pressed as the number after the underscore in the button's name.
 */
using UnityEngine;

public class MenuFriendConfirmationPopup : Popup
{
	//タイトル
	[SerializeField]
	private UILabel title;
	//メッセージ
	[SerializeField] 
	private UILabel message;
	
	[SerializeField] 
	private Transform supportTra;

	private System.Action<int> callBack;

	public void Open()
	{
		OnOpen();
	}
	
	#region Built-in Fanctions
	private void Start()
	{
	}
	#endregion

	/// <summary>
	/// The copy loses its UIDragScrollView and has every BoxCollider2D disabled, so it cannot be
	/// tapped or dragged.
	/// </summary>
	public void InitPop(string _title, string _message, Data_supporter _support, Object _supportItem, System.Action<int> _action)
	{
		title.text = _title;
		message.text = _message;
		
		callBack = _action;

		GameObject obj = Instantiate(_supportItem) as GameObject;
		obj.name = "SupportFriend";

		//アイコンタップしてもデッキ画面作られないようにドラッグスクロール外す
		var dragScroll = obj.GetComponent<UIDragScrollView>();
		if(dragScroll != null){
			GameObject.Destroy(dragScroll);
		}
		
		Util.Attach(supportTra, obj.transform);
		
		BoxCollider2D[] boxColl = obj.GetComponentsInChildren<BoxCollider2D>();
		foreach(BoxCollider2D coll in boxColl)
		{
			coll.enabled = false;
		}

		gameObject.SetActive(true);

		Open();
	}
	
	public void OnClick()
	{
		SoundManager.PlaySE(SoundManager.eSoundId.SE_006);

		// A button named for example "Select_2" yields 2; the name must have an integer after its
		// first underscore.
		int selectNum = int.Parse(UIButton.current.name.Split('_')[1]);
		callBack(selectNum);
		
		OnClose();
	}

	public void OnClickClose()
	{
		SoundManager.PlaySE(SoundManager.eSoundId.SE_007);
		// While the tutorial has not ended, MenuTutorial is told of the close before the popup
		// closes.
		if(!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)){
			SingletonMonoBehaviour<MenuTutorial>.Instance.FriendRecestPopClose();	
		}
		

		OnClose();
	}
}
