using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the evolution sequence: the card animation, then the rarity stars one by one, then fade out
/// and the finish callback.
/// </summary>
public class Evolution : MonoBehaviour
{
	[HeaderAttribute("---Depth操作用UI Panel")]
	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	[HeaderAttribute("---進化演出メイン部分")]
	private EvolutionProduction evoProduction;

	[SerializeField]
	[HeaderAttribute("---レアリティオブジェクト")]
	private GameObject rarityObjectPrefab;

	private uint evolutionRarity;

	private List<GameObject> rarityObjList = new List<GameObject>();

	private Action finishCallback;

	private bool isFinish;

	private bool isRarityEffect;

	private IEnumerator coroutine;

	/// <summary>
	/// Six star positions, 104 px apart and centred on x = 0; rarity above 6 would index past the
	/// end.
	/// </summary>
	private Vector3[] rarityPos = new Vector3[]
	{
		new Vector3(-256f, 360f),
		new Vector3(-152f, 360f),
		new Vector3(-48f, 360f),
		new Vector3(48f, 360f),
		new Vector3(152f, 360f),
		new Vector3(256f, 360f)
	};

	public int Depth
	{
		set
		{
			this.panel.depth = value;
		}
	}

	public void Initialize(Data_card _beforeCard, Data_card _afterCard, CardAtlas _cardAtlas, Action _finishCallback)
	{
		this.finishCallback = _finishCallback;
		this.evolutionRarity = _afterCard.mst.rarity;
		this.CreateRarityObject();
		// Kept so Finish can stop this same coroutine instance.
		this.coroutine = this.RarityEffectStart();
		base.StartCoroutine(this.evoProduction.Init(_beforeCard, _afterCard, _cardAtlas, new Action<bool>(this.FinishAnim)));
	}

	private void Update()
	{
	}

	private void CreateRarityObject()
	{
		GameObject gameObject = null;
		for (int i = 0; i < (int)this.evolutionRarity; i++)
		{
			gameObject = (UnityEngine.Object.Instantiate(this.rarityObjectPrefab) as GameObject);
			gameObject.name = "rarityObj" + i.ToString("00") + "(Ins)";
			Util.Attach(base.transform, gameObject.transform);
			gameObject.SetActive(false);
			gameObject.transform.localPosition = this.rarityPos[i];
			this.rarityObjList.Add(gameObject);
			gameObject = null;
		}
	}

	private IEnumerator RarityEffectStart()
	{
		this.isRarityEffect = true;
		float normalTime = 0.2f;
		float finishTime = 0.5f;
		int i = 0;
		// All stars but the last appear 0.2 s apart with no delay before the first; the last is
		// held back 0.5 s, e.g. rarity 3 shows stars at 0, 0.2 and 0.7 s. Rarity 0 would underflow
		// the unsigned subtraction.
		while ((long)i < (long)((ulong)(this.evolutionRarity - 1u)))
		{
			if (i != 0)
			{
				yield return new WaitForSeconds(normalTime);
			}
			this.rarityObjList[i].SetActive(true);
			SoundManager.PlaySE(111u, false);
			i++;
		}
		yield return new WaitForSeconds(finishTime);
		this.rarityObjList[(int)this.evolutionRarity - 1].SetActive(true);
		SoundManager.PlaySE(111u, false);
		SoundManager.PlayBGM(1013u);
		this.isRarityEffect = false;
		yield break;
	}

	private void RarityAnimAllSkip()
	{
		Animator component = null;
		AnimatorStateInfo currentAnimatorStateInfo = default(AnimatorStateInfo);
		ParticleSystem[] array = null;
		for (int i = 0; i < (int)this.evolutionRarity; i++)
		{
			this.rarityObjList[i].SetActive(true);
			array = this.rarityObjList[i].GetComponentsInChildren<ParticleSystem>();
			SoundManager.PlaySE(111u, false);
			foreach (ParticleSystem particleSystem in array)
			{
				// Only one-shot particles are hidden so the looping glow remains when the
				// animation is skipped.
				if (!particleSystem.loop)
				{
					particleSystem.playOnAwake = false;
					particleSystem.gameObject.SetActive(false);
				}
			}
			component = this.rarityObjList[i].GetComponent<Animator>();
			currentAnimatorStateInfo = component.GetCurrentAnimatorStateInfo(0);
			// Jumps each star's animation to its last frame.
			component.Play(currentAnimatorStateInfo.nameHash, 0, 1f);
			array = null;
			component = null;
		}
		SoundManager.PlayBGM(1013u);
	}

	/// <summary>
	/// Each tap advances one step: the first starts the stars or skips straight to them, a tap
	/// during the stars completes them, and a later tap finishes.
	/// </summary>
	public void FinishAnim(bool _isSkip)
	{
		if (!this.isFinish)
		{
			this.isFinish = true;
			if (!_isSkip)
			{
				base.StartCoroutine(this.coroutine);
			}
			else
			{
				this.RarityAnimAllSkip();
			}
		}
		else if (this.isRarityEffect)
		{
			this.RarityAnimAllSkip();
			this.isRarityEffect = false;
		}
		else
		{
			base.StartCoroutine(this.Finish());
		}
	}

	public IEnumerator Finish()
	{
		Debug.Log("Evolution Finish");
		SoundManager.PlaySE(6u, false);
		base.StopCoroutine(this.coroutine);
		Fade.Out(this.evoProduction.fadeTime, Color.black);
		while (Fade.isFade)
		{
			yield return null;
		}
		foreach (GameObject _go in this.rarityObjList)
		{
			UnityEngine.Object.DestroyImmediate(_go);
		}
		this.rarityObjList.Clear();
		this.rarityObjList.TrimExcess();
		this.rarityObjList = null;
		if (this.finishCallback != null)
		{
			this.finishCallback();
		}
		yield break;
	}
}
