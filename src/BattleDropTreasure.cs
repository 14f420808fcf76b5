/*
 * Animates a treasure chest drop. Init builds the chest model under this object and finds its
 * Animator and a content anchor. DropDirection waits for the drop animation to finish before
 * calling DropEnd. Collecting opens the chest, flies a content effect in UI space toward the
 * battle manager's face icon, shrinks the chest and reports the treasure.
 */
using System.Collections;
using UnityEngine;

public class BattleDropTreasure : BattleDropItem 
{
	[Header("宝箱のモデル")]
	public GameObject			treasureBoxPref;

	private GameObject			treasureBoxObj;

	[Header("宝箱の中から登場する中身のモデル")]
	public GameObject			effectPref;
	private Transform			effectParentTrans;
	private GameObject			effectObj;



	private Animator			animator;


	
	/// <summary>
	/// Must run before DropDirection or collection, which both use the animator and the anchor
	/// found here; the anchor is the chest's first child.
	/// </summary>
	public void Init()
	{
		treasureBoxObj = Instantiate(treasureBoxPref) as GameObject;
		Transform trans = treasureBoxObj.transform;
		trans.parent		= this.transform;
		trans.localPosition	= Vector3.zero;
		trans.localEulerAngles	= Vector3.zero;
		trans.localScale	= Vector3.one;

		animator = treasureBoxObj.GetComponentInChildren< Animator >();
		effectParentTrans = treasureBoxObj.transform.GetChild( 0 );
	}
	
	override public void DropDirection()
	{
		SoundManager.PlaySE( 14, false );
		StartCoroutine( DropDirectionEnd() );
	}
	
	private IEnumerator DropDirectionEnd()
	{
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
		while ( stateInfo.normalizedTime < 1.0f )
		{
			yield return null;
			stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
		}
		
		DropEnd();
	}
	
	
	
	override public void CollectDirection()
	{
		StartCoroutine( PunchEnd() );
	}
	
	private IEnumerator PunchEnd()
	{
		yield return new WaitForSeconds( Random.Range( 0.0f, 0.25f ) );

		animator.Play( "box_open" );
		SoundManager.PlaySE( 15, false );
		
		// One frame is skipped so that the state info reflects box_open instead of the previous
		// state.
		yield return null;
		
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
		while ( stateInfo.normalizedTime < 0.15f )
		{
			yield return null;
			stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
		}
		
		effectObj = Instantiate( effectPref ) as GameObject;
		effectObj.SetActive( true );
		effectObj.transform.position = Util.ConvertPosition2Dfrom3D(effectParentTrans.position, mainCam, uiCam);
		effectObj.transform.parent = uiCam.transform;	// 正面表示UIのLayerに切り替えておかないとMaskされる
		GuardiansUtil.ChangeLayersRecursively( effectObj.transform, "UI" );	// ParentのLayerに切り替えると正面表示のUIにはならないので個別に設定する。


		Vector3 speed = new Vector3( Random.Range(-0.25f, 0.25f), Random.Range( 2.0f, 2.5f ), 0.0f );
		float endTime = Random.Range( 1.0f, 1.2f );
		Vector3 move = SingletonMonoBehaviour<BattleManager>.Instance.faceIcon.position - effectObj.transform.position;
		// Solves move = speed·t + accel·t²/2 for a constant acceleration that reaches the icon at
		// endTime; for example move.y 3, speed.y 2 and endTime 1 give ay = 2·(3 − 2)/1 = 2.
		float ax = 2* ( move.x - speed.x *endTime ) / Mathf.Pow( endTime, 2 );
		float ay = 2* ( move.y - speed.y *endTime ) / Mathf.Pow( endTime, 2 );
		Vector3 accel = new Vector3( ax, ay, 0.0f ) ;
		
		float time = 0.0f;
		while ( ( time += Time.deltaTime ) < endTime )
		{
            // Integrated frame by frame, so the effect ends close to the icon but not exactly on
            // it.
            speed += accel * Time.deltaTime;
			effectObj.transform.position += speed * Time.deltaTime;
			yield return null;
		}
		SoundManager.PlaySE( 44, false );

		time = 0.0f;
		endTime = 0.25f;
		Vector3 baseScale = this.gameObject.transform.localScale;
		while ( ( time += Time.deltaTime ) < endTime )
		{
			float ratio = time / endTime;
			// Easing by ratio cubed keeps the chest nearly full size early on: halfway through, it
			// has shrunk only an eighth of the way.
			this.gameObject.transform.localScale = Vector3.Lerp( baseScale, Vector3.zero, Mathf.Pow( ratio, 3.0f ) );
			yield return null;
		}
		
		Destroy( effectObj );
		
		AddItem();
	}
	
	protected override void AddItem()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.AddTreasure( mst_enemy_id, rarerity );
	}


}
