/*
 * Shows one quest row in a quest list. Initialize reads a Data_quest and its master data to fill
 * the name, the step progress gauge, a NEW or cleared badge, the AP or BP cost after campaign
 * adjustment, the recommended rank and the level lock. Update advances a one-second looping timer
 * that pulses the NEW effect label and, for uncleared single-normal quests, scales the whole row
 * along a curve. Clicks are passed to the owning MenuQuest after a level check. An open info popup
 * is closed in OnDestroy.
 */
using UnityEngine;
using System.Linq;

public class MenuQuestItem : MenuListItem 
{
    [SerializeField]
    private UILabel missionName;

    [SerializeField]
    private UILabel clearLabel;

    [SerializeField]
    private UISprite boxHeadSprite;

    [SerializeField]
    private UILabel cleareffectLabel;

    [SerializeField]
    private UISprite cleareffectBgSprite;

    [SerializeField]
    private UILabel apLabel;

    [SerializeField]
    private UILabel recomLabel;

    [SerializeField]
    private UILabel progresLabel;

    [SerializeField]
    private UILabel lockLv;

    [SerializeField]
    private GameObject lockObject;

    [SerializeField]
    private UILabel max_slot;
    [SerializeField]
    private UILabel lockLvLabel;

    [SerializeField]
    private UtilGauge gauge;

    private MenuQuest mQuest;

    private Data_quest mData;

    /// <summary>
    /// Set once a click passes the level check; nothing here resets it.
    /// </summary>
    public bool clicked;

    private bool isLongPress = false;

    private bool newFlag = false;

    /// <summary>
    /// Looping phase in [0, 1) shared by both animations in Update.
    /// </summary>
    private float time;

    [SerializeField]
    AnimationCurve curve;

    /// <summary>
    /// Captured in Start; the row animation lerps from this scale.
    /// </summary>
    private Vector3 initScale;

    private bool animFlag = false;

    /// <summary>
    /// Cleared by the popup's close callback, so OnDestroy only closes a popup that is still open.
    /// </summary>
    private Popup questInfoPopup;

    void Start()
    {
        initScale = this.transform.localScale;
        this.questInfoPopup = null;
    }

    void Update()
    {
        // Wraps around, for example 0.98 + 0.05 becomes 0.03.
        time = Mathf.Repeat(time + Time.deltaTime, 1);

        if (newFlag)
        {

            // Alpha starts at 0.8 at time 0 and reaches 0 at time 0.4, then stays 0 for the rest
            // of the second; time 0.1 gives 0.6.
            float timeAlpha = Mathf.Max(0.8f - time * 2, 0);

            Color nowColor = cleareffectLabel.color;
            nowColor.a = timeAlpha;
            cleareffectLabel.color = nowColor;

            // clearLabel's scale is stretched by 2 - alpha vertically and 1.5 - alpha/2
            // horizontally and written to cleareffectLabel; at alpha 0.6 that is ×1.4 and ×1.2.
            Vector3 cacheScale = clearLabel.transform.GetScale();
            cacheScale.y = cacheScale.y * Mathf.Abs(2f - timeAlpha);
            cacheScale.x = cacheScale.x * Mathf.Abs(1.5f - timeAlpha / 2);

            cleareffectLabel.transform.SetScale(cacheScale);
            
        }
        if(animFlag)
        {

            float at = curve.Evaluate(time);
            // The curve value sets how far the row grows from its initial scale toward 1.03.
            this.transform.localScale = Vector3.Lerp(initScale,new Vector3(1.03f,1.03f,1f), at);

        }
    }
    void OnDestroy()
    {
        if(null != this.questInfoPopup)
        {
            this.questInfoPopup.OnClose();
            this.questInfoPopup = null;
        }
    }

    public void Initialize(MenuQuest quest, Data_quest data)
    {

        mQuest = quest;
        mData = data;
        var stepMaster = Global.master<mst_quest_step>();
        
        this.missionName.text = this.mData.mst.quest_name;
        // Total steps come from the master step table for this quest id, and cleared steps from
        // the user's step list, for example 2/5.
        uint stepnum = (uint)stepMaster.list.Where(s => s.mst_quest_id == this.mData.mst_quest_id).Count();
        uint clearStepnum = (uint)this.mData.quest_step_list.Where(s => s.clear_flag).Count();
        this.progresLabel.text = "[bfbfbf]"+ Global.GetText("Quest_Progress") + "[-]" + clearStepnum + "/" + stepnum;

        this.gauge.Initialize((int)stepnum, (int)clearStepnum);

        newFlag = false;

        // NEW takes priority over cleared. Last() throws if quest_step_list is empty, so at least
        // one step is required.
        if (this.mData.new_flag || this.mData.quest_step_list.Last().new_flag)
        {
            newFlag = true;
            this.clearLabel.text = UtilText.GetText("Common_NEW", "NEW");
            this.cleareffectLabel.text = UtilText.GetText("Common_NEW", "NEW");
            this.clearLabel.gradientTop = new Color(255 / 255f, 237 / 255f, 161 / 255f, 1f);
            this.clearLabel.gradientBottom = new Color(144 / 255f, 119 / 255f, 65 / 255f, 1f);
            this.boxHeadSprite.color = new Color(1f, 1f, 1f, 1f);



        }
        else if (this.mData.clear_flag)
        {
            this.clearLabel.text = Global.GetText("Quest_Stage_Cleared");
            this.cleareffectLabel.gameObject.SetActive(false);
            this.cleareffectBgSprite.gameObject.SetActive(false);

            this.clearLabel.gradientTop = new Color(127 / 255f, 127 / 255f, 127 / 255f, 1f);
            this.clearLabel.gradientBottom = new Color(91 / 255f, 91 / 255f, 91 / 255f, 1f);
            this.boxHeadSprite.color = new Color(0f, 0f, 0f, 120 / 255f);
        }
        else
        {
            this.clearLabel.text = string.Empty;
            this.cleareffectLabel.gameObject.SetActive(false);
            this.cleareffectBgSprite.gameObject.SetActive(false);
        }

        // Only uncleared quests in single-normal worlds get the pulsing row animation.
        animFlag = (mQuest.mWorldTypeCd == WorldTypeCd.SingleNormal && !mData.clear_flag);
        
        string apBpStr = Global.GetText("Menu_Header_AP");
        uint use_ap = this.mData.GetLastStep().mst.use_ap;

        // Multiplayer worlds show BP and use the last step's use_bp instead of use_ap.
        if (this.mQuest.mWorldTypeCd == WorldTypeCd.MultiEvent ||
            this.mQuest.mWorldTypeCd == WorldTypeCd.MultiNormal)
        {
            apBpStr = Global.GetText("Menu_Header_BP");
            use_ap = this.mData.GetLastStep().mst.use_bp;
        }

        var getCon = new UtilGetTime();
        // The base cost is adjusted by the current campaign list for this world type, stage and
        // quest.
        use_ap = getCon.CampaignCheckApBp(use_ap, mQuest.menuRoot.global.mypage.campaign_list,(byte) mQuest.mWorldTypeCd, mData.mst.mst_stage_id, mData.mst.mst_quest_id);
        
        this.apLabel.text = "[bfbfbf]" + Global.GetText("Quest_Consumption") + apBpStr + " : [-]" + use_ap.ToString();

        // With no recommendation the text is emptied, but the label's active state is left as it
        // was.
        if (this.mData.mst.recommend_lv != string.Empty)
        {
            this.recomLabel.gameObject.SetActive(true);
            this.recomLabel.text = "[bfbfbf]"+ Global.GetText("Quest_Recommend_Rank") + "[-]" + this.mData.mst.recommend_lv;
        }
        else
        {
            this.recomLabel.text = string.Empty;
        }

        // The lock overlay is shown while the player's level is below multi_min_lv.
        this.lockObject.SetActive(data.mst.multi_min_lv > mQuest.menuRoot.global.mypage.user_data.lv);
        // Replaces the %LV% placeholder in the label's existing text, so a second Initialize finds
        // no placeholder to replace.
        this.lockLv.text = this.lockLv.text.Replace("%LV%", data.mst.multi_min_lv.ToString());
        // A minimum level of 0 leaves this label empty.
        this.lockLvLabel.text = (data.mst.multi_min_lv > 0) ? Global.GetText("Quest_Lock_OpenRank") +  data.mst.multi_min_lv.ToString() : string.Empty;
        this.max_slot.text = string.Empty;
    }
    
    public void OnQuestClicked()
    {
        if(null != this.mQuest)
        {
            SoundManager.PlaySE(6,false);

            // Same comparison as the lock overlay: a locked quest shows an alert instead of being
            // opened.
            if(this.mData.mst.multi_min_lv > this.mQuest.menuRoot.global.mypage.user_data.lv)
            {
                PopupAlert.CreateOk(Global.GetText("PopUp_Warning"),Global.GetText("Quest_Rank_Lack"));
                return;
            }

            this.clicked = true;
            this.mQuest.OnQuestClicked(this.mData);
        }
    }

    public void OnQuestInfoClicked()
    {
        // The info popup is only available once the tutorial has reached End.
        if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
        { return; }
        if (null != this.mQuest && this.mData != null)
        {
            this.questInfoPopup = PopupQuestInfo.Create(this.mQuest,this.mData, () =>
            {
                this.questInfoPopup = null;
            });
        }
    }

    public void OnPress()
    {
        if (this.isLongPress)
        {
            return;
        }
    }

    public void OnRerease()
    {
    }
}
