public class DALVEVIKSoundDefine
{
	/// <summary>Menu cue ids of the player menu sheet. The values are not known; numbered in order.</summary>
	public enum cri_bgm_guardians_se_player_menu
	{
		decide_se01 = 1,
		cancel_se01,
	}
}
