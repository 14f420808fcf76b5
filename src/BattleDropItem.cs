/*
 * Base for dropped battle rewards. An Initialize method places the drop at a target, and a Drop
 * overload stores equipment, a single value or exp, zill and mana, then starts the subclass's
 * DropDirection. A subclass calls DropEnd when its drop animation is over. Collect runs only once:
 * it waits until DropEnd, then calls CollectDirection, which ends in AddItem.
 */
using System.Collections;
using UnityEngine;

public class BattleDropItem : MonoBehaviour
{
	protected ulong mst_enemy_id;
	protected ulong uniqueId;
	protected byte rarerity;
	protected uint numericValue;

	protected Transform	target;
	protected Camera	mainCam;
	protected Camera	uiCam;

	public bool isDrop	{ get; set; }
	public bool isCollect	{ get; set; }
	
	protected uint mexp;		//!< Exp
	protected uint mzill;		//!< ジル
	protected uint mmana;		//!< ソウル



	void Awake()
	{
	}
	
	public void Initialize2D( Transform targetTrans, Camera mainCamera, Camera uiCamera )
	{
		_Initialize();

		target = targetTrans;
		mainCam = mainCamera;
		uiCam = uiCamera;
		// Initialize2D maps the target's world position into UI camera space, while Initialize3D
		// uses the world position directly; both keep the cameras for subclasses.
		this.transform.position = Util.ConvertPosition2Dfrom3D(target.position, mainCam, uiCam);
	}

	public void Initialize3D( Transform targetTrans, Camera mainCamera, Camera uiCamera )
	{
		_Initialize();
		
		target = targetTrans;
		mainCam = mainCamera;
		uiCam = uiCamera;

		this.transform.position = target.position;
	}
	
	private void _Initialize()
	{
		mst_enemy_id	= 0;
		uniqueId		= 0;
		rarerity		= 0;
		numericValue	= 0;
		isCollect		= false;
		// isDrop starts true, so a Collect call made before DropEnd only waits.
		isDrop			= true;

		mexp			= 0;
		mzill			= 0;
		mmana			= 0;
	}
	
	// 装備・アイテム
	public void Drop( ulong mstId, ulong unique_id, byte rare )
	{
		mst_enemy_id	= mstId;
		uniqueId		= unique_id;
		rarerity		= rare;
		DropDirection();
	}
	
	// ジル・ソウルコイン
	public void Drop( uint value ) 
	{
		numericValue	= value;
		DropDirection();
	}

	public void Drop( uint exp, uint zill, uint mana )
	{
		mexp	= exp;
		mzill	= zill;
		mmana	= mana;
		DropDirection();

	}
	
	public virtual void DropDirection()
	{
	}
	
	public void DropEnd()
	{
		isDrop = false;
	}


	public void Collect()
	{
		if ( isCollect )
		{
			return;	//収集中であれば、処理を行わない。
		}

		isCollect = true;
		StartCoroutine( CollectWait( () => {
			CollectDirection();
		}));
	}
	
	private IEnumerator CollectWait( System.Action callback )
	{
		while ( isDrop )
		{
			yield return null;
		}
	
		if ( callback != null )
		{
			callback();
		}
	}
	
	public virtual void CollectDirection()
	{
		AddItem();
	}

	protected virtual void AddItem()
	{
	}
}
