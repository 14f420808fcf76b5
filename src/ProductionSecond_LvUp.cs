/*
 * Plays the level-up result sequence for one card, one stage after another: an optional success
 * effect picked by rank, an experience gauge filled one level at a time with a level-up effect for
 * each level gained, then a skill-level effect if skill_lv changed, then a limit-break effect if
 * limit_break_count rose, then the end callback. Each stage hands off to the next by starting a
 * coroutine or through an AnimationEndCallback registered on the effect object. The stages share
 * lv, totalExp, isLvUp and isSkip. SkipEffect sets isSkip and jumps every active effect animation
 * to its last frame, so the end callbacks carry the chain forward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ProductionSecond_LvUp : MonoBehaviour
{
	/// <summary>
	/// Indexed by success rank minus one in Init, so rank 1 uses element 0.
	/// </summary>
	[SerializeField, Header("---経験値バー")]
	private UtilGauge expGauge;
	[SerializeField, Header("---レベル表示部分のラベル")]
	private UILabel lvLabel;
	[SerializeField, Header("---成功系プレハブ")]
	private GameObject[] successEffectArray;
	[SerializeField, Header("---レベルアッププレハブ")]
	private GameObject lvUpEffectPrefab;
	[SerializeField, Header("---スキルレベルアッププレハブ")]
	private GameObject skillLvUpEffectPrefab;
	[SerializeField, Header("---限界突破プレハブ")]
	private GameObject limitBreakEffectPrefab;
	[SerializeField, Header("---アクティブ制御用")]
	private GameObject ObjectGroup;
		
	private GameObject successEffect;
	private GameObject lvUpEffect;
	private GameObject skillLvUpEffect;
	private GameObject lbEffect;
	/// <summary>
	/// Card state before synthesis. Its lv and exp are the starting point of the gauge animation.
	/// </summary>
	private Data_card beforeCard;
	private Data_card afterCard;
	/// <summary>
	/// Experience still to be shown on the gauge. CalcExp subtracts from it each time a level is
	/// gained.
	/// </summary>
	private uint totalExp;
	/// <summary>
	/// Set by the last CalcExp pass when it crossed a level. LvUpEffectEnd reads it to decide
	/// whether to run another pass.
	/// </summary>
	private bool isLvUp = false;
	private uint lv = 0;
	/// <summary>
	/// Lazy LINQ query, so the master list is filtered again on every FirstOrDefault in CalcExp.
	/// </summary>
	private IEnumerable<mst_card_level> mstCardLevel;
	private System.Action endCallback;
	private bool isSkip = false;
	private GuardianDetailCardFrame cardFrame;

	/// <summary>
	/// 現在のレベルをラベルに描画する
	/// </summary>
	private uint level
	{
		// Write-only. It clamps the shown level to afterCard.limit_lv, so a value of 55 with a
		// limit of 50 shows the Common_Lv text followed by 50.
		set
		{
			if(value >= this.afterCard.limit_lv)
			{
				this.lvLabel.text = Global.GetText("Common_Lv") + this.afterCard.limit_lv;
			}
			else
			{
				this.lvLabel.text = Global.GetText("Common_Lv") + value;
			}
		}
	}

	public bool isActive
	{
		get { return this.ObjectGroup.activeSelf; }
		set { this.ObjectGroup.SetActive(value); }
	}
	
	void Start ()
	{

	}
	
	void Update ()
	{
		
	}
	
	//------------------------------------------
	/// <summary>
	/// アニメーション途中スキップ
	/// </summary>
	public void SkipEffect()
	{
		// CalcExp checks this flag while the gauge moves and stops its own loop. SuccessEffectEnd
		// checks it so it does not show the group again.
		this.isSkip = true;

		//現在のアニメーションを強制終了させる(Animator)
		Animator animator = null;
		AnimatorStateInfo animState = new AnimatorStateInfo();
		if(this.successEffect != null && this.successEffect.activeSelf == true)
		{
			animator = this.successEffect.GetComponent<Animator>();
			animState = animator.GetCurrentAnimatorStateInfo(0);
			// Normalized time 1 jumps the current state to its end, which should fire the
			// registered end callback for that effect.
			animator.Play(animState.nameHash, 0, 1f);
		}
		
		if(this.lvUpEffect != null && this.lvUpEffect.activeSelf == true)
		{
			animator = this.lvUpEffect.GetComponent<Animator>();
			animState = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play(animState.nameHash, 0, 1f);
			this.isActive = false;
		}
		
		if(this.skillLvUpEffect != null && this.skillLvUpEffect.activeSelf == true)
		{
			animator = this.skillLvUpEffect.GetComponent<Animator>();
			animState = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play(animState.nameHash, 0, 1f);
		}
		
		if(this.lbEffect != null && this.lbEffect.activeSelf == true)
		{
			animator = this.lbEffect.GetComponent<Animator>();
			animState = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play(animState.nameHash, 0, 1f);
		}
		
		// Sets the final break count directly, because a skip can cut off LimitBreak before its
		// delayed update runs.
		this.cardFrame.SetLimitBreakCount(this.afterCard.limit_break_count);
	}

	//------------------------------------------
	/// <summary>
	/// レベルアップ画面の基本成功演出
	/// 経験値のパラメータは演出成功後に行う
	/// </summary>
	/// <param name="_successRank">Success rank.</param>
	/// <param name="_beforeCard">Before card.</param>
	/// <param name="_afterCard">After card.</param>
	/// <param name="_totalExp">Total exp.</param>
	public void Init(uint _successRank, Data_card _beforeCard, Data_card _afterCard, uint _totalExp, System.Action _endCallback, GuardianDetailCardFrame _cardFrame)
	{
		this.beforeCard = _beforeCard;
		this.afterCard = _afterCard;
		this.totalExp = _totalExp;
		this.endCallback = _endCallback;
		this.cardFrame = _cardFrame;
	
		// Rank 0 has no success effect, so the sequence goes straight to the gauge stage with a
		// null object.
		if(_successRank > 0)
		{
			this.successEffect = GameObject.Instantiate(this.successEffectArray[_successRank - 1]) as GameObject;
			// The end callback is registered before the object is activated by EffectWait 0.2
			// seconds later.
			Util.Attach(base.transform, this.successEffect.transform);
			
			AnimationEndCallback anim = this.successEffect.AddComponent<AnimationEndCallback>();
			anim.SetupAnimEvent(SuccessEffectEnd);
			
			StartCoroutine(this.EffectWait());
		}
		else
		{
			this.SuccessEffectEnd(null);
		}
	}
	
	IEnumerator EffectWait()
	{
		yield return new WaitForSeconds(0.2f);
		this.successEffect.SetActive(true);
	}

	/// <summary>
	/// Both the success effect's end event and Init (for rank 0) call this, so it handles a null
	/// successEffect.
	/// </summary>
	public void SuccessEffectEnd(GameObject _obj)
	{
		if(this.successEffect != null)
		{
			this.successEffect.SetActive(false);
		}

		//現在のレベルを設定
		this.lv = this.beforeCard.lv;

		//レアリティをデータから引っ張ってきて、レベル計算用の配列を作成
		this.mstCardLevel = Global.master<mst_card_level>().list
			.Where(n => n.rarity == this.beforeCard.mst.rarity && n.growth_speed_cd == this.beforeCard.mst.growth_speed_cd);

		//開始記号 アクティブ
		if(isSkip == false)
			this.isActive = true;

		//レベルゲージの設定
		this.level = this.lv;

		//経験値の計算!
		StartCoroutine(CalcExp());
	}

	//------------------------------------------
	//累計経験値から現在レベルと現在レベルの経験値を計算
	IEnumerator CalcExp()
	{
		// Cleared at the start of each pass, so only a level crossed in this pass triggers the
		// level-up effect.
		this.isLvUp = false;
		{
			//現在レベルの経験値量を取得
			var _mst_card_level_now = this.mstCardLevel.FirstOrDefault(n => n.lv == this.lv);
			//次のレベルの経験値量を取得
			var _mst_card_level_next = this.mstCardLevel.FirstOrDefault(n => n.lv == this.lv + 1);
			
			//もしも、次のレベル情報が NULLか 
			if(_mst_card_level_next == null || this.lv >= this.afterCard.limit_lv)
			{
				//最大まで経験値が増えている状態にしてあげる
				this.level = afterCard.limit_lv;
				this.expGauge.Initialize(1, 1);
				StartCoroutine(this.SkillLvUp());
				yield break;
			}
			
			//次のレベルに行くために必要な経験値をゲージに設定
			float max = 1f;
			float now = 1f;
			
			//現在のレベルが、戦う前のレベルまで上がっている場合は、戦う前に保存しておいた値を代入
			uint nowExp = lv == this.beforeCard.lv ? this.beforeCard.exp : _mst_card_level_now.exp;
			// Example: the current level row has exp 100, the next has 250, and beforeCard.exp is
			// 180. Then max = 150, now = 80 and next = 70.
			max = (float)_mst_card_level_next.exp - (float)_mst_card_level_now.exp;
			now = (float)nowExp - (float)_mst_card_level_now.exp;
			
			this.expGauge.Initialize(max, now);
			//n分と積まれる経験値から、残りどれだけゲージが埋まるか
			float next = (max - now);
			//ゲージが埋まった後にどれだけ余る or 足りないのか
			int addExp = (int)this.totalExp - (int)next;
			if(addExp >= 0)
			{
				this.lv ++;
				this.isLvUp = true;
				this.expGauge.AddValue(next);
				this.totalExp = (uint)addExp;
			}
			else
			{
				//レベルアップしない場合
				this.expGauge.AddValue(this.totalExp);
			}
		}
		
		// Waits for the gauge animation to finish before the level-up effect plays.
		while(this.expGauge.isMove == true)
		{
			if(this.isSkip == true)
			{
				//スキップが来た場合はアニメーション終了コールバックが呼ばれるので、ここでは何もしないでおけば良い
				yield break;
			}
			else
			{
				yield return null;
			}
		}
		
		if(this.isLvUp)
		{
			// Updates the label only after the gauge has visibly filled.
			this.level = lv;
			
			var animator = default(Animator);
			var animEnd = default(AnimationEndCallback);
			
			//----------------------------
			//初めてレベルアップが発生する場合
			if(this.lvUpEffect == null)
			{
				// Created once and reused. Only this first creation registers LvUpEffectEnd as its
				// end callback.
				this.lvUpEffect = GameObject.Instantiate(this.lvUpEffectPrefab) as GameObject;
				Util.Attach(base.transform, this.lvUpEffect.transform);
				
				this.lvUpEffect.SetActive(true);
				animator = this.lvUpEffect.GetComponent<Animator>();

				animEnd = this.lvUpEffect.AddComponent<AnimationEndCallback>();
				animEnd.SetupAnimEvent(LvUpEffectEnd);
			}
			else
			{
				this.lvUpEffect.SetActive(true);
				animator = this.lvUpEffect.GetComponent<Animator>();
				//一応コールバックに関する情報を取得しておく
				animEnd = this.lvUpEffect.GetComponent<AnimationEndCallback>();
				if(animEnd == null)
				{
					animEnd = this.lvUpEffect.AddComponent<AnimationEndCallback>();
				}
				
				// The object is reused, so its particle systems and animator state are restarted
				// from time 0 to replay the effect.
				foreach(var p in this.lvUpEffect.GetComponentsInChildren<ParticleSystem>())
				{
					p.Play();
				}
				
				var state = animator.GetCurrentAnimatorStateInfo(0);
				//0秒時刻で呼び出す　これでアニメーション再生開始
				animator.Play(state.nameHash, 0, 0);
			}
		}
		else
		{
			StartCoroutine(this.SkillLvUp());
		}
	}

	//レベルアップエフェクト結果表示
	void LvUpEffectEnd(GameObject _obj)
	{
		// Routes back into CalcExp while isLvUp is still true from the pass that started this
		// effect. This repeats once for each level gained.
		this.lvUpEffect.SetActive(false);
			
		if(this.isLvUp)
		{
			StartCoroutine(CalcExp());
		}
		else
		{
			StartCoroutine(this.SkillLvUp());
		}
	}

	//------------------------------------------
	/// <summary>
	/// スキルレベルアップはレベルアップが終わったら
	/// 
	/// </summary>
	IEnumerator SkillLvUp()
	{
		//フレーム終了
		this.isActive = false;

		//スキルレベル演出　フレーム終了後スキルの円が上昇するので、なんとなくWaitも入れておく
		//スキルレベルが変わっていないときは、強化合成時演出終了
		if(this.beforeCard.skill_lv != this.afterCard.skill_lv)
		{
			// A new instance is created on each call. Its end event continues into LimitBreak
			// through SkillLvUpEffectEnd.
			this.skillLvUpEffect = GameObject.Instantiate(this.skillLvUpEffectPrefab) as GameObject;
			Util.Attach(base.transform, this.skillLvUpEffect.transform);

			var animEnd = this.skillLvUpEffect.AddComponent<AnimationEndCallback>();
			animEnd.SetupAnimEvent(SkillLvUpEffectEnd);

			//スキルレベルアップはレベルアップが終わったら
			this.skillLvUpEffect.SetActive(true);

			//アニメーション自体はそんなに独立して再生しなくても良い気がするので、ここから再生
			yield return new WaitForSeconds(0.2f);
		}
		else
		{
			//限界突破演出へ
			StartCoroutine(this.LimitBreak());
		}
	}

	//スキルレベルアップのエフェクトが終わったわよん
	public void SkillLvUpEffectEnd(GameObject _obj)
	{
		this.skillLvUpEffect.SetActive(false);

		//限界突破演出へ
		StartCoroutine(this.LimitBreak());
	}

	//------------------------------------------
	/// <summary>
	/// 限界突破演出　スキルレベルアップと同時にラベルは元に戻しておく
	/// </summary>
	/// <returns>The break.</returns>
	IEnumerator LimitBreak()
	{
		this.isActive = false;
	
		//限界突破していたら、突破回数が変わるので、条件式の記述を変更する
		if(this.beforeCard.limit_break_count < this.afterCard.limit_break_count)
		{
			// Reuses an existing instance, then attaches it and registers LimitBreakEnd again
			// before activating it.
			if(this.lbEffect == null)
			{
				this.lbEffect = GameObject.Instantiate(this.limitBreakEffectPrefab) as GameObject;
			}
			Util.Attach(base.transform, this.lbEffect.transform);
			
			var animEnd = this.lbEffect.AddComponent<AnimationEndCallback>();
			animEnd.SetupAnimEvent(LimitBreakEnd);
			
			this.lbEffect.SetActive(true);
	
			yield return new WaitForSeconds(0.2f);
			// The card frame shows the new break count 0.2 seconds after the effect starts.
			this.cardFrame.SetLimitBreakCount(this.afterCard.limit_break_count);
		}
		else
		{
			this.Finish();
		}
	}
	
	//限界突破演出終わったよ
	public void LimitBreakEnd(GameObject _obj)
	{
		this.lbEffect.SetActive(false);
	
		//終わり
		this.Finish();
	}

	
	//------------------------------------------
	//全態終了、処理終了、ボタン解放
	public void Finish()
	{
		// Drops the card frame reference before notifying the caller. A later SkipEffect call
		// would then reach a null cardFrame.
		this.cardFrame = null;

		if(this.endCallback != null)
		{
			this.endCallback();
		}
	}


}
