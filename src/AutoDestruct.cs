/*
 * Destroys a GameObject once nothing on it is still running. In Awake, AutoDestruct hands itself
 * to each AutoDestructChecker on the same object, and each checker adds 1 to count if it has
 * something to watch. After that, the animation, animator and particle checkers lower count when
 * their target stops and raise it if the target starts again, while the timer checker lowers it
 * once when its time runs out. LateUpdate destroys the object once count is zero or less, which
 * also happens on the first frame if no checker added anything.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour
{
	public int count = 0;

	void Awake ()
	{
		count = 0;
		AutoDestructChecker[] children = GetComponents<AutoDestructChecker> ();
		for (int i = children.Length - 1; i >= 0; --i) {
			children [i].SetAutoDestruct (this);
			children [i].AdTargetInit ();
		}
	}

	void LateUpdate ()
	{
		if (count <= 0) {
			Destroy (gameObject);
		}
	}

}

public class ADC_Animation : AutoDestructChecker
{
	public Animation checkTarget;
	bool playing;

	public override void AdTargetInit ()
	{
		playing = (null != checkTarget);
		if (null != adTarget && playing) {
			adTarget.count++;
		}
	}

	void Update ()
	{
		if (null == adTarget) {
			return;
		}
		if (null == checkTarget) {
			return;
		}
		if (checkTarget.isPlaying != playing) {
			playing = !playing;
			adTarget.count += playing ? 1 : -1;
		}
	}
}

public class ADC_Animator : AutoDestructChecker
{
	public Animator checkTarget;
	bool playing;

	public override void AdTargetInit ()
	{
		playing = (null != checkTarget);
		if (null != adTarget && playing) {
			adTarget.count++;
		}
	}

	void Update ()
	{
		if (null == adTarget) {
			return;
		}
		if (null == checkTarget) {
			return;
		}
		AnimatorStateInfo info = checkTarget.GetCurrentAnimatorStateInfo (0);
		// Playing means the layer 0 state is anything other than "Base Layer.end"; reaching that
		// state counts as finished.
		if (playing != !(info.nameHash == Animator.StringToHash ("Base Layer.end"))) {
			playing = !playing;
			adTarget.count += playing ? 1 : -1;
		}
	}
}

public class ADC_Particle : AutoDestructChecker
{
	public ParticleSystem checkTarget;
	bool alive;

	public override void AdTargetInit ()
	{
		alive = (null != checkTarget);
		if (null != adTarget && alive) {
			adTarget.count++;
		}
	}

	void Update ()
	{
		if (null == adTarget) {
			return;
		}
		if (null == checkTarget) {
			return;
		}
		if (checkTarget.IsAlive () != alive) {
			alive = !alive;
			adTarget.count += alive ? 1 : -1;
		}
	}
}

public class ADC_Timer : AutoDestructChecker
{
	public float timer = 0;
	// The time still to run; each AdTargetInit starts it again from timer, so an AutoHide shown
	// again waits the whole time once more.
	float timeLeft;

	public override void AdTargetInit ()
	{
		timeLeft = timer;
		if (null != adTarget && timeLeft > 0) {
			adTarget.count++;
		}
	}

	void Update ()
	{
		if (null == adTarget) {
			return;
		}
		if (timeLeft <= 0) {
			return;
		}
		timeLeft -= Time.deltaTime;
		// Count drops only on the frame timeLeft crosses zero; on later frames the check above
		// returns early.
		if (timeLeft <= 0) {
			adTarget.count--;
		}
	}
}

public class AutoDestructChecker : MonoBehaviour
{
	// don't set when launch
	protected AutoDestruct adTarget;

	public void SetAutoDestruct (AutoDestruct target)
	{
		adTarget = target;
	}

	public virtual void AdTargetInit ()
	{
	}
}
