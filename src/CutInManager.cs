/*
 * Test screen for cut-ins: Start hides six cut-in objects, and OnGUI draws a three-by-two grid of
 * 100 by 70 buttons, each calling one cut-in's disp. Nothing here runs Wait, so the warning, fight
 * and game-over objects stay active after their animations.
 */
using UnityEngine;

public class CutInManager : MonoBehaviour
{
	public BattleCutInBattleNo battleNo;

	[Header("バトルスタート スタートのカットインのプレファブ")]
	public BattleCutInBattleStart BattleStartObject;

	[Header("ボスバトル　ワーニングのカットインのプレファブ")]
	public BattleCutInWarning WarningObject;

	[Header("ボスバトル　Fight for you lives!のカットインのプレファブ")]
	public BattleCutInFightFor FightFYLObject;

	[Header("ゲームオーバーのカットインのプレファブ")]
	public BattleCutInGameover GameoverObject;

	[Header("ゲームクリアのカットインのプレファブ")]
	public BattleCutInClear ClearObject;

	private void Start()
	{
		this.battleNo.gameObject.SetActive(false);
		this.BattleStartObject.gameObject.SetActive(false);
		this.WarningObject.gameObject.SetActive(false);
		this.FightFYLObject.gameObject.SetActive(false);
		this.GameoverObject.gameObject.SetActive(false);
		this.ClearObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// OnGUI can run several times a frame, but GUI.Button returns true only for the click, so each
	/// press calls disp once.
	/// </summary>
	private void OnGUI()
	{
		if (GUI.Button(new Rect(0f, 0f, 100f, 70f), "BattleNo"))
		{
			// Always shows battle number 1.
			this.battleNo.disp(1);
		}
		if (GUI.Button(new Rect(100f, 0f, 100f, 70f), "Start"))
		{
			this.BattleStartObject.disp();
		}
		if (GUI.Button(new Rect(200f, 0f, 100f, 70f), "Warning"))
		{
			this.WarningObject.disp();
		}
		if (GUI.Button(new Rect(0f, 70f, 100f, 70f), "Fight for you lives!"))
		{
			this.FightFYLObject.disp();
		}
		if (GUI.Button(new Rect(100f, 70f, 100f, 70f), "Gameover"))
		{
			this.GameoverObject.disp();
		}
		if (GUI.Button(new Rect(200f, 70f, 100f, 70f), "Clear"))
		{
			this.ClearObject.disp(true);
		}
	}
}
