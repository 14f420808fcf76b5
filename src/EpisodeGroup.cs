/*
 * Builds one episode's play controls: a tall button that plays every scenario of the episode in
 * order, and a grid of small buttons, five per row, each playing one scenario. Init and Reset
 * first gather scenario ids from the quest steps into mstStoryIdList. They then size the episode
 * button and lay out the step buttons from that list's count, and expose the resulting height to
 * the chapter that stacks the groups. Clicks pass ids from the same list to the handlers given
 * through SetCallback. Each step button finds its id through the index stored in its object name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EpisodeGroup : MonoBehaviour
{
	[Header("---１話分再生ボタン複製用")]
	[SerializeField] private UIButton episodePrefab;

	private UIButton episodeButton;
	
	[SerializeField, Header("---各ステップ単位再生ボタン複製用")]
	private UIButton episodeStepPrefab;
	
	private List<UIButton> episodeStepButtonList = new List<UIButton>();
	
	private List<string> mstStoryIdList = new List<string>();
	
	private System.Action<string> cbEpisodeStep;
	private System.Action<string[]> cbEpisode;
	
	/// <summary>
	/// Five step buttons fit in a row. MAX_WIDTH and MAX_HAEIGHT are the column and row spacing of
	/// the grid.
	/// </summary>
	private readonly int ONE_LINE = 5;
	private readonly int MAX_WIDTH = 90;
	private readonly int MAX_HAEIGHT = 90;
	
	/// <summary>
	/// CreateEpisodeStepButton sets this to the row count times MAX_HAEIGHT, and ChapterGroup adds
	/// it to its running depth.
	/// </summary>
	public int height { get; private set; }
	
	void OnDestroy()
	{
		Kill();
		cbEpisode = null;
		cbEpisodeStep = null;
	}
	
	public void Kill () {
		Kill (true);
	}
	
	/// <summary>
	/// With _isDestroy false, both lists are emptied but stay usable. With true they are nulled, as
	/// happens on destroy.
	/// </summary>
	public void Kill (bool _isDestroy) {
		if(episodeButton != null) {
			DestroyImmediate(episodeButton.gameObject);
			episodeButton = null;
		}
		
		if(episodeStepButtonList != null) {
			for(int i=0;i < episodeStepButtonList.Count;i++) {
				if(episodeStepButtonList[i] != null) {
					DestroyImmediate(episodeStepButtonList[i].gameObject);
					episodeStepButtonList[i] = null;
				}
			}
			
			episodeStepButtonList.Clear();
			episodeStepButtonList.TrimExcess();
			
			if(_isDestroy) {
				episodeStepButtonList = null;
			}
		}
		
		if(mstStoryIdList != null) {
			mstStoryIdList.Clear();
			mstStoryIdList.TrimExcess();
			
			if(_isDestroy) {
				mstStoryIdList = null;
			}
		}
	}
	
	/// <summary>
	/// CreateStoryId must run first, since both button builders read the count of mstStoryIdList.
	/// Ids are appended to whatever the list already holds, so a second call on the same group
	/// would double them.
	/// </summary>
	public void Init(List<Data_quest_step> _quest_stepList, int _episode_num)
	{
		CreateStoryId(_quest_stepList);
		CreateEpisodeButton(_episode_num);
		CreateEpisodeStepButton();
	}
	
	public void Reset(List<Data_quest_step> _quest_stepList, int _episode_num)
	{
		CreateStoryId(_quest_stepList, true);
		CreateEpisodeButton(_episode_num);
		CreateEpisodeStepButton();
	}
	
	private void CreateEpisodeButton(int _episode_num)
	{
		GameObject obj = Instantiate(episodePrefab.gameObject) as GameObject;
		if(obj == null) {
			return;
		}
		//生成場所指定
		Util.Attach(transform, obj.transform);
		
		float depth = -42;
		obj.transform.localPosition = new Vector3 (-232, depth);
		obj.SetActive(true);
		
		obj.name = _episode_num.ToString("00");
		
		//ボタンサイズは低さこちらで計算
		int plusHeight = mstStoryIdList.Count % ONE_LINE == 0 ? 0 : 1;
		int eButtonHeight = MAX_HAEIGHT * (mstStoryIdList.Count / ONE_LINE + plusHeight);
		// The last UISprite found under the button is taken as its background.
		UISprite bg = obj.GetComponentsInChildren<UISprite>().Last();
		Vector3 bgPos = bg.transform.localPosition;
		// The background drops by 42 once there are more than five ids, so seven ids give -42.
		// Five or fewer stay at 0.
		bgPos.y = mstStoryIdList.Count > ONE_LINE ? -42 : mstStoryIdList.Count/ONE_LINE > 0 && mstStoryIdList.Count % ONE_LINE != 0 ? -42 : 0;
		bg.transform.localPosition = bgPos;
		bg.height = eButtonHeight;
		
		//ボタン設定
		episodeButton = obj.GetComponent<UIButton>();
		episodeButton.GetComponentInChildren<UILabel>().text = _episode_num + UtilText.GetText("Story_Episode", "話");
		EventDelegate.Add(episodeButton.onClick, OnEpisodeClicked);
		obj = null;
	}
	
	private void CreateStoryId(List<Data_quest_step> _quest_stepList)
	{
		CreateStoryId(_quest_stepList, false);
	}
	
	/// <summary>
	/// Filtered mode skips steps flagged new and adds an end id only once its step is cleared. Full
	/// mode gives every step exactly two entries, writing "999" for an empty id. For example, steps
	/// with ids (A, empty) and a cleared step with (B, C) yield A, B, C when filtered but A, 999,
	/// B, C in full mode.
	/// </summary>
	private void CreateStoryId(List<Data_quest_step> _quest_stepList, bool _isAllCreate)
	{
		List<Data_quest_step> mySortedArray = null;
		
		if(!_isAllCreate) {
			mySortedArray = new List<Data_quest_step>(_quest_stepList.Where(n => n.new_flag == false));
			mySortedArray.Sort((x, y) => x.mst.step_no.CompareTo(y.mst.step_no));
		
			for(int i = 0; i < mySortedArray.Count; i++) {
				if (mySortedArray[i].mst.start_scenario_id != string.Empty) {
					mstStoryIdList.Add(mySortedArray[i].mst.start_scenario_id);
				}
				if (mySortedArray[i].mst.end_scenario_id != string.Empty && mySortedArray[i].clear_flag) {
					mstStoryIdList.Add(mySortedArray[i].mst.end_scenario_id);
				}
			}
		} else {
			mySortedArray = new List<Data_quest_step>(_quest_stepList.ToArray());
			mySortedArray.Sort((x, y) => x.mst.step_no.CompareTo(y.mst.step_no));
			
			for(int i = 0; i < mySortedArray.Count; i++) {
				mstStoryIdList.Add(mySortedArray[i].mst.start_scenario_id == string.Empty ? "999" : mySortedArray[i].mst.start_scenario_id);
				mstStoryIdList.Add(mySortedArray[i].mst.end_scenario_id == string.Empty ? "999" : mySortedArray[i].mst.end_scenario_id);
			}
		}
	}
	 
	private void CreateEpisodeStepButton()
	{
		GameObject obj = null;
		
		int rows = 0;
		
		UIButton button = null;
		
		for(sbyte i = 0; i < mstStoryIdList.Count; i++) {
			rows = i/ONE_LINE;
			height = MAX_HAEIGHT * rows;
			
			//複製してアタッチするオブジェクトを生成
			obj = Instantiate(episodeStepPrefab.gameObject) as GameObject;
			if(obj == null) {
				continue;
			}
			//生成場所指定
			Util.Attach(transform, obj.transform);
			obj.SetActive(true);
			float depth = -43;
			// Example with more than five ids: i = 7 is row 1, column 2, so x = -110 + 90 * 2 = 70
			// and y = -43 - 85 = -128.
			if(mstStoryIdList.Count > ONE_LINE) {
				// Past five scenes, the first row shifts down 3, the second row sits 85 lower,
				// and each later row lies a further MAX_HAEIGHT below the one before.
				depth += i < ONE_LINE ? -3 : -85 - MAX_HAEIGHT * (rows - 1);
			}
			obj.transform.localPosition = new Vector3 (-110 + MAX_WIDTH * (i%ONE_LINE), depth);
			
			// OnEpisodeStepClicked parses this zero-padded index back to pick the id, so the name
			// must stay a plain number equal to the list position.
			obj.name = i.ToString("000");
			
			//ボタン設定
			button = obj.GetComponent<UIButton>();
			button.GetComponentInChildren<UILabel>().text = (i+1).ToString();
			EventDelegate.Add(button.onClick, OnEpisodeStepClicked);
			episodeStepButtonList.Add(button);
			obj = null;
			button = null;
		}
		// After the loop, rows holds the last button's row, so seven ids give 90 * 2 = 180. An
		// empty list still reports 90.
		height = MAX_HAEIGHT * (rows + 1);
	}

	public void SetCallback(System.Action<string> _cbEpisodeStep, System.Action<string[]> _cbEpisode)
	{
		cbEpisode = _cbEpisode;
		cbEpisodeStep = _cbEpisodeStep;
	}
	
	/// <summary>
	/// Sends a copy of all of this episode's ids. Until SetCallback supplies a handler, a click
	/// only plays the sound.
	/// </summary>
	public void OnEpisodeClicked()
	{
		SoundManager.PlaySE(SEID.BUTTON_EXIT);
		if(cbEpisode != null) {
			//クリックされたエピソードのストーリー再生
			cbEpisode(mstStoryIdList.ToArray());
		}
	}
	
	public void OnEpisodeStepClicked()
	{
		// UIButton.current is the button being clicked, and its name is the index given in
		// CreateEpisodeStepButton.
		int idx = int.Parse(UIButton.current.name);
		SoundManager.PlaySE(SEID.BUTTON_EXIT);
		
		if(cbEpisodeStep != null) {
			//クリックされたエピソードのストーリー再生
			cbEpisodeStep(mstStoryIdList[idx]);
		}
	}
}
