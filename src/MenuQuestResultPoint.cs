/*
 * Animates the points earned on a quest result: mana and zill count up over two seconds, while
 * experience fills the level gauge one point per frame and rolls over at each level gained.
 * InitPoint fills the title, zeroes the counters and clears both flags. SetResult then drives the
 * animation and ends with the rank-up popup when there is level-up data. coroutineFlag marks the
 * animation as skipped or done, endFlag marks the screen as ready to leave, and OnClickOk reads
 * both.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class MenuQuestResultPoint : MonoBehaviour
{
	
	[SerializeField] UILabel questName;
	

	[Header("--各種ポイント")]
	[SerializeField] UILabel exp;
	[SerializeField] UILabel nextLv;
	[SerializeField] UILabel mana;
	[SerializeField] UILabel zill;
	[SerializeField] UILabel fripoint; //使わない気がする
    [SerializeField] UtilGauge gauge;

	[Header("--エフェクト")]
	[SerializeField] GameObject rankUpEffect;
	
	Data_quest_result dResult;
	MenuQuestResult mResult;

    bool coroutineFlag = false;
    /// <summary>
    /// Starts true, so a SetResult started before InitPoint waits until InitPoint clears it.
    /// </summary>
    bool endFlag = true;

	public void InitPoint (MenuQuestResult _mResult,
		Data_quest_result _result, string _name, uint _step)
	{
		dResult = _result;
		mResult = _mResult;
		questName.text = _name + "\n" + Global.GetText("Quest_Chapter_Title") + _step.ToString();

        zill.text = "0";
        mana.text = "0";
        exp.text = "0";

        endFlag = false;
        coroutineFlag = false;
	}

    void Update() 
    {
    }

    public IEnumerator SetResult() {

        while (endFlag)
        {
            yield return null;
        }

		//前回の経験値の地点からスタートしている
        Data_user duser = Global.quest_result.user_data;

        // The animation starts from the level before the quest: before_lv after a level-up, else
        // the current level. At the top level the next entry falls back to the same entry, which
        // the loop treats as max level.
        uint oldLv = dResult.level_up_data != null ? dResult.level_up_data.before_lv : duser.lv;

        mst_user_level _mst_user_now_Level_old = Global.master<mst_user_level>().list.LastOrDefault(m => m.lv <= oldLv);
        mst_user_level _mst_user_now_Next_Level_old = Global.master<mst_user_level>().list.SingleOrDefault(m => m.lv == _mst_user_now_Level_old.lv + 1);

        if(_mst_user_now_Next_Level_old == null){
            _mst_user_now_Next_Level_old = _mst_user_now_Level_old;
        }

		// 今回の経験値から何経験値分上がったのか

		float oldexp    = duser.exp - dResult.get_exp - _mst_user_now_Level_old.total_exp;
		// Gauge values are relative to the start of the level. With level totals 100 and 250, and
		// exp 180 after gaining 50, oldexp is 180 - 50 - 100 = 30, oldMax is 150, and 120 is shown
		// to the next level.
		float oldMax    = _mst_user_now_Next_Level_old.total_exp - _mst_user_now_Level_old.total_exp;
		
		nextLv.text = string.Format("{0}", oldMax - oldexp);

        gauge.Initialize(oldMax, oldexp);
        

		// endCnt reaches 3 once mana, zill and the exp part have each finished; SetResult waits
		// for that before the rank-up step.
		int endCnt = 0;

        StartCoroutine(AddText(mana,
            0, GuardiansUtil.GetManaLimit(dResult.get_mana),
            () => 
            {
                endCnt++;
            }
            ));

        StartCoroutine(AddText(zill,
            0, GuardiansUtil.GetZillLimit(dResult.get_zill),
            () => 
            {
                endCnt++;
            }
            ));

		nextLv.text = string.Format("{0}", oldMax - oldexp);
        gauge.Initialize(oldMax, oldexp);

		uint Get_result_exp = 0;
        uint soundId = SoundManager.PlaySE(43, true);
        while(!coroutineFlag) {
			if(_mst_user_now_Next_Level_old == _mst_user_now_Level_old)//レベルカンストはLvフラグ処理をしない
			{
				gauge.Initialize(1, 1);
				break;
			}
            if (oldexp >= oldMax)
            {
                break;
            }

            // Exp goes up one point per frame, or by the remainder when less than one is left, and
            // is capped at oldMax.
            float addSoeed = Get_result_exp + 1 >= dResult.get_exp ? dResult.get_exp - Get_result_exp : 1;
			oldexp += oldexp + addSoeed <= oldMax ? addSoeed : oldMax - oldexp;
            Get_result_exp += oldexp + addSoeed <= oldMax ? (uint)addSoeed :(uint)( oldMax - oldexp);

            gauge.Initialize(oldMax, oldexp);

			exp.text = string.Format("{0}", GuardiansUtil.GetEXP(Get_result_exp));
			nextLv.text = string.Format("{0}", oldMax - oldexp);

			if(Get_result_exp >= dResult.get_exp)
			{
				break;
			}

			// When the gauge fills, the rank-up effect plays and its AnimationEndCallback hides
			// it. After 0.5 seconds the level pair moves up one, and oldexp becomes the exp
			// already gained into the new level, taken from duser.exp minus what is still to be
			// added.
			if(oldexp >= oldMax)
			{
                //エフェクト出したい
                GameObject rankObj = Instantiate(rankUpEffect, gauge.transform.position, Quaternion.identity) as GameObject;
                Util.Attach(gauge.transform, rankObj.transform);

                AnimationEndCallback animEnd = rankObj.AddComponent<AnimationEndCallback>();
                animEnd.SetupAnimEvent( (obj)=> 
				{
                    rankObj.SetActive(false);
				});
				rankObj.SetActive(true);
				
                yield return new WaitForSeconds(0.5f);

                _mst_user_now_Level_old = _mst_user_now_Next_Level_old;
				_mst_user_now_Next_Level_old = Global.master<mst_user_level>().list.SingleOrDefault(m => m.lv == _mst_user_now_Level_old.lv + 1);

				if(_mst_user_now_Next_Level_old == null){
					_mst_user_now_Next_Level_old = _mst_user_now_Level_old;
				}

				float nextExp   = dResult.get_exp - Get_result_exp;
				oldexp = duser.exp - nextExp - _mst_user_now_Level_old.total_exp;
				oldMax         = _mst_user_now_Next_Level_old.total_exp - _mst_user_now_Level_old.total_exp;
			}

            yield return null;
        }
        SoundManager.StopSEDirect(soundId);

        // After the loop, whether finished or skipped, the labels and gauge jump to the final
        // values for the current level. At the top level the gauge shows full as 1 of 1.
        mst_user_level _mst_user_Level_now  = Global.master<mst_user_level>().list.FirstOrDefault(m => m.lv == duser.lv);
        mst_user_level _mst_user_Level_next = Global.master<mst_user_level>().list.FirstOrDefault(m => m.lv == duser.lv + 1);
        
        float now;
        float max;

        if (_mst_user_Level_next == null)
        {
            now = 1;
            max = 1;
        }
        else
        {
            now = duser.exp - _mst_user_Level_now.total_exp;
            max = _mst_user_Level_next.total_exp - _mst_user_Level_now.total_exp;
        }
        
        
		exp.text = string.Format("{0}", GuardiansUtil.GetEXP(dResult.get_exp));
		nextLv.text = string.Format("{0}", max - now);
        gauge.Initialize(max, now);
		
		//Rankがある場合は表示
        endCnt++;
        do
        {
            yield return null;
        } while (endCnt < 3);


        // With level-up data, endFlag stays false until the rank-up popup closes, so OnClickOk
        // cannot leave before that.
        if (dResult.level_up_data != null)
        {
            yield return new WaitForSeconds(0.3f);
            LvUp();
        }
        else
        {
            endFlag = true;
        }
        coroutineFlag = true;
	}

	/// <summary>
	/// Counts the label up linearly over two seconds; an end of 300 shows 150 after one second. A
	/// skip stops it early, and the mana or zill label then gets its formatted final value before
	/// callback runs.
	/// </summary>
	IEnumerator AddText(UILabel label, float start, float end, System.Action callback = null) {

		float time = 0.0f;

        float endTime = 2.0f;

        while ((time += Time.deltaTime) < endTime)
        {
            if (coroutineFlag)
            {
                break;
            }
            label.text = ((int)((end - start) * (time / endTime))).ToString();
			
			yield return null;
		};

        if (label == mana)
        {
            label.text = GuardiansUtil.GetMana((uint)end);
        }
        else if (label == zill)
        {
            label.text = GuardiansUtil.GetZill((uint)end);
        }

		if(callback != null)
			callback();
    }


	void LvUp ()
	{
		// 以下のデータをもとにランクアップの表示
		Data_user_lv_up lvup = dResult.level_up_data;
		
		if (lvup != null) {
			SoundManager.PlaySE(1008);
			string text = Global.GetText("Quest_Result_RANKUP_Text") + "\n\n";

            // Adds one "before → after" line for each stat whose after value is nonzero.
            if (lvup.after_lv != 0)
            {
                text += Global.GetText("Common_Rank") + " " + lvup.before_lv + " → " + lvup.after_lv + "\n";
            }
            if (lvup.after_max_ap != 0)
            {
                text += Global.GetText("Common_Max") + Global.GetText("Menu_Header_AP") + " " + lvup.before_max_ap + " → " + lvup.after_max_ap + "\n";
            }
            if (lvup.after_abp != 0)
            {
                text += Global.GetText("Common_Ability_Pt") + " " + lvup.before_abp + " → " + lvup.after_abp + "\n";
            }
            if (lvup.after_max_cost != 0)
            {
                text += Global.GetText("Quest_Result_LvUp_Cost") + " " + lvup.before_max_cost + " → " + lvup.after_max_cost + "\n";
            }
            if (lvup.after_max_friend != 0)
            {
                text += Global.GetText("Quest_Max_Slot_Bef") +Global.GetText("Status_Friend")+ " " + lvup.before_max_friend + " → " + lvup.after_max_friend + "\n";
            }
            PopupAlert.CreateOk(Global.GetText("Quest_Result_RANKUP_Title"), text,
			(_idx) =>
			{			
				endFlag = true;
			});
		}
		
		return;
    }


	//実行できるタイミング
	public void OnClickOk() {

		// A press during the animation only skips it. A later press leaves once endFlag is true
		// and does nothing while the rank-up popup is open.
		if(!coroutineFlag){
            SoundManager.PlaySE(6);
            coroutineFlag = true;
			return;
		}

		if (endFlag == true) {
            SoundManager.PlaySE(6);
            mResult.OnOkClicked();
		}
	}
}
