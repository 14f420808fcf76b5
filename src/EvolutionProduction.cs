/*
 * Plays the card evolution sequence. Init creates two card frames under the before and after
 * textures and fades in from black. It then loads both card textures by coroutine and waits for
 * both callbacks before assigning them and playing a sound. EvolutionEffectStart spawns the effect
 * object; when its animation ends, it shows the pulsing tap prompt and reports completion through
 * Finish. OnScreenTap either skips to the end of the current animator state, reporting true, or,
 * once the prompt is up, reports false. isCall keeps Finish from reporting after a skip has
 * already reported, and OnDestroy releases the texture keys recorded during loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EvolutionProduction : MonoBehaviour
{
	[SerializeField]
	[HeaderAttribute("---進化前のカード")]
	private UITexture beforeCardTexture;

	[SerializeField]
	[HeaderAttribute("---進化後のカード")]
	private UITexture afterCardTexture;

	[SerializeField]
	[HeaderAttribute("---進化演出文字部分")]
	private GameObject evolutionEffect;

	[SerializeField]
	[HeaderAttribute("---タップを促す文字画像")]
	private UILabel tapToNextLabel;

	[SerializeField]
	[HeaderAttribute("---フェードインアウトするのに必要な時間")]
	private float _fadeTime = 0.1f;

	[SerializeField]
	private GameObject cardFramePrefab;

	private GuardianDetailCardFrame cardFrameBefore;

	private GuardianDetailCardFrame cardFrameAfter;

	/// <summary>
	/// Resource keys returned by LoadCardTexture, index 0 for the before card and 1 for the after
	/// card; zero means there is nothing to release in OnDestroy.
	/// </summary>
	private ulong[] texKey = new ulong[2];

	private Animator animator;

	/// <summary>
	/// Set by TapTextAnimation; from then on a tap reports false to the callback instead of
	/// skipping.
	/// </summary>
	private bool isFinish;

	private Action<bool> finishCallback;

	/// <summary>
	/// Set once completion has been reported, either by a skip in OnScreenTap or by Finish, so
	/// Finish reports at most once.
	/// </summary>
	private bool isCall;

	public float fadeTime
	{
		get
		{
			return this._fadeTime;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		for (int i = 0; i < 2; i++)
		{
			if (this.texKey[i] != 0UL)
			{
				ResourcesLoad.Unload(this.texKey[i]);
				this.texKey[i] = 0UL;
			}
		}
	}

	public IEnumerator Init(Data_card _beforeCard, Data_card _afterCard, CardAtlas _cardAtlas, Action<bool> _finishCallback)
	{
		GameObject go = UnityEngine.Object.Instantiate(this.cardFramePrefab) as GameObject;
		GameObject go2 = UnityEngine.Object.Instantiate(this.cardFramePrefab) as GameObject;
		if (go != null)
		{
			this.cardFrameBefore = go.GetComponent<GuardianDetailCardFrame>();
			// The before frame gets depth 3 and the after frame 11, so the after frame draws above
			// it where they overlap.
			this.cardFrameBefore.depth = 3;
			this.cardFrameAfter = go2.GetComponent<GuardianDetailCardFrame>();
			this.cardFrameAfter.depth = 11;
			Util.Attach(this.beforeCardTexture.transform, this.cardFrameBefore.transform);
			Util.Attach(this.afterCardTexture.transform, this.cardFrameAfter.transform);
			this.cardFrameBefore.Init(_beforeCard.mst, _beforeCard.limit_break_count);
			this.cardFrameAfter.Init(_afterCard.mst, _afterCard.limit_break_count);
			this.cardFrameBefore.SetScale(0.44f, 0.44f);
			this.cardFrameAfter.SetScale(0.44f, 0.44f);
		}
		Fade.In(this.fadeTime, Color.black);
		this.finishCallback = _finishCallback;
		string[] cardName = new string[]
		{
			GuardiansUtil.GetTexCardName(_beforeCard),
			GuardiansUtil.GetTexCardName(_afterCard)
		};
		Texture2D[] texture = new Texture2D[2];
		int endCnt = 0;
		// Each call captures its own num, so each load writes only its own slot of texKey and
		// texture. A null texture leaves that slot null but still counts toward endCnt. The
		// returned 0 is not used.
		Func<int, int> ResouucesTextureLoad = delegate(int num)
		{
			base.StartCoroutine(ResourcesLoad.LoadCardTexture(cardName[num], delegate(ulong key, Texture2D tex)
			{
				this.texKey[num] = key;
				if (null != tex)
				{
					texture[num] = tex;
				}
				endCnt++;
			}));
			return 0;
		};
		int i = 0;
		while (i < 2)
		{
			ResouucesTextureLoad.Invoke(i);
			i++;
		}
		// Waits until both loads report, endCnt reaching 2, so the textures are ready when
		// assigned.
		while (endCnt <= 1)
		{
			yield return null;
		}
		this.beforeCardTexture.mainTexture = texture[0];
		this.afterCardTexture.mainTexture = texture[1];
		base.gameObject.SetActive(true);
		// The animator is fetched only here, so OnScreenTap relies on Init having completed.
		this.animator = base.gameObject.GetComponent<Animator>();
		SoundManager.PlaySE(114u, false);
		yield break;
	}

	public void EvolutionEffectStart()
	{
		GameObject effect = UnityEngine.Object.Instantiate(this.evolutionEffect) as GameObject;
		Util.Attach(base.transform, effect.transform);
		effect.SetActive(true);
		AnimationEndCallback aec = effect.AddComponent<AnimationEndCallback>();
		// When the effect animation ends, the tap prompt appears and Finish(false) reports normal
		// completion unless a skip already reported. The effect object is then destroyed.
		aec.SetupAnimEvent(delegate(GameObject _go)
		{
			this.TapTextAnimation();
			this.Finish(false);
			UnityEngine.Object.Destroy(effect);
		});
		aec.animator.enabled = true;
	}

	public void TapTextAnimation()
	{
		this.isFinish = true;
		this.tapToNextLabel.gameObject.SetActive(true);
		this.tapToNextLabel.text = UtilText.GetText("Guardian_Tap_To_Continue");
		// The ping-pong tween runs from 1 to 0 and calls ValueTo on this object each update, so
		// the label alpha pulses without end. ignoretimescale keeps it running even at a time
		// scale of zero.
		Hashtable hashtable = new Hashtable();
		hashtable.Add("from", 1f);
		hashtable.Add("to", 0f);
		hashtable.Add("speed", 1f);
		hashtable.Add("looptype", iTween.LoopType.pingPong);
		hashtable.Add("onupdate", "ValueTo");
		hashtable.Add("onupdatetarget", base.gameObject);
		hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
		hashtable.Add("ignoretimescale", true);
		iTween.ValueTo(base.gameObject, hashtable);
	}

	public void ValueTo(float _value)
	{
		this.tapToNextLabel.alpha = _value;
	}

	public void OnScreenTap()
	{
		if (!this.isFinish)
		{
			// Non-looping particle systems are disabled and have playOnAwake cleared so one-shot
			// effects do not replay; looping systems keep running.
			IEnumerable<ParticleSystem> enumerable = from n in base.GetComponentsInChildren<ParticleSystem>(true)
			where !n.loop
			select n;
			foreach (ParticleSystem particleSystem in enumerable)
			{
				if (!particleSystem.loop)
				{
					particleSystem.playOnAwake = false;
					particleSystem.gameObject.SetActive(false);
				}
			}
			AnimatorStateInfo currentAnimatorStateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
			// Replays the current state of layer 0 at normalized time 1, jumping straight to its
			// end.
			this.animator.Play(currentAnimatorStateInfo.nameHash, 0, 1f);
			this.TapTextAnimation();
			// Marked here so the later animation-end call to Finish does not report a second time.
			this.isCall = true;
			if (this.finishCallback != null)
			{
				this.finishCallback(true);
			}
		}
		else if (this.finishCallback != null)
		{
			this.finishCallback(false);
		}
	}

	private void Finish(bool _isSkip)
	{
		if (this.isCall)
		{
			return;
		}
		this.isCall = true;
		if (this.finishCallback != null)
		{
			this.finishCallback(_isSkip);
		}
	}
}
