/*
 * Marks the UITexture changed every fixed step so NGUI redraws it.
 */
using UnityEngine;

public class TexUpdate : MonoBehaviour {
	[SerializeField]
	private UITexture		m_Texture;	// テクスチャ

	private void FixedUpdate(){
		m_Texture.MarkAsChanged();
	}
}
