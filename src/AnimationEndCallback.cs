/*
 * Hooks a callback to the end of whatever clip the Animator plays on layer 0. The first Update
 * starts SetClipEvent, which waits a frame at a time until layer 0 reports a clip, then adds an
 * event calling FinishAnim at the clip's length; FinishAnim hands this GameObject to the stored
 * callback. SetupAnimEvent is ignored once that first Update has run.
 */
using UnityEngine;
using System.Collections;
using System;

public class AnimationEndCallback : MonoBehaviour {
	private Animator _animator;

	//終了時イベント
	private Action<GameObject> _finishCallback;


    private bool isSet = false;
	public Animator animator{
		get{
			if (_animator == null) {
				_animator = GetComponent<Animator> () as Animator;
			}
			return _animator;
		}
	}

	public Action<GameObject> finishCallback{
		get{
			return _finishCallback;
		}
		set{
			this._finishCallback = value;
		}
	}

	void Start () {

	}

	void Update(){
        if(!isSet){
            isSet = true;
            StartCoroutine(SetClipEvent());
        }
	}


    void OnDestroy()
    {
        isSet = false;
    }

	public void SetupAnimEvent(Action<GameObject> _finishCallback) {
        if(this.isSet){
            return;
        }

		this.finishCallback = _finishCallback;
	}

	IEnumerator SetClipEvent() {

        AnimationClip clip = null;
        AnimationInfo[] currentInfo = null;

        while (currentInfo == null || currentInfo.Length == 0)
        {
            yield return null;
            currentInfo = this.animator.GetCurrentAnimationClipState(0);
        }

        clip = currentInfo[0].clip;

		foreach (AnimationEvent existing in clip.events) {
			// Adding stops when a matching FinishAnim event is already on the clip, so a repeat
			// setup doesn't make it fire twice per play.
			if (existing.functionName == "FinishAnim" && Mathf.Approximately (existing.time, clip.length)) {
				yield break;
			}
		}

		AnimationEvent animEvent = new AnimationEvent ();
		animEvent.functionName = "FinishAnim";
		animEvent.time = clip.length;
		clip.AddEvent (animEvent);
    }

	public void FinishAnim(){
		//終了時イベントがあれば通知
		if (finishCallback != null) {
			finishCallback (this.gameObject);
		}
	}
}
