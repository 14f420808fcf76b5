/*
 * Runs the player status screen. Start registers the menu, sets up the full-body Spine view and
 * header, shrinks both panels to scale zero, locks the menu and requests user/status; the reply
 * goes to SetStatus, which fills every label, loads the saved comment and plays the pop-in effects
 * that unlock the menu. The comment field is kept consistent by Update, which restores the
 * previous comment or a placeholder when the field loses focus empty, and by OnCommentSet, which
 * trims and posts it with user/edit. The footer's custom button, turned on in SetStatus, is reset
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using RaldeZa;

public class MenuStatusStatus : MenuBehaviour 
{
	[SerializeField] private GameObject statusRoot;
	[SerializeField] private GameObject commentRoot;
	[SerializeField] private GameObject nameChangePop;

	[Header("--プレイヤーステータス情報")]
	[SerializeField] private UILabel playerID; 
	[SerializeField] private UILabel rank; 
	[SerializeField] private UILabel contiLogin; 
	[SerializeField] private UILabel totalLogin; 
	[SerializeField] private UILabel friendPt; 
	[SerializeField] private UILabel zill; 
	[SerializeField] private UILabel mana; 
	[SerializeField] private UILabel rankExp;
	[SerializeField] private UILabel abilityPt;

	[Header("--インフォ情報")]
	[SerializeField] private UILabel story; 
	[SerializeField] private UILabel storyClear; 
	[SerializeField] private UILabel host; 
	[SerializeField] private UILabel gest; 
	[SerializeField] private UILabel damage; 
	[SerializeField] private UILabel chain; 
	[SerializeField] private UILabel strength; 
	[SerializeField] private UILabel limit; 
	[SerializeField] private UILabel evol; 
	[SerializeField] private UILabel book; 
	[SerializeField] private UILabel follow; 
	[SerializeField] private UILabel follower;
	[SerializeField] private UILabel streage;

	[Header("--コメント欄情報")]
	[SerializeField] private UIInput comment;
	[SerializeField] private UILabel change;

	[Header("---全身用Spineデータ")]
	[SerializeField] private PlayerSpineControl spineCtrl;

	/// <summary>
	/// The mypage user data read at Start; it supplies the footer's ability points and the saved
	/// comment.
	/// </summary>
	Data_user dUser;

	// Use this for initialization
	private void Awake ()
	{
		base.Awake();
	}

	/// <summary>
	/// Clears the footer button that SetStatus turned on with the ability-point value.
	/// </summary>
	private void OnDestroy()
	{
		// フッターのカスタム色を初期化
		menuRoot.global.DrawCustomButton( false, string.Empty, string.Empty );
	}

	private void Start () 
	{
		base.Start();

		menuRoot.PushMenu( this );

		spineCtrl.SetPanel(panel);
		spineCtrl.Init();

		header = UtilText.GetText("SubMenu_Status");
		menuRoot.global.SetHeader( header );

		change.text = Global.GetText("Common_CommentChangeBtn");

		// Scale zero keeps both panels invisible until ShowEffect grows them, and the lock blocks
		// input until then.
		statusRoot.transform.localScale = new Vector3(0,0,0);
		commentRoot.transform.localScale = new Vector3(0,0,0);
		menuRoot.Lock();

		dUser = menuRoot.global.mypage.user_data;

		Hashtable hash = new Hashtable();
		hash["usr_user_id"] = Global.user.id;
		Api.Request("user/status", hash, (result)=>
		                               {
			                               DataBase responsJson = new DataBase(result);
			                               Data_status d_status = new Data_status(responsJson.getValue("status"));
			                               SetStatus(d_status);
		                               }
		                               );
	}

	/// <summary>
	/// False until SetStatus has run and while a comment post is pending, so Update leaves the
	/// field alone then.
	/// </summary>
	private bool inputFlag;
	/// <summary>
	/// The last comment value that was not the placeholder text.
	/// </summary>
	private string oldComment;

	// Update is called once per frame
	void Update () 
	{
		// Acts only when the field is not focused. E.g. the player clears the field and leaves it:
		// with an empty oldComment the label shows the placeholder, otherwise the old comment is
		// put back.
		if( !comment.isSelected )
		{
			if( inputFlag )
			{
				if( comment.value.Length <= 0 )
				{
					if( oldComment.Length <= 0 )
					{
						comment.label.text = Global.GetText( "Common_CommentInput" );
					}else
					{
						comment.value = oldComment;
					}
				}

				// The placeholder must not be stored as the old comment, or it would later be
				// restored as a real value.
				if( comment.value != Global.GetText( "Common_CommentInput" ) )
				{
					oldComment = comment.value;
				}
			}
				

		}
	}

	private void SetStatus( Data_status dStatus )
	{
		// The ability points come from the cached dUser, not from the status reply.
		menuRoot.global.DrawCustomButton( true, UtilText.GetText("Common_Ability_Pt","アビリティPt"), dUser.abp.ToString() );

		playerID.text = dStatus.invitation_code.ToString();
		// The label's own text is the template; e.g. level 12 replaces %RANK% with 12 after the
		// RANK prefix. Because the placeholders are replaced in place, a second call would find
		// none left.
		rank.text = UtilText.GetText("Common_RANK","RANK") + rank.text.Replace("%RANK%", menuRoot.global.udata.lv.ToString());
		// The login count replaces %NOW% with a punctuated number, and the day suffix is appended.
		contiLogin.text = contiLogin.text.Replace("%NOW%", GuardiansUtil.Punctuation(dStatus.login_count))+ UtilText.GetText("Common_DataTime_Day","");
		totalLogin.text = totalLogin.text.Replace("%TOTAL%", GuardiansUtil.Punctuation(dStatus.total_login_count))+ UtilText.GetText("Common_DataTime_Day","");
		friendPt.text = GuardiansUtil.Punctuation(dStatus.total_fp);
		zill.text = GuardiansUtil.Punctuation(dStatus.total_zill);
		mana.text = GuardiansUtil.Punctuation(dStatus.total_mana);
		rankExp.text = GuardiansUtil.Punctuation(dStatus.total_exp);
		abilityPt.text = GuardiansUtil.Punctuation(dStatus.total_abp);
		             
		story.text = GuardiansUtil.Punctuation(dStatus.single_play_count);
		storyClear.text = GuardiansUtil.Punctuation(dStatus.single_clear_count);
		host.text = GuardiansUtil.Punctuation(dStatus.host_count);
		gest.text = GuardiansUtil.Punctuation(dStatus.guest_count);

		damage.text = GuardiansUtil.Punctuation(dStatus.max_damage);
		chain.text = GuardiansUtil.Punctuation(dStatus.max_chain);
		strength.text = GuardiansUtil.Punctuation(dStatus.enhance_count);
		limit.text = GuardiansUtil.Punctuation(dStatus.limit_break_count);
		evol.text = GuardiansUtil.Punctuation(dStatus.evolution_count);
		book.text = book.text.Replace("%NOW%", GuardiansUtil.Punctuation(dStatus.book_count));
		// The book maximum is the number of entries in the mst_card master list.
		book.text = book.text.Replace("%MAX%", GuardiansUtil.Punctuation((uint)Global.master<mst_card>().list.Count));
		follow.text = follow.text.Replace("%NOW%", GuardiansUtil.Punctuation(dStatus.follow_count));
		follow.text = follow.text.Replace("%MAX%", GuardiansUtil.Punctuation(dStatus.max_follow_count));
		follower.text = follower.text.Replace("%NOW%", GuardiansUtil.Punctuation(dStatus.follower_count));
		follower.text = follower.text.Replace("%MAX%", GuardiansUtil.Punctuation(dStatus.max_follower_count));
		// Storage shows max_card as the current value and max_max_card as the limit.
		streage.text = streage.text.Replace("%NOW%", GuardiansUtil.Punctuation(dStatus.max_card));
		streage.text = streage.text.Replace("%MAX%", GuardiansUtil.Punctuation(dStatus.max_max_card));

		comment.value = dUser.user_comment;
		oldComment = dUser.user_comment;

		// The label is checked, not the value, so an empty saved comment shows the placeholder
		// text.
		if( comment.label.text.Length <= 0 )
		{
			comment.label.text = Global.GetText( "Common_CommentInput" );
		}

		// Both effects run at the same time, and each calls menuRoot.Unlock when it finishes.
		StartCoroutine( ShowEffect( statusRoot ) );
		StartCoroutine( ShowEffect( commentRoot ) );

		// Only now does Update start managing the comment field.
		inputFlag = true;
	}

	/// <summary>
	/// Pops a panel in: it first stretches to x 1.2, y 0.1, then after 0.3 s settles to 1, 1.
	/// </summary>
	private IEnumerator ShowEffect( GameObject obj )
	{
		obj.transform.localScale = new Vector3(0,0,0);		
		iTween.ScaleTo(obj,iTween.Hash("x",1.2f, "y",0.1f,"Speed", 3f,"islocal", true, "easetype", iTween.EaseType.easeOutBack));

		yield return new WaitForSeconds( 0.3f );
		
		iTween.ScaleTo(obj,iTween.Hash("x",1f, "y",1f,"Speed", 4f,"islocal", true, "easetype", iTween.EaseType.easeOutBack));
		menuRoot.Unlock();
	}

	public void OnCommentSet()
	{
		// Pauses Update's restoring while the post is pending; the reply sets this back to true.
		inputFlag = false;
		SoundManager.PlaySE(SE.SE_005_OK);
		Hashtable hash = new Hashtable();
		hash["usr_user_id"] = Global.user.id;
		
		// Reads the input value, then trims it; a comment that is only
		// whitespace falls back to the old comment.
		comment.value = comment.value.Trim();
		Debug.Log( "d" +   comment.value + "d" );

		if( comment.value.Length <= 0 )
		{
			comment.value = oldComment;
		}

		// An all-whitespace entry has been replaced by oldComment by this point, so it is that
		// value that is sent.
		hash["user_comment"] = comment.value;
		Api.Request("user/edit", hash, (result)=>
		{
			DataBase responsJson = new DataBase(result);

			menuRoot.global.mypage.UpdateData( responsJson, Api_mypage.eUpdateType.User_data );

			PopupAlert.CreateOk(Global.GetText("Common_CommentChangeTitle"), Global.GetText("Common_CommentChange"), null);

			inputFlag = true;
		});
	}

	public void OnInputComment()
	{

	}

	public void OnChangeNameClicked()
	{
		// The popup is attached under the global UI root, activated, and opened through InitPop.
		GameObject o = Instantiate (nameChangePop) as GameObject;
		Util.Attach(menuRoot.global.transform, o.transform);
		o.SetActive(true);
		o.GetComponent<MenuStatusNameChangePop>().InitPop();
	}
}
