/*
 * Shows a player's name, leader card and HP gauge, and each frame toggles a dying overlay from the
 * gauge's current-to-max ratio.
 */
using UnityEngine;
public class BattlePlayer_StatusBar : MonoBehaviour
{
    public UITexture leaderCard;
    public UtilGauge hp_gauge;
    public UILabel nameLabel;
    public Transform statusIconParent;
    public Transform deBuffstatusIconParent;
	public UIWidget dying;
    public BattleActiveFeed feed { get; set; }

	/// <summary>
	/// Changes the overlay only when its active state would change, so a visible overlay keeps its
	/// alpha; each time it turns on, it starts fully transparent.
	/// </summary>
	public bool setDying
	{
		set
		{
			if( dying == null)
			{
				return;
			}
			if( dying.gameObject.activeSelf == value)
			{
				return;
			}
			if( dying.gameObject.activeSelf == false && value == true)
			{
				dying.alpha = 0;	// 初期不透明度
			}
			dying.gameObject.SetActive( value);
		}
	}

    public void Initialize(string user_name,Texture2D leaderTex)
    {
        if (nameLabel != null)
            nameLabel.text = user_name;

        if (leaderCard != null)
            leaderCard.mainTexture = leaderTex;
    }

    void Update()
    {
		// The overlay is on while the gauge is at or below one fifth of its maximum, and off above
		// that.
		bool sw = hp_gauge.Now/ hp_gauge.Max <= 0.2F;
		setDying = sw;
    }
}
