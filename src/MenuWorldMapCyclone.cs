using UnityEngine;

public class MenuWorldMapCyclone : MonoBehaviour {

	float m_RollTime;
	static readonly float s_RollSpeed = 3f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// One full clockwise turn every 3 seconds; the timer wraps so it never grows without
		// bound.
		m_RollTime = Mathf.Repeat( m_RollTime + Time.deltaTime, s_RollSpeed );
		gameObject.transform.localRotation = Quaternion.Euler( 0f, 0f, -360f * (m_RollTime / s_RollSpeed) );
	}
}
