/*
 * Animates the lock graphic on a card. Awake hides every piece, Initilize shows the closed lock,
 * and Lock and Unlock each start a coroutine that moves the split halves. animCoroutine keeps the
 * running animation so that a new Lock or Unlock stops it first and the two never overlap. Every
 * animation pauses while the battle time scale is 0.
 */
using UnityEngine;
using System.Collections;

public class BattleCardChain : MonoBehaviour {
	public GameObject lockRightUpObj;
	public GameObject lockLeftDownObj;
	public GameObject lockObj;
	
	public GameObject unlockRightUpObj;
	public GameObject unlockLeftDownObj;

	void Awake(){
		this.lockRightUpObj.SetActive(false);
		this.lockLeftDownObj.SetActive(false);
		this.lockObj.SetActive(false);
		
		this.unlockRightUpObj.SetActive(false);
		this.unlockLeftDownObj.SetActive(false);
	}
	// Use this for initialization
	void Start () {
	
	}

	
	/// <summary>
	/// The running lock or unlock animation, kept so it can be stopped when the next one starts.
	/// </summary>
	private IEnumerator animCoroutine;
	
	public void Initilize(){
		lockObj.SetActive(true);	
	}
	
	public void Lock(){
		lockRightUpObj.SetActive(true);
		lockLeftDownObj.SetActive(true);
		lockObj.SetActive(false);
		
		// The halves are reset to fixed start points each time, so the closing motion is the same
		// even after an interrupted animation.
		lockRightUpObj.transform.localPosition = new Vector3(23f, 14f, 0f);
		lockLeftDownObj.transform.localPosition = new Vector3(19f, 19f, 0f);
		
		unlockRightUpObj.SetActive(false);
		unlockLeftDownObj.SetActive(false);

		if(animCoroutine != null){
			StopCoroutine(animCoroutine);
		}
		
		animCoroutine = this.LockCorou();
		StartCoroutine(animCoroutine);
	}
	
	IEnumerator LockCorou(){
		float time = 0f;
		float endTime = 0.25f;
		
		Vector3 rightUpFromPos = lockRightUpObj.transform.localPosition;
		Vector3 rightUpToPos = lockRightUpObj.transform.localPosition + new Vector3(-30f, -30f, 0f);
		
		Vector3 leftDownFromPos = lockLeftDownObj.transform.localPosition;
		Vector3 leftDownToPos = lockLeftDownObj.transform.localPosition + new Vector3(5f, 5f, 0f);
		
		while(time < endTime){
			if(SingletonMonoBehaviour<BattleTimeManager>.Instance.GetTimeScale() != 0f){
                time += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
				float progress = time / endTime;
		
				// The square root of twice the progress reaches 1 halfway through, at 0.125 s.
				// Lerp clamps above 1, so the halves snap in fast and then hold.
				progress = Mathf.Sqrt(progress * 2);
		
				lockRightUpObj.transform.localPosition = Vector3.Lerp(rightUpFromPos, rightUpToPos, progress);
				lockLeftDownObj.transform.localPosition = Vector3.Lerp(leftDownFromPos, leftDownToPos, progress);	
			}
			yield return null;
		}
		
		// One more frame is waited before the halves are hidden, so the closed lock shows first.
		lockObj.SetActive(true);
		yield return null;
		lockRightUpObj.SetActive(false);
		lockLeftDownObj.SetActive(false);
	}
	
	public void Unlock(){
		lockRightUpObj.SetActive(false);
		lockLeftDownObj.SetActive(false);
		lockObj.SetActive(false);
		
		unlockRightUpObj.SetActive(true);
		unlockLeftDownObj.SetActive(true);
		unlockRightUpObj.transform.localPosition = new Vector3(-20f, -28f, 0f);
		unlockLeftDownObj.transform.localPosition = new Vector3(16f, 24f, 0f);
		
		if(animCoroutine != null){
			StopCoroutine(animCoroutine);
		}
		
		animCoroutine = this.UnlockCorou();
		StartCoroutine(animCoroutine);
	}
	
	IEnumerator UnlockCorou(){
		float time = 0f;
		float endTime = 0f;
		
		var unlockRUTrans = unlockRightUpObj.transform;
		var unlockLDTrans = unlockLeftDownObj.transform;
		// Gives a 0.3 s shake. Each frame, a new shake offset is added to the halves' current
		// positions.
		var shake = new UtilShake(500f, 500f, 10f, 10f);
		shake.start(0.3f);
		
		time = 0f;
		endTime = 0.3f;
		while(time < endTime){
			if(SingletonMonoBehaviour<BattleTimeManager>.Instance.GetTimeScale() != 0f){
                time += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
				
				var PosNoise = shake.getPos();
				unlockRightUpObj.transform.localPosition = unlockRUTrans.localPosition + PosNoise;
				unlockLeftDownObj.transform.localPosition = unlockLDTrans.localPosition + PosNoise;
			}
			yield return null;
		}
		
		time = 0f;
		endTime = 0.2f;
		
		// After the shake, the halves fly apart from wherever the shake left them, using the same
		// square-root easing as the lock.
		Vector3 rightUpFromPos = unlockRUTrans.localPosition;
		Vector3 rightUpToPos = unlockRUTrans.localPosition + new Vector3(24f, 24f, 0f);
		
		Vector3 leftDownFromPos = unlockLDTrans.localPosition;
		Vector3 leftDownToPos = unlockLDTrans.localPosition + new Vector3(-14f, -14f, 0f);
		
		while(time < endTime){
			if(SingletonMonoBehaviour<BattleTimeManager>.Instance.GetTimeScale() != 0f){
                time += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
				float progress = time / endTime;
		
				progress = Mathf.Sqrt(progress * 2);
		
				unlockRightUpObj.transform.localPosition = Vector3.Lerp(rightUpFromPos, rightUpToPos, progress);
				unlockLeftDownObj.transform.localPosition = Vector3.Lerp(leftDownFromPos, leftDownToPos, progress);	
			}
			yield return null;
		}
		unlockRightUpObj.SetActive(false);
		unlockLeftDownObj.SetActive(false);
	}
}
