/*
 * Runs the first half of the enhancement effect: the base card appears in its frame, material
 * cards are placed on a circle and set moving, and each hit knocks the base card away, spins it
 * and enlarges it. Init must run first, as it fills the particle array, the active-material query
 * and the end callback used by later calls. Unless skipped, AnimatorStart adds an end event
 * calling FirstAnimationEnd, which after half a second hides the materials and calls back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 前半の演出制御
/// </summary>
public class ProductionFirst : MonoBehaviour
{
	/// <summary>
	/// 強化元カードのゲームオブジェクト
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---強化元カード用GameObject")]
	public GameObject cardObj;

	/// <summary>
	/// 素材カードのゲームオブジェクト一覧
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---素材オブジェクトリスト")]
	GameObject[] materialArray;

	/// <summary>
	/// 演出制御用アニメーター
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---演出制御用Animator")]
	Animator animator;

	[SerializeField]
	UITexture cardTex;

	/// <summary>
	/// 強化元のパーティクルエフェクト群
	/// </summary>
	ParticleSystem[] cardParticle;

	/// <summary>
	///  アクティブの素材カード
	/// </summary>
	IEnumerable<GameObject> activeMaterial;

	/// <summary>
	/// 素材カードの挙動制御リスト
	/// </summary>
	List<productionMaterial> productionMaterialList = new List<productionMaterial>();

	/// <summary>
	/// 素材カードを動かしている円のサイズ
	/// </summary>
	float radius = 300f;

	/// <summary>
	/// 強化元カードのスピードベクトル
	/// </summary>
	Vector3 cardObjSpeed = Vector3.zero;

	/// <summary>
	/// 強化元カードのスケール
	/// </summary>
	float cardObjScale = 1f;

	// 強化元カードの回転スピード
	float cardObjRotateSpeed;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Eases the scale back toward 1 each frame; after a hit sets 1.35, a 0.1 s frame removes
		// half the excess (factor min(1, 0.5)), leaving 1.175.
		cardObjScale -= (cardObjScale - 1f) * Mathf.Min(1f, 5f * Time.deltaTime);
		cardObj.transform.localScale = Vector3.one * cardObjScale;

		// Damps the hit velocity; at 60 fps a quarter of it is lost each frame.
		cardObjSpeed -= cardObjSpeed * Mathf.Min(1f, 15f * Time.deltaTime);
		cardObj.transform.localPosition += cardObjSpeed;
		cardObj.transform.localPosition -= cardObj.transform.localPosition * Time.deltaTime;
		cardObj.transform.Rotate(new Vector3(0f, 0f, cardObjRotateSpeed * Time.deltaTime));
	}

	/// <summary>
	/// カード表示部分のアクティブを切り替える
	/// </summary>
	public bool isCardActive
	{
		set { cardObj.SetActive(value); }
	}

	/// <summary>
	/// Set by Init; the owner clears it to null on skip so WaitTime ends without calling back.
	/// </summary>
	public System.Action endCallback { private get; set; }

	/// <summary>
	/// 演出前半の初期化処理
	/// </summary>
	/// <param name="texture">強化元カードのテクスチャ</param>
	/// <param name="_materialCnt">演出時に表示する素材のカード数</param>
	/// <param name="_endCallback">終了時</param>
	public IEnumerator Init(Texture2D texture, int _materialCnt, System.Action _endCallback, GuardianDetailCardFrame _cardFrame)
	{
		// テクスチャの設定
		cardTex.mainTexture = texture;

		// カードフレームの表示
		Util.Attach(cardTex.transform, _cardFrame.transform);
		// The frame is shown, then after one frame hidden and shown again to force it to refresh
		// before scaling.
		_cardFrame.gameObject.SetActive(true);

		yield return null;

		// 表示更新をさせる
		_cardFrame.gameObject.SetActive(false);
		_cardFrame.gameObject.SetActive(true);
		_cardFrame.SetScale(0.30f, 0.30f);

		// 渡された数を表示させる
		int activeCount = 0;
		// With 5 objects and a count of 3, indices 0–2 are shown and 3–4 hidden.
		for (sbyte i = 0; i < materialArray.Length; ++i)
		{
			if (i >= _materialCnt)
			{
				materialArray[i].SetActive(false);
			}
			else
			{
				materialArray[i].SetActive(true);
				++activeCount;
			}
		}

		// 素材カードの位置の設定
		MaterialCirclePosition(activeCount);

		yield return null;

		cardParticle = cardObj.GetComponentsInChildren<ParticleSystem>();

		// 有効な素材カード
		activeMaterial = materialArray.Where(n => n.activeSelf);

		endCallback = _endCallback;

		// 素材カードの動き
		foreach (productionMaterial material in productionMaterialList)
		{
			StartCoroutine(material.move());
		}

		// The base card shrinks in from 3.5 times its scale over 2.8 s.
		iTween.ScaleFrom(cardObj, iTween.Hash("x", 3.5f, "y", 3.5f, "time", 2.8f, "easetype", iTween.EaseType.easeInCubic));
	}

	/// <summary>
	/// 素材カードの初期位置を設定する
	/// </summary>
	/// <param name="activeCount">アクティブさせている素材カードの枚数</param>
	void MaterialCirclePosition(int activeCount)
	{
		// 角度の差分
		float deltaRadian = Mathf.PI * 2 / activeCount;

		// ランダムで開始地点を決める
		float radian = Random.Range(0f, Mathf.PI * 2);

		// それぞれの初期位置を設定する
		for (sbyte i = 0; i < activeCount; ++i)
		{
			productionMaterial productionMaterial = new productionMaterial(materialArray[i], radian, radius, this);
			productionMaterialList.Add(productionMaterial);
			// Angles are spaced evenly from a random start; with 4 cards the step is π/2, e.g.
			// 0.3, 1.87, 3.44, 5.01 rad.
			radian += deltaRadian;
		}
	}

	/// <summary>
	/// 進化素材カードの衝突時
	/// </summary>
	/// <param name="radian">素材カードと強化元カードの角度</param>
	public void baseCardMoveOnHit(float radian)
	{
		// The card is pushed away from the material, so the angle is turned half a turn and the
		// speed set to 10 units per frame along it.
		radian += Mathf.PI;
		cardObjSpeed = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0f) * 10f;
		cardObjRotateSpeed = 1.5f;
		// Spin direction follows the push angle: above π after the modulo gives negative spin,
		// e.g. a hit at 0.5 rad becomes 3.64 rad and spins at -1.5.
		if (radian % (Mathf.PI * 2) > Mathf.PI)
		{
			cardObjRotateSpeed *= -1f;
		}
		cardObjScale = 1.35f;
	}

	/// <summary>
	/// 演出前半の前半終了時のアニメーションにイベントを追加する
	/// </summary>
	/// <param name="_eventName">イベントメソッド名</param>
	public IEnumerator AddFinishEvent(string _eventName)
	{
		// アニメーションが反映されるまで少し待機
		yield return new WaitForSeconds(0.2f);

		AnimationClip clip = null;
		AnimationInfo[] currentInfo = animator.GetCurrentAnimationClipState(0);
		clip = currentInfo[0].clip;

		// 既に同じイベントが登録済みなら追加しない
		if (clip.events.Any(e => e.functionName == _eventName)) yield break;

		// アニメーションイベントを新規で追加する
		AnimationEvent animEvent = new AnimationEvent();
		animEvent.functionName = _eventName;
		animEvent.time = clip.length;
		clip.AddEvent(animEvent);
	}

	/// <summary>
	/// 演出前半用アニメーションを開始する
	/// </summary>
	/// <param name="_isSkip">スキップしたか</param>
	public void AnimatorStart(bool _isSkip)
	{
		animator.enabled = true;

		// The current state is replayed from normalized time 0, or from 1 to jump to its end on
		// skip.
		AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
		// スキップならアニメーションの最後に飛ばす
		animator.Play(currentState.nameHash, 0, _isSkip ? 1f : 0f);

		// スキップでないなら最後にイベントを追加する
		if (!_isSkip) StartCoroutine(AddFinishEvent("FirstAnimationEnd"));
	}

	/// <summary>
	/// 演出前半のエフェクト操作
	/// </summary>
	public void ParticleAction(bool _isPlay)
	{
		// 強化元エフェクト操作
		foreach (ParticleSystem particle in cardParticle)
		{
			if (_isPlay)
			{
				particle.Play();
			}
			else
			{
				particle.Stop();
			}
		}

		// 素材カードのエフェクト操作
		ParticleSystem[] particles = null;
		// activeMaterial is a deferred Where, so it yields only materials active at the moment of
		// enumeration, not those active at Init.
		foreach (GameObject material in activeMaterial)
		{
			particles = null;
			particles = material.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem particle in particles)
			{
				if (_isPlay)
				{
					particle.Play();
				}
				else
				{
					particle.Stop();
				}
			}
		}
	}

	/// <summary>
	/// 演出前半の終了
	/// </summary>
	public void FirstAnimationEnd()
	{
		StartCoroutine(WaitTime());
	}

	/// <summary>
	/// 素材カードのアクティブ変更
	/// </summary>
	/// <param name="_isActive"></param>
	public void CardMaterialActive(bool _isActive)
	{
		// Because the query is evaluated now, setting true finds only already active materials, so
		// this can hide materials but not reshow hidden ones.
		foreach (GameObject materialObj in activeMaterial)
		{
			materialObj.SetActive(_isActive);
		}
	}

	/// <summary>
	/// 時間待機
	/// </summary>
	IEnumerator WaitTime()
	{
		yield return new WaitForSeconds(0.5f);

		CardMaterialActive(false);

		// 終了
		if (endCallback != null) endCallback();
	}


}
