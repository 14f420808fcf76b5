/*
 * On each mouse-button-0 press, moves the next particle system of m_tapFx to the pointer's world
 * position through the parent's camera and restarts it, cycling through the pool; with three
 * systems, taps use 0, 1, 2, 0.
 */
using UnityEngine;

public class TapAction : MonoBehaviour {
	[SerializeField]
	private ParticleSystem[] m_tapFx;

	private int     m_index;

	private Camera   m_uiCamera;

	// Use this for initialization
	void Start () {
		m_uiCamera = this.transform.parent.GetComponent<Camera>();
	}

	// Update is called once per frame
	void Update () {
		if( Input.GetMouseButtonDown( 0 ) == true ) {
			Vector3     screenPos, worldPos;
			screenPos = new Vector3(Input.mousePosition.x,Input.mousePosition.y,0);
			worldPos  = m_uiCamera.ScreenToWorldPoint( screenPos );

			m_tapFx[m_index].gameObject.transform.position = worldPos;
			m_tapFx[m_index].Clear();
			m_tapFx[m_index].Play();

			if( ++m_index > m_tapFx.Length - 1 ) {
				m_index = 0;
			}
		}
	}
}
