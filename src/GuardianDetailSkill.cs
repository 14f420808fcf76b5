/*
 * Fills a guardian's skill and leader-skill labels from one of three sources: an owned card's
 * data, a card master id alone, or a master id with an explicit level and skill value. Each
 * overload shows the shared empty text when the skill or leader skill is missing. When there is no
 * skill, it also hides the parent objects of the level and point labels. At or above the skill's
 * max level, the master's maximum values replace the level and point shown.
 */
using UnityEngine;
using Master;

/// <summary>
/// ガーディアン一覧 スキル情報表示
/// </summary>
public class GuardianDetailSkill : MonoBehaviour {

	[SerializeField] private UILabel skillName;
	[SerializeField] private UILabel skillDescription;
	[SerializeField] private UILabel skillLv;
	[SerializeField] private UILabel skillPt;
	[SerializeField] private UILabel leaderSkillName;
	[SerializeField] private UILabel leaderSkillDescription;

	/// <summary>
	/// スキルの詳細を表示する
	/// </summary>
	/// <param name="_card">Card.</param>
	public void Setup(Data_card _card) {
		// Shared placeholder text for any missing skill or leader skill.
		string empty = Global.GetText("Common_Data_Empty");

		skillName.text = _card.mstSkill != null ? _card.mstSkill.skill_name : empty;

		if(_card.mstSkill != null) {
			skillLv.transform.parent.gameObject.SetActive(true);
			skillPt.transform.parent.gameObject.SetActive(true);
			// Uses the card's current level and rush. At or above the max level, the master's
			// maximum level and max_rush are shown instead, so level 7 with a max of 5 shows 5.
			skillLv.text = _card.skill_lv >= _card.mstSkill.max_skill_lv ? _card.mstSkill.max_skill_lv.ToString() : _card.skill_lv.ToString();
			skillPt.text = _card.skill_lv >= _card.mstSkill.max_skill_lv ? _card.mstSkill.max_rush.ToString() : _card.skill_rush.ToString();
		} else {
			skillLv.transform.parent.gameObject.SetActive(false);
			skillPt.transform.parent.gameObject.SetActive(false);
		}
		
		skillDescription.text = _card.mstSkill != null ? _card.mstSkill.description : empty;
		
		leaderSkillName.text = _card.mstLeaderSkill != null ? _card.mstLeaderSkill.leader_skill_name : empty;
		leaderSkillDescription.text = _card.mstLeaderSkill != null ? _card.mstLeaderSkill.description : empty;
	}

	/// <summary>
	/// スキルの詳細を表示する
	/// </summary>
	/// <param name="_mst_card_id">Mst card.id</param>
	public void Setup(ulong _mst_card_id) {
		// Shows master starting values: the card's init_skill_lv and the skill's init_rush, capped
		// at the max level in the same way.
		string empty = Global.GetText("Common_Data_Empty");

		// mst_card
		mst_card card = Global.master<mst_card>()[_mst_card_id];
		
		// mst_skill
		mst_skill skill = Global.master<mst_skill>()[card.mst_skill_id];
		
		// mst_leader_skill
		mst_leader_skill leader = Global.master<mst_leader_skill>()[card.mst_leader_skill_id];

		skillName.text = skill != null ? skill.skill_name : empty;
		
		if(skill != null) {
			skillLv.transform.parent.gameObject.SetActive(true);
			skillPt.transform.parent.gameObject.SetActive(true);
			skillLv.text = card.init_skill_lv >= skill.max_skill_lv ? skill.max_skill_lv.ToString() : card.init_skill_lv.ToString();
			skillPt.text = card.init_skill_lv >= skill.max_skill_lv ? skill.max_rush.ToString() : skill.init_rush.ToString();
		} else {
			skillLv.transform.parent.gameObject.SetActive(false);
			skillPt.transform.parent.gameObject.SetActive(false);
		}
		
		skillDescription.text = skill != null ? skill.description : empty;
		
		leaderSkillName.text = leader != null ? leader.leader_skill_name : empty;
		leaderSkillDescription.text = leader != null ? leader.description : empty;
	}

	/// <summary>
	/// スキルの詳細を表示する
	/// </summary>
	/// <param name="_mst_card_id">Mst card.id</param>
	/// <param name="_skillLv">Skill lv.</param>
	/// <param name="_skillParam">スキルのパラメータ(スキル値</param>
	public void Setup(ulong _mst_card_id, uint _skillLv, float _skillParam) {
		string empty = Global.GetText("Common_Data_Empty");

		// mst_card
		mst_card card = Global.master<mst_card>()[_mst_card_id];
		
		// mst_skill
		mst_skill skill = Global.master<mst_skill>()[card.mst_skill_id];
		
		// mst_leader_skill
		mst_leader_skill leader = Global.master<mst_leader_skill>()[card.mst_leader_skill_id];

		// A level of 0 falls back to the card's initial skill level before the cap is applied.
		if(_skillLv == 0) {
			_skillLv = (uint)card.init_skill_lv;
		}

		skillName.text = skill != null ? skill.skill_name : empty;
		
		if(skill != null) {
			skillLv.transform.parent.gameObject.SetActive(true);
			skillPt.transform.parent.gameObject.SetActive(true);
			skillLv.text = _skillLv >= skill.max_skill_lv ? skill.max_skill_lv.ToString() : _skillLv.ToString(); 
			// At max level, the master's max_param replaces the passed value. Below it,
			// _skillParam is shown as given, so level 3 of 10 with 12.5 shows 12.5.
			skillPt.text = _skillLv >= skill.max_skill_lv ? skill.max_param.ToString() : _skillParam.ToString();
		} else {
			skillLv.transform.parent.gameObject.SetActive(false);
			skillPt.transform.parent.gameObject.SetActive(false);
		}
		
		skillDescription.text = skill != null ? skill.description : empty;
		
		leaderSkillName.text = leader != null ? leader.leader_skill_name : empty;
		leaderSkillDescription.text = leader != null ? leader.description : empty;
	}
}
