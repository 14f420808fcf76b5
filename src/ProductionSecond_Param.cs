/*
 * Fills a synthesis result panel comparing a card before and after. It shows a growth gauge and
 * percentage from the after card's experience, level and skill level clamped to their caps, and
 * HP, ATK, DEF and energy values. Init shows the first group and hides the second, then writes
 * every label. Each after-label whose text differs from its before-label is wrapped in colour
 * markup by colorOnChange.
 */
using UnityEngine;
using System.Linq;

public class ProductionSecond_Param : MonoBehaviour
{
	[SerializeField, Header("---成長率、レベル、スキルレベルグループ")]
	private GameObject synthesis_status_01;
	[SerializeField, Header("---HP, ATK, DEF, SPDグループ")]
	private GameObject synthesis_status_02;
	
	[SerializeField, Header("---成長率ゲージ")]
	private UtilGauge growthRateGauge;
	[SerializeField, Header("---成長率(%)")]
	private UILabel growthRateLabel;
	[SerializeField, Header("---レベル(Before)")]
	private UILabel levelBeforeLabel;
	[SerializeField, Header("---レベル(After)")]
	private UILabel levelAfterLabel;
	[SerializeField, Header("---スキルレベル(Before)")]
	private UILabel skillLevelBeforeLabel;
	[SerializeField, Header("---スキルレベル(After)")]
	private UILabel skillLevelAfterLabel;
	[SerializeField, Header("---HP(Before)")]
	private UILabel hpBeforeLabel;
	[SerializeField, Header("---HP(After)")]
	private UILabel hpAfterLabel;
	[SerializeField, Header("---ATK(Before)")]
	private UILabel atkBeforeLabel;
	[SerializeField, Header("---ATK(After)")]
	private UILabel atkAfterLabel;
	[SerializeField, Header("---DEF(Before)")]
	private UILabel defBeforeLabel;
	[SerializeField, Header("---DEF(After)")]
	private UILabel defAfterLabel;
	[SerializeField, Header("---SPD(Before)")]
	private UILabel spdBeforeLabel;
	[SerializeField, Header("---SPD(After)")]
	private UILabel spdAfterLabel;

	public bool isActive01
	{
		get{ return this.synthesis_status_01.activeSelf; }
		set{ this.synthesis_status_01.SetActive(value); }
	}
	
	public bool isActive02
	{
		get{ return this.synthesis_status_02.activeSelf; }
		set{ this.synthesis_status_02.SetActive(value); }
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	/// <summary>
	/// レベル情報をはいて捨てる
	/// limit_lvがレベルよりも低い場合は、limit_lvを返す
	/// </summary>
	/// <returns>The lv.</returns>
	/// <param name="_lv">Lv.</param>
	/// <param name="_maxLv">Max lv.</param>
	private string GetLv(uint _lv, uint _maxLv)
	{
		// Because _lv is unsigned, a _maxLv of 0 always returns "0". Init passes 0 as the skill
		// cap when a card has no skill master.
		if(_lv >= _maxLv)
		{
			return _maxLv.ToString();
		}
		else
		{
			return _lv.ToString();
		}
	}

	/// <summary>
	/// Returns the fraction of the current level filled, from 0 up to just under 1, and sets the
	/// gauge to match. Example: the current row has exp 100, the next has 250 and the card has 175,
	/// giving 75/150 = 0.5.
	/// </summary>
	private float SetGrowthGauge(Data_card _afterCard)
	{
		var cardLevel = Global.master<mst_card_level>().list
			.Where(n => n.growth_speed_cd == _afterCard.mst.growth_speed_cd && n.rarity == _afterCard.mst.rarity).ToList();
		// Sorted by level id so that FirstOrDefault picks the lowest-id row for each level.
		cardLevel.Sort((x, y) =>
		               {
			return x.mst_card_level_id.CompareTo(y.mst_card_level_id);
		});

		//現在のレベルの経験値リスト
		var nowList = cardLevel.FirstOrDefault(n => n.lv == _afterCard.lv);
		//次のレベルの経験値リスト
		var nextList = _afterCard.lv + 1 > _afterCard.limit_lv ? null : cardLevel.FirstOrDefault(n => n.lv == _afterCard.lv + 1);
		
		//現在値
		float nowExp = 0.0f;
		//最大値
		float maxExp = 0.0f;
		
		if(nextList == null)
		{
			//無い場合は、限界突破で限界に達している状態
			nowExp = maxExp = 1;
		}
		else
		{
			//現在の経験値 - 0
			nowExp = _afterCard.exp - nowList.exp;
			//次の経験値  - 0
			maxExp = nextList.exp - nowList.exp;
		}
		
		
		this.growthRateGauge.Initialize(maxExp, nowExp);
		float rate = nowExp / maxExp;
		// A full gauge, for example 1/1 at the cap, returns 0 so that the percentage shows only
		// the level.
		return rate >= 1.0f ? 0.0f : rate;
	}

	//------------------------------------------
	/// <summary>
	/// 初期化 とりあえず設定だけするよ
	/// </summary>
	/// <param name="_beforeCard">Before card.</param>
	/// <param name="_afterCard">After card.</param>
	/// <param name="_totalExp">Total exp.</param>
	public void Init(Data_card _beforeCard, Data_card _afterCard, uint _totalExp)
	{
		//カードフレームの表示をActive
		this.isActive01 = true;
		this.isActive02 = false;

		//成長率(%)を求める
		//カード情報のAfter側からレベル情報を呼び出し、レアリティ、成長速度CDを参照し、master情報をチェックする
		float setGrowthGauge = SetGrowthGauge(_afterCard);

		//現在のレベル　＋　経験値ゲージの現在
		float gr = _afterCard.lv + setGrowthGauge;
		
		//100倍にして丸め込む
		float ntmp = Mathf.Round(gr * 100);
		growthRateLabel.text = ((int)ntmp) + "%";

		//level.skill_lvが変化しない限り、ビジュアルは変化させない
		{
			//レベルを割り出して表示する
			levelBeforeLabel.text = GetLv(_beforeCard.lv, _beforeCard.limit_lv);
			levelAfterLabel.text = GetLv(_afterCard.lv, _afterCard.limit_lv);
			// The after-level is coloured only if its clamped text differs from the before-level.
			levelAfterLabel.text = colorOnChange(levelBeforeLabel.text, levelAfterLabel.text);
		}
		
		{
			skillLevelBeforeLabel.text = GetLv(_beforeCard.skill_lv, _beforeCard.mstSkill != null ? _beforeCard.mstSkill.max_skill_lv : 0u);
			skillLevelAfterLabel.text = GetLv(_afterCard.skill_lv, _afterCard.mstSkill != null ? _afterCard.mstSkill.max_skill_lv : 0u);
			skillLevelAfterLabel.text = colorOnChange(skillLevelBeforeLabel.text, skillLevelAfterLabel.text);
		}
		
		{
			hpBeforeLabel.text = _beforeCard.hp + "";
			hpAfterLabel.text = _afterCard.hp + "";
			hpAfterLabel.text = colorOnChange(hpBeforeLabel.text, hpAfterLabel.text);
			
			atkBeforeLabel.text = _beforeCard.atk + "";
			atkAfterLabel.text = _afterCard.atk + "";
			atkAfterLabel.text = colorOnChange(atkBeforeLabel.text, atkAfterLabel.text);
			
			defBeforeLabel.text = _beforeCard.def + "";
			defAfterLabel.text = _afterCard.def + "";
			defAfterLabel.text = colorOnChange(defBeforeLabel.text, defAfterLabel.text);
			
			spdBeforeLabel.text = _beforeCard.energy + "";
			spdAfterLabel.text = _afterCard.energy + "";
			spdAfterLabel.text = colorOnChange(spdBeforeLabel.text, spdAfterLabel.text);
		}
		
		
	}

	//合成後のカード情報を文字列にして返してあげるよ
	private static string colorOnChange(string before, string after)
	{
		if(before != after)
		{
			return "[33ccff]" + after + "[-]";
		}
		else
		{
			return after;
		}
	}
}
