/*
 * Fades the story title overlay over a fixed two seconds, affecting either the front sprite alone
 * or the whole panel together with its text.
 */
using UnityEngine;
using System.Collections;

public class StoryFade : MonoBehaviour {

	[SerializeField] private UILabel	titleLabel;			
	[SerializeField] private UILabel	storyLabel;			
	[SerializeField] private UIPanel	panel;				
	[SerializeField] private UISprite	front;				

	private readonly float endTime	= 2f;

	public void SetText(string title, string story){
		titleLabel.text = title;
		storyLabel.text = story;
	}

	public enum FadeType{
		Out,
		In,
	}

	public enum FadeObj{
		Front,
		All,
	}

	public IEnumerator FadeStart(FadeType type, FadeObj obj){
		float time = 0f;
		Color textColor = storyLabel.color;
		// Time is advanced before the check, so the last step runs below 2 seconds. In goes from 1
		// toward 0, and Out from 0 toward 1.
		while((time += Time.deltaTime) < endTime){
			float alpha = type == FadeType.In ? 1f - time / endTime : time / endTime;
			if(obj == FadeObj.Front){
				front.alpha = alpha;
			}else{
				panel.alpha = alpha;
				//ストーリー全体の進み時間の半分で文字表示する
				float textalpha = type == FadeType.In ? 1f - time / (endTime/2f) : time / (endTime/2f);
				textColor.a = textalpha;
				titleLabel.color = textColor;
				storyLabel.color = textColor;
			}			
			yield return null;
		}
	}
}
