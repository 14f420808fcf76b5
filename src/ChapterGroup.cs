/*
 * Builds one chapter's column of episode groups from a stage's quests and sizes the chapter to fit
 * them. Init builds only quests without the new flag that carry at least one scenario id, while
 * Reset builds every quest. Both stack each EpisodeGroup downward and add up their heights into
 * the widget size. SetCallback only reaches groups already built, so it must follow Init or Reset.
 * OnDestroy runs Kill, which destroys the groups and drops the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChapterGroup : MonoBehaviour {
	[SerializeField, Header("---複製用エピソードグループオブジェクト")]
	private EpisodeGroup episodeGroupPrefab;

	private List<EpisodeGroup> episodeList = new List<EpisodeGroup>();
	
	[SerializeField, Header("---各チャプターのサイズ判定用")]
	private UIWidget widget; 
	
	void OnDestroy()
	{
		Kill();
	}
	
	public void Kill () {
		Kill (true);
	}
	
	/// <summary>
	/// With _isDestroy false, the emptied list stays usable for another build. With true it is left
	/// null, so Init, Reset or SetCallback would then fail.
	/// </summary>
	public void Kill (bool _isDestroy) {
		if(episodeList != null) {
			for(int i=0;i < episodeList.Count;i++) {
				if(episodeList[i] != null) {
					DestroyImmediate(episodeList[i].gameObject);
					episodeList[i] = null;
				}
			}
			episodeList.Clear();
			episodeList.TrimExcess();
			
			if(_isDestroy) {
				episodeList = null;
			}
		}
	}
	
	public void Init (Data_stage _stage)
	{
		CreateEpisodeGroup(_stage);
	}
	 
	public void Reset (Data_stage _stage)
	{
		CreateEpisodeGroup(_stage, true);
	}
	
	private void CreateEpisodeGroup(Data_stage _stage)
	{
		CreateEpisodeGroup(_stage, false);
	}
	
	/// <summary>
	/// The running depth starts at 30 and grows by each group's height, so every group sits just
	/// below the one before. For example, heights of 90 and 180 place the groups at y -30 and -120
	/// and leave depth at 300. episodeNum counts only the groups actually built, so skipped quests
	/// leave no gap in the numbering.
	/// </summary>
	private void CreateEpisodeGroup(Data_stage _stage, bool _isAllCreate)
	{
		List<Data_quest> quest_episode = null;
		
		if(!_isAllCreate) {
			quest_episode = new List<Data_quest>(_stage.quest_list.Where(n => n.new_flag == false));
		} else {
			quest_episode = new List<Data_quest>(_stage.quest_list.ToArray());
		}
		
		int depth = 30;
		GameObject tmpObj = null;
		EpisodeGroup tmpEpisodeGroup = null;
		int episodeNum = 1;
		for(int i=0;i < quest_episode.Count;i++) {
			if(!_isAllCreate) {
				//シナリオ無しのエピソードであれば作らない。
				if(quest_episode[i].quest_step_list.All(n => n.mst.start_scenario_id == string.Empty && n.mst.end_scenario_id == string.Empty)) {
					continue;
				}
			}
			
			//複製してアタッチするオブジェクトを生成
			tmpObj = Instantiate(episodeGroupPrefab.gameObject) as GameObject;
			if(tmpObj == null) {
				continue;
			}
			Util.Attach(transform, tmpObj.transform);
			tmpObj.transform.localPosition = new Vector3 (0, -depth);
			tmpObj.SetActive(true);
			
			tmpObj.name = quest_episode[i].mst.quest_name;
			tmpEpisodeGroup = tmpObj.GetComponent<EpisodeGroup>();
			if(!_isAllCreate) {
				tmpEpisodeGroup.Init(quest_episode[i].quest_step_list, episodeNum);
			} else {
				tmpEpisodeGroup.Reset(quest_episode[i].quest_step_list, episodeNum);
			}

			depth += tmpEpisodeGroup.height;
			episodeList.Add(tmpEpisodeGroup);
			episodeNum++;

			tmpObj = null;
			tmpEpisodeGroup = null;
		}
		widget.SetDimensions((int)Configuration.WIDTH, depth);

		// A chapter no taller than 300 is snapped back and its parent's UIScrollView is switched
		// off. The parent must carry that component.
		if(depth <= 300) {
			var so = transform.parent.GetComponent<UIScrollView>();
			so.ResetPosition();
			so.enabled = false;
		}
	}
	
	public void SetCallback(System.Action<string> _cbEpisodeStep, System.Action<string[]> _cbEpisode)
	{
		for(int i=0; i < episodeList.Count; i++) {
			episodeList[i].SetCallback(_cbEpisodeStep, _cbEpisode);
		}
	}
}
