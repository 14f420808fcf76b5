/*
 * Drives the violation-time button and its gauge. Outside violation, UpdateViolationPoint maps the
 * point total to a level 0–4 and writes it to the gauge. When the level changes, the matching
 * numbered sprite is shown with an iTween fade-in followed by a looping pulse. StartViolation
 * re-initialises the gauge with the violation time, and while the player reports violation time
 * Update refreshes the gauge with the remaining time. EndViolation stops the loop sound and
 * restores the idle state through LocalInit.
 */
using UnityEngine;
using System.Collections;

public class BattleViolation : MonoBehaviour 
{

	// UI Object. 
	[SerializeField]
	private	UnityEngine.BoxCollider2D	m_Collider;
	[SerializeField]
	private	UISprite					m_SpriteNum;
	[SerializeField]
	private	UISprite					m_SpriteNumAnimation;
	[SerializeField]
	private	UtilGauge					m_ViolationGauge;
	[SerializeField]
	private	UISprite					m_ViolationGaugeForeground;
	[SerializeField]
	private	UISprite					m_ViolationGaugeBackground;

	// Member Variable. 
	private	int							m_Index;
	/// <summary>
	/// True from StartViolation until EndViolation's LocalInit; while set, point updates are
	/// ignored.
	/// </summary>
	private	bool						m_IsVioration;
	private	float						m_ViorationTime;

	private void Awake()
	{
		// The level sprites and button collider stay hidden until a level above 0 is reached.
		m_SpriteNum.gameObject.SetActive( false );
		m_SpriteNumAnimation.gameObject.SetActive( false );
		m_Collider.gameObject.SetActive( false );
	}

	private void Start()
	{
		LocalInit();
	}

	private	void	Update()
	{
		BattlePlayer	player	= SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;

		if ( ( null != player ) && player.IsViolationTime() )
		{
			m_ViolationGauge.SetValue( player.GetViorationTimeRemaining() );
		}
	}

	public void LocalInit()
	{
		m_IsVioration = false;
		m_ViolationGauge.Initialize( 20.0f, 0.0f );
		m_ViolationGaugeForeground.spriteName = "btn_vt02";
		// Calls UpdateViolationMode(0) directly so everything is hidden even when m_Index is
		// already 0.
		UpdateViolationMode( 0 );
	}

	public void UpdateViolationPoint( int point )
	{
		// バイオレーション中の場合、 ここに入ってきた場合おかしくなってしまう。
		if ( m_IsVioration ) return;

		// Local, color of violation spr set up. 
		int		localIndex	= 0;

		// Five points per level: 12 points gives level 2, and 20 or more gives level 4.
		if ( 20 <= point )
		{
			localIndex	= 4;
		}
		else if ( 15 <= point )
		{
			localIndex	= 3;
		}
		else if ( 10 <= point )
		{
			localIndex	= 2;
		}
		else if ( 5 <= point )
		{
			localIndex	= 1;
		}
		else
		{
			localIndex	= 0;
		}

		m_ViolationGauge.SetValue( (float)point );

		// The fade and pulse restart only when the level changes, not on every point update.
		if ( localIndex != m_Index )
		{
			UpdateViolationMode ( localIndex );
		}
	}

	private	void	UpdateViolationMode ( int index )
	{
		// Member Variable Update. 
		m_Index	= index;
		
		// The looping pulse is stopped before every mode change, so a new level starts from a
		// clean state.
		TweenStop();
		
		switch ( index )
		{
			case	0:	NonActiveViolation();	break;
			case	1:
			case	2:
			case	3:
			case	4:	ActiveViolation( index );	break;
		}
	}

	private	void	NonActiveViolation()
	{
		m_Collider.gameObject.SetActive( false );
		m_SpriteNum.gameObject.SetActive( false );
		m_SpriteNumAnimation.gameObject.SetActive( false );
	}
	
	private	void	ActiveViolation( int index )
	{
		m_Collider.gameObject.SetActive( true );
		m_SpriteNum.gameObject.SetActive( true );
		m_SpriteNumAnimation.gameObject.SetActive( false );
		
		// Both sprites start transparent so the fade below runs from 0.
		m_SpriteNum.alpha						= 0.0f;
		m_SpriteNumAnimation.alpha				= 0.0f;
		
		Hashtable		hlist = new Hashtable();
		hlist.Add( "from"			, 0 );
		hlist.Add( "to"				, 1 );
		hlist.Add( "time"			, 0.2f );
		// iTween calls these handlers by method name on gameObject, so renaming
		// VTFadeUpdateHandler or VTFadeCompleteHandler breaks the animation without a compile
		// error.
		hlist.Add( "onupdate"		, "VTFadeUpdateHandler" );
		hlist.Add( "onupdatetarget"	, gameObject );
		hlist.Add( "oncomplete"		, "VTFadeCompleteHandler" );
		hlist.Add( "oncompletetarget",	gameObject );

		m_SpriteNum.spriteName					= "btn_vt_" + index.ToString();
		m_SpriteNumAnimation.spriteName			= "btn_vt_" + index.ToString();
		iTween.ValueTo( m_SpriteNum.gameObject, hlist );
	}

	private	void	VTFadeUpdateHandler( float value )
	{
		m_SpriteNum.alpha						= value;
	}
	
	/// <summary>
	/// Called by iTween when the 0.2 s fade ends; it starts the 1 s pulse that repeats until
	/// TweenStop.
	/// </summary>
	public	void	VTFadeCompleteHandler()
	{
		m_SpriteNumAnimation.gameObject.SetActive( true );
		
		Hashtable		hlist	= new Hashtable();
		hlist.Add( "from"			, 0 );
		hlist.Add( "to"				, 1 );
		hlist.Add( "time"			, 1.0f );
		hlist.Add( "onupdate"		, "TweenUpdateHandler" );
		hlist.Add( "onupdatetarget"	, gameObject );
		hlist.Add( "looptype"		, iTween.LoopType.loop );
		
		iTween.ValueTo( m_SpriteNumAnimation.gameObject, hlist );
	}
	
	private	void	TweenUpdateHandler( float val )
	{
		// As val goes from 0 to 1 the copy grows from 1x to 2x and fades out; at val 0.5 it is
		// 1.5x scale and alpha 0.5.
		m_SpriteNumAnimation.transform.localScale = new Vector3( 1.0f + val, 1.0f + val, 1.0f + val );
		m_SpriteNumAnimation.alpha = 1.0f - val;
	}
	
	private	void	TweenStop()
	{
		iTween.Stop( m_SpriteNumAnimation.gameObject );
		m_SpriteNumAnimation.gameObject.SetActive( false );
	}

	// Violation Button Touch. 
	public	void	ClickViolationStart()
	{
		BattleManager		battle		= SingletonMonoBehaviour<BattleManager>.Instance;
		BattlePlayer		player		= SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer;

		// Ignored once stageNum reaches the number of enemy teams in the quest.
		if ( battle.stageNum >= battle.questData.enemy_team.Count ) return ;

		player.StartViolationTime();

		// The tutorial is notified only if its instance exists.
		if ( SingletonMonoBehaviour<BattleTutorial>.isInstance ) {
			SingletonMonoBehaviour<BattleTutorial>.Instance.VT();
		}
	}
	
	public	void	StartViolation( float violationTime )
	{
		uint		seCd		= 1020;

		m_ViorationTime							= violationTime;

		// One-shot start sound, followed by loop sound 1023, which EndViolation stops.
		SoundManager.PlaySE( seCd, false );

		m_ViolationGauge.Initialize( 40.0f, m_ViorationTime );
		m_ViolationGaugeForeground.spriteName = "btn_vt03";
		m_IsVioration							= true;

		// レイドバイオーレーション中のＳＥループ再生
		SoundManager.PlaySE( 1023, true );
	}
	
	public	void	EndViolation()
	{
		// レイドバイオーレーション中のＳＥ停止
		SoundManager.StopSEGroup( 1023 );

		LocalInit();
	}

	// ターン進行中のOn/Off
	public void Active( bool active ) {
		// Disabling the collider blocks presses, and the gauge is dimmed to half brightness as a
		// visual cue.
		m_Collider.enabled = active;
		if ( active ) {
			m_ViolationGaugeForeground.color = new Color( 1,1,1,1 );
			m_ViolationGaugeBackground.color = new Color( 1,1,1,1 );
		} else {
			m_ViolationGaugeForeground.color = new Color( 0.5f,0.5f,0.5f,1 );
			m_ViolationGaugeBackground.color = new Color( 0.5f,0.5f,0.5f,1 );
		}
	}
}
