/*
 * Drives the whole enhancement effect as a four-step machine: first half, level-up, parameter
 * view, finish. Init builds the card frame, runs the first half's setup, fades in and starts its
 * animation. Each later step is entered by StepChange, either from a half's end callback or from
 * any mouse press, which skips the current step. The last step fades out once and runs the
 * caller's callback.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 全体の演出制御
/// </summary>
public class ProductionGroup : MonoBehaviour
{
	// 演出のステップ
	public enum ProductionStep
	{
		First,	// 最初
		Second,	// 最初からレベル上げ終了までの画像
		Therd,		// 紙芝居システム
		Last,
	}


	[SerializeField]
	[HeaderAttribute("---depth操作用UIPanel")]
	UIPanel panel;

	/// <summary>
	/// Created from the prefab in Init and destroyed in OnDestroy.
	/// </summary>
	[System.NonSerialized]
	public GuardianDetailCardFrame cardFrame;

	[SerializeField]
	[HeaderAttribute("---演出前半")]
	ProductionFirst productionFirst;

	[SerializeField]
	[HeaderAttribute("---演出後半")]
	ProductionSecond productionSecond;

	[SerializeField]
	GameObject cardFramePrefab;

	public int PanelDepth
	{
		set { panel.depth = value; }
	}


	ProductionStep eStep
	{
		get;
		set;
	}

	bool isFinishing;

	/// <summary>
	/// Reads and toggles the parent object, so a parent is required.
	/// </summary>
	public bool isActive
	{
		get { return transform.parent.gameObject.activeSelf; }
		set { transform.parent.gameObject.SetActive(value); }
	}

	// Use this for initialization
	void Start()
	{

	}
	void OnDestroy()
	{
		if (cardFrame != null)
		{
			Destroy(cardFrame.gameObject);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// スキップ機能
		if (Input.GetMouseButtonDown(0))
		{
			// Every left mouse press counts as a skip of the current step.
			OnScreenClicked(gameObject);
		}
	}

	[SerializeField]
	[HeaderAttribute("---フェードアウトにかける時間")]
	float fadeInTime = 1.0f;

	Data_card beforeCard;

	Data_card afterCard;

	uint successRank;

	System.Action endCallback;

	Texture2D cardTex;

	uint totalExp;

	/// <summary>
	/// 演出の初期表示
	/// </summary>
	/// <param name="_beforeCard">強化元のカード情報</param>
	/// <param name="_afterCard">強化後のカード情報</param>
	/// <param name="cardTexture">強化元のカードテクスチャ</param>
	/// <param name="_materialCnt">演出に表示する素材カードの枚数</param>
	/// <param name="_successRank">成功ランク</param>
	/// <param name="_totalExp">加算されるExp</param>
	/// <param name="_endCallback">完了コールバック</param>
	public IEnumerator Init(Data_card _beforeCard, Data_card _afterCard, Texture2D cardTexture, int _materialCnt, uint _successRank, uint _totalExp, System.Action _endCallback)
	{
		// The frame is built before anything else because the first half attaches and scales it.
		GameObject go = Instantiate(cardFramePrefab) as GameObject;
		if (go != null)
		{
			cardFrame = go.GetComponent<GuardianDetailCardFrame>();
			cardFrame.gameObject.SetActive(true);
			cardFrame.depth = 4;
		}

		// ステップ処理
		eStep = ProductionStep.First;
		isFinishing = false;

		// アクティブ
		isActive = true;
		endCallback = _endCallback;

		beforeCard = _beforeCard;
		afterCard = _afterCard;
		successRank = _successRank;
		totalExp = _totalExp;

		cardFrame.Init(_beforeCard.mst, beforeCard.limit_break_count);

		// カードのテクスチャを切り替える
		cardTex = cardTexture;

		// Waits for the first half's setup, which spans two frames, before fading in.
		yield return StartCoroutine(productionFirst.Init(cardTex, _materialCnt, FirstAnimationEnd, cardFrame));

		// 全体のフェードアウト待機
		Fade.In(fadeInTime, Color.black);
		while (Fade.isFade)
		{
			yield return null;
		}

		// アニメーションとエフェクト開始
		if (eStep == ProductionStep.First)
		{
			// Reached only if no press moved the step on during setup or the fade.
			productionFirst.ParticleAction(true);
			productionFirst.AnimatorStart(false);
		}
	}

	/// <summary>
	/// カードのレベルアップ演出の開始
	/// </summary>
	public void FirstAnimationEnd()
	{
		// 現在のステップがファースト（Init中にシリアライズ変数にアクセスがあれば回避するために存在する）
		if (eStep == ProductionStep.First) StepChange(false);
	}

	/// <summary>
	/// カードのレベルアップ演出終了
	/// </summary>
	public void SecondLvUpAnimationEnd()
	{
		//　現在のステップがレベルアップ演出なら
		if (eStep == ProductionStep.Second) StepChange(false);
	}


	/// <summary>
	/// スクリーンクリック時、演出スキップ
	/// </summary>
	/// <param name="_go">タッチしたゲームオブジェクト</param>
	public void OnScreenClicked(GameObject _go)
	{
		Debug.Log("onclick");
		StepChange(true);
	}

	#region ステップ制御
	/// <summary>
	/// ステップの変更
	/// </summary>
	/// <param name="_isSkip">スキップしたか</param>
	void StepChange(bool _isSkip)
	{
		// Each call moves one step forward: First to Second, Second to Therd, Therd to Last, then
		// Last only finishes.
		switch (eStep)
		{
		case ProductionStep.First:
			// スキップされていたら演出前半に強制終了をさせる
			if (_isSkip)
			{
				// Clearing the callback before jumping the animation to its end keeps the first
				// half's delayed end from calling FirstAnimationEnd.
				productionFirst.endCallback = null;
				productionFirst.AnimatorStart(_isSkip);
				productionFirst.ParticleAction(false);
				productionFirst.CardMaterialActive(false);
			}

			// Hides the first-half card; the second half copies its transform, which is passed
			// below.
			productionFirst.isCardActive = false;
			eStep = ProductionStep.Second;
			// SecondLvUpAnimationEnd is passed as the end callback, so a finished level-up
			// advances to the parameter step.
			productionSecond.LvUpInit(beforeCard, afterCard, cardTex, successRank, totalExp, SecondLvUpAnimationEnd, productionFirst.cardObj.gameObject.transform, cardFrame);
			break;

		case ProductionStep.Second:
			// レベルアップ演出スキップ
			if (_isSkip)
			{
				productionSecond.LvUpSkip();
			}

			eStep = ProductionStep.Therd;
			productionSecond.ParameterInit(beforeCard, afterCard, totalExp);
			break;

		case ProductionStep.Therd:
			// The press on the parameter view swaps to its next page rather than ending.
			eStep = ProductionStep.Last;
			productionSecond.NextParamDraw();
			break;

		// Finish is started only once, so endCallback runs a single time.
		case ProductionStep.Last:
			if (isFinishing) break;
			isFinishing = true;
			StartCoroutine(Finish());
			break;
		}
	}

	/// <summary>
	/// 全演出完了
	/// </summary>
	IEnumerator Finish()
	{
		// フェードアウト
		Fade.Out(fadeInTime, Color.black);
		// The callback waits until the fade-out ends.
		while (Fade.isFade)
		{
			yield return null;
		}
		// 終了
		if (endCallback != null) endCallback();
	}
	#endregion
}
