/*
 * Runs the second half: the base card texture takes over the first half's card pose, springs to
 * the center and then spins, while the level-up part plays. Later calls skip the level-up, fill
 * the parameter view with a blinking tap prompt, and switch to its second page. LvUpInit must come
 * first because it shows the card and hands the end callback to the level-up part.
 */
using UnityEngine;
using System.Collections;

public class ProductionSecond : MonoBehaviour
{
	/// <summary>
	/// 演出に表示するテクスチャ
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---演出後半用のカード")]
	UITexture cardTexture;

	/// <summary>
	/// 画面をタップするのを促す文字
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---タップを促す文字")]
	UILabel tapLabel;

	/// <summary>
	/// レベルアップ関係の演出
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---成功からスキルレベルまでの演出部分")]
	ProductionSecond_LvUp lvUp;

	/// <summary>
	/// パラメータ表示演出
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---パラメータ表示部分")]
	ProductionSecond_Param param;

	/// <summary>
	/// 演出後半のdepth操作
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---演出用UIPanel")]
	UIPanel panel;

	/// <summary>
	/// カード画像の後ろに表示するパーティクルオブジェクト
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---カード画像の後ろに表示させるパーティクルオブジェクト")]
	GameObject backParticle;

	/// <summary>
	/// 演出後半部分のカードサイズ(整数で)
	/// </summary>
	[SerializeField]
	[HeaderAttribute("---演出後半部分のカードサイズ(整数で)")]
	Vector2 cardSize;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// レベルアップ演出部分の初期化
	/// </summary>
	/// <param name="_beforeCard">強化前のカード情報</param>
	/// <param name="_afterCard">強化後のカード情報</param>
	/// <param name="_successRank">成功ランク</param>
	/// <param name="_totalExp">加算されるExp</param>
	/// <param name="_endCallback">演出終了時に呼ばれるコールバック</param>
	/// <param name="cardTrans">強化元カードのTransform</param>
	public void LvUpInit(Data_card _beforeCard, Data_card _afterCard, Texture2D cardTex, uint _successRank, uint _totalExp, System.Action _endCallback, Transform cardTrans, GuardianDetailCardFrame _cardFrame)
	{
		// カードのテクスチャを切り替える
		cardTexture.gameObject.transform.parent.gameObject.SetActive(true);
		cardTexture.mainTexture = cardTex;

		// The shared card frame moves from the first half's texture to this one and is scaled up
		// for the larger card.
		Util.Attach(cardTexture.transform, _cardFrame.transform);

		_cardFrame.SetScale(0.59f, 0.59f);
		// テクスチャのサイズを各絵ことに調整してもらう
		cardTexture.SetDimensions((int)cardSize.x, (int)cardSize.y);

		// 後ろのパーティクルのdepthを変更する
		backParticle.renderer.material.renderQueue = panel.startingRenderQueue;

		// カードの位置を設定する
		cardTexture.transform.position = cardTrans.position;
		// Starting from the first-half card's world position and rotation places this card where
		// the first half left it; scale is taken at 0.512 of its local scale.
		cardTexture.transform.rotation = cardTrans.rotation;
		cardTexture.transform.localScale = cardTrans.localScale * 0.512f;

		StartCoroutine(moveCard());
		lvUp.Init(_successRank, _beforeCard, _afterCard, _totalExp, _endCallback, _cardFrame);
	}

	/// <summary>
	/// 導入演出をスキップ終了状態表示
	/// </summary>
	public void LvUpSkip()
	{
		lvUp.SkipEffect();
		lvUp.isActive = false;
	}

	/// <summary>
	/// 演出後半のパラメータ部分を更新する
	/// </summary>
	/// <param name="_beforeCard">演出導入前のカード情報</param>
	/// <param name="_afterCard">演出導入後のカード情報</param>
	/// <param name="_totalExp">最終的なExp</param>
	public void ParameterInit(Data_card _beforeCard, Data_card _afterCard, uint _totalExp)
	{
		param.Init(_beforeCard, _afterCard, _totalExp);

		// 画面タップの表示
		tapLabel.gameObject.SetActive(true);
		tapLabel.text = UtilText.GetText("Guardian_Tap_To_Continue");
		// iTween開始
		Hashtable ht = new Hashtable();
		// Alpha pulses from 1 to 0 and back without end, even with time scale 0.
		ht.Add("from", 1f);
		ht.Add("to", 0f);
		ht.Add("speed", 1f);
		ht.Add("looptype", iTween.LoopType.pingPong);
		// iTween calls the method ValueTo by name on this object each update, so renaming it
		// breaks the blink.
		ht.Add("onupdate", "ValueTo");
		ht.Add("onupdatetarget", gameObject);
		ht.Add("easetype", iTween.EaseType.easeInOutQuad);
		// ゲームストップ中も反映
		ht.Add("ignoretimescale", true);
		iTween.ValueTo(gameObject, ht);
	}

	public void ValueTo(float _value)
	{
		tapLabel.alpha = _value;
	}

	public void NextParamDraw()
	{
		param.isActive01 = false;
		param.isActive02 = true;
	}

	/// <summary>
	/// 中央に移動する
	/// </summary>
	IEnumerator moveCard()
	{
		Vector3 startPos = cardTexture.transform.localPosition;
		Vector3 endPos = Vector3.zero;

		Vector3 startScale = cardTexture.transform.localScale;
		Vector3 endtScale = Vector3.one;

		Quaternion startRotation = cardTexture.transform.rotation;
		Quaternion endRotation = Quaternion.AngleAxis(10f, Vector3.forward);

		float time = 0;
		float endTime = 0.5f;

		// Grows time toward 0.5 s; e.g. at 0.25 s val is 0.5.
		while ((time += Time.deltaTime) < endTime)
		{
			float val = (time / endTime);
			cardTexture.transform.localPosition = Vector3.Lerp(startPos, endPos, val);
			// Scale uses the overshooting curve below; position and rotation use plain linear
			// steps.
			cardTexture.transform.localScale = myLerp(startScale, endtScale, val);
			cardTexture.transform.rotation = Quaternion.Lerp(startRotation, endRotation, val);

			yield return null;
		}

		// Position and scale snap to their end values, since the loop exits before val reaches 1;
		// rotation keeps its last step.
		cardTexture.transform.localPosition = endPos;
		cardTexture.transform.localScale = endtScale;

		yield return null;
		time = 0;
		// Then spins the card about Y at 35 degrees per second for 60 seconds.
		while ((time += Time.deltaTime) < 60.0f)
		{
			cardTexture.transform.Rotate(0, Time.deltaTime * 35, 0);

			yield return null;
		}
	}

	static Vector3 myLerp(Vector3 start, Vector3 end, float value)
	{
		var back = 4.7f;
		// Back-style ease-in with strength 4.7: v²((b+1)v−b) dips below 0 first, e.g. v=0.5 gives
		// −0.46, crosses 0 near v=0.82 and reaches 1 at v=1, so the scale first moves away from
		// the target before arriving.
		value = (value * value * ((back + 1) * value - back));
		return start + (end - start) * value;
	}
}
