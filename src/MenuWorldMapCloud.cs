/*
 * Moves a cloud sprite in a straight line from its parent's position to a target transform over
 * 240 seconds and then loops. Its alpha is read from an animation curve at the same progress.
 */
using UnityEngine;

public class MenuWorldMapCloud : MonoBehaviour {

	static readonly float	s_moveTime = 240f;	//移動時間

	[SerializeField]	Transform	m_targetTrns;	//目標位置

	[SerializeField]	UISprite	m_sprite;
	[SerializeField]	AnimationCurve	m_curve;
	[Range(0,1)][SerializeField]	float	m_initRate;	//初期移動率

	float	m_timer;

	void Awake()
	{
		// m_initRate sets the starting progress; for example, 0.5 starts the cloud 120 seconds in,
		// halfway along the path.
		m_timer = m_initRate * s_moveTime;

		// アルファ値更新
		float alpha = m_curve.Evaluate(m_timer / s_moveTime);
		var col = m_sprite.color;
		m_sprite.color = new Color( col.r, col.g, col.b, alpha );
		
		// 位置更新
		transform.position = Vector3.Lerp(
			transform.parent.position,
			m_targetTrns.position,
			m_initRate
		);
	}
	
	// Update is called once per frame
	void Update () {
		// タイマー更新
		m_timer = Mathf.Repeat( m_timer + Time.deltaTime, s_moveTime );

		// 位置更新
		transform.position = Vector3.Lerp(
			transform.parent.position
			,m_targetTrns.position
			,m_timer / s_moveTime
		);

		// アルファ値更新
		float alpha = m_curve.Evaluate(m_timer / s_moveTime);
		var col = m_sprite.color;
		m_sprite.color = new Color( col.r, col.g, col.b, alpha );
		
		// 移動終了なら初期化
		if( m_timer >= s_moveTime )
		{
			transform.localPosition = Vector3.zero;
		}
	}
}
