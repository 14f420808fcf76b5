/*
 * A stage list row that labels the stage as NEW, cleared or neither, and shows event time left, a
 * campaign message and the stage name. Update pulses the NEW effect label and, for uncleared
 * normal single-player stages, scales the row in a loop driven by curve. Clicks are forwarded to
 * the parent MenuStage.
 */
using UnityEngine;
using System.Linq;
using System;

public class MenuStageItem : MenuListItem 
{
    [SerializeField]
    private UILabel stageName;

    [SerializeField]
    private UILabel campaign;

    [SerializeField]
    private UILabel endTime;

    [SerializeField]
    private UILabel clearLabel;

    [SerializeField]
    private UISprite boxHeadSprite;

    [SerializeField]
    private UILabel cleareffectLabel;

    [SerializeField]
    private UISprite cleareffectBgSprite;

    private MenuStage parent;
    
	Data_stage dStage;

    public bool clicked = false;

    bool newFlag;

    float time = 0f;

    [SerializeField]
    AnimationCurve curve;

    Vector3 initScale;

    bool animFlag = false;
    
	WorldTypeCd worldTypeCd;

    private void Start()
    {
        // The base scale for the looping enlargement is captured in Start.
        initScale = transform.localScale;
    }

    private void Update()
    {
        // time cycles from 0 to 1 once per second and drives both animations.
        time = Mathf.Repeat(time + Time.deltaTime, 1);

        if (newFlag)
        {
            // The alpha falls from 0.8 to 0 by time 0.4. The scale is built from clearLabel's
            // scale each frame, so it does not grow frame by frame: at alpha 0.8 it is 1.2 in y
            // and 1.1 in x, and at alpha 0 it is 2 in y and 1.5 in x.
            float alphaTime = Mathf.Max(0.8f - time * 2, 0);
            var color = cleareffectLabel.color;
            color.a = alphaTime;
            cleareffectLabel.color = color;

            var scale = clearLabel.transform.GetScale();
            scale.y *= Mathf.Abs(2 - alphaTime);
            scale.x *= Mathf.Abs(1.5f - alphaTime / 2);
            cleareffectLabel.transform.SetScale(scale);
        }

        if (animFlag)
        {
            float time2;
            time2 = curve.Evaluate(time);
            transform.localScale = Vector3.Lerp(initScale, new Vector3(1.03f, 1.03f, 1), time2);
        }
    }
    
	public void Initialize(MenuStage stage, Data_stage data )
    {
        parent = stage;
		dStage = data;

        // This local shadows the field. It becomes true if any step of any quest has new_flag set,
        // and NEW takes priority over the cleared state.
        bool newFlag = false;
        foreach (var quest in dStage.quest_list)
        {
            newFlag = quest.quest_step_list.Any(n => n.new_flag == true);
            if (newFlag) break;
        }

        this.newFlag = false;
        if (newFlag)
        {
            this.newFlag = true;

            clearLabel.text = UtilText.GetText("Common_NEW");
            cleareffectLabel.text = UtilText.GetText("Common_NEW");

            clearLabel.gradientTop = new Color(1   , 0.92941177f  , 0.6313726f);
            clearLabel.gradientBottom = new Color(0.5647059f, 0.46666667f, 0.25490198f);

            boxHeadSprite.color = new Color(1, 1, 1, 1);
        }
        else if (dStage.clear_flag == true)
        {
            clearLabel.text = Global.GetText("Quest_Stage_Cleared");
            cleareffectLabel.gameObject.SetActive(false);
            cleareffectBgSprite.gameObject.SetActive(false);

            clearLabel.gradientTop = new Color(0.49803922f, 0.49803922f, 0.49803922f);
            clearLabel.gradientBottom = new Color(0.35686275f, 0.35686275f, 0.35686275f);

            boxHeadSprite.color = new Color(0, 0, 0, 0.47058824f);
        }
        else
        {
            clearLabel.text = string.Empty;
            cleareffectLabel.gameObject.SetActive(false);
            cleareffectBgSprite.gameObject.SetActive(false);
        }

        // Single throws unless exactly one world has this stage's world id.
        var worldData = stage.menuRoot.global.mypage.world_list.Single(w => w.mst_world_id == dStage.mst.mst_world_id);

        // Only uncleared stages in normal single-player worlds get the looping scale.
        if (worldData.world_type_cd == WorldTypeCd.SingleNormal && !dStage.clear_flag) animFlag = true;
        else animFlag = false;

        var getTime = new UtilGetTime();

		if (worldData.world_type_cd == WorldTypeCd.MultiEvent || worldData.world_type_cd == WorldTypeCd.SingleEvent)
        {
			// Stages with week codes show the weekly time left; other event stages count down to
			// end_date.
			if (dStage.mst.week_cds != string.Empty)
			{
				endTime.text = getTime.GetWeekTimeLeft(dStage.mst.week_cds);
			}
			else
			{
				endTime.text = getTime.GetEventTimeLeft(dStage.mst.end_date);
			}

        }
        else
        {
            endTime.text = string.Empty;
        }

        campaign.text = getTime.CampaignCheckMessage(stage.menuRoot.global.mypage.campaign_list, 
            worldData.mst_world_id, 
            dStage.mst_stage_id, 
            DateConvert.GetCurrentTimestamp()); 	

        stageName.text = dStage.mst.stage_name;
    }
    
	    public void OnStageClicked()
    {
        clicked = true;

        if (parent != null)
        {
			parent.OnStageClicked(dStage); 
        }
    }
}
