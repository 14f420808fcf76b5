/// <summary>
/// Seventeen resource groups valued 0 to 16, with Invalid as the zero default.
/// </summary>
public enum eResGroupID
{
	Invalid,
	Txt,
	Texture2D,
	Atlas,
	StoryBG,
	UnitModel,
	UnitModelTex,
	ModelMotion,
	Stage,
	StageObj,
	StageBackground,
	WeaponModel,
	QuestEffect,
	Spine,
	CardDetail,
	CardThum,
	Stamp
}
