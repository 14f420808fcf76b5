/*
 * Keeps Game Center achievement state and computes progress toward story, collection, multiplayer
 * and player-rank achievements. Auth ensures a persistent RankingUtility object and resets the
 * achievement dictionary. ProcessAuthentication records success in isConect and, on success,
 * reloads the completed flags into that dictionary. RankingCheckMypage then walks each category
 * and passes an achievement id and a percentage to ReportAchivement, which checks it against the
 * dictionary.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Game Centre(リーダーボード、実績等)利用の為の機能
/// </summary>
public class RankingUtility : SingletonMonoBehaviour<RankingUtility>
{
	// ゲームセンター接続の成功、失敗時のCallback受けが継続しているかの確認の為のフラグ
	private static bool isConect = false;


	public enum eRankingProgress
	{
		/// <summary>
		/// Values run from 1 to 24 in declaration order, and as strings they are the keys compared
		/// with achievement ids. The check methods map array index i to i+1, i+9, i+13 and i+17.
		/// </summary>
		Story_1 = 1,
		Story_2,
		Story_3,
		Story_4,
		Story_5,
		Story_6,
		Story_7,
		Story_8,
		Dictionary20,
		Dictionary50,
		Dictionary100,
		Dictionary200,
		MultiPlay_5,
		MultiPlay_50,
		MultiPlay_100,
		MultiPlay_1000,
		User_rank_20,
		User_rank_30,
		User_rank_40,
		User_rank_50,
		User_rank_70,
		User_rank_100,
		User_rank_150,
		User_rank_200,
	
	}




	/// ゲームセンター接続
	public static void Auth()
	{
		if (!RankingUtility.isInstance)
		{
			GameObject s_inst = new GameObject("RankingUtility");
			s_inst.AddComponent<RankingUtility>();
			DontDestroyOnLoad(s_inst);
		}

		// 実績に達成状態を格納する配列の初期化
		achievementDic = new Dictionary<string, bool>();
		// testes records the last step reached: "NotActive", "Auth", or "ProcessAuthentication"
		// followed by True or False.
		testes = "Auth";

	}

	
	/// <summary>
	/// Callback Auth.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private static void ProcessAuthentication(bool success)
	{
		testes = "ProcessAuthentication" + success.ToString();

		if (success)
		{
			Debug.Log("Authenticated, checking achievements");
			LoadAchievements();

			// 獲得通知を有効化
			GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);

		}
		else
		{
			Debug.Log("Failed to authenticate");
		}

		isConect = success;
	}

	private static Dictionary<string,bool> achievementDic = new Dictionary<string, bool>();



	/// <summary>
	/// 過去に達成した実績のフラグを所得する
	/// </summary>
	private static void LoadAchievements()
	{
		// 実績に達成状態を格納する配列の初期化
		achievementDic = new Dictionary<string, bool>();
		// The dictionary is replaced before the request and filled in the asynchronous callback,
		// so it can stay empty for a while after authentication.
		Social.LoadAchievements(
			(IAchievement[] achievements) => 
		{
			if (achievements.Length > 0)
			{
				Debug.Log(string.Format("Got {0} achievement instances", achievements.Length.ToString()));
				foreach(var achievement in achievements)
				{
					achievementDic.Add(achievement.id, achievement.completed );
				}
			}
			else
			{
				Debug.Log("No achievements returned");
			}
			return ;
		});
	}

	/// <summary>
	/// 実績UI の表示
	/// </summary>
	public static  void ShowAchievementsUI()
	{
		// The UI is shown whether or not isConect is set; the flag only adds a log line.
		if (!isConect){Debug.Log ("未接続");}
		Social.ShowAchievementsUI();
	}


	public static string testes = "NotActive";

	/// <summary>
	/// 実績、ランキングをチェックする ※Old実績
	/// </summary>
	public IEnumerator RankingCheckMypage( Api_mypage mypage)
	{
		if (mypage == null || achievementDic == null || !isConect) { yield break; }

		bool end = false;
		Data_status data = null;

		var hash = new Hashtable();
		hash["usr_user_id"] = Global.user.id;
		// The status request runs while the stage and rank checks proceed. Only the dictionary and
		// multiplay checks need its data, so the loop below waits for end just before them.
		Api.Request("user/status", hash, (result) =>
			{
				var dataBase = new DataBase(result);
				
				data = new Data_status(dataBase.getValue<object>("status"));
				
				end = true;
				return;

			});

		// ストーリーの進捗
		yield return StartCoroutine(CheckStage (mypage));

		// プレイヤーランクの進捗
		yield return StartCoroutine(CheckPlayerRank (mypage));



		// 図鑑
		while (end == false){yield return null;}

		yield return StartCoroutine(CheckDictionary (data));

		// マルチプレイ
		yield return StartCoroutine(CheckMultiPlayCnt (data));
	}
	
	
	/// <summary>
	/// メイン進行ストーリーの進捗
	/// </summary>
	IEnumerator CheckStage(Api_mypage mypage)
	{
		// ストーリーの取得
		List<Data_stage> stage = mypage.world_list.Single( w => w.mst_world_id == 1).stage_list;

		// Stage index i maps to Story_(i+1), and only cleared stages are reported, each at 100.
		// Single throws unless exactly one world has id 1.
		for(int i = 0 ; i < stage.Count ; i++)
		{
			if (stage[i].clear_flag == false) {continue;}
			yield return StartCoroutine(ReportAchivement((eRankingProgress)(i+1), 100.0));
		}
	}
	
	/// <summary>
	/// 図鑑達成
	/// </summary>
	IEnumerator CheckDictionary(Data_status data)
	{
		float[] checkNum = {20,50,100,200};

		double dicNum = data.book_count;
		for(int i = 0 ; i < checkNum.Count() ; i++)
		{
			// Progress is a percentage capped at 100; for example, a book_count of 30 gives 100,
			// 60, 30 and 15 for the four thresholds.
			double prog = ((dicNum/checkNum[i]) > 1 ? 100.0 : (dicNum/checkNum[i])*100);

			yield return StartCoroutine(ReportAchivement((eRankingProgress)(i+9), prog));
		}
	}
	
	/// <summary>
	/// マルチプレイ回数
	/// </summary>
	IEnumerator CheckMultiPlayCnt(Data_status data)
	{
		float[] checkNum = {5,50,100,1000};
		// Counts both guest and host games.
		double dicNum = (double)data.guest_count +(double)data.host_count;
		for(int i = 0 ; i < checkNum.Count() ; i++)
		{
			double prog = ((dicNum/checkNum[i]) > 1 ? 100.0 : (dicNum/checkNum[i])*100);

			yield return StartCoroutine(ReportAchivement((eRankingProgress)(i+13), prog));
		}
	}
	
	/// <summary>
	/// プレイヤーランク
	/// </summary>
	IEnumerator CheckPlayerRank(Api_mypage mypage)
	{
		float[] checkNum = {20,30,40,50,70,100,150,200};

		for(int i = 0 ; i < checkNum.Count() ; i++)
		{
			// Level 45, for example, gives 100 for 20, 30 and 40, then 90, about 64.3, 45, 30 and
			// 22.5.
			double prog = (((double)mypage.user_data.lv/checkNum[i]) > 1 ? 100.0 : ((double)mypage.user_data.lv/checkNum[i])*100);

			yield return StartCoroutine(ReportAchivement((eRankingProgress)(i+17), prog));
		}
	}

	IEnumerator ReportAchivement(eRankingProgress _step , double prog)
	{
		// The enum's numeric value as a string is the achievement id; for example, Dictionary50
		// becomes "10".
		string step = ((int)_step).ToString();

		if (achievementDic == null)
		{
			Debug.Log("えらー　アチープメントDicが正常に取れてないっぽい ");
			yield break;
		}

		// An id already completed stops silently. Otherwise the method logs the stored state or,
		// for an id not in the dictionary, the progress, and ends without further calls.
		if( achievementDic.ContainsKey(step) )
		{
			if (achievementDic[step])
			{
				yield break;
			}


			Debug.Log("dicあるアチーブメント " + step + " " + achievementDic[step].ToString());
			yield break;
		}
		Debug.Log("dicないアチーブメント " + step + " を " + prog.ToString() + " 報告します。");
		yield break;
	}


}
