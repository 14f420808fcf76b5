/*
 * Wraps playback of Unity legacy Animation components behind one shared singleton instance. Most
 * calls first use IsAnimation to confirm that the component exists and has a state with the given
 * name, and do nothing if it does not. Play calls set culling to AlwaysAnimate so clips keep
 * running off screen. They move the state to its start, or to its end for reverse play, set the
 * sign of the speed, then play, cross-fade or queue. Pause, Resum and IsPause act on whichever
 * state PlayingAnimName finds first, and treat a speed of zero as paused.
 */
using UnityEngine;
using System.Collections;

public class AnimationManager : SingletonMonoBehaviour<AnimationManager>
{
	void Awake()
	{
		// Forwards to the base class Awake, which this declaration hides. Removing the call would
		// skip whatever the base does on startup.
		base.Awake();
	}


#region Public ( Private にすると Button のコールバックから見えなくなる）
	/// <summary>
	/// Coroutine form: callers yield on it to wait for the end. It finishes at once if the clip is
	/// missing, and the loop ends when the component reports that no clip at all is playing.
	/// </summary>
	public IEnumerator PlayAnim_Wait(Animation targetAnim, string animName)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			targetAnim[animName].time = 0;		// 再生中指定した場合でも、頭に戻して再生させる
			targetAnim[animName].speed = 1;		// 正再生
			targetAnim.Play(animName);

			// The do-while always yields at least one frame before isPlaying is tested.
			do{
				yield return null;
			}while(targetAnim.isPlaying);
		}
	}

	/// <summary>
	/// WrapMode.Default means the state keeps its current wrap mode. Any other value overwrites
	/// that mode on the state and it stays set after this call.
	/// </summary>
	public void PlayAnim(Animation targetAnim, string animName, float animSpeed = 1, WrapMode wrapMode = WrapMode.Default)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			if(wrapMode != WrapMode.Default)
			{
				targetAnim[animName].wrapMode = wrapMode;
			}
			targetAnim[animName].time = 0;		// 再生中指定した場合でも、頭に戻して再生させる
			targetAnim[animName].speed = animSpeed;		// 正再生
			targetAnim.Play(animName);
		}
	}

	/// <summary>
	/// Plays the component's default clip. Only a null check guards it, because no clip name is
	/// looked up.
	/// </summary>
	public void PlayAnim(Animation targetAnim, WrapMode wrapmode = WrapMode.Once)
	{
		if(targetAnim != null)
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			targetAnim.Play();
		}
	}


	/// <summary>
	/// Time and culling are left as they are, so a clip that is already mid-play blends in from its
	/// current position.
	/// </summary>
	public void PlayCrossFadeAnim(Animation targetAnim, string animName, float animSpeed = 1)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim[animName].speed = animSpeed;		// 正再生
			targetAnim.CrossFade(animName);
		}
	}

	public void PlayQueuedAnim(Animation targetAnim, string animName, float animSpeed = 1)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim[animName].speed = animSpeed;		// 正再生
			targetAnim.PlayQueued(animName);
		}
	}

	public IEnumerator ReversePlayAnim_Wait(Animation targetAnim, string animName)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			// Reverse play starts at the clip's length and runs the time down to 0. For example, a
			// 2-second clip starts at time 2 and stops when its time reaches 0.
			targetAnim[animName].time = targetAnim[animName].length;
			targetAnim[animName].speed = -1;		// 逆再生
			targetAnim.Play(animName);
			do{
				yield return null;
			}while(targetAnim.isPlaying);
		}
	}

	public void ReversePlayAnim(Animation targetAnim, string animName, float animSpeed = 1)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			targetAnim[animName].time = targetAnim[animName].length;
			targetAnim[animName].speed = -(animSpeed);		// 逆再生
			targetAnim.Play(animName);
		}
	}

	public void ReversePlayQueuedAnim(Animation targetAnim, string animName, float animSpeed = 1)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim.cullingType = AnimationCullingType.AlwaysAnimate;
			targetAnim[animName].time = targetAnim[animName].length;
			targetAnim[animName].speed = -(animSpeed);		// 逆再生
			targetAnim.PlayQueued(animName);
		}
	}

	public void StopAnim(Animation targetAnim, string animName)
	{
		// An empty name stops every clip on the component, while any other name stops only that
		// state.
		if(animName != string.Empty)
		{
			// 指定の名前のアニメを停止させる
			if(IsAnimation(targetAnim, animName))
			{
				targetAnim.Stop(animName);
			}
		}
		else
		{
			// 全てのアニメを停止させる
			if(targetAnim != null)
			{
				targetAnim.Stop();
			}
		}
	}

	public bool CheckIsPlayingAnim(Animation targetAnim, string animName)
	{
		bool rt = false;
		if(IsAnimation(targetAnim, animName))
		{
			rt = targetAnim.IsPlaying(animName);
		}
		return rt;
	}

	/// <summary>
	/// Returns the clip's total length in seconds, not its current position. Returns 0 when the
	/// clip is missing.
	/// </summary>
	public float GetAnimTime(Animation targetAnim, string animName)
	{
		float rt = 0;
		if(IsAnimation(targetAnim, animName))
		{
			rt = targetAnim[animName].length;
		}
		return rt;
	}

	public void ChangeAnimSpeed(Animation targetAnim, string animName, float animSpeed)
	{
		if(IsAnimation(targetAnim, animName))
		{
			targetAnim[animName].speed = animSpeed;
		}
	}
#endregion // Public ( Private にすると Button のコールバックから見えなくなる）

#region Private

	// アニメが指定されているか？
	private bool IsAnimation(Animation targetAnim, string animName)
	{
		bool rt = false;
		// The Animation indexer returns null for an unknown name, so this is true only when the
		// component is non-null and has that state.
		if(targetAnim != null && targetAnim[animName] != null)
		{
			rt = true;
		}
		return rt;
	}

	public string PlayingAnimName(Animation targetAnim)
	{
		string rt = string.Empty;

		// States are checked in the component's order, and the first one that is playing wins.
		// When several clips blend, only that first one is returned. The result is empty when
		// nothing plays.
		foreach( AnimationState state in targetAnim )
		{
			if(targetAnim.IsPlaying(state.name))
			{
				rt = state.name;

				break;
			}
		}
		return rt;
	}


	public void Pause(Animation targetAnim)
	{
		// When nothing is playing the lookup finds no state, and the method does nothing.
		AnimationState state = targetAnim[PlayingAnimName(targetAnim)];
		if(state != null)
		{
			// Speed 0 freezes the state at its current time while it still counts as playing,
			// which lets Resum and IsPause find it again.
			state.speed = 0;
		}
	}

	public void Resum(Animation targetAnim)
	{
		AnimationState state = targetAnim[PlayingAnimName(targetAnim)];
		if(state != null)
		{
			// Always restores speed 1, so a clip paused while it ran at another speed or in
			// reverse resumes forward at normal speed.
			state.speed = 1;
		}
	}

	public bool IsPause(Animation targetAnim)
	{
		AnimationState state = targetAnim[PlayingAnimName(targetAnim)];
		if(state != null)
		{
			return (state.speed == 0);
		}
		return false;
	}

#endregion
}
