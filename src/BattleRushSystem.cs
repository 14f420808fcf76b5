using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Tracks the hit chain and the skill gauge; the gauge stores raw points and each skill costs
/// SKILL_ONE_VALUE points.
/// </summary>
public class BattleRushSystem : MonoBehaviour {
	/// <summary>
	/// 連撃値
	/// </summary>
	public int rushcombo { get; private set; }
	/// <summary>
	/// スキル用アタックゲージ
	/// </summary>
	public int skillRushcombo { get; private set; }
	/// <summary>
	/// スキル有効値表示
	/// </summary>
	public BattleComboNum comboNum;
	/// <summary>
	/// スキル用アタックゲージ
	/// </summary>
	public UtilGauge skillGauge;
	/// <summary>
	/// スキルポイントのオブジェクト
	/// </summary>
	public GameObject skillPointObj;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		rushcombo = 0;
		skillRushcombo = 0;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
		InitSkill();
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update () {

	}

	/// <summary>
	/// 連撃数追加
	/// </summary>
	/// <param name="num"></param>
	public int AddRush(int num)
	{
		rushcombo += num;
		
		// The chain is capped at RUSH_MAX before it is recorded as the quest's best chain.
		if(rushcombo > Configuration.RUSH_MAX)
			rushcombo = Configuration.RUSH_MAX;

		// The int chain is widened to long so it compares with the unsigned max_chain without sign
		// issues.
		if(rushcombo > (long)SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_chain)
		{
			SingletonMonoBehaviour<BattleManager>.Instance.quest_result.max_chain = (uint)rushcombo;
		}
		// カウントに応じて動画の表示
		SingletonMonoBehaviour<BattleCutInFactory>.Instance.rushNum(rushcombo);
		return rushcombo;
	}

	/// <summary>
	/// 連撃リセット
	/// </summary>
	public void ResetRush()
	{
		rushcombo = 0;
	}


	/// <summary>
	/// スキルアタックゲージ初期化
	/// </summary>
	void InitSkill()
	{
		skillGauge.Initialize(Configuration.SKILL_GAUGE_MAX,0);
		comboNum.SetComboNum(0,true);
	}

	/// <summary>
	/// スキルアタックゲージの追加
	/// </summary>
	/// <param name="num"></param>
	public void AddSkillValue(int num)
	{
		skillRushcombo += num;
		// The gauge is clamped at its maximum, so excess points are lost.
		if(skillRushcombo >= Configuration.SKILL_GAUGE_MAX)
		{
			skillRushcombo = Configuration.SKILL_GAUGE_MAX;
		}
		SetSkillRushGauge();
	}
	/// <summary>
	/// スキルアタックゲージの減算
	/// </summary>
	/// <param name="num"></param>
	public void ReductionSkill(int num)
	{
		// num counts skills, not points; each skill removes SKILL_ONE_VALUE points and the gauge
		// stops at zero.
		skillRushcombo -= num*Configuration.SKILL_ONE_VALUE;
		
		if(skillRushcombo<0)
		{
			skillRushcombo=0;
		}
		SetSkillRushGauge();
	}
	/// <summary>
	/// スキルアタックゲージを直接セット
	/// </summary>
	/// <param name="num"></param>
	public void SetSkillValue(int num)
	{
		skillRushcombo = num;
		if(skillRushcombo >= Configuration.SKILL_GAUGE_MAX)
		{
			skillRushcombo = Configuration.SKILL_GAUGE_MAX;
		}

		skillGauge.SetValue(skillRushcombo);
		// Direct set updates the number without animation, unlike the add and reduce paths.
		comboNum.SetComboNum_NotAnim(skillRushcombo/Configuration.SKILL_ONE_VALUE);
	}
	/// <summary>
	/// スキルアタックゲージ値の表示
	/// </summary>
	void SetSkillRushGauge()
	{
		// The previous skill count is read from the gauge before SetValue, so the order of these
		// lines matters.
		int preSkill =  (int)(skillGauge.Now/Configuration.SKILL_ONE_VALUE);
		int nowSkill = skillRushcombo/Configuration.SKILL_ONE_VALUE;
		skillGauge.SetValue(skillRushcombo);
		// The number only changes when a whole skill is crossed; the bool tells it whether the
		// count rose or fell.
		if(nowSkill != preSkill)
		{
			comboNum.SetComboNum(nowSkill,(nowSkill>preSkill));
		}

	}
	/// <summary>
	/// 現在のスキルポイントの取得
	/// </summary>
	/// <returns></returns>
	public int GetNowSkillPoint()
	{
		return (skillRushcombo / Configuration.SKILL_ONE_VALUE);
	}
	/// <summary>
	/// ダメージ計算用の倍率取得
	/// </summary>
	/// <returns></returns>
	public int GetRushCoefficient()
	{
		return rushcombo;
	}
	/// <summary>
	/// 保存用情報取得
	/// </summary>
	/// <returns></returns>
	public Dictionary<string,object>	Save()
	{
		Dictionary<string,object> ret = new Dictionary<string, object>();
		ret.Add("rushcombo",rushcombo);
		ret.Add("skillRushcombo",skillRushcombo);
		return ret;
	}
	/// <summary>
	/// デバイス強制終了時の復帰用
	/// </summary>
	/// <param name="json"></param>
	public void Resume(object json)
	{
		DataBase db = new DataBase(json);
		rushcombo = db.getValue<int>("rushcombo");
		skillRushcombo = db.getValue<int>("skillRushcombo");
		// A restore refreshes only the skill gauge; the chain count is restored without any
		// display call.
		SetSkillRushGauge();
	}
}
