/*
 * Drives an enemy's HP, speed, guard-break and skill-count displays and its attribute icon.
 * Initialize sets them all at once and colours the HP and speed gauges by attribute. SetSPDGauge
 * and SetSkillGauge then update the speed gauge and skill count as the battle runs. Both speed
 * calls show the remainder max minus current, so the bar shrinks as the current value grows.
 */
using UnityEngine;

/// <summary>
/// エネミーゲージ制御
/// </summary>
public class BattleEnemyGauge : MonoBehaviour {

	/// <summary>
	/// HPゲージ
	/// </summary> 
	public UtilGauge hpGauge;

	/// <summary>
	/// SPDゲージ
	/// </summary> 
	public UtilGauge spdGauge;

	/// <summary>
	/// ガードブレイクゲージ
	/// </summary> 
	public UtilGauge guardBlakeGauge;

	/// <summary>
	/// スキルゲージ
	/// </summary> 
	public UILabel skillCountLabel;

	[SerializeField]
	private UISprite attrIcon;

	void Awake()
	{
	}

	public void Initialize (float spdGaugeMax, float nowSpdGauge, int skill_turn, int nowSkillCount, float break_limit, float breakCount, byte attr)
	{
		guardBlakeGauge.Initialize (break_limit, breakCount);
		spdGauge.Initialize (spdGaugeMax, spdGaugeMax - nowSpdGauge);
		SetSkillGauge (skill_turn, nowSkillCount);
		hpGauge.ChangeColorForeground (Configuration.ATTR_COLOR [attr]);
		spdGauge.ChangeColorForeground (Configuration.ATTR_COLOR [attr]);
		guardBlakeGauge.ChangeColorForeground (new Color32 (255, 238, 158, 255));
		// The attribute is shifted by one and padded to two digits: attr 0 gives "btn_chan_pro01".
		attrIcon.spriteName = "btn_chan_pro" + (attr + 1).ToString ("00");
	}

	public void ActiveUI (bool active) {
		hpGauge.gameObject.SetActive (active);
		spdGauge.gameObject.SetActive (active);
		guardBlakeGauge.gameObject.SetActive (active);
		skillCountLabel.enabled = active;
		attrIcon.gameObject.SetActive (active);
	}

	/// <summary>
	/// Returns true only when the count is used up, which shows "S". For example, max 3 and now 1
	/// shows "2", and a max of 0 or less shows "-".
	/// </summary>
	public bool SetSkillGauge (int skillMax, int skillNow)
	{
		if (skillCountLabel != null) {
			if (skillMax > 0) {
				if (skillMax-skillNow != 0) {
					skillCountLabel.text = (skillMax-skillNow).ToString ();
				} else {
					skillCountLabel.text = "S";
					return true;
				}
			} else {
				skillCountLabel.text = "-";
			}
		}
		return false;
	}

	public void SetSPDGauge (float spdMax, float spdNow)
	{
		if (spdGauge != null) {
			// Example: max 100 and now 30 set the bar to 70.
			spdGauge.SetValue (spdMax - spdNow);
		}
	}

	public void InitSPDGauge (float spdMax, float spdNow)
	{
		spdGauge.Initialize (spdMax, spdMax - spdNow);
	}
}
