/*
 * Plays a battle attack effect through an Animator or a legacy Animation and spawns sub-effects
 * from effectSetings, either on field anchors or on characters supplied by a callback.
 * endEffectCount tracks sub-effects still running: CreateEffect2 raises it, and a child lowers it
 * through EndChild when it ends. Update calls End once the effect's own animation has finished and
 * the count is zero or below. End ends and destroys the children, notifies the parent and may
 * destroy itself. Stop, Pause, Resume and SetSpeed pass down to the spawned children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleAttackEffect : MonoBehaviour
{
	public enum eLocation			// 表示場所
	{
		My = 0,			// 自分
		Target,			// ターゲット
		AllPlayer,		// プレイヤー全体
		AllEnemy,		// 敵全体
		FieldCenter,	// フィールド中央
		Self = My, SELF = My, Static = FieldCenter,
	}

	[Serializable]
	public class EffectSeting
	{
		public string effName		= string.Empty;			// エフェクトに使用するPrefabの名前
		public string partsName		= string.Empty;			// エフェクトの位置を合わせるパーツの名前
		public Vector3 offset		= Vector3.zero;			// エフェクトの位置合わせをしたパーツからのズレ
		/// <summary>
		/// AllPlayer, AllEnemy and FieldCenter place the effect under a field transform; other
		/// values ask the target-list callback for characters.
		/// </summary>
		public eLocation targetType2 = eLocation.Target;	// 表示場所
	}

	public EffectSeting[]	effectSetings		= new EffectSeting[0];
	public bool				playAwake = false;
	public Animation		animation;
	
	private System.Action	hitCallback;
	/// <summary>
	/// Maps a location to the characters that should receive a sub-effect; CreateEffect2 does
	/// nothing while it is null.
	/// </summary>
	private System.Func< eLocation, List< BattleChara > > getCreateEffectTargetListCallback;
	
	
	private bool endDelete = true;	// Animation終了後に自分を削除するかどうか
	
	private Animator		animator;
	
	private BattleAttackEffect	parentAtkEff;
	/// <summary>
	/// Number of spawned sub-effects not yet reported as finished; Update waits for it to drop to
	/// zero or below before calling End.
	/// </summary>
	private int				endEffectCount;
	private bool			endCheckFlag;
	
	private bool			endFlag;		// End()が何回も呼ばれないように

	private float			animSpeed = 1.0f;
	
	private List< GameObject >	effectList;

	ParticleSystem[]	particles;

	private List<ulong>	resKeys = new List<ulong>();

	public void Awake()
	{
		// Particle systems are cached once here, so particles added to this hierarchy later are
		// not covered by pause, resume or speed changes.
		particles	= GetComponentsInChildren< ParticleSystem >();
		
		animator	= GetComponent< Animator >();
		
		effectList	= new List<GameObject>();
		endFlag		= false;
		endCheckFlag = false;

		if ( null == animation )
		{
			animation = GetComponent< Animation >();
		}
	}
	
	void Start()
	{
		if ( playAwake )
		{
			PlayEffect();
		}
	}

	void OnDestroy()
	{
		foreach( ulong key in resKeys )
		{
			if ( 0 == key )
				continue;

			ResourcesLoad.Unload( key );
		}
		resKeys.Clear();
	}
	/// <summary>
	/// Sets up a top-level effect with no parent to notify, hidden until PlayEffect activates it.
	/// _endDelete decides whether End destroys the object or only deactivates it.
	/// </summary>
	public void InitializeBase(System.Action _hitCallback, Func< eLocation, List< BattleChara > > _GetCreateEffectTargetListCallback, bool _endDelete = true)
	{
		parentAtkEff = null;
		hitCallback = _hitCallback;
		getCreateEffectTargetListCallback = _GetCreateEffectTargetListCallback;
		endCheckFlag = false;
		endDelete = _endDelete;

		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// Sets up a spawned sub-effect so that its End reports back to attackEff through EndChild; it
	/// shares the parent's hit and target callbacks.
	/// </summary>
	public void InitializeChild( BattleAttackEffect attackEff, System.Action _hitCallback, Func< eLocation, List< BattleChara > > _GetCreateEffectTargetListCallback)
	{
		parentAtkEff = attackEff;
		hitCallback = _hitCallback;
		getCreateEffectTargetListCallback = _GetCreateEffectTargetListCallback;
		endCheckFlag = false;
	}

	/* ****************************************************************
	 * end判定用
	 * **************************************************************** */
	public void Update()
	{
		if ( null != this.animator )
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
			// The end state is compared by full-path hash every frame, so this path finishes only
			// when the controller has a state named end on the base layer.
			if ( endCheckFlag && stateInfo.nameHash == Animator.StringToHash( "Base Layer.end" ) && endEffectCount <= 0 )
			{
				endCheckFlag = false;
				End();
			}
		}
		else if ( null!= animation )
		{
			if ( endCheckFlag && !animation.isPlaying && endEffectCount <= 0 )
			{
				endCheckFlag = false;
				End();
			}
		}
	}
	
	/* ****************************************************************
	 * 一時停止
	 * **************************************************************** */
	public void	Stop()
	{
		// エフェクトの演出
		if ( null != this.animator )
		{
			animator.Play( "wait" );
		}
		else if ( null != this.animation)
		{
			animation.Stop();
		}

		// Unlike End, Stop only hides this object and its children; nothing is destroyed, endFlag
		// is left as it is and the child list is kept.
		this.gameObject.SetActive( false );

		foreach ( GameObject obj in effectList )
		{
			if ( null == obj )
			{
				continue;
			}
			BattleAttackEffect at = ( BattleAttackEffect )obj.GetComponent( "BattleAttackEffect" );
			if ( at != null )
			{
				at.Stop();
			}
			else
			{
				obj.SetActive( false );
			}
		}
	}

	public void Pause()
	{
		if ( null != this.animator )
		{
			// Animator speed 0 freezes it; Resume restores animSpeed rather than 1, so a SetSpeed
			// multiplier survives a pause.
			animator.speed = 0.0f;
		}
		else if ( null != this.animation)
		{
			SingletonMonoBehaviour< AnimationManager >.Instance.Pause( animation );
		}

		
		foreach ( GameObject obj in effectList )
		{
			if ( null == obj )
			{
				continue;
			}
			BattleAttackEffect at = ( BattleAttackEffect )obj.GetComponent( "BattleAttackEffect" );
			if ( at != null )
			{
				at.Pause();
			}
			else
			{
				obj.SetActive( false );
			}
		}

		StopChildrenParticle( true );
	}
	
	public void Resume()
	{
		if ( null != this.animator )
		{
			animator.speed = animSpeed;
		}
		else if ( null != this.animation)
		{
			SingletonMonoBehaviour< AnimationManager >.Instance.Resum( animation );
		}
		
		foreach ( GameObject obj in effectList )
		{
			if ( null == obj )
			{
				continue;
			}
			BattleAttackEffect at = ( BattleAttackEffect )obj.GetComponent( "BattleAttackEffect" );
			if ( at != null )
			{
				at.Resume();
			}
			else
			{
				obj.SetActive( true );
			}
		}

		StopChildrenParticle( false );
	}

	private void StopChildrenParticle( bool isPause )
	{
		foreach ( ParticleSystem particle in particles )
		{
			if ( particle != null )
			{
				if (isPause)
				{
					particle.Pause();
				}
				else
				{
					particle.Play();
				}
			}
		}
	}

	public void End()
	{
		// endFlag lets End run its body only once per play: children, the parent and Update can
		// all reach it, but the parent is notified and the object destroyed only the first time.
		if( endFlag )return;
		endFlag = true;
		//親エフェクトに終了を通達
		// エフェクトの演出
		if ( null != this.animator )
		{
			animator.Play( "wait" );
		}
		else if ( null != this.animation)
		{
			animation.Stop();
		}

		//子エフェクトも終了
		foreach ( GameObject obj in effectList )
		{
			if ( null == obj )
			{
				continue;
			}
			BattleAttackEffect at = ( BattleAttackEffect )obj.GetComponent( "BattleAttackEffect" );
			if ( at != null )
			{
				at.End();
			}
			Destroy( obj );
		}
		effectList.Clear();
		this.gameObject.SetActive( false );

		//親
		if( parentAtkEff != null )
		{
			// Lowers the parent's endEffectCount so the parent's Update can end it once all its
			// sub-effects are done.
			parentAtkEff.EndChild();
		}

		if ( endDelete )
		{
			Destroy( this.gameObject );
		}
	}

	/* ****************************************************************
	 * 通常版
	 * **************************************************************** */
	public void	PlayEffect()
	{
		// エフェクトを一度クリアする。
		if ( effectList.Count > 0 )
		{
			foreach ( GameObject obj in effectList )
			{
				if ( null == obj )
				{
					continue;
				}
				BattleAttackEffect at = ( BattleAttackEffect )obj.GetComponent( "BattleAttackEffect" );
				if ( at != null )
				{
					at.End();
				}
				Destroy( obj );
			}
			effectList.Clear();
		}

		// Resetting endFlag lets End run again for this play, and endCheckFlag arms the check in
		// Update.
		endEffectCount		= 0;
		endFlag				= false;
		endCheckFlag		= true;

		// エフェクトの演出
		if ( null != this.animator )
		{
			this.gameObject.SetActive( true );
			animator.Play( "action" );
		}
		if ( null != this.animation )
		{
			this.gameObject.SetActive( true );
			animation.Play();
		}
	}
	
	public void HIt()
	{
		if ( hitCallback != null )
		{
			hitCallback();
		}
	}
	
	public void CreateEffect2(int effectID)
	{
		if ( effectID < effectSetings.Length && getCreateEffectTargetListCallback != null )
		{
			// The count is raised before the asynchronous load so that Update cannot end this
			// effect while the load is pending; the parent-null and empty-list branches below
			// lower it again.
			endEffectCount++;
			StartCoroutine( ResourcesLoad.LoadEffect( effectSetings[effectID].effName, ( key, effObj )=>
			{
				//保存
				resKeys.Add( key );

				if (effObj != null )
				{
					// エフェクトの置き場所が場当たり的に増えるので対処
					if ( effectSetings[effectID].targetType2 == eLocation.AllPlayer
					     || effectSetings[effectID].targetType2 == eLocation.AllEnemy
					     || effectSetings[effectID].targetType2 == eLocation.FieldCenter)
					{
						Transform parent = null;
						switch ( effectSetings[effectID].targetType2 )
						{
						case eLocation.AllPlayer:
							parent = SingletonMonoBehaviour< BattleDataFactory >.Instance.fieldPlayerTrans;
							break;
						case eLocation.AllEnemy:
							parent =  SingletonMonoBehaviour< BattleDataFactory >.Instance.fieldEnemyTrans;
							break;
						case eLocation.FieldCenter:
							parent = SingletonMonoBehaviour< BattleDataFactory >.Instance.fieldTrans;
							break;
						default:
							break;
						}

						// Without a configured field transform nothing is spawned, so the
						// reservation made before loading is returned.
						if ( parent != null )
						{
							GameObject obj = CreateEffectObj( effObj );

							Transform trans = obj.transform;
							trans.parent = parent;
							trans.localPosition = effectSetings[effectID].offset;
							trans.localEulerAngles = Vector3.zero;
							trans.localScale = trans.transform.localScale;
						}
						else
						{
							--endEffectCount;
						}
					}
					else
					{
						List< BattleChara > list = getCreateEffectTargetListCallback( effectSetings[effectID].targetType2 );
						if ( list.Count == 0 )
						{
							--endEffectCount;
							//all=全体一時停止の処理 target ,my=対象にエフェクトを付ける その際、targetがｶﾗの場合付ける先が存在しない場合があります。
						}
						else
						{
							// The count was raised once already; one more per extra target.
							endEffectCount += list.Count - 1;
							// For three targets the count goes up by 1 before loading and by 2
							// here, giving 3; the three instances' EndChild calls bring it back to
							// 0.
							foreach ( BattleChara chara in list )
							{
								// With several targets, each gets its own instance; every instance
								// reports its end, and the count covers every instance.
								GameObject obj = CreateEffectObj( effObj );
								chara.SetEffect( obj, effectSetings[effectID].partsName, effectSetings[effectID].offset );
							}
						}
					}
				}
				else
				{
					Debug.Log( "<color=green>effect obj null</color>" );
				}
			}));
		}
	}
	
	/// <summary>
	/// Instantiates a sub-effect and records it in effectList. A BattleAttackEffect child is linked
	/// back, started and given this effect's speed, and a BattleEffectAutoDestruct child reports
	/// back when it expires. A child with neither component can never report, so its share of the
	/// count is dropped at once.
	/// </summary>
	private GameObject CreateEffectObj( GameObject obj )
	{
		GameObject retObj = Instantiate( obj ) as GameObject;
		effectList.Add( retObj );
		BattleAttackEffect atks = ( BattleAttackEffect )retObj.GetComponent( "BattleAttackEffect" );
		if ( atks != null )
		{
			atks.InitializeChild( this, hitCallback, getCreateEffectTargetListCallback );
			atks.PlayEffect();			
			atks.SetSpeed( animSpeed );
		}
		else
		{
			BattleEffectAutoDestruct autoDest = ( BattleEffectAutoDestruct )retObj.GetComponent( "BattleEffectAutoDestruct" );
			if ( null != autoDest )
			{
				autoDest.Initialize( this );
			}
			else
			{
				Debug.Log( "<color=green>BattleAttackEffect & BattleEffectAutoDestruct NULL</color>" );
				endEffectCount--;
			}
		}
		return retObj;
	}

	public void SetActive( bool flag )
	{
		this.gameObject.SetActive( flag );
	}
	
	/// <summary>
	/// Combines addSpeed with this object's BattleEffectSetting multiplier, or 1 without one; for
	/// example addSpeed 1.5 with a setting of 2 gives 3, which is applied to the cached particles,
	/// the default legacy clip and the Animator.
	/// </summary>
	public void SetSpeed( float addSpeed )
	{
		// エフェクトのスピード倍率の初期設定を取得
		BattleEffectSetting effSetting = GetComponent<BattleEffectSetting>();
		animSpeed = addSpeed * ( null != effSetting ? effSetting.GetSpeed() : 1.0f );

		if ( null != particles )
		{
			foreach ( ParticleSystem ps in particles )
			{
				ps.playbackSpeed = animSpeed;
			}
		}
		if ( null != animation )
		{
			string name = animation.clip.name;
			animation[ name ].speed = animSpeed;
		}
		if ( null != animator )
		{
			animator.speed = animSpeed;
		}
	}
	
	/// <summary>
	/// Called by a finished child; the parent's Update may end it once this brings the count to
	/// zero or below.
	/// </summary>
	public void EndChild()
	{
		endEffectCount--;
	}
	
	public void Dummy()
	{
	}
	
}
