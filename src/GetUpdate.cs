/*
 * Scene script that decides where the app goes after the download screen. Start resets global
 * state and decrements the loading counter. When EndDownload runs, it fades to black and
 * NextCoroutine routes the player. An unfinished tutorial sends the player back into the tutorial.
 * Otherwise, saved quest data can resume a story or a single battle, and a saved multiplayer
 * battle is given up on the server. With nothing to resume, Global.isLoginBonus sends the player
 * to MenuMypage when true and to the LoginBonus scene when false.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// <para>最初に表示されるダウンロード画面</para>
/// </summary>
public class GetUpdate : MonoBehaviour
{
    private enum eQuestResumeType : int
    {
        None,
        StartStory,
        SingleBattle,
        MultiBattle,
        EndStory,
    }

    private void Start()
    {
        Global.Reset();

        Loading.SubCount();
    }
	
	private void Update()
    {
    }

    private void EndDownload()
    {
        StartCoroutine(this.NextCoroutine());
    }

    private IEnumerator NextCoroutine()
    {
        Fade.Out(0.5f, Color.black);

        while (Fade.isFade) yield return null;

        // Reached only after the fade-out ends, because the loop above waits on Fade.isFade.
        Loading.SubCount();

        if (!TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ReturnTutorial();
        }
        else
        {
            // resumeQuestFlag becomes true in every resumed case, which keeps the default routing
            // at the end from loading a second scene.
            eQuestResumeType resumeType = eQuestResumeType.None;
            bool resumeQuestFlag = false;
            // ゲーム中断データ のファイルパス
            string filePath_battleData = Path.Combine(Util.GetDocumentPath(), "battle/battledata");
            string filePath_questData = Path.Combine(Util.GetDocumentPath(), "battle/questdata");

            //questdataは消さない
            if (FileManager.IsFileExists(filePath_questData) && BattleManager.BattleLoadQuestData())
            {
                //マルチの場合
                if (Global.resumeBattleMulti)
                {
                    resumeQuestFlag = true;
                    resumeType = eQuestResumeType.MultiBattle;
                }
                else if (FileManager.IsFileExists(filePath_battleData))
                {
                    resumeQuestFlag = true;
                    resumeType = eQuestResumeType.SingleBattle;
                }
                else
                {
                    resumeQuestFlag = true;
                    resumeType = eQuestResumeType.StartStory;
                }
            }

            switch (resumeType)
            {
                //ストーリー中
                case eQuestResumeType.StartStory:
                    SoundManager.StopBGM(false);
                    App.LoadLevel("Battle");
                    break;

                //バトル中
                case eQuestResumeType.SingleBattle:
                    // Unlike the story case, quest_start is cleared and the BGM is left playing.
                    Global.quest_start = null;
                    App.LoadLevel("Battle");
                    break;

                //マルチの場合、破棄してマルチに戻る
                case eQuestResumeType.MultiBattle:
                    Debug.Log("multi BattleData");
                    BattleManager.BattleLoad((loaddata) =>
                    {
                        // finish_cd starts at 3 and becomes 4 when the saved stage's enemy team is
                        // a boss team. If no battle save loads, 3 is sent with empty result and
                        // item lists.
                        byte finish_cd = 3;
                        Req_quest_result result = new Req_quest_result();
                        Req_use_item_list itemlist = new Req_use_item_list();
                        if (loaddata != null)
                        {
                            int stageId = loaddata.getValue<int>("stageNum");
                            if (Global.quest_start.enemy_team[stageId].teamType == EnemyTeamType.Boss)
                            {
                                finish_cd = 4;
                            }
                            result.DecompJson(loaddata.getValue<string>("quest_result"));
                            itemlist.DecompJson(loaddata.getValue<string>("use_item_list"));
                        }

                        Hashtable req = new Hashtable();
                        req["usr_user_id"] = Global.user.id;
                        req["mst_quest_step_id"] = Global.quest_start.mst_quest_step_id;
                        req["finish_cd"] = finish_cd;
                        req["quest_result"] = result.ToJson();
                        req["use_item_list"] = itemlist.ToJson();
                        // The save is deleted and the next scene loaded only inside the giveUp
                        // response callback, so navigation waits for the server.
                        Api.Request("quest/giveUp", req, (result2) =>
                        {
                            BattleManager.DeleteSaveData();
                            if (Global.isLoginBonus)
                            {
                                SoundManager.StopBGM(false);
                                App.LoadLevel("MenuMypage");
                            }
                            else
                            {
                                App.LoadLevel("LoginBonus");
                            }
                        });
                    });
                    break;

                case eQuestResumeType.EndStory:
                    break;

                default:
                    break;
            }

            // Nothing was resumed, so the same login-bonus routing as after a given-up multiplayer
            // battle applies.
            if (resumeQuestFlag == false)
            {
                if (Global.isLoginBonus)
                {
                    SoundManager.StopBGM(false);
                    App.LoadLevel("MenuMypage");
                }
                else
                {
                    App.LoadLevel("LoginBonus");
                }
            }
        }
    }
}
