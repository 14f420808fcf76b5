/*
 * Fades this object's UIPanel from full to zero alpha in the first third of every one-second
 * cycle. It keeps the panel hidden while the reference panel's x lies within 1.0 of a target that
 * Awake sets once, based on which side of the screen the object is on.
 */
using UnityEngine;

/// <summary>
/// ガチャ時のアローアニメーション
/// </summary>
public class MenuArrowAnimetion : MonoBehaviour 
{
	/// <summary>
	/// 基準となるオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject checkPanel;

	/// <summary>
	/// パネル
	/// </summary>
	private UIPanel panel;

	/// <summary>
	/// 近似値
	/// </summary>
	private float near;

	/// <summary>
	/// 時間
	/// </summary>
	private float time;

	private void Awake()
	{
		panel = this.GetComponent<UIPanel>();

		//左側だったら
		if (this.transform.position.x < 0)
		{
			//仕方ないので固定値で対応OTL
			near = 0.5f;
		}
		else
		{
			int cnt = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.deck_list.Count;
			// On the right the target moves left by 1.1 per deck entry, so three decks give -3.3.
			near = -1.1f * (float)cnt;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		//0.0～1.0で戻ってくる
		time = Mathf.Repeat(time + Time.deltaTime, 1.0f);

		//同じ位置を維持していたら、見えなくする
		//視覚的には速度が遅く見えるように
		float value = Mathf.Max(1.0f - time * 3.0f, 0);

		//片方（右側にいる場合、停止する）
		if (isNear(checkPanel.transform.position.x, near, 1.0f))
		{
			value = 0;
		}

		panel.alpha = value;
	}

	private bool isNear(float val, float target, float delta)
	{

		if (val <= target && target - val < delta)
		{
			return true;
		}

		if (target < val && val - target < delta)
		{
			return true;
		}

		return false;
	}

	public void SetDepth(int _depth)
	{
		panel.depth = _depth;
	}
}
